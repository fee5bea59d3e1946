/*
 * Runs the deploy screen's view: grid slots for the current deploy, a pooled list of unit cards,
 * CP text, warnings and role toggles. Init must run first, because it wires every grid button and
 * the drag button to the controller and creates the card list. Edits to the deploy go through the
 * controller, and this class then redraws slots and cards from PlayerInfo's current deploy array,
 * whose index i matches grid button i. Cards are created on demand, reused, and hidden rather than
 * destroyed, and most card loops skip hidden ones.
 */
using Revolution.Game.GameMenu;
using Revolution.Game.Info;
using Revolution.Game.Unit;
using Revolution.UI.GameMenu;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class DeployUI : MonoBehaviour
    {
        [SerializeField]
        private UnitCard m_UnitCardPrefab;
        [SerializeField]
        private Transform m_UnitCardHolder;

        [SerializeField]
        private GameObject m_ConfirmWarning;
        [SerializeField]
        private GameObject m_AlertWarning;
        [SerializeField]
        private GameObject m_NoUnitsAvailable;
        [SerializeField]
        private TextMeshProUGUI m_CPText;
        [SerializeField]
        private I2.Loc.Localize m_ConfirmWarningLocalize;
        [SerializeField]
        private I2.Loc.Localize m_AlertWarningLocalize;
        [SerializeField]
        private Image m_DeployBackgroung;
        [SerializeField]
        private Toggle m_FirstToggle;
        [SerializeField]
        private DeployGridButton[] m_GridButtons;
        [SerializeField]
        private Sprite[] m_RankStars;
        [SerializeField]
        private ScrollRect m_Scroll;
        [SerializeField]
        private UnitTypeToggle[] m_Toggles;
        [SerializeField]
        private Color m_UpColor;
        [SerializeField]
        private Color m_DownColor;

        /// <summary>
        /// Floating copy of a grid button used while dragging. Init gives it id -1 and hides it.
        /// </summary>
        public DeployGridButton m_DragButton;

        internal DeployController m_DeployController;
        /// <summary>
        /// Card pool. Only the entries up to the last loaded unit count are active, and the rest
        /// are hidden spares.
        /// </summary>
        private List<UnitCard> m_UnitCards;
        private PlayerInfo m_PlayerInfo;
        private bool m_UnitListIn;
        private bool m_ExitPopUpIn;
        /// <summary>
        /// Kept so that a new scroll animation can stop one that is still running.
        /// </summary>
        private Tweener m_ScrollTween;

        internal void Init(DeployController deployController, Sprite m_DeployBackgroundImg, PlayerInfo playerInfo)
        {
            m_UnitCards = new List<UnitCard>();
            m_DeployController = deployController;

            m_DragButton.Init(m_DeployController, -1);
            m_DragButton.gameObject.SetActive(false);

            m_PlayerInfo = playerInfo;

            for (int i = 0; i < m_GridButtons.Length; i++)
            {
                m_GridButtons[i].Init(deployController, i);
            }
            SetDeployBackground(m_DeployBackgroundImg);
        }

        public void AddAt(int id, UnitInfo info)
        {
            m_DeployController.AddAt(id, info);
        }

        public void RemoveAt(int id)
        {
            m_DeployController.RemoveAt(id);
        }

        public void UpdateCPDisplay(int currentCP)
        {
            m_CPText.text = currentCP.ToString();
            // Also writes the value into the player's current phase, so the shown CP and the
            // stored CP stay the same.
            m_PlayerInfo.CurrentPhase.m_CurrentCP = currentCP;
        }

        public bool BtRemove(UnitInfo unit)
        {
            // Matches by reference against the current deploy and acts on the first slot holding
            // that unit. Returns false when the unit is not deployed.
            UnitInfo[] deploy = m_PlayerInfo.GetCurrentDeploy();
            for (int i = 0; i < deploy.Length; i++)
            {
                UnitInfo u = deploy[i];
                if (u != null && unit == u)
                {
                    m_DeployController.RemoveAt(i);
                    RefreshGridButtons(deploy);
                    UpdateCPDisplay(m_DeployController.CurrentCP);
                    // The card is reloaded as not deployed so the list reflects the removal.
                    RefreshCard(u, false);

                    // RefreshGridButtons can empty slots, and Empty hides the selection layer, so
                    // the current grid is selected again afterwards.
                    m_DeployController.SelectCurrentGrid();
                    return true;
                }
            }
            return false;
        }

        public void BtTestConfirmDeploy()
        {
            m_DeployController.TestDeploy();
        }

        public void BtConfirmDeploy()
        {
            m_DeployController.ConfirmDeploy();
        }

        public void Exit()
        {
            m_DeployController.BtReturn();
        }

        public void ShowUnitList(string role)
        {
            m_DeployController.ShowUnitList(role);
        }

        public void LoadUnitList(List<UnitInfo> units)
        {
            //InstatiateCards
            int cardCount = m_UnitCards.Count;
            int unitCount = units.Count;
            // Cards are only added here, never removed. With 5 cards and 8 units deltaCount is 3
            // and three cards are made; with 8 cards and 5 units it is -3 and none are made.
            int deltaCount = unitCount - cardCount;
            for (int i = 0; i < deltaCount; i++)
            {
                InstatiateUnitCard();
            }

            // Load Card Data
            UnitInfo[] deploy = m_PlayerInfo.GetCurrentDeploy();
            for (int i = 0; i < unitCount; i++)
            {
                m_UnitCards[i].gameObject.SetActive(true);
                // Each card is told whether its unit is already in the current deploy.
                m_UnitCards[i].LoadData(units[i], deploy.Contains(units[i]));
                m_UnitCards[i].SetRankImage(m_RankStars);
            }

            if (cardCount > unitCount)
            {
                // Spare cards beyond the unit count are hidden so units from an earlier list do
                // not show. With 8 cards and 5 units, indices 5 to 7 are hidden.
                for (int i = unitCount; i < cardCount; i++)
                {
                    m_UnitCards[i].gameObject.SetActive(false);
                }
            }

            m_NoUnitsAvailable.SetActive(units.Count < 1);

        }

        public void ShowEncyclopedia()
        {
            Revolution.Game.GameManager.Instance.EncyclopediaManager.Show();
        }

        private void InstatiateUnitCard()
        {
            UnitCard card = Instantiate(m_UnitCardPrefab);
            // SetParent keeps the world transform, so local scale and rotation are reset to make
            // the card match the holder's layout.
            card.transform.SetParent(m_UnitCardHolder);
            card.transform.localScale = Vector3.one;
            card.transform.localRotation = Quaternion.identity;
            card.m_DeployController = m_DeployController;
            card.m_DeployUI = this;
            card.Init();
            // Starts hidden until LoadUnitList activates it with data.
            card.gameObject.SetActive(false);

            m_UnitCards.Add(card);
        }

        public void HideUnitSelected()
        {
            // A negative selection id means no grid is selected.
            if(m_DeployController.CurrentSelectionId >= 0)
            {
                m_GridButtons[m_DeployController.CurrentSelectionId].Selected(false);
                HideCompare();
            }
        }
        
        public void HideCompare()
        {
            for (int i = 0; i < m_UnitCards.Count; i++)
            {
                UnitCard card = m_UnitCards[i];
                if (!card.gameObject.activeInHierarchy)
                {
                    continue;
                }

                card.EnableSwitchValues(false);
            }
        }

        internal void ShowWarning(DeployWarning warningType)
        {
            // Both panels are hidden first so that at most one warning shows. CP_LOW and LEVEL_UP
            // use the confirm panel, the other warnings use the alert panel, and NONE leaves both
            // hidden.
            m_ConfirmWarning.SetActive(false);
            m_AlertWarning.SetActive(false);
            switch (warningType)
            {
                case DeployWarning.NONE:
                    break;
                case DeployWarning.CP_LOW:
                    m_ConfirmWarning.SetActive(true);
                    m_ConfirmWarningLocalize.SetTerm("DeployMenu/warning_still_have_CP");
                    break;
                case DeployWarning.LEVEL_UP:
                    m_ConfirmWarning.SetActive(true);
                    m_ConfirmWarningLocalize.SetTerm("DeployMenu/warning_levelup");
                    break;
                case DeployWarning.NO_UNITS:
                    m_AlertWarning.SetActive(true);
                    m_AlertWarningLocalize.SetTerm("DeployMenu/warning_no_units_selected");
                    break;
                case DeployWarning.ONLY_AUTOS:
                    m_AlertWarning.SetActive(true);
                    m_AlertWarningLocalize.SetTerm("DeployMenu/warning_only_autos");
                    break;
                case DeployWarning.CP_HIGH:
                    m_AlertWarning.SetActive(true);
                    m_AlertWarningLocalize.SetTerm("DeployMenu/warning_cp_overlimit");
                    break;
                default:
                    break;
            }
        }

        internal void SetDeployBackground(Sprite image)
        {
            m_DeployBackgroung.sprite = image;
        }
        
        internal void SelectGrid(int id)
        {
            m_GridButtons[id].Selected(true);
        }
        public void SelectUnitInScroll(UnitInfo unitInfo, List<UnitInfo> army)
        {
            // Nothing to scroll when either list is empty, which also keeps the division below
            // away from zero.
            if(army.Count == 0 || m_UnitCards.Count == 0)
            {
                return;
            }
            int id = 0;
            for (; id < m_UnitCards.Count; id++)
            {
                UnitCard card = m_UnitCards[id];
                if (card.UnitInfo == unitInfo)
                {
                    // The found index is raised by one except for the first card, then divided by
                    // the army size. The card at index 3 in an army of 10 gives 4 / 10 = 0.4, and
                    // the card at index 0 gives 0.
                    if(id > 0)
                    {
                        id += 1;
                    }
                    break;
                }
            }
            if (id >=0 && id <= army.Count)
            {
                float posInScroll = id / (float)army.Count;
                // A running tween is killed so two animations do not fight over the scroll
                // position.
                if(m_ScrollTween != null && m_ScrollTween.IsPlaying())
                {
                    m_ScrollTween.Kill();
                }

                // Half-second tween of the horizontal scroll position with a circular ease-out.
                m_ScrollTween = m_Scroll.DOHorizontalNormalizedPos(posInScroll,0.5f).SetEase(Ease.OutCirc);
            }
        }

        public void SelectToggle(string role)
        {
            for (int i = 0; i < m_Toggles.Length; i++)
            {
                UnitTypeToggle toggle = m_Toggles[i];
                // An exactly matching role string selects its toggle and every other toggle is
                // unselected, so an unknown role leaves none selected.
                if (toggle.m_Role.Equals(role, StringComparison.Ordinal))
                {
                    toggle.Select();
                }
                else
                {
                    toggle.UnSelect();
                }
            }
        }
        public void UpdateAllCardsContext()
        {
            for (int i = 0; i < m_UnitCards.Count; i++)
            {
                UnitCard card = m_UnitCards[i];
                card.UpdateContext();
            }
        }

        public void Compare(UnitInfo unitInfo)
        {
            if (unitInfo == null)
            {
                return;
            }

            for (int i = 0; i < m_UnitCards.Count; i++)
            {
                UnitCard card = m_UnitCards[i];
                if (!card.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // The card of the unit being compared against is cleared rather than compared with
                // itself.
                if(card.UnitInfo == unitInfo)
                {
                    card.ClearCompare();
                    continue;
                }
                // Every other visible card shows its differences from unitInfo in the up and down
                // colours.
                card.Compare(unitInfo,m_UpColor,m_DownColor);
            }
        }

        /// <summary>
        /// Chooses which panel and term ShowWarning displays.
        /// </summary>
        internal enum DeployWarning{
            NONE = 0,
            CP_LOW,
            LEVEL_UP,
            NO_UNITS,
            ONLY_AUTOS,
            CP_HIGH,
        }
        public void ClearCompare()
        {
            for (int i = 0; i < m_UnitCards.Count; i++)
            {
                UnitCard card = m_UnitCards[i];
                if (!card.gameObject.activeInHierarchy)
                {
                    continue;
                }
                card.ClearCompare();
            }
        }

        public void OnDeselectUnit(int currentCP, int id)
        {
            UpdateCPDisplay(currentCP);
            m_GridButtons[id].Empty();
        }

        public void UpdateGrid(int currentCP, int id, UnitInfo unitInfo)
        {
            UpdateCPDisplay(currentCP);
            // A null unit empties the slot. Show would also empty it when the unit has no data.
            if (unitInfo != null)
            {
                m_GridButtons[id].Show(unitInfo);
            }
            else
            {
                m_GridButtons[id].Empty();
            }
        }
        public void SetEmpty(DeployGridButton b)
        {
            // Unity's null check, so a missing or destroyed button is ignored.
            if (b)
            {
                b.Empty();
            }
        }

        public void Restore(GameObject go,UnitInfo info)
        {
            DeployGridButton gridButton = go.GetComponent<DeployGridButton>();
            // Puts the unit back on the button a drag started from, then reselects the
            // controller's current grid, which must be a valid index here.
            gridButton.Show(info);
            int currentSelectionId = m_DeployController.CurrentSelectionId;
            SelectGrid(currentSelectionId);
        }

        /// <summary>
        /// Index i of unitInfos drives grid button i, so the array must be no longer than
        /// m_GridButtons. Filled slots only refresh their level-up badge, while empty or data-less
        /// slots are cleared.
        /// </summary>
        internal void RefreshGridButtons(UnitInfo[] unitInfos)
        {
            for (int i = 0; i < unitInfos.Length; i++)
            {
                if (unitInfos[i] != null && unitInfos[i].m_Data != null)
                {
                    m_GridButtons[i].RefreshNotification(unitInfos[i]);
                }
                else
                {
                    m_GridButtons[i].Empty();
                }
            }
        }

        public void RefreshCard(UnitInfo unitInfo,bool inDeploy)
        {
            // If this is called before Init, the pool does not exist yet and nothing happens.
            if (m_UnitCards == null)
            {
                return;
            }

            for (int i = 0; i < m_UnitCards.Count; i++)
            {
                UnitCard card = m_UnitCards[i];
                // Stops at the first card holding this exact UnitInfo. If no card holds it,
                // nothing changes.
                if (card.UnitInfo == unitInfo)
                {
                    card.LoadData(unitInfo,inDeploy);
                    card.SetRankImage(m_RankStars);
                    break;
                }
            }
        }
    }
}
