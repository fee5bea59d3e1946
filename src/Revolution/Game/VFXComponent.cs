/*
 * Moves to a given position and plays an effect through either an Animator trigger or a particle
 * system. Awake falls back to particles when m_UseAnimator is set but no Animator exists. It also
 * fills a missing particle reference with the first particle system found in the children.
 */
using UnityEngine;

namespace Revolution.Game
{
    public class VFXComponent : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem m_ParticleSystem;
        [SerializeField]
        public bool m_UseAnimator;
		[SerializeField]
        public string m_AnimatorTrigger;

        private Animator m_Animator;
        [HideInInspector]
        public Transform m_Transform;

        private void Awake()
        {
            m_Transform = transform;
            if (m_UseAnimator)
            {
                m_Animator = GetComponent<Animator>();
                if(m_Animator==null)
                {
                    m_UseAnimator = false;
                }
            }

            if (m_ParticleSystem == null)
            {
                m_ParticleSystem = GetComponentInChildren<ParticleSystem>();
            }
        }

        public void PlayEffect(Vector3 destiny)
        {
            m_Transform.position = destiny;
            if(m_UseAnimator)
            {
                m_Animator.SetTrigger(m_AnimatorTrigger);
            }
            else
            {
                m_ParticleSystem.Play();
            }
        }

        /// <summary>
        /// Sets rotation and scale, then reuses the position-only overload to move and play.
        /// </summary>
        public void PlayEffect(Vector3 destiny, Quaternion rotation, Vector3 scale)
        {
            m_Transform.rotation = rotation;
            m_Transform.localScale = scale;
            this.PlayEffect(destiny);
        }

        /// <summary>
        /// Effects driven by the Animator are not stopped here; only the particle path reacts.
        /// </summary>
        public void StopEffect()
        {
            if(!m_UseAnimator)
            {
                m_ParticleSystem.Stop();
            }
        }
    }
}
