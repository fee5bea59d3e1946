/*
 * Drives glitch values on one material from fields an animation can change. An Animator turns the
 * effect on and off through its IsOn bool, and while m_IsAnimating is true, Update writes the
 * scaled distortion and offset intensities and the opacity each frame. Property names are resolved
 * to IDs once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game
{
    public class UiGlitchFX : MonoBehaviour
    {
        private Animator animator;

        /// <summary>
        /// Writes in Update change this material asset itself, so every user of it is affected.
        /// </summary>
        public Material m_Material;

        private int distortionId;
        private int offsetId;
        private int opacityId;

        [Header("Values To Animate")]
        public bool m_IsAnimating;

        public float m_DistortionIntensity;
        public float m_OffsetIntensity;

        /// <summary>
        /// The value must match the shader's property name exactly, or the cached ID refers to a
        /// property the shader never reads.
        /// </summary>
        public string m_DistortionIntensityProp = "_InterferenceIntinsity";
        public string m_OffsetIntensityProp = "_OffsetIntensity";

        public string m_OpacityProp = "_Opacity";

        public float m_InterferenceMultiplier = 1.0f;
        public float m_OffsetMultiplier = 1.0f;
        public float m_Opacity = 1.0f;

        void Awake()
        {
            LoadComponents();
        }

        protected virtual void LoadComponents()
        {
            distortionId = Shader.PropertyToID(m_DistortionIntensityProp);
            offsetId = Shader.PropertyToID(m_OffsetIntensityProp);
            opacityId = Shader.PropertyToID(m_OpacityProp);

            animator = GetComponent<Animator>();
            // The effect is switched on as soon as loading finishes. This needs an Animator on
            // this object, or animator is null and SetBool throws.
            TurnEffectOn(true);
        }

        public void TurnEffectOn(bool isOn)
        {
            animator.SetBool("IsOn", isOn);
        }

        void Update()
        {
            if (m_IsAnimating)
            {
                // For example, an intensity of 0.5 with a multiplier of 2 writes 1.0.
                m_Material.SetFloat(distortionId, m_DistortionIntensity * m_InterferenceMultiplier);
                m_Material.SetFloat(offsetId, m_OffsetIntensity * m_OffsetMultiplier);
                m_Material.SetFloat(opacityId, m_Opacity);
            }
        }
    }
}
