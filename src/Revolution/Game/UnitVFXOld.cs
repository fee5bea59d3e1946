/*
 * Drives per-unit sprite effects by writing shader properties on the unit's SpriteRenderer
 * material. These cover a looping blink while selected, short flashes, a pattern reset, team tint
 * colors and a tired flag, plus a smoke particle toggle. Property names become ids once, in Awake,
 * so the names must be set before then. Blink and Flash both write the flash property, and all
 * coroutines stop when the component is disabled.
 */
namespace Revolution.Game
{
    using UnityEngine;
    using System.Collections;

    public class UnitVFXOld : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem m_SmokeParticle;

        [SerializeField]
        private string m_FlashProperty = "_Flash";
        private int m_FlashId = 0;

        [SerializeField]
        private string m_PatternProperty = "_Pattern";
        private int m_PatternId = 0;

        [SerializeField]
        private string m_FlashColorProperty = "_FlashColor";
        private int m_FlashColorId = 0;

        [SerializeField]
        private string m_ColorProperty = "_Color";
        private int m_ColorId = 0;

        [SerializeField]
        private string m_ActiveColorProperty = "_ActiveColor";
        private int m_ActiveColorId = 0;

        [SerializeField]
        private float m_FlashDuration = 0.1f;
        [SerializeField]
        private float m_BlinkDuration = 0.5f;
        [SerializeField]
        private float m_PatternDuration = 0.6f;

        [SerializeField]
        private float m_BlinkSpriteIntensity = 0.45f;

        [SerializeField]
        private Color32 m_AllyColor = Color.blue;
        [SerializeField]
        private Color32 m_EnemyColor = Color.red;
        [SerializeField]
        private Color32 m_NeutralColor = Color.white;

        private float m_BlinkElapsedTime = 0;
        private bool m_IsBlinking = false;

        private Material m_Material = null;

        private Coroutine m_BlinkCoroutine = null;
        private WaitForEndOfFrame m_WaitEndOfFrame = new WaitForEndOfFrame();

        private void Awake()
        {
            m_FlashId = Shader.PropertyToID(this.m_FlashProperty);
            m_PatternId = Shader.PropertyToID(this.m_PatternProperty);
            m_FlashColorId = Shader.PropertyToID(this.m_FlashColorProperty);
            m_ColorId = Shader.PropertyToID(this.m_ColorProperty);
            m_ActiveColorId = Shader.PropertyToID(this.m_ActiveColorProperty);
            // Renderer.material returns an instance owned by this renderer, so these property
            // writes affect only this unit.
            m_Material = GetComponent<SpriteRenderer>().material;
        }

        /// <summary>
        /// m_BlinkElapsedTime ramps up to m_BlinkDuration and back down to 0, reversing at each
        /// end. The flash value is that time divided by the duration, times m_BlinkSpriteIntensity.
        /// With the defaults, 0.25 s in gives 0.25 × 2 × 0.45 = 0.225, the peak is 0.45, and one
        /// full cycle takes one second.
        /// </summary>
        private IEnumerator Blink()
        {
            // Computed once when the coroutine starts, so a duration changed mid-blink is only
            // picked up on the next SetSelected(true).
            float blinkDurationNorm = 1 / m_BlinkDuration;
            while (true)
            {
                if (m_IsBlinking)
                {
                    m_BlinkElapsedTime += Time.deltaTime;
                    if (m_BlinkElapsedTime > m_BlinkDuration)
                    {
                        m_BlinkElapsedTime = m_BlinkDuration;
                        m_IsBlinking = !m_IsBlinking;
                    }
                }
                else
                {
                    m_BlinkElapsedTime -= Time.deltaTime;
                    if (m_BlinkElapsedTime < 0)
                    {
                        m_BlinkElapsedTime = 0;
                        m_IsBlinking = !m_IsBlinking;
                    }
                }

                m_Material.SetFloat(m_FlashId, m_BlinkElapsedTime * blinkDurationNorm * m_BlinkSpriteIntensity);
                yield return m_WaitEndOfFrame;
            }
        }

        /// <summary>
        /// Starting at the peak with m_IsBlinking false makes a new blink fade down from full
        /// brightness first. Deselecting only stops the coroutine and leaves the flash property at
        /// its last value.
        /// </summary>
        public void SetSelected(bool isSelected)
        {
            if (m_BlinkCoroutine != null) this.StopCoroutine(m_BlinkCoroutine);
            if (isSelected)
            {
                this.m_IsBlinking = false;
                this.m_BlinkElapsedTime = m_BlinkDuration;
                m_BlinkCoroutine = this.StartCoroutine(this.Blink());
            }
        }

        public void SetTired(bool isTired)
        {
            if (isTired)
            {
                m_Material.SetFloat(m_ActiveColorId, 0);
            }
            else
            {
                m_Material.SetFloat(m_ActiveColorId, 1);
            }
        }

        public void ShowPattern()
        {
            this.StartCoroutine(this.PatternCR(m_PatternDuration));
        }

        private IEnumerator PatternCR(float duration)
        {
            yield return new WaitForSeconds(duration);
            m_Material.SetFloat(m_PatternId, 0);
        }

        /// <summary>
        /// Waits m_PatternDuration, not m_FlashDuration, before flashing. With the defaults the
        /// flash starts at 0.6 s and clears at 0.7 s.
        /// </summary>
        public void DelayedFlash(float intensity = 1)
        {
            this.StartCoroutine(this.DelayedFlashCR(m_PatternDuration, intensity));
        }

        private IEnumerator DelayedFlashCR(float duration, float intensity)
        {
            yield return new WaitForSeconds(duration);
            Flash(intensity);
        }

        public void Flash(float intensity = 1)
        {
            this.StartCoroutine(this.FlashCR(m_FlashDuration, intensity));
        }

        /// <summary>
        /// Each overlapping flash resets the property to 0 when its own wait ends, and a running
        /// Blink rewrites it every frame, so a flash can end sooner than its duration.
        /// </summary>
        private IEnumerator FlashCR(float duration, float intensity)
        {
            m_Material.SetFloat(m_FlashId, intensity);
            yield return new WaitForSeconds(duration);
            m_Material.SetFloat(m_FlashId, 0);
        }

        public void SetFlashColor(Color color)
        {
            m_Material.SetColor(this.m_FlashColorId, color);
        }

        /// <summary>
        /// This also ends the blink; after re-enabling, blinking resumes only on the next
        /// SetSelected(true).
        /// </summary>
        private void OnDisable()
        {
            this.StopAllCoroutines();
        }

        /// <summary>
        /// The ally and enemy tints also clear the tired flag; the neutral tint leaves it
        /// unchanged.
        /// </summary>
        public void SetAllyColor()
        {
            m_Material.SetColor(m_ColorId, this.m_AllyColor);
            this.SetTired(false);
        }

        public void SetEnemyColor()
        {
            m_Material.SetColor(m_ColorId, this.m_EnemyColor);
            this.SetTired(false);
        }

        public void SetNeutralColor()
        {
            m_Material.SetColor(m_ColorId, this.m_NeutralColor);
        }

        public void SetSmoke(bool active)
        {
            if (active)
            {
                this.m_SmokeParticle.Play();
            }
            else
            {
                // Stops emitting in this system and its children, while particles already spawned
                // live out their lifetime.
                this.m_SmokeParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }
    }
}
