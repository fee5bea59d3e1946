/*
 * Animates a fill bar over a unit to show its HP before and after a hit. Init caches the HUD
 * controller, this RectTransform and the human bar's starting anchored position. Show plays the
 * intro animator's "In" trigger, or activates the object when there is no animator, and starts a
 * coroutine. The coroutine works out start and end fill fractions from the unit's HP and the
 * damage, eases the fill between them along the curve over m_AnimationDuration seconds while
 * tracking the unit's screen position, then plays "Out" or deactivates.
 */
using Revolution.Game.Unit;

using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameCombat
{
    public class CombatHpBar : MonoBehaviour
    {
        [SerializeField]
        private Image m_HumanBarImage;
        [SerializeField]
        private RectTransform m_HumanBarRectTransform;
        [SerializeField]
        private AnimationCurve m_AnimationCurve;
        [SerializeField]
        private Animator m_IntroAnimator;
        /// <summary>
        /// Length of the fill tween in seconds; the curve is sampled at t divided by this, so 0 to
        /// just past 1 on the last frame.
        /// </summary>
        [SerializeField]
        private float m_AnimationDuration;

        private RectTransform m_RectTransform;
        private Image m_BarToFill;
        private float m_InitialFillAmount;
        private float m_FinalFillAmount;
        private Vector2 m_HumanBarInitialPosition;
        private Vector2 m_AutoBarInitialPosition;
        private CombatHUDController m_CombatHudController;

        public void Init(CombatHUDController combatHudController)
        {
            m_CombatHudController = combatHudController;
            m_RectTransform = GetComponent<RectTransform>();
            m_HumanBarInitialPosition = m_HumanBarRectTransform.anchoredPosition;
        }

        public void Show(ShowHpBarEvent showHpBarEvent)
        {
            if (m_IntroAnimator)
            {
                m_IntroAnimator.SetTrigger("In");
            }
            else
            {
                gameObject.SetActive(true);
            }

            StartCoroutine(SetBarRoutine(showHpBarEvent));
        }
        
        private IEnumerator SetBarRoutine(ShowHpBarEvent showHpBarEvent)
        {
            m_InitialFillAmount = 0f;
            m_FinalFillAmount = 0f;
            // Any type other than NORMAL makes the bar read the unit's own HP instead of its
            // pilot's; this changes the event object the caller passed in.
            if (showHpBarEvent.m_SpecialDamageType != SpecialDamageType.NORMAL)
            {
                showHpBarEvent.m_HitPilot = false;
            }
            SetValues(showHpBarEvent.m_UnitInfo, showHpBarEvent.m_Damage, showHpBarEvent.m_HitPilot);

            m_BarToFill = m_HumanBarImage;
            // The bar goes back to the position stored in Init before animating.
            m_HumanBarRectTransform.anchoredPosition = m_HumanBarInitialPosition;

            m_BarToFill.fillAmount = m_InitialFillAmount;
            float t = 0f;

            Transform controllerTransform = showHpBarEvent.m_UnitInfo.m_Controller.transform;
            // Both branches fill the same image, because m_BarToFill was just set to
            // m_HumanBarImage.
            if (showHpBarEvent.m_SpecialDamageType == SpecialDamageType.BOTH_AUTO_AND_PILOT)
            {
                while (t < m_AnimationDuration)
                {
                    t += Time.deltaTime;
                    // With a linear curve, a 0.5 s duration and HP 80/100 hit for 30, the fill
                    // goes from 0.8 to 0.5 and reads 0.65 at t = 0.25.
                    float fillAmount = Mathf.Lerp(m_InitialFillAmount, m_FinalFillAmount, m_AnimationCurve.Evaluate(t / m_AnimationDuration));
                    m_HumanBarImage.fillAmount = fillAmount;
                    // The point half a unit toward world -Z is projected, and the bar follows it
                    // each frame in case the unit moves.
                    m_RectTransform.anchoredPosition = m_CombatHudController.AdjustPositionToResolution(controllerTransform.position - Vector3.forward * 0.5f);
                    yield return null;
                }
            }
            else
            {
                while (t < m_AnimationDuration)
                {
                    t += Time.deltaTime;
                    m_BarToFill.fillAmount = Mathf.Lerp(m_InitialFillAmount, m_FinalFillAmount, m_AnimationCurve.Evaluate(t / m_AnimationDuration));
                    m_RectTransform.anchoredPosition = m_CombatHudController.AdjustPositionToResolution(controllerTransform.position - Vector3.forward * 0.5f);
                    yield return null;
                }
            }

            if (m_IntroAnimator)
            {
                m_IntroAnimator.SetTrigger("Out");
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void SetValues(UnitInfo unitInfo, float damage, bool pilot)
        {
            // A pilot hit on an auto shows the pilot's HP instead of the auto's.
            if(pilot && unitInfo.IsAuto)
            {
                unitInfo = unitInfo.m_PilotInfo;
            } 

            m_InitialFillAmount = (float)unitInfo.m_CurrentAttributeSet.m_HpCurrent / (float)unitInfo.m_CurrentAttributeSet.m_HpMax;
            // HpCurrent 40, HpMax 100 and damage 60 give an initial fill of 0.4; the final HP is
            // -20, which is clamped to 0, so the final fill is 0.
            float finalHp = unitInfo.m_CurrentAttributeSet.m_HpCurrent - damage;
            finalHp = Mathf.Max(0, finalHp);
            m_FinalFillAmount = finalHp / unitInfo.m_CurrentAttributeSet.m_HpMax;
        }
    }
}
