/*
 * Test state that loads the VFX city scene and sets up its controller.
 */
using UnityEngine;
using TortaRia.Core.GenericStateMachine;

namespace Revolution.Game.GameMenu {
	public class VFXTest : GameState {
		public override void Enter (GameEntity entity)
		{
			base.Enter (entity);
			
			m_GameManager.LoadScene("SCN_CityTest_VFX",OnSceneLoad);
		}
	}
}
