/*
 * Shows a full detail view of a unit: XP, default and basic skills, skill groups locked by level,
 * level-up highlights, and the unit's animation or sprite. Acquiring a talent takes two steps: the
 * first AquireSkill call previews its stat bonuses, and a second call with the same id acquires
 * it. Between the two calls, m_CheckingSkillID holds the previewed id, and Exit reads it to decide
 * whether to back out of the preview or close the view. Animator triggers drive the visible
 * transitions.
 */
using TortaRia.Core;
using TortaRia.Core.Messaging;
using Revolution.Game;
using Revolution.Game.Back;
using Revolution.Game.Unit;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class UnitCardExpanded : UnitDetails
    {
        [SerializeField] Animator m_Animator = null;

        [SerializeField] protected Image m_UnitSprite=null;
        [SerializeField] protected Image m_ExperienceBar = null;
        
        [SerializeField] protected GameObject m_BonusHP = null;
        [SerializeField] protected GameObject m_BonusAttack = null;
        [SerializeField] protected GameObject m_BonusDefense = null;
        [SerializeField] protected GameObject m_BonusRange = null;
        [SerializeField] protected GameObject m_BonusCritical = null;
        [SerializeField] protected GameObject m_BonusMoviment = null;
        [SerializeField] DeploySkillPopUp m_DeploySkillPopUp = null;

        [SerializeField] protected TextMeshProUGUI m_ExperiencePoints = null;

        [SerializeField] UnitLongSkillHolder m_DefaultSkill = null;
        [SerializeField] UnitSkillHolder[] m_BasicSkills = null;

        [SerializeField] protected CanvasGroup[] m_CanvasGroups = null;
        [SerializeField] GameObject[] m_LevelUpHighlight = null;

        [SerializeField] BackButton m_Back = null;
        /// <summary>
        /// Talent index being previewed; null when no preview is pending. ClearBonus resets it.
        /// </summary>
        protected int? m_CheckingSkillID = null;
        /// <summary>
        /// Set when Exit backs out of a preview, so a later Exit also sends "ClosePopUp" before
        /// closing.
        /// </summary>
        private bool m_ExitPopUpOpen = false;
        private const string m_SplitText = "{0} / {1}";
        private const string m_Minus = "-";

        /// <summary>
        /// Parents the card under the given transform and stretches it to fill that rect, with unit
        /// scale and zero offsets.
        /// </summary>
        public void SetPrefab(Transform parent)
        {

            RectTransform transform = gameObject.GetComponent<RectTransform>();
            transform.SetParent(parent);
            transform.localScale = Vector3.one;
            transform.anchorMin = Vector2.zero;
            transform.anchorMax = Vector2.one;
            transform.offsetMin = Vector2.zero;
            transform.offsetMax = Vector2.zero;
            transform.localPosition = Vector3.zero;
            transform.anchoredPosition = Vector3.zero;
        }

        public override void Init() {
            base.Init();
            SetupSkills();
        }
        protected void SetupSkills() {

            Debug.LogWarning("Remove expanded card from scene");
        }
        

        public override void LoadData(UnitInfo unitInfo, CardType type)
        {
            base.LoadData(unitInfo,type);
            ClearBonus();
            // A fresh builder on each call, so text from earlier loads does not pile up.
            var experienceSplit = new System.Text.StringBuilder();
            // At the level cap the XP shows "- / -" with a full bar.
            if (unitInfo.m_CurrentLevel < GameRules.MAX_LEVEL)
            {
                int xpNextLvl = GameRules.XpToLevelUp(unitInfo);
                // Example: 40 XP toward 100 shows "40 / 100" with a fill of 0.4.
                m_ExperiencePoints.text = experienceSplit.AppendFormat(m_SplitText, unitInfo.m_CurrentXp, xpNextLvl).ToString();
                m_ExperienceBar.fillAmount = (float)unitInfo.m_CurrentXp / (float)xpNextLvl;
            }
            else
            {
                m_ExperiencePoints.text = experienceSplit.AppendFormat(m_SplitText, m_Minus, m_Minus).ToString();
                m_ExperienceBar.fillAmount = 1;
            }

            // Talent 0 is the default skill; the basic skills use the talents that follow it.
            m_DefaultSkill.Load(unitInfo.m_TalentsSet[0]);
           
            // Group 0 unlocks at level 2 and group 1 at level 3. A locked group shows at 25% alpha
            // and takes no input.
            SetSkillsGroup(0, unitInfo.m_CurrentLevel >= 2);
            SetSkillsGroup(1, unitInfo.m_CurrentLevel >= 3);
            for (int i = 0; i < m_BasicSkills.Length; i++)
            {
                m_BasicSkills[i].Load(unitInfo.m_TalentsSet[i + 1]);
                // Skill id i+1 equals the talent's index in m_TalentsSet, which AquireSkill and
                // ShowAllBonus index with.
                m_BasicSkills[i].SetSkillID(i+1);
            }

            for (int i = 0; i < m_LevelUpHighlight.Length; i++)
            {
                m_LevelUpHighlight[i].SetActive(false);
            }

            if (UnitInfo.HasLevelUp())
            {
                for (int i = 0; i < UnitInfo.m_TalentsSet.Count; i++)
                {
                    var talent = UnitInfo.m_TalentsSet[i];
                    if (talent.m_Available)
                    {
                        // Highlights are indexed by required level minus one. Example: an
                        // available talent that needs level 3 lights highlight 2.
                        m_LevelUpHighlight[talent.m_Data.m_LevelRequired -1].SetActive(true);
                    }
                }
            }

            // If the unit has an animator controller, it drives the portrait; otherwise the static
            // button sprite is shown.
            if (unitInfo.m_Data.m_AnimatorController)
            {
                var animator = m_UnitSprite.GetComponent<Animator>();
                if (animator)
                {
                    animator.runtimeAnimatorController = unitInfo.m_Data.m_AnimatorController;
                }
            }
            else
            {
                m_UnitSprite.sprite = unitInfo.m_Data.m_ButtonSprite;
            }
        }

        private void SetSkillsGroup(int id,bool enabled)
        {
            // Locked groups are dimmed to a quarter alpha and neither interactable nor blocking
            // raycasts.
            m_CanvasGroups[id].alpha = enabled ? 1 : 0.25f;
            m_CanvasGroups[id].interactable = enabled;
            m_CanvasGroups[id].blocksRaycasts = enabled;
        }


        /// <summary>
        /// Also drops any pending preview, so the next AquireSkill call starts a new preview.
        /// </summary>
        public void ClearBonus() {
            m_CheckingSkillID = null;
            m_BonusHP.SetActive(false);
            m_BonusAttack.SetActive(false);
            m_BonusDefense.SetActive(false);
            m_BonusRange.SetActive(false);
            m_BonusCritical.SetActive(false);
            m_BonusMoviment.SetActive(false);
        }
        public void Exit()
        {
            // With a preview pending, "Exit" backs out of it and flags the popup as open. The view
            // stays shown until Exit is called again.
            if (m_CheckingSkillID != null)
            {
                m_ExitPopUpOpen = true;
                m_Animator.SetTrigger("Exit");
            }
            else {
                if (m_ExitPopUpOpen)
                {
                    ClosePopUp();
                }
                HideExpanded();
            }
            // Always clears the preview, so the next Exit takes the closing branch.
            ClearBonus();
        } 
        /// <summary>
        /// Returns true only when the talent is acquired. A new id, or the first click, shows its
        /// bonuses and returns false.
        /// </summary>
        public bool AquireSkill(int id)
        {

            if (m_CheckingSkillID != null && m_CheckingSkillID.Equals(id))
            {
                // ClearBonus runs before the reload, so LoadData shows the card with no preview
                // pending.
                ClearBonus();
                m_Animator.SetTrigger("Aquire");
                UnitInfo.AquireTalent(id);
                m_DeploySkillPopUp.Set(UnitInfo.m_TalentsSet[id]);
                LoadData(UnitInfo,CardType.Deploy);
                Singleton<MessagingManager>.Instance.DispatchEvent("UI", "RefreshCurrentUnit");
                return true; 
            }
            else {
                m_CheckingSkillID = id;
                ShowAllBonus(id);
            }
            return false; 
        }
        protected void ShowAllBonus(int id)
        {
            var itemStatus = UnitInfo.m_TalentsSet[id].m_Data.m_Modifiers;
            var unitStatus = UnitInfo.GetCurrentStatusWithTalentModifiers();
            ShowBonus(itemStatus.m_Attack, m_BonusAttack, unitStatus.m_Attack, m_AttackText);
            ShowBonus(itemStatus.m_Defense, m_BonusDefense, unitStatus.m_Defense, m_DefenseText);
            ShowBonus(itemStatus.m_Hp, m_BonusHP, unitStatus.m_Hp, m_HPText);
            ShowBonus(itemStatus.m_Move, m_BonusMoviment, unitStatus.m_Move, m_MoveText);            
            ShowBonus(itemStatus.m_Reach, m_BonusRange, unitStatus.m_Reach, m_ReachText);

            // Luck scales by 0.01 and then by 100, so the value shows unchanged, rounded by "0".
            // Example: luck 12 with modifier +5 shows "17".
            if (itemStatus.m_Luck < 1)
            {
                m_BonusCritical.SetActive(false);
                m_LuckText.text = (((unitStatus.m_Luck * 0.01f)) * 100f).ToString("0");
            }
            else {
                m_BonusCritical.SetActive(true);
                m_LuckText.text = (((itemStatus.m_Luck + unitStatus.m_Luck)* 0.01f) * 100f).ToString("0");
            }

        }
        /// <summary>
        /// Modifiers below 1, including fractional ones, count as no bonus. Values are truncated:
        /// 7.9 shows as "7".
        /// </summary>
        void ShowBonus(float value, GameObject indicator, float currentValue, TextMeshProUGUI textMesh)
        {

            if (value < 1)
            {
                indicator.SetActive(false);
                textMesh.text = ((int)(currentValue)).ToString();

            }
            else
            {
                indicator.SetActive(true);
                textMesh.text = ((int)(currentValue + value)).ToString();
            }
        }
        public void ClosePopUp() {
            m_Animator.SetTrigger("ClosePopUp");
        }
        /// <summary>
        /// Opens the view, registers the back button and resets the popup flag from any earlier
        /// visit.
        /// </summary>
        public void Show()
        {
            m_Animator.SetTrigger("Open");
            m_Back.Register();
            m_ExitPopUpOpen = false;
          
        }
        public void HideExpanded()
        {
            m_Animator.SetTrigger("Close");
        }
    }
}
