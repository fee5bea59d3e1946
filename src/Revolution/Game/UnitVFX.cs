/*
 * Drives pattern and flash shader effects on every SpriteRenderer under the unit. Awake caches the
 * Animator and three property ids, then writes the pattern texture, colors and position bias into
 * each renderer's material. While m_IsAnimating is set, Update copies the pattern position,
 * pattern opacity and flash opacity fields into the materials every frame. UpdateColors applies
 * the texture and colors again after they change. PlayEffect fires an Animator trigger, and
 * OnDestroy frees the per-renderer materials.
 */
using UnityEngine;
using Revolution;

namespace Revolution.Game
{
    public class UnitVFX : MonoBehaviour
    {
        public string m_PatternPositionProp = "_PatternPosition";
        public string m_PatternOpacityProp = "_PatternVisibility";
        public string m_FlashOpacityProp = "_FlashVisibility";
        public string m_PatternTextureProp = "_PatternTex";
        public string m_PatternColorProp = "_PatternColor";
        public string m_PatternPosBiasProp = "_PatternPosBias";
        public string m_FlashColorProp = "_FlashColor";
        public float m_PatternPosBias = -0.5f;
        
        /// <summary>
        /// Filled by LoadComponents with every SpriteRenderer on this object and its children.
        /// Update, UpdateColors and OnDestroy all loop over it, so LoadComponents must run first.
        /// </summary>
        protected Renderer[] renderers;
        public Texture m_PatternTexture;
        public Color m_PatternColor;
        public Color m_FlashColor;

        [Header("Values To Animate")]
        public bool m_IsAnimating = false;
        public float m_PatternOpacity;
        public float m_FlashOpacity;
        public float m_PatternPosition = -0.5f;
        
        protected Animator animator;

        /// <summary>
        /// Ids for the three properties written every frame, resolved once so Update avoids string
        /// lookups. The other properties are set by name only on load or on a color change.
        /// </summary>
        protected int patternPosId;
        protected int patternOpacityId;
        protected int flashOpacityId;

        void Awake()
        {
            LoadComponents();
        }
        
        /// <summary>
        /// Virtual, so subclasses can load extra components; they must still fill renderers and the
        /// ids.
        /// </summary>
        protected virtual void LoadComponents()
        {
            animator = GetComponent<Animator>();
                  
            patternPosId = Shader.PropertyToID(m_PatternPositionProp);
            patternOpacityId = Shader.PropertyToID(m_PatternOpacityProp);
            flashOpacityId = Shader.PropertyToID(m_FlashOpacityProp);
            
            renderers = GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                if (m_PatternTexture != null)
                {
                    renderers[i].material.SetTexture(m_PatternTextureProp, m_PatternTexture);
                }

                renderers[i].material.SetColor(m_PatternColorProp, m_PatternColor);
                renderers[i].material.SetColor(m_FlashColorProp, m_FlashColor);
                
                Transform transform = this.transform.GetChild(0);
                if (transform != null)
                {
                    // The bias is written negated, so the default -0.5 reaches the shader as 0.5.
                    renderers[i].material.SetFloat(m_PatternPosBiasProp, -m_PatternPosBias);
                }
                
            }
        }

        /// <summary>
        /// The material copies made by reading .material are this unit's, so they go with it.
        /// </summary>
        void OnDestroy()
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // Once .material has been read, sharedMaterial refers to that instance, so this
                // destroys the copy rather than the asset it came from.
                Destroy(renderers[i].sharedMaterial);
            }
        }

        private void Update() 
        {   
            // The material writes happen only while animating, so idle units cost nothing per
            // frame.
            if (m_IsAnimating)
            {   
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].material.SetFloat(patternPosId, m_PatternPosition);

                        renderers[i].material.SetFloat(patternOpacityId, m_PatternOpacity);
                        renderers[i].material.SetFloat(flashOpacityId, m_FlashOpacity);
                    }
                
            }
        }

        public void UpdateColors()
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (m_PatternTexture != null)
                {
                    renderers[i].material.SetTexture(m_PatternTextureProp, m_PatternTexture);
                }

                else
                {
                    // Clearing the texture when none is set keeps an earlier pattern from
                    // lingering.
                    renderers[i].material.SetTexture(m_PatternTextureProp, null);
                }

                renderers[i].material.SetColor(m_PatternColorProp, m_PatternColor);
                renderers[i].material.SetColor(m_FlashColorProp, m_FlashColor);
            }
           
        }

        public void PlayEffect(string trigger)
        {
           // The trigger name comes from the caller, for example VFXController's heal, repair or
           // shot triggers.
           animator.SetTrigger(trigger);
        }
    }
}
