/*
 * Ordered camera path points; entry 0 is also the camera's start point.
 */
using UnityEngine;

namespace Revolution.Game.Map
{
    public class CameraPathContainer : MonoBehaviour
    {
        public Transform[] m_InitialPath;
    }
}
