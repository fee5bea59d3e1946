/*
 * Serializable group of three zoom settings, near, middle and far, each stored as a Vector2 so it
 * can be edited in the inspector.
 */
using TortaRia.Core;
using DG.Tweening;
using Revolution.Game.Back;
using Revolution.Game.UI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Revolution.Game.Map
{
    [Serializable]
    public class PinchZoom
    {

        public Vector2 m_NearZoom;
        public Vector2 m_MiddleZoom;
        public Vector2 m_FarZoom;
    }
}
