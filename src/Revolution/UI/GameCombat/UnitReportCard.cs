/*
 * Shows a reward card for one unit in the combat report, built on the deploy unit details view.
 * SetupCard loads the unit as a reward card and shows its class icon and new stamp. It also wires
 * a click that hides the stamp and makes this card the controller's current card. Reload refreshes
 * the level-up stamp. PlayADEffect reveals the card and then both stamps in 0.1 second steps, and
 * then fills the stamps along a curve.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using Revolution.Game;
using Revolution.Game.Unit;


namespace Revolution.UI.GameCombat
{
    public class UnitReportCard : GameDeploy.UnitDetails
    {
        [SerializeField]
        private RectTransform m_RectTransform;

        [SerializeField]
        private Image m_RoleImage;

        [SerializeField]
        private GameObject m_NewStamp;

        private UnitReportController m_ReportController;

        [Header("StampAnimations")]
        [SerializeField]
        private Image m_SpNewStampImage;
        [SerializeField]
        private Image m_SpAdStampImage;

        [SerializeField]
        private AnimationCurve m_AdAnimationCurve;

        [SerializeField]
        private float m_AdAimationTime = 0.5f;

        public void SetupCard(UnitInfo info, UnitReportController reportController)
        {
            Init();

            m_ReportController = reportController;

            LoadData(info, GameDeploy.CardType.Reward);

            m_RoleImage.sprite = info.m_Data.m_ClassSprite;

            m_NewStamp.SetActive(info.m_IsNew);
            GetComponent<Button>().onClick.AddListener(ExpandCard);
        }

        private void ExpandCard()
        {
            m_NewStamp.SetActive(false);
            m_ReportController.SetCurrentCard(this);
        }

        /// <summary>
        /// This does nothing when the inherited level-up stamp is not assigned.
        /// </summary>
        internal void Reload()
        {
            if (m_LevelUpStamp)
            {
                m_LevelUpStamp.SetActive(UnitInfo.HasLevelUp());
            }
        }

        public void PlayADEffect()
        {
            StartCoroutine(PlayADEffectRoutine());
        }

        private IEnumerator PlayADEffectRoutine()
        {
            yield return new WaitForSeconds(0.1f);

            this.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.1f);

            m_SpNewStampImage.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.1f);

            m_SpAdStampImage.gameObject.SetActive(true);

            var currentTime = 0.0f;

            while(currentTime < m_AdAimationTime)
            {
                // Time advances before sampling, so the first frame is already past zero, and Lerp
                // clamps the curve value to the 0 to 1 range. Example: at 0.25 seconds of a 0.5
                // second animation the curve is sampled at 0.5, and a linear curve then gives
                // half-filled stamps.
                currentTime += Time.deltaTime;

                m_SpNewStampImage.fillAmount = Mathf.Lerp(0, 1, m_AdAnimationCurve.Evaluate(currentTime/m_AdAimationTime));
                m_SpAdStampImage.fillAmount = Mathf.Lerp(0, 1, m_AdAnimationCurve.Evaluate(currentTime/m_AdAimationTime));

                yield return null;
            }
        }
    }
}
