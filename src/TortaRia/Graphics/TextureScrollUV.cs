/*
 * Scrolls offsets of named properties on a material over time. Each MaterialOffset entry gives a
 * property name, a speed per axis, a wrap length and a time curve. Awake disables entries whose
 * property is empty or missing, and Update writes wrapped offsets from Time.time every frame.
 * OnDisable writes zeros back to the enabled entries. A material taken from the renderer is its
 * shared material, so the scrolling shows on every renderer that uses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TortaRia.Graphics
{
    public class TextureScrollUV : MonoBehaviour
    {
        /// <summary>
        /// Indexes TimeFunction by position: R, G, B and A select t/20, t, 2t and 3t.
        /// </summary>
        public enum TimeOptions
        {
            R,
            G,
            B,
            A
        }

        [Serializable]
        public class MaterialOffset
        {
            public string m_PropertyName;
            public Vector2 m_ScrollSpeed;
            /// <summary>
            /// Wrap range per axis: the offset is Repeat(speed * time, length), so it stays in [0,
            /// length).
            /// </summary>
            public Vector2 m_ScrollLength = new Vector2(1.0f, 1.0f);
            public TimeOptions m_TimeOption = TimeOptions.G;
            /// <summary>
            /// When true, the offset goes through SetTextureOffset; when false, it is written as a
            /// Vector4 (x, y, 0, 0) to the named property.
            /// </summary>
            public bool m_ApplyOffsetOnTexture = false;
            public bool m_Enabled = true;
        }

        public Material m_Material;
        public List<MaterialOffset> m_MaterialOffsets;
        [HideInInspector]
        public int m_PropertiesReorderFlag;

        /// <summary>
        /// Listed in the same order as TimeOptions, so the enum's integer value selects the
        /// function.
        /// </summary>
        readonly Func<float, float>[] TimeFunction = new Func<float, float>[4]
        {
            (t) => t / 20,
            (t) => t,
            (t) => t * 2,
            (t) => t * 3,
        };

        void Reset()
        {
            var renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                m_Material = renderer.sharedMaterial;
            }    
        }

        void Awake()
        {
            CheckScrollUVProperties();
        }

        void Update()
        {
            EvaluateScrollUV(Time.time);
        }

        void OnDisable()
        {
            ResetScrollUV();
        }

        public void CheckScrollUVProperties()
        {
            bool _checkErrors = true;
            // With no material assigned, the renderer's shared material is used instead.
            if (m_Material == null)
            {
                Renderer _renderer = GetComponent<Renderer>();
                if (_renderer == null)
                {
                    Debug.LogErrorFormat("Texture scroll: No material was provided and cannot find any renderer component");
                    _checkErrors = false;
                }
                else
                {
                    m_Material = _renderer.sharedMaterial;
                }
            }

            for (int i = 0; i < m_MaterialOffsets.Count; ++i)
            {
                MaterialOffset _matOffset = m_MaterialOffsets[i];

                // An entry is disabled when no material was found, when its name is empty, or when
                // the material lacks the property; nothing here enables an entry again.
                if (!_checkErrors || string.IsNullOrEmpty(_matOffset.m_PropertyName) ||
                    (m_Material != null && !m_Material.HasProperty(_matOffset.m_PropertyName)))
                {
                    _matOffset.m_Enabled = false;
                }
            }
        }

        public void EvaluateScrollUV(float time)
        {
            if (m_Material == null || m_MaterialOffsets == null || m_MaterialOffsets.Count == 0)
            {
                return;
            }

            for (int i = 0; i < m_MaterialOffsets.Count; ++i)
            {
                if (!m_MaterialOffsets[i].m_Enabled)
                {
                    continue;
                }

                // With option G, a time of 10, a speed of (0.25, 0) and a length of (1, 1), _time
                // is 10 and the x offset is Repeat(2.5, 1) = 0.5.
                float _time = TimeFunction[(int)m_MaterialOffsets[i].m_TimeOption].Invoke(time);
                Vector2 _scrollOffset = new Vector2(
                    Mathf.Repeat(m_MaterialOffsets[i].m_ScrollSpeed[0] * _time, m_MaterialOffsets[i].m_ScrollLength.x),
                    Mathf.Repeat(m_MaterialOffsets[i].m_ScrollSpeed[1] * _time, m_MaterialOffsets[i].m_ScrollLength.y));

                if (m_MaterialOffsets[i].m_ApplyOffsetOnTexture)
                {
                    m_Material.SetTextureOffset(m_MaterialOffsets[i].m_PropertyName, _scrollOffset);
                }
                else
                {
                    m_Material.SetVector(m_MaterialOffsets[i].m_PropertyName, new Vector4(_scrollOffset.x, _scrollOffset.y, 0, 0));
                }
            }
        }

        public void ResetScrollUV()
        {
            if (m_Material == null || m_MaterialOffsets == null || m_MaterialOffsets.Count == 0)
            {
                return;
            }

            for (int i = 0; i < m_MaterialOffsets.Count; ++i)
            {
                // Disabled entries are skipped here as well, so their properties keep whatever
                // value they already had.
                if (!m_MaterialOffsets[i].m_Enabled)
                {
                    continue;
                }

                if (m_MaterialOffsets[i].m_ApplyOffsetOnTexture)
                {
                    m_Material.SetTextureOffset(m_MaterialOffsets[i].m_PropertyName, new Vector2(0, 0));
                }
                else
                {
                    m_Material.SetVector(m_MaterialOffsets[i].m_PropertyName, new Vector4(0, 0, 0, 0));
                }
            }
        }
    }
}
