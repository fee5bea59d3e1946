/*
 * Drives a unit card on the deploy screen. It picks a state from the unit's level-up status, its
 * deploy membership, the current selection and the available CP, then sets the matching button
 * context and slides the card up or back to rest. The card flips between two sides with DOTween
 * rotations. Flipping to the back lists the talents a pending level-up can unlock in the skill
 * holders. Flipping to the front acquires the selected talent, animates the stat gain and reloads
 * the card through LoadData.
 */
using TortaRia.Core;
using TortaRia.Core.Messaging;
using DG.Tweening;
using DG.Tweening.Core;
using Revolution.Game;
using Revolution.Game.GameMenu;
using Revolution.Game.Unit;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class UnitCard : UnitDetails
    {
        /// <summary>
        /// Card states, each mapped one-to-one to a button context in SetState.
        /// </summary>
        internal enum State
        {
            DEPLOYED,
            SELECTED,
            NORMAL,
            LEVEL_UP,
            BLOCKED
        }
        /// <summary>
        /// Supplies the current selection, the available CP and deploy membership; UpdateContext
        /// and AcquireTalent read it, so it must be set before those run.
        /// </summary>
        [HideInInspector]
        public DeployController m_DeployController = null;
        [SerializeField]private ButtonContext m_ButtonContext = null;
        [SerializeField] Button m_LevelUpButton = null;
        [SerializeField] public GameObject m_IsNewStamp = null;
        [SerializeField] UnitSkillHolder[] m_SkillHolders = null;
        [HideInInspector]
        public DeployUI m_DeployUI = null;

        [Header("Card sides")]
        [SerializeField] GameObject m_FrontSide = null;
        [SerializeField]GameObject m_BackSide = null;

        [Header("Switch Unit Values")]
        [SerializeField] GameObject m_SwitchHP = null;
        [SerializeField] GameObject m_SwitchAttack = null;
        [SerializeField] GameObject m_SwitchDefense = null;
        [SerializeField] GameObject m_SwitchRange = null;
        [SerializeField] GameObject m_SwitchCritical = null;
        [SerializeField] GameObject m_SwitchMoviment = null;

        [Header("Card FX")]
        public GameObject m_CardNewFX = null;
        /// <summary>
        /// Local Y of the visible side when the card is at rest; NORMAL and BLOCKED cards tween
        /// here.
        /// </summary>
        [SerializeField] private float m_YLocalPositionDefault = 0.0f;
        public Image m_XPFill = null;

        [Header("Card Positions")]
        [SerializeField] float m_YLocalPositionUp = 12f;
        /// <summary>
        /// Last state passed to SetState.
        /// </summary>
        State m_CurrentState;
        public UISFXTrigger m_sfxtrigger = null;
        public override void Init()
        {
            base.Init();
            m_ButtonContext.Init(m_DeployController, m_DeployUI,this);
            EnableSwitchValues(false);
        }

        UnitInfo lastInfo = null;
        /// <summary>
        /// Shows the switch indicators before the base comparison, then refreshes the button
        /// context. An empty card keeps whatever context it had.
        /// </summary>
        public override void Compare(UnitInfo other, Color upColor, Color downColor)
        {
            EnableSwitchValues(true);
            base.Compare(other, upColor, downColor);
            if (UnitInfo == null) return;
            UpdateContext();

        }
        /// <summary>
        /// Set only by LoadData; true sends UpdateContext into the SELECTED/DEPLOYED branch.
        /// </summary>
        bool m_InDeploy = false;
        /// <summary>
        /// Precedence is LEVEL_UP, then SELECTED/DEPLOYED for units in deploy, then BLOCKED, then
        /// NORMAL. A deployed unit with a pending level-up therefore shows LEVEL_UP and is not
        /// raised.
        /// </summary>
        public void UpdateContext() {
            if (UnitInfo.HasLevelUp()) SetState(State.LEVEL_UP);
            else if (m_InDeploy)
            {
                UnitInfo selectedUnit =  m_DeployController.GetCurrentSelectedUnit();
                // Compares references, so the card counts as selected only when the controller
                // holds this exact UnitInfo object.
                if(selectedUnit != null && selectedUnit == UnitInfo) SetState(State.SELECTED);
                else SetState(State.DEPLOYED);
                // The early return skips MoveCardDefaultPosition and its ClearSelected, so a
                // raised card keeps its button selection.
                MoveCardUp();
                return;
            }
            else if (m_DeployController.CurrentCP < UnitInfo.CurrentStatus.m_CP) SetState(State.BLOCKED);
            else  SetState(State.NORMAL);

            MoveCardDefaultPosition();
        }

        private void MoveCardUp()
        {
            var card = m_FrontSide.activeInHierarchy ? m_FrontSide : m_BackSide;
            // Whichever side is active moves. OnKill snaps Y to the target, so the card still
            // lands on the target if the tween is killed mid-move.
            card.transform.DOLocalMoveY(m_YLocalPositionUp, 0.05f).SetEase(Ease.OutCirc).OnKill(delegate
            {
                card.transform.localPosition = new Vector3(card.transform.localPosition.x, m_YLocalPositionUp, card.transform.localPosition.z);
            });
        }

        private void MoveCardDefaultPosition()
        {
            var card = m_FrontSide.activeInHierarchy ? m_FrontSide : m_BackSide;
            card.transform.DOLocalMoveY(m_YLocalPositionDefault, 0.05f).SetEase(Ease.OutCirc).OnKill(delegate
            {
                card.transform.localPosition = new Vector3(card.transform.localPosition.x, m_YLocalPositionDefault, card.transform.localPosition.z);
            });
            // Resting cards drop any selection on their button context; raised cards skip this
            // step.
            m_ButtonContext.ClearSelected();
        }

        public void EnableSwitchValues(bool value) {
            m_SwitchHP.SetActive(value);
            m_SwitchAttack.SetActive(value);
            m_SwitchDefense.SetActive(value);
            m_SwitchRange.SetActive(value);
            m_SwitchCritical.SetActive(value);
            m_SwitchMoviment.SetActive(value);

        }
        /// <summary>
        /// Records the state and switches the button context. Any value outside the listed cases
        /// changes nothing.
        /// </summary>
        void SetState(State cardState)
        {
            m_CurrentState = cardState;
            switch (cardState)
            {
                case State.NORMAL:
                   m_ButtonContext.SetRecruitContext();
                    break;

                case State.SELECTED:
                    m_ButtonContext.SetSelectedContext();
                    break;

                case State.BLOCKED:
                    m_ButtonContext.SetBlockedContext();
                    break;

                case State.LEVEL_UP:
                    m_ButtonContext.SetLevelUpState();
                    break;

                case State.DEPLOYED:
                    m_ButtonContext.SetRemoveContext();
                    break;
               
                default:
                    break;
            }
        }
      
        /// <summary>
        /// Resets the card for a unit. The card ends front side up, unrotated, with every skill
        /// holder hidden, and its state is recomputed from isInDeploy.
        /// </summary>
        public void LoadData(UnitInfo info, bool isInDeploy)
        {
            base.LoadData(info,CardType.Deploy);
            var skillCount = info.m_TalentsSet.Count;
            // Holders stay hidden until ShowBack fills them through ActiveSkill.
            for (int i = 0; i < m_SkillHolders.Length; i++) m_SkillHolders[i].gameObject.SetActive(false);

            m_IsNewStamp.SetActive(info.m_IsNew);
            // Must be stored before UpdateContext, which branches on it.
            m_InDeploy = isInDeploy;
            UpdateContext();
            FillXP(info);
            m_CardNewFX.gameObject.SetActive(false);
            // Clears any rotation left by an interrupted flip before the front side is shown.
            m_BackSide.transform.localRotation = Quaternion.identity;
            m_FrontSide.transform.localRotation = Quaternion.identity;
            m_BackSide.SetActive(false);
            m_FrontSide.SetActive(true);
            m_LevelUpButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Example: 30 XP toward a 120 XP threshold gives a fill of 0.25.
        /// </summary>
        private void FillXP(UnitInfo info) {
            var currentXP = info.m_CurrentXp;
            var levelUP = GameRules.XpToLevelUp(info);
            m_XPFill.fillAmount = (float)currentXP /(float) levelUP;
        }

        /// <summary>
        /// The new-unit effect and level-up sound play only on the first view. Clearing m_IsNew
        /// here keeps later calls on the else branch, which just hides the effect.
        /// </summary>
        public void SetAsView() {
            if (UnitInfo.m_IsNew)
            {
                UnitInfo.m_IsNew = false;
                m_IsNewStamp.gameObject.SetActive(false);
                m_CardNewFX.gameObject.SetActive(true);
                m_sfxtrigger.TriggerLevelUp();
            }
            else
              m_CardNewFX.gameObject.SetActive(false);
        }
        Sequence m_ShowFrontTween;
        Sequence m_ShowBackTween;
        public void ShowFront() {

            // After the flip reaches the front, AcquireTalent applies the talent selected on the
            // back side.
            BackAnim(AcquireTalent);
           
        }        
        /// <summary>
        /// Flips from the back side to the front and runs the callback once the front side is
        /// active.
        /// </summary>
        void BackAnim(Action callback)
        {

            // A call made while this flip's sequence is still playing is ignored.
            if (m_ShowFrontTween == null || !m_ShowFrontTween.IsPlaying())
            {
                m_sfxtrigger.TriggerCloseDialog();

                m_ShowFrontTween = DOTween.Sequence();
                m_BackSide.transform.localRotation = Quaternion.identity;
                // First half: the back side turns 85° in 0.3s. The side swap happens at the point
                // where the card is nearly edge-on.
                m_ShowFrontTween.Join(m_BackSide.transform.DOLocalRotate(new Vector3(0, 85, 0), 0.3f, RotateMode.LocalAxisAdd).SetEase(Ease.InCirc).OnComplete(
               () =>
               {
                   m_BackSide.transform.localRotation = Quaternion.identity;
                   m_BackSide.SetActive(false);
                   m_FrontSide.SetActive(true);
                   // The front side starts at 85° and turns −85°, so it ends facing the viewer.
                   // The sequence holds only the first half, so this second tween runs outside it.
                   m_FrontSide.transform.localRotation = Quaternion.Euler(0, 85, 0);
                   m_FrontSide.transform.DOLocalRotate(new Vector3(0, -85, 0), 0.3f, RotateMode.LocalAxisAdd).SetEase(Ease.OutCirc);
                   if (callback != null) callback();
               }));
                // Both completion and kill clear the field, so the guard above lets the next flip
                // start.
                m_ShowFrontTween.OnComplete(() => m_ShowFrontTween = null);
                m_ShowFrontTween.OnKill(() => m_ShowFrontTween = null);
            }
        }
        public void Back()
        {
            // Same flip as ShowFront, but no talent is acquired.
            BackAnim(null);  
        }

        /// <summary>
        /// Acquires the talent of the first selected holder, then returns. Nothing happens if no
        /// holder is selected. The level-up stamp is hidden, and a "RefreshCurrentUnit" event goes
        /// out on the "UI" channel.
        /// </summary>
        private void AcquireTalent()
        {
            for (int i = 0; i < m_SkillHolders.Length; i++)
            {
                if (m_SkillHolders[i].Selected)
                {
                    Image slider= null;
                    m_SkillHolders[i].SetSelected(false);
                    this.m_LevelUpStamp.SetActive(false);
                    var skill = m_SkillHolders[i];
                    // TalentID is the index into m_TalentsSet that ActiveSkill gave the holder,
                    // not the holder's own index.
                    UnitInfo.AquireTalent(skill.TalentID);
                    Singleton<MessagingManager>.Instance.DispatchEvent("UI", "RefreshCurrentUnit");
                    var talent = UnitInfo.m_TalentsSet[skill.TalentID];
                    var status = talent.m_Data.m_Modifiers;
                    float value, currentValue;
                    // Only one stat is animated: the first positive modifier in the order GetField
                    // checks.
                    var statusField = GetField(status, out value, out currentValue, out slider);
                    var totalValue = value + currentValue;
                    // Counts the stat text up over 0.5s and then reloads the whole card. The
                    // reload resets sides and holders and recomputes the deploy state.
                    // A talent that raises none of the shown stats has no text to count up; the
                    // card is still reloaded.
                    DOTween.To(x => { if (statusField) statusField.text = x.ToString("00"); }, currentValue, totalValue, 0.5f).SetEase(Ease.InCirc).OnComplete(() =>
                    {
                        var isInDeploy = m_DeployController.IsInDeploy(this.UnitInfo);
                        LoadData(this.UnitInfo,isInDeploy);
                    });
                    // If a stat was chosen, its slider fills from 0 to 1 in 0.5s, then fades out
                    // over 0.8s and is hidden.
                    if (slider)
                    {
                        slider.gameObject.SetActive(true);
                        DOTween.To(x => slider.fillAmount = x, 0, 1,0.5f).SetEase(Ease.InCirc).OnComplete(() =>
                        {
                            slider.DOFade(0,0.8f).SetEase(Ease.OutCirc).OnComplete(() => slider.gameObject.SetActive(false));
                        });
                    }
                    // Stops after the first selected holder, so one call acquires at most one
                    // talent.
                    return;
                }
            }
            
        }
        /// <summary>
        /// Finds the first stat with a positive modifier, checked in the order attack, defense, HP,
        /// luck, move, reach. Example: defense +2 and HP +5 selects defense only. The outputs give
        /// that modifier, the unit's current value for the stat, and the stat's slider.
        /// </summary>
        public TextMeshProUGUI GetField(StatusSet status, out float value, out float currentValue, out Image slider)
        {
            value = 0;
            currentValue = 0f;
            slider = null;

            if (status.m_Attack > 0)
            {
                value = status.m_Attack;
                currentValue = UnitInfo.CurrentStatus.m_Attack;
                slider = m_AttackSlider;
                return m_AttackText;
            }

            if (status.m_Defense > 0)
            {
                value = status.m_Defense;
                currentValue = UnitInfo.CurrentStatus.m_Defense;
                slider = m_DefenseSlider;
                return m_DefenseText;
            }
            if (status.m_Hp > 0)
            {
                value = status.m_Hp;
                currentValue = UnitInfo.CurrentStatus.m_Hp;
                slider = m_HPSlider;
                return m_HPText;
            }
            if (status.m_Luck > 0)
            {
                value = status.m_Luck;
                currentValue = UnitInfo.CurrentStatus.m_Luck;
                slider = m_LuckSlider;
                return m_LuckText;
            }
            if (status.m_Move > 0)
            {
                value = status.m_Move;
                currentValue = UnitInfo.CurrentStatus.m_Move;
                slider = m_MoveSlider;
                return m_MoveText;
            }
            if (status.m_Reach > 0)
            {
                value = status.m_Reach;
                currentValue = UnitInfo.CurrentStatus.m_Reach;
                slider = m_ReachSlider;
                return m_ReachText;
            }
            // No positive modifier: both values stay 0, slider stays null, and the caller has no
            // text to animate.
            return null;
        }
            
        /// <summary>
        /// Mirror of BackAnim from front to back. It has its own sequence field and guard, so it
        /// does not block a front flip.
        /// </summary>
        public void ShowBack()
        {

            if (m_ShowBackTween == null || !m_ShowBackTween.IsPlaying())
            {
                m_sfxtrigger.TriggerCloseDialog();

                m_ShowBackTween = DOTween.Sequence();
                m_FrontSide.transform.localRotation = Quaternion.identity;

                m_ShowBackTween.Join(m_FrontSide.transform.DOLocalRotate(new Vector3(0, 85, 0), 0.3f, RotateMode.LocalAxisAdd).SetEase(Ease.InCirc).OnComplete(
                   () =>
                   {
                       m_FrontSide.transform.localRotation = Quaternion.identity;
                       m_FrontSide.SetActive(false);
                       m_BackSide.SetActive(true);
                       m_BackSide.transform.localRotation = Quaternion.Euler(0, 85, 0);
                       m_BackSide.transform.DOLocalRotate(new Vector3(0, -85, 0), 0.3f, RotateMode.LocalAxisAdd).SetEase(Ease.OutCirc);
                       // Runs once the back side is active, filling the holders with the talents
                       // the player can choose.
                       ActiveSkill();
                   }));
                m_ShowBackTween.OnKill(() => m_ShowBackTween = null);
                m_ShowBackTween.OnComplete(() => m_ShowBackTween = null);

            }
        }       
        /// <summary>
        /// id is a holder index, as given by ActiveSkill. All holders are cleared first, so only
        /// one is selected; selecting shows the level-up button that confirms the choice.
        /// </summary>
        public void SelectSkill(int id) {
            for (int i = 0; i < m_SkillHolders.Length; i++)
            {
                m_SkillHolders[i].SetSelected(false);
            }

            m_LevelUpButton.gameObject.SetActive(true);
            m_SkillHolders[id].SetSelected(true);
        }
         /// <summary>
         /// Hides the level-up button until SelectSkill picks a holder. When a level-up is pending,
         /// available talents fill consecutive holders. Example: with talents 1 and 3 available,
         /// holder 0 gets talent 1 and holder 1 gets talent 3.
         /// </summary>
         void ActiveSkill() {
            m_LevelUpButton.gameObject.SetActive(false);
            var hasLevelUP = UnitInfo.HasLevelUp();

            if (hasLevelUP)
            {
                int count = 0;
                for (int i = 0; i < UnitInfo.m_TalentsSet.Count; i++)
                {
                    // Extra available talents are dropped once every holder is filled.
                    if (count >= m_SkillHolders.Length) break;
                    var talent = UnitInfo.m_TalentsSet[i];
                    if (talent.m_Available)
                    {
                        m_SkillHolders[count].gameObject.SetActive(true);
                        m_SkillHolders[count].Load(talent);
                        m_SkillHolders[count].SetCard(this);
                        // Skill ID is the holder index, which SelectSkill uses.
                        m_SkillHolders[count].SetSkillID(count);
                        // Talent ID is the index in m_TalentsSet, which AcquireTalent passes to
                        // AquireTalent.
                        m_SkillHolders[count].SetTalentID(i);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses Compare: hides the switch indicators and then restores the normal button
        /// context. As in Compare, a card with no unit loaded keeps its button context.
        /// </summary>
        public override void ClearCompare() {
            EnableSwitchValues(false);
            base.ClearCompare();
            if (UnitInfo == null) return;
            UpdateContext();
        }
    }
}
