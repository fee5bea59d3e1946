/*
 * Serializable struct holding one Vector2 position, hence the System and UnityEngine imports.
 */
using System;
using UnityEngine;

namespace Revolution.Game.Map
{
	[Serializable]
	public struct DeploySpawnData
	{
		public Vector2 m_Position;
	}
}
