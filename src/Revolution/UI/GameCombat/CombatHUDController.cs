/*
 * Drives the combat HUD: menu and turn banners, victory and defeat results, the HP bar and
 * floating feedback popups, and converts world positions into HUD coordinates for them. Setup must
 * run first with the CombatController; it fills the mission labels, initialises the HP bar, binds
 * the slot-saved battle toggle and, if the scene has a UIArrowController, sets it up and
 * initialises its five feedback popups. Button handlers forward to the CombatController, most of
 * them only while IsTurnEnabled holds. FixedUpdate keeps the aspect proportion that
 * AdjustPositionToResolution uses for each popup and HP bar position.
 */
using System;
using System.Collections;
using System.Text;

using DarkTonic.MasterAudio;


using I2.Loc;

using Revolution.Game;
using Revolution.Game.Data;
using Revolution.Game.GameMenu;
using Revolution.Game.Info;
using Revolution.Game.SaveSystem;
using Revolution.Game.UI;
using Revolution.Game.Unit;


using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameCombat
{
    public class CombatHUDController : MonoBehaviour
    {
        [Header("Componets references")]
        public Animator m_Animator;
        public CombatStartUI m_BattleStart;
        public GameObject m_TurnStart;
        public Localize m_TurnStartTitle;
        public Button m_EndTurnButton;

        [Header("Menu Reference")]
        public GameObject m_PassTurnGORef;
        public GameObject m_MenuGORef;
        public InfoButton m_InfoButtonReference;

        [Header("Controllers references")]
        [SerializeField]
        private CombatResultController m_ResultController;
        [SerializeField]
        private CombatMenuController m_MenuController;
        [SerializeField]
        private UITurnControl m_TurnControl;
        
        [Header("Combat UI")]
        [SerializeField]
        internal CombatHpBar m_CombatHpBar;
        [SerializeField]
        internal Button m_ButtonFastenTurn;
        [SerializeField]
        internal Toggle m_ToggleBattleActivation;

        /// <summary>
        /// Width divided by height, and the ratio of GameRules.ASPECT_RATIO to it; both stay 0
        /// until the first FixedUpdate sets them.
        /// </summary>
        internal float m_ScreenRes { get; private set; }
        internal float m_ScreenProportion { get; private set; }

        private Camera m_MainCamera;
        internal CombatController m_CombatController;
        private UIArrowController m_UIArrowController;

        /// <summary>
        /// Popup text formats: a value of "25" becomes "-25", "+25" or "+25 XP".
        /// </summary>
        private const string m_MinusHP = "-{0}";
        private const string m_PlusHP = "+{0}";
        private const string m_PlusXP = "+{0} XP";

        /// <summary>
        /// Hashed once per instance so ShowMenu and HideMenu set the triggers by id instead of
        /// hashing the name on each call.
        /// </summary>
        private int m_MenuInHash = Animator.StringToHash("MenuIn");
        private int m_MenuOutHash = Animator.StringToHash("MenuOut");

        /// <summary>
        /// Invoked just before the matching animator trigger is set, and only when a listener is
        /// attached.
        /// </summary>
        public Action OnMenuIn;
        public Action OnMenuOut;

        public UITurnControl TurnControl { get { return m_TurnControl; } }

        public UISFXTrigger m_sfxTrigger;

        private BattleActive m_BattleActive;

        public void Setup(CombatController controller)
        {
            m_CombatController = controller;
            m_MenuController.UpdateMissionInfo(m_CombatController.Mission.m_Data);

            // Replaces any Inspector-assigned Animator with the one on this object.
            m_Animator = GetComponent<Animator>();
            m_CombatHpBar.Init(this);

            // With slot data loaded this returns the object stored under "battle_active", creating
            // and storing a BattleActive with m_Active true when the key is absent; with no slot
            // loaded it returns an unstored default, so the toggle starts on.
            m_BattleActive = GameManager.Instance.SaveManager.BindSlotData<BattleActive>("battle_active");
            m_ToggleBattleActivation.isOn = m_BattleActive.m_Active;

            // Feedback popups are only initialised when an arrow controller exists; ShowFeedback
            // and the GiveArrow methods check the same reference before using it.
            m_UIArrowController = FindObjectOfType<UIArrowController>();
            if (m_UIArrowController)
            {
                m_UIArrowController.Setup(this);
                InitializeFeedbacks();
            }
        }

        public void RegisterMessages()
        {
            m_ResultController.RegisterMessages();
            m_InfoButtonReference.RegisterMessages(this);
        }
                
        public void UnregisterMessages()
        {
            m_ResultController.UnregisterMessages();
            m_InfoButtonReference.UnregisterMessages();
        }
        
        public void ShowEncyclopedia()
        {
            GameManager.Instance.EncyclopediaManager.Show();
        }
        
        private void FixedUpdate()
        {
            // Recomputed each physics tick so a window resize reaches the next position
            // conversion; for 1920x1080, m_ScreenRes is about 1.778.
            m_ScreenRes = (float)Screen.width / (float)Screen.height;
            m_ScreenProportion = GameRules.ASPECT_RATIO / m_ScreenRes;
        }

        /// <summary>
        /// Projects a world point to screen pixels, divides by the screen size to get 0..1
        /// fractions, then scales them to GameRules.DEFAULT_SCREEN, with y also scaled by
        /// m_ScreenProportion. For example, a point at pixel (960, 540) on a 1920x1080 screen gives
        /// (0.5, 0.5), so x becomes half of DEFAULT_SCREEN.x. The Vector3 is returned as a Vector2,
        /// so the depth from the projection is dropped.
        /// </summary>
        internal Vector2 AdjustPositionToResolution(Vector3 position)
        {
            // Camera.main is looked up only while no camera is cached; SetCamera refreshes the
            // cache directly.
            if (m_MainCamera == null)
                m_MainCamera = Camera.main;

            if (m_MainCamera)
            {
                Vector3 screenPos = m_MainCamera.WorldToScreenPoint(position);
                Vector2 adjustedPixelPos = new Vector2(screenPos.x / Screen.width, 
                                                       screenPos.y / Screen.height);

                screenPos.x = adjustedPixelPos.x * GameRules.DEFAULT_SCREEN.x;
                screenPos.y = adjustedPixelPos.y * GameRules.DEFAULT_SCREEN.y * m_ScreenProportion;

                return screenPos;
            }
            // With no main camera, popups and the HP bar go to the anchor origin.
            return Vector2.zero;
        }

        public void ShowMenu()
        {
            if (OnMenuIn != null)
            {
                OnMenuIn();
            }

            m_Animator.SetTrigger(m_MenuInHash);
        }

        public void HideMenu()
        {
            if (OnMenuOut != null)
            {
                OnMenuOut();
            }

            m_Animator.SetTrigger(m_MenuOutHash);
        }

        public void BtnSelectNextUnit()
        {
            if (m_CombatController.IsTurnEnabled)
            {
                m_CombatController.PlayerSelectNextUnit();
            }
        }

        public void BtWin()
        {
            m_CombatController.BtWin();
        }

        public void BtEndTurn()
        {
            if (m_CombatController.IsTurnEnabled)
            {
                m_CombatController.ForceEndTurn();
                m_PassTurnGORef.SetActive(false);
            }
        }

        public void BtFastenTurn()
        {
            // Unlike the other turn buttons, this one acts only while the turn is not enabled, and
            // it turns its own button off; nothing in this class turns it back on.
            if (!m_CombatController.IsTurnEnabled)
            {
                this.m_ButtonFastenTurn.interactable = false;
                m_CombatController.FastenTurn();
            }
        }

        public void BtMissionSkipped()
        {
            m_CombatController.ExitToMap(true);
        }

        public void BtMissionOver()
        {
            m_CombatController.OnMissionOver();
        }

        public void ShowBattleStart()
        {
            m_BattleStart.gameObject.SetActive(true);
            m_BattleStart.Show(m_CombatController.Mission.m_Data);
            m_Animator.SetTrigger("Battle");
            m_sfxTrigger.TriggerOpenTurnFlag();
        }

        public void HideUIMenuAndPassTurnButton()
        {
            // Coroutines cannot start on an inactive GameObject, so on an inactive HUD the menu
            // and pass-turn button are left unchanged.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(HideUIMenuAndPassTurnButtonRoutine());
            }
        }
        
        private IEnumerator HideUIMenuAndPassTurnButtonRoutine()
        {
            // The menu hides one frame later and the pass-turn button a frame after that, so both
            // hides happen after the caller returns.
            yield return null;
            m_MenuGORef.SetActive(false);
            yield return null;
            m_PassTurnGORef.SetActive(false);
        }

        public void ShowUIMenuAndPassTurnButton()
        {
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(ShowUIMenuAndPassTurnButtonRoutine());
            }
        }

        private IEnumerator ShowUIMenuAndPassTurnButtonRoutine()
        {

            // Both objects are shown at once on the coroutine's first step; the yield only ends
            // it.
            m_MenuGORef.SetActive(true);
            m_PassTurnGORef.SetActive(true);
            yield return null;
        }

        public void SetCamera()
        {
            m_MainCamera = Camera.main;
        }

        public void ShowVictory(MissionInfo missionInfo, PlayerInfo playerInfo, bool report = true)
        {
            MasterAudio.PlaySound("stinger_victory");

            // The hide is deferred by at least a frame while ShowResult runs at once, so the
            // result opens before the menu disappears.
            HideUIMenuAndPassTurnButton();
            m_ResultController.ShowResult(missionInfo, playerInfo, report);
        }

        internal void ShowDefeat(MissionInfo missionInfo)
        {
            MasterAudio.PlaySound("stinger_defeat");

            HideUIMenuAndPassTurnButton();
            // Defeat passes no player info and always reports.
            m_ResultController.ShowResult(missionInfo, null, true);
        }

        public void HideBattleStart()
        {
            m_BattleStart.gameObject.SetActive(false);
        }

        public void ShowTurnStart(Alignment alignment)
        {
            m_TurnStart.gameObject.SetActive(true);
            m_sfxTrigger.TriggerOpenTurnFlag();
            // Only ALLY gets the player banner; any other alignment shows the enemy banner.
            if (alignment == Alignment.ALLY)
            {
                m_TurnStartTitle.SetTerm("Combat/turn_banner_player");
            }
            else
            {
                m_TurnStartTitle.SetTerm("Combat/turn_banner_enemy");
            }
            m_Animator.SetTrigger("Turn");
        }

        public void HideTurnStart()
        {
            m_TurnStart.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each popup gets this HUD to convert positions; this must run before any PlayAtPosition,
        /// because CombatFeedback.Init caches the components the popups use.
        /// </summary>
        private void InitializeFeedbacks()
        {
            m_UIArrowController.m_DamageFeedback.Init(this);
            m_UIArrowController.m_XpFeedback.Init(this);
            m_UIArrowController.m_RepairFeedback.Init(this);
            m_UIArrowController.m_HealFeedback.Init(this);
            m_UIArrowController.m_CriticalFeedback.Init(this);
        }

        public void ShowFeedback(UIFeedbackType type, string value, InteractionData interactionData)
        {
            // Without a UIArrowController in the scene there is nothing to show the feedback on.
            if (!m_UIArrowController)
                return;

            // A new builder on each call; the chosen popup takes its text from it.
            StringBuilder characterKey = new StringBuilder();
            // DAMAGE, HEAL, REPAIR and CRITICAL follow the receiver; XP, COUNTER and
            // CRITICAL_COUNTER follow the performer. COUNTER reuses the damage popup and
            // CRITICAL_COUNTER the critical one. When the unit a case needs is null, nothing is
            // shown.
            switch (type)
            {
                case UIFeedbackType.DAMAGE:
                    if (null != interactionData.m_Receiver)
                    {
                        // A value of "0" shows the localized miss text and another integer shows
                        // "-N"; a value that is not an integer leaves the builder empty, and the
                        // popup still plays with no text.
                        TrySetMissValue(value, characterKey);
                        m_UIArrowController.m_DamageFeedback.PlayAtPosition(characterKey, interactionData.m_Receiver.transform);
                    }
                    break;
                case UIFeedbackType.XP:
                    if (null != interactionData.m_Performer)
                    {
                        m_UIArrowController.m_XpFeedback.PlayAtPosition(characterKey.AppendFormat(m_PlusXP, value), interactionData.m_Performer.transform);
                    }
                    break;
                case UIFeedbackType.HEAL:
                    if (null != interactionData.m_Receiver)
                    {
                        m_UIArrowController.m_HealFeedback.PlayAtPosition(characterKey.AppendFormat(m_PlusHP, value), interactionData.m_Receiver.transform);
                    }
                    break;
                case UIFeedbackType.REPAIR:
                    if (null != interactionData.m_Receiver)
                    {
                        m_UIArrowController.m_RepairFeedback.PlayAtPosition(characterKey.AppendFormat(m_PlusHP, value), interactionData.m_Receiver.transform);
                    }
                    break;
                case UIFeedbackType.COUNTER:
                    if (null != interactionData.m_Performer)
                    {
                        m_UIArrowController.m_DamageFeedback.PlayAtPosition(characterKey.AppendFormat(m_MinusHP, value), interactionData.m_Performer.transform);
                    }
                    break;
                case UIFeedbackType.CRITICAL:
                    if (null != interactionData.m_Receiver)
                    {
                        m_UIArrowController.m_CriticalFeedback.PlayAtPosition(characterKey.AppendFormat(m_MinusHP, value), interactionData.m_Receiver.transform);
                    }
                    break;
                case UIFeedbackType.CRITICAL_COUNTER:
                    if (null != interactionData.m_Performer)
                    {
                        m_UIArrowController.m_CriticalFeedback.PlayAtPosition(characterKey.AppendFormat(m_MinusHP, value), interactionData.m_Performer.transform);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Static, so it writes only into the builder it is given and reads no HUD state.
        /// </summary>
        private static void TrySetMissValue(string value, StringBuilder characterKey)
        {
            int damageNumber;
            if (int.TryParse(value, out damageNumber))
            {
                if (damageNumber == 0)
                {
                    characterKey.Append(LocalizationManager.GetTermTranslation("GeneralUI/txt_miss"));
                }
                else
                {
                    characterKey.AppendFormat(m_MinusHP, value);
                }
            }
        }

        #region HP BAR
        public void ShowHpBar(ShowHpBarEvent showHpBarEvent)
        {
            m_CombatHpBar.Show(showHpBarEvent);
        }
        #endregion

        public void GiveArrowToAuto(AutoController autoController)
        {
            if (m_UIArrowController)
                m_UIArrowController.GiveArrowToAuto(autoController);
        }

        public void GiveArrowToTarget(UnitController unitController)
        {
            if (m_UIArrowController)
                m_UIArrowController.GiveArrowToTarget(unitController);
        }
        
        /// <summary>
        /// Default true, so a slot that has no "battle_active" entry starts with the toggle on.
        /// </summary>
        [Serializable]
        private class BattleActive
        {
            /// <summary> State of the battle activation toggle. </summary>
            public bool m_Active;

            public BattleActive()
            {
                m_Active = true;
            }
        }
    }
}
