/*
 * A blend offset is worked out from the map's width and height and published, together with a
 * blend color and falloff, as global shader values. At edit time OnEnable looks up a MapController
 * in the scene, while in play mode the map has to be passed in through Init. Values are only
 * pushed from those two calls, and only when a map controller is known.
 */
using UnityEngine;
using UnityEngine.Serialization;

using Revolution.Game.Map;

namespace Revolution.Art
{
    [ExecuteInEditMode]
    public class BlendFrameController : MonoBehaviour
    {
        [FormerlySerializedAs("_BlendColor")]
        public Color m_BlendColor;
        int m_BlendID = 0;

        [FormerlySerializedAs("_BlendFalloff")]
        public float m_BlendFalloff;
        int m_BlendFalloffID = 0;

        [FormerlySerializedAs("_BlendOffsetX")]
        public Vector2 m_BlendOffsetX;
        [FormerlySerializedAs("_BlendOffsetZ")]
        public Vector2 m_BlendOffsetZ;
        int m_BlendOffsetID = 0;

        public bool m_ExecuteInPlay = false;

        MapController m_MapController;
        public Vector2 m_AdjustedX;
        public Vector2 m_AdjustedZ;

        Vector2 m_DefaultX;
        Vector2 m_DefaultZ;

        /// <summary>
        /// Initialize blend's offset by given map width, and height.
        /// </summary>
        /// <param name="mapController">Map controller that contains size info.</param>
        public void Init(MapController mapController)
        {
            m_MapController = mapController;

            // Set blend offset, and should be updated when map's size is changed.
            UpdateValue();
        }

        private void OnEnable()
        {
            // In play mode nothing is published until Init supplies a map.
            if (Application.isPlaying)
                return;

            MapController mapController = GameObject.FindObjectOfType<MapController>();
            if (mapController)
            {
                m_MapController = mapController;
                UpdateValue();
            }
        }

        void UpdateValue()
        {
            // With no map, nothing is sent and the global shader values keep whatever they last
            // held.
            if (null == m_MapController)
                return;

            // With width 10 the x pair is (1.5, -10.5), and adding an m_AdjustedX of (0, 1) then
            // gives (1.5, -9.5).
            m_BlendOffsetX = new Vector2(1.5f, (m_MapController.m_Width + 0.5f) * -1);
            m_BlendOffsetZ = new Vector2(1.5f, (m_MapController.m_Height + 0.5f) * -1);

            m_BlendOffsetX += m_AdjustedX;
            m_BlendOffsetZ += m_AdjustedZ;

            // The x pair is packed into xy and the z pair into zw of the single _BlendOffset
            // vector.
            Vector4 blendOffset = new Vector4(m_BlendOffsetX.x, m_BlendOffsetX.y, m_BlendOffsetZ.x, m_BlendOffsetZ.y);

            Shader.SetGlobalColor("_BlendColor", m_BlendColor);
            Shader.SetGlobalFloat("_BlendFalloff", m_BlendFalloff);
            Shader.SetGlobalVector("_BlendOffset", blendOffset);
        }
    }
}
