/*
 * Builds the post-combat unit report: one card per newly rewarded unit, a shared expanded card,
 * and the command point total earned. Setup must run first. It creates the expanded card, adds the
 * cards and shows the base points. A clicked card registers itself as current, so ReloadUnitCard
 * refreshes that card. UpdateCP animates the counter and stamp from the stored points up to that
 * total plus a bonus. ShowAdRequest fills a bar from the number of ads seen against the prize
 * count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Revolution.Game.Unit;
using Revolution.UI.GameDeploy;
using UnityEngine.UI;
using TMPro;
using Revolution.Game;

namespace Revolution.UI.GameCombat
{
    public class UnitReportController : MonoBehaviour
    {
        [Header("Card Prefab")]
        [SerializeField]
        private UnitReportCard m_UnitReportCardsPrefab;

        [SerializeField]
        private GameObject m_CardsParent;

        [Space]
        [SerializeField]
        private TextMeshProUGUI m_CommandPointsEarned;

        private UnitReportCard m_CurrentUnitReportCard;

        [SerializeField]
        private UnitCardExpanded m_ExpandedCardPrefab;

        private UnitCardExpanded m_ExpandedCard;

        [SerializeField]
        private GameObject m_AdRequestPanel;

        [SerializeField]
        private Image m_AdLevelImage;
        [SerializeField]
        private Image m_StampCP;

        [SerializeField]
        private Sprite[] m_RankStars;

        private int m_CommandPointsWon = 0;

        [SerializeField]
        private AnimationCurve m_TotalCpAnimationCurve;

        /// <summary>
        /// Length of the command point count-up in seconds. It is not exposed to the inspector.
        /// </summary>
        private float m_AnimationEarnedTime = 0.5f;

        /// <summary>
        /// Reused builder for the counter text written each frame.
        /// </summary>
        System.Text.StringBuilder m_CPEarnedStr = new System.Text.StringBuilder();

        public void Setup(List<UnitInfo> unitsAvailable, UnitInfo[] currentDeploy, int commandPoints)
        {
            m_ExpandedCard = Instantiate(m_ExpandedCardPrefab);
            m_ExpandedCard.SetPrefab(this.transform.parent);
            m_ExpandedCard.Init();

            var currentDeployList = currentDeploy.ToList();
            int size = unitsAvailable.Count;

            for (int i = 0; i < size; i++)
            {
                UnitInfo unitInfo = unitsAvailable[i];
                // Only units flagged as new rewards get a card. This call binds to the private
                // overload, because C# prefers the candidate that has no omitted optional
                // parameters.
                if (unitInfo.m_NewReward)
                {
                    AddCard(unitInfo);
                }
            }

            m_CommandPointsWon = commandPoints;
            m_CommandPointsEarned.SetText(new System.Text.StringBuilder("+").Append(m_CommandPointsWon));
        }

        internal void SetCurrentCard(UnitReportCard unitReportCard)
        {
            m_CurrentUnitReportCard = unitReportCard;
        }

        public void AddCard(UnitInfo info, bool showAdEffect = false)
        {
            // By the same overload rule, this resolves to the private AddCard and not to this
            // method.
            var card = AddCard(info);

            if (showAdEffect)
            {
                card.PlayADEffect();
            }
        }

        private IEnumerator PlayCPEarnedRoutine(int commandPoints)
        {
            yield return new WaitForSeconds(0.2f);

            var totalCP = m_CommandPointsWon + commandPoints;
            var currentTime = 0.0f;
            
            while(currentTime < m_AnimationEarnedTime)
            {
                // Length is cleared before Capacity because setting Capacity below Length throws.
                m_CPEarnedStr.Length = 0;
                m_CPEarnedStr.Capacity = 0;

                currentTime += Time.deltaTime;

                var percentage = m_TotalCpAnimationCurve.Evaluate(currentTime / m_AnimationEarnedTime);

                if(m_StampCP != null)
                {
                    m_StampCP.fillAmount = percentage;
                }

                // Example: 10 points won plus a bonus of 5, with the curve at 0.6, shows +13 (10 +
                // 5 × 0.6).
                var currentValue = Mathf.Lerp(m_CommandPointsWon, totalCP, percentage);
                m_CommandPointsEarned.SetText(m_CPEarnedStr.Append("+").Append(Mathf.Round(currentValue)));

                yield return null;
            }
            
        }

        private UnitReportCard AddCard(UnitInfo info)
        {
            var cardInfo = Instantiate(m_UnitReportCardsPrefab, m_CardsParent.transform);
            cardInfo.gameObject.SetActive(true);
            cardInfo.SetupCard(info, this);
            cardInfo.SetRankImage(m_RankStars);
            cardInfo.Init();
            return cardInfo;
        }

        internal void ReloadUnitCard()
        {
            // A card must have been clicked first; until then the current card is null.
            m_CurrentUnitReportCard.Reload();
        }

        internal void ShowAdRequest()
        {
            var seen = GameManager.Instance.SaveManager.BindSlotData<AdManager.AdSeen>("AdSeen");
            // Example: 2 ads seen out of 4 prizes fills the bar to 0.5.
            var percentage = seen.m_SeenTimes / (float)GameManager.Instance.AdManager.Prizes.Length;
            m_AdRequestPanel.SetActive(true);
            m_AdLevelImage.fillAmount = percentage;
            // Reports an ad offer event to Unity Analytics with the rewarded flag set.
            UnityEngine.Analytics.AnalyticsEvent.AdOffer(true, null, null, null);
        }

        internal void HideAdRequest()
        {
            m_AdRequestPanel.SetActive(false);
        }

        internal void UpdateCP(int commandPoints)
        {
            StartCoroutine(PlayCPEarnedRoutine(commandPoints));
        }
    }
}
