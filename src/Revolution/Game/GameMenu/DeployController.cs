/*
 * Runs the pre-mission deploy screen: it reads the player save and the mission handed over on the
 * "Data" message channel, groups the phase's available units by role for the tabbed list, and lets
 * the player fill the slots of the current deploy array. Each unit has a CP cost; CurrentCP starts
 * from the phase budget, placing a unit subtracts its cost and removing one refunds it. Every slot
 * edit changes the array returned by m_PlayerInfo.GetCurrentDeploy() in place and then redraws the
 * DeployUI grid and cards. TestDeploy validates the lineup before ConfirmDeploy queues the mission
 * again and switches to combat.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using TortaRia.UI;
using I2.Loc;
using Revolution.Core;
using Revolution.Game.Cinematics;
using Revolution.Game.Info;
using Revolution.Game.Messaging.Event;
using Revolution.Game.Unit;
using Revolution.UI.GameDeploy;
using UnityEngine;

namespace Revolution.Game.GameMenu {
    public class DeployController : GameStateController {
        // Mensagens
        public const string REFRESH_UNIT = "RefreshCurrentUnit";

        // Cores
        public Color m_CardAvailable;
        public Color m_CardRecruited;
        public Color m_CardBlocked;
        public Color m_CardLevelUp;

        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

        public Material m_SelectedMaterial;

        internal DeployUI m_DeployUI;

        // Referências de info
        private PlayerInfo m_PlayerInfo;
        private MissionInfo m_MissionInfo;

        // Armazenamento de viewport
        private Dictionary<string, List<UnitInfo>> m_CurrentArmy;

        // CP Atual
        internal int CurrentCP { get; private set; }

        // Atual posição no scroll
        private int m_CurrentSelectionId;

        public int CurrentSelectionId {
            get { return m_CurrentSelectionId; }
        }

        private bool m_DeployConfirmed;

        private InputHandler m_InputHandler;

        internal override void Init() {
            base.Init();

            // Starting at -1 keeps ScrollToUnit(0) below from returning early, since that method
            // exits when the index is already selected.
            m_CurrentSelectionId = -1;

            // Pega as informações da missão e do player
            GetData();

            // Encontra a interface de informação
            m_DeployUI = FindObjectOfType<DeployUI> ();
            m_DeployUI.Init (this, m_MissionInfo.m_Data.m_ActData.m_DeployBackgroundImage, m_PlayerInfo);

            // Setup needs m_DeployUI, so it runs only after the UI has been initialised.
            Setup ();

            m_DeployUI.ShowUnitList("Soldier");
            ScrollToUnit(0);
        }

        /// <summary>
        /// Empties one slot and refunds its cost to CurrentCP. Units whose m_Data is null were
        /// never charged by AddAt, so they are cleared without a refund. A negative index does
        /// nothing.
        /// </summary>
        public void RemoveAt(int deployIndex) {
            if (deployIndex < 0) {
                return;
            }
            UnitInfo[] cachedDeploy = m_PlayerInfo.GetCurrentDeploy();

            UnitInfo currentUnitInfo = cachedDeploy [deployIndex];
            if (currentUnitInfo != null) {
                if (currentUnitInfo.m_Data != null) {
                    CurrentCP += (int)currentUnitInfo.CurrentStatus.m_CP;
                }
                currentUnitInfo = null;
                cachedDeploy [deployIndex] = null;
            }
        }

        #region Messages
        /// <summary>
        /// Subscribes RefreshUnitInGridDeploy to REFRESH_UNIT on the "UI" channel; GameState calls
        /// this after Init and the matching unregister on Exit.
        /// </summary>
        internal override void RegisterMessages() {
            MessagingManager manager = Singleton<MessagingManager>.Instance;
            manager.RegisterEvent ("UI", REFRESH_UNIT, RefreshUnitInGridDeploy);
        }

        internal override void UnregisterMessages() {
            MessagingManager manager = Singleton<MessagingManager>.Instance;
            manager.UnregisterEvent ("UI", REFRESH_UNIT, RefreshUnitInGridDeploy);
        }
        #endregion

        #region Deploy

        /// <summary>
        /// Returns the unit in the selected slot, or null when no slot is selected (-1) or the slot
        /// is empty.
        /// </summary>
        public UnitInfo GetCurrentSelectedUnit() {
            UnitInfo unitSelected = null;
            if (m_CurrentSelectionId >= 0) {
                UnitInfo[] cachedDeploy = m_PlayerInfo.GetCurrentDeploy();
                unitSelected = cachedDeploy [m_CurrentSelectionId];
            }
            return unitSelected;
        }


        /// <summary>
        /// Binds the player save slot and dequeues the mission placed on "Data" by the previous
        /// state. If the dequeue throws, the error is logged and m_MissionInfo keeps its old value,
        /// which Init then uses.
        /// </summary>
        private void GetData() {
            // Obtém as informações do player
            m_PlayerInfo = (m_GameEntity.m_SaveManager.BindSlotData<PlayerInfo> ("PlayerInfo"));

            // Obtém as informações da missão
            try {
                SimpleBroadcast data = Singleton<MessagingManager>.Instance.DequeueMessage ("Data");
                m_MissionInfo = data.m_Data as MissionInfo;
            } catch (System.Exception e) {
                Debug.LogError ("Por alguma razão, a mensagem não foi a esperada corretamente\n" + e.Message);
            }
        }

        /// <summary>
        /// Highlights the selected slot and shows a comparison for its unit, or clears the
        /// comparison when the slot is empty.
        /// </summary>
        public void SelectCurrentGrid() {
            if (m_CurrentSelectionId >= 0) {
                m_DeployUI.SelectGrid(m_CurrentSelectionId);
                UnitInfo unitInfo = GetCurrentSelectedUnit();
                if (unitInfo != null) {
                    m_DeployUI.Compare(unitInfo);
                } else {
                    m_DeployUI.ClearCompare();
                }
            }
        }

        /// <summary>
        /// Resets CurrentCP to the phase budget, rebuilds the role lists, loads the available
        /// units, draws the saved lineup and saves. Setting CurrentCP from the budget does not
        /// subtract the costs of units already in the saved deploy array.
        /// </summary>
        public void Setup() {
            CurrentCP = m_PlayerInfo.CurrentPhase.m_CurrentCP;
            m_DeployUI.UpdateCPDisplay(CurrentCP);
            SetArmyDictionary ();

            SetupLoadedUnits ();

            ClearAndAddToDeploy();
            m_GameEntity.m_SaveManager.SaveSlotData();
        }

        /// <summary>
        /// Redraws only the occupied slots; empty slots are left as the UI already shows them.
        /// </summary>
        public void ClearAndAddToDeploy() {
            UnitInfo[] cachedDeploy = m_PlayerInfo.GetCurrentDeploy();
            for (int i = 0; i < cachedDeploy.Length; i++) {
                UnitInfo unitInfo = cachedDeploy[i];
                if (unitInfo != null) {
                    m_DeployUI.UpdateGrid(CurrentCP, i, cachedDeploy[i]);
                }
            }
        }

        /// <summary>
        /// Creates one empty list for every role layer name, so each tab exists even with no units.
        /// </summary>
        private void SetArmyDictionary() {
            m_CurrentArmy = new Dictionary<string, List<UnitInfo>> ();

            for (int i = 0; i < GameManager.Instance.RoleLayerManager.Size(); i++) {
                m_CurrentArmy[GameManager.Instance.RoleLayerManager.LayerToName(i)] = new List<UnitInfo>();
            }
        }

        /// <summary>
        /// Creates three fresh units for each of seven roles and adds them both to the role lists
        /// and to the phase's available units. "AutoTapir" units are listed under "Auto", and
        /// Sniper and Rebel are created for the "Mountain" team.
        /// </summary>
        private void LoadStubUnits() {
            LoadStubUnit("Soldier");
            LoadStubUnit("Medic");
            LoadStubUnit("Engineer");
            LoadStubUnit("Pilot");
            LoadStubUnit("Sniper", string.Empty, "Mountain");
            LoadStubUnit("Rebel", string.Empty, "Mountain");
            LoadStubUnit("AutoTapir", "Auto");
        }

        /// <summary>
        /// Creates the list on first use, so keys such as "Auto", produced by folding role names in
        /// SetupLoadedUnits, work even if no layer has that exact name.
        /// </summary>
        private void AddToCurrentArmy(string indexRole, UnitInfo info) {
            List<UnitInfo> cacheUnits;
            if (!m_CurrentArmy.TryGetValue(indexRole, out cacheUnits)) {
                cacheUnits = new List<UnitInfo>();
            }
            cacheUnits.Add(info);
            m_CurrentArmy [indexRole] = cacheUnits;
        }

        private void SetupLoadedUnits() {
            PhaseInfo phaseData = m_PlayerInfo.CurrentPhase;
            for (int i = 0; i < phaseData.m_UnitsAvailable.Count; i++) {
                UnitInfo unitInfo = phaseData.m_UnitsAvailable[i];
                // Each unit is reset and reloaded, and its talents re-fetch their TalentData,
                // before it is listed.
                unitInfo.ClearAutoInfo();
                unitInfo.LoadData();
                for (int j = 0; j < unitInfo.m_TalentsSet.Count; j++) {
                    unitInfo.m_TalentsSet[j].Setup();
                }
                var pos = GameManager.Instance.RoleLayerManager.LayerToName(phaseData.m_UnitsAvailable[i].m_Role);
                // Any role name containing "Auto" is folded into the single "Auto" tab; for
                // example a layer named "AutoTapir" is listed under "Auto".
                pos = pos.Contains("Auto") ? "Auto" : pos;
                AddToCurrentArmy(pos, unitInfo);
            }
        }

        /// <summary>
        /// Matches by reference, so a different UnitInfo with equal fields does not count as
        /// deployed.
        /// </summary>
        public bool IsInDeploy(UnitInfo unitInfo) {
            UnitInfo[] cachedDeploy = m_PlayerInfo.GetCurrentDeploy();
            foreach (var info in cachedDeploy) {
                if (info != null) {
                    if (ReferenceEquals(info, unitInfo)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces any existing list under indexRole, so a second call for the same key drops the
        /// earlier stubs from m_CurrentArmy, while the phase's m_UnitsAvailable keeps them.
        /// </summary>
        private void LoadStubUnit(string unitRole, string indexRole = "", string unitTeam = "Sovereigns") {
            if (string.IsNullOrEmpty (indexRole)) {
                indexRole = unitRole;
            }
            m_CurrentArmy[indexRole] = new List<UnitInfo> ();
            PhaseInfo phaseData = m_PlayerInfo.CurrentPhase;
            for (int i = 0; i < 3; i++) {
                var unitInfo = new UnitInfo();
                unitInfo.SetInitial(unitTeam, unitRole);
                m_CurrentArmy[indexRole].Add(unitInfo);
                phaseData.m_UnitsAvailable.Add(unitInfo);
            }
        }

        /// <summary>
        /// Validates the lineup and stops at the first failing check with a warning: CP over
        /// budget, no units, only unpiloted autos, any unit with a pending level up, or CP left
        /// that could pay for another unit. Only if all pass does it call ConfirmDeploy.
        /// </summary>
        public void TestDeploy() {
            // CurrentCP goes negative when placed units cost more than the budget, because AddUnit
            // does not check the cost.
            if (CurrentCP < 0) {
                m_DeployUI.ShowWarning(DeployUI.DeployWarning.CP_HIGH);
                return;
            }
            int count = 0;
            bool onlyAuto = true;
            UnitInfo[] deployInfos = m_PlayerInfo.GetCurrentDeploy();
            for (var i = 0; i < deployInfos.Length; i++) {
                UnitInfo currentUnitInfo = deployInfos[i];
                if (currentUnitInfo != null) {
                    ++count;
                    // onlyAuto stays true only while every deployed unit is an auto without a
                    // pilot; one non-auto or one piloted auto clears it.
                    if (onlyAuto) {
                        if (currentUnitInfo.IsAuto) {
                            if (currentUnitInfo.m_PilotInfo != null) {
                                onlyAuto = false;
                            }
                        }
                        else {
                            onlyAuto = false;
                        }
                    }
                }
            }
            if (count < 1) {
                m_DeployUI.ShowWarning(DeployUI.DeployWarning.NO_UNITS);
                return;
            }
            if (onlyAuto) {
                m_DeployUI.ShowWarning(DeployUI.DeployWarning.ONLY_AUTOS);
                return;
            }

            bool hasLevelUp = false;
            for (int i = 0; i < deployInfos.Length; i++) {
                // Verifica se há alguma unidade com "Level Up"!
                if (deployInfos[i] != null && deployInfos[i].HasLevelUp()) {
                    hasLevelUp = true;
                }
            }
            if (hasLevelUp) {
                m_DeployUI.ShowWarning(DeployUI.DeployWarning.LEVEL_UP);
                return;
            }
            // Finds the cost of the cheapest available unit that is not deployed; 999 remains if
            // every available unit is already placed.
            int lowerCP = 999;
            PhaseInfo phaseData = m_PlayerInfo.CurrentPhase;
            for (int i = 0; i < phaseData.m_UnitsAvailable.Count; i++) {
                UnitInfo unitInfo = phaseData.m_UnitsAvailable[i];
                if (lowerCP > unitInfo.CurrentStatus.m_CP && !deployInfos.Contains(unitInfo)) {
                    lowerCP = (int)unitInfo.CurrentStatus.m_CP;
                }
            }
            // Example: 5 slots, 3 filled, 6 units available, CurrentCP 4 and the cheapest unplaced
            // unit costs 3, so 4 > 3 and CP_LOW is shown. With CurrentCP equal to that cost the
            // check passes, since the comparison is strict.
            if (count < deployInfos.Length && count < phaseData.m_UnitsAvailable.Count && CurrentCP > lowerCP) {
                m_DeployUI.ShowWarning(DeployUI.DeployWarning.CP_LOW);
                return;
            }

            ConfirmDeploy ();
        }

        /// <summary>
        /// The flag stops a second press from starting the transition twice. When a cinematic
        /// controller exists, ReallyConfirmDeploy runs as its AFTER_DEPLOY callback rather than at
        /// once.
        /// </summary>
        public void ConfirmDeploy() {
            if (m_DeployConfirmed) {
                return;
            }
            if (GameManager.Instance.Cinematic != null) {
                GameManager.Instance.Cinematic.TriggerEvent(CinematicController.EventType.AFTER_DEPLOY, m_MissionInfo.m_Data, ReallyConfirmDeploy); 
            } else {
                ReallyConfirmDeploy();
            }
            m_DeployConfirmed = true;
        }

        /// <summary>
        /// Puts the mission back on the "Data" channel that GetData dequeues from, then switches
        /// the game to the combat state.
        /// </summary>
        private void ReallyConfirmDeploy() {
            // Antecipa as informações da missão
            MissionInfoEvent eventInfo = new MissionInfoEvent (m_MissionInfo);
            Singleton<MessagingManager>.Instance.QueueMessage ("Data", eventInfo);

            // Vai para o jogo
            m_GameEntity.ChangeState (new Combat (m_MissionInfo));
        }

        /// <summary>
        /// Requeues the mission the same way and goes back to mission selection.
        /// </summary>
        public void BtReturn() {
            // Antecipa as informações da missão
            MissionInfoEvent eventInfo = new MissionInfoEvent (m_MissionInfo);
            Singleton<MessagingManager>.Instance.QueueMessage ("Data", eventInfo);
            
            m_GameEntity.ChangeState (new MissionSelection(true));
        }

        #endregion //Deploy

        #region UI

        #region Scroll
        /// <summary>
        /// Selecting the slot that is already selected does nothing. For an occupied slot the
        /// coroutine switches to that unit's role tab; an empty slot only gets highlighted. The
        /// index is not bounds-checked against the deploy array.
        /// </summary>
        public void ScrollToUnit(int deployIndex) {
            if (m_CurrentSelectionId == deployIndex) {
                return;
            }

            m_DeployUI.HideUnitSelected();

            // Atualiza o item da scroll selecionado
            m_CurrentSelectionId = deployIndex;
            m_DeployUI.ClearCompare();

            // Move a scroll
            UnitInfo[] cachedDeploy = m_PlayerInfo.GetCurrentDeploy();
            UnitInfo unitInfo = cachedDeploy[m_CurrentSelectionId];

            if (unitInfo != null) {
                StartCoroutine(ShowUnitRoutine(unitInfo));
                m_DeployUI.ClearCompare();
            }
            m_DeployUI.SelectGrid(m_CurrentSelectionId);
        }
        #endregion //Scroll

        /// <summary>
        /// Spreads the tab switch, the comparison and the scroll selection over successive
        /// end-of-frame waits. m_CurrentArmy is indexed directly, so the folded role name must be
        /// one of its keys.
        /// </summary>
        private IEnumerator ShowUnitRoutine(UnitInfo unitInfo) {
            string role = GameManager.Instance.RoleLayerManager.LayerToName(unitInfo.m_Role);
            if (role.Contains("Auto")) {
                role = "Auto";
            }

            yield return m_WaitForEndOfFrame;
            ShowUnitList(role);
            yield return m_WaitForEndOfFrame;
            m_DeployUI.Compare(unitInfo);
            yield return m_WaitForEndOfFrame;
            m_DeployUI.SelectUnitInScroll(unitInfo, m_CurrentArmy[role]);
        }

        #region Tabs
        /// <summary>
        /// Unknown roles are ignored. The comparison reflects the selected slot, not the unit being
        /// browsed.
        /// </summary>
        public void ShowUnitList(string role) {
            if (m_CurrentArmy.ContainsKey (role)) {
                m_DeployUI.LoadUnitList(m_CurrentArmy[role]);
                if (m_CurrentSelectionId >= 0) {
                    m_DeployUI.Compare(GetCurrentSelectedUnit ());
                } else {
                    m_DeployUI.ClearCompare ();
                }
                m_DeployUI.SelectToggle (role);
            }
        }
        #endregion //Tabs

        /// <summary>
        /// A cost equal to CurrentCP is still affordable.
        /// </summary>
        public bool HasEnoughtCP(int cost) {
            return CurrentCP >= cost;
        }

        /// <summary>
        /// Puts newUnit in the selected slot. An existing occupant is removed first, so its cost is
        /// refunded before the new cost is charged: with CurrentCP 5, an old unit costing 2 and a
        /// new one costing 4, CP goes 5 → 7 → 3. Without a selected slot it shows a localized toast
        /// and returns false.
        /// </summary>
        public bool AddUnit(UnitInfo newUnit) {
            if (m_CurrentSelectionId >= 0) {
                UnitInfo[] cachedDeploy = m_PlayerInfo.GetCurrentDeploy();
                UnitInfo currentUnitInfo = cachedDeploy[m_CurrentSelectionId];

                if (currentUnitInfo != null) {
                    RemoveAt(m_CurrentSelectionId);
                    m_DeployUI.RefreshCard(currentUnitInfo, false);
                }

                AddAt(m_CurrentSelectionId, newUnit);

                m_DeployUI.UpdateGrid(CurrentCP, m_CurrentSelectionId, newUnit);
                m_DeployUI.RefreshGridButtons(cachedDeploy);
                m_DeployUI.Compare(newUnit);
                return true;
            } else {
                ToastMessage.ShowToast(LocalizationManager.GetTermTranslation("DeployMenu/mission_grid_not_selected"));
                return false;
            }
        }

        public void Switch() {
            ShowUnitList("Soldier");
        }
        #endregion

        /// <summary>
        /// Handler for REFRESH_UNIT; the event payload is not used.
        /// </summary>
        public void RefreshUnitInGridDeploy(SimpleEvent simpleEvent) {
            UnitInfo[] cachedDeploy = m_PlayerInfo.GetCurrentDeploy();
            m_DeployUI.RefreshGridButtons(cachedDeploy);
            m_DeployUI.SelectGrid(CurrentSelectionId);
        }

        /// <summary>
        /// Writes info into the slot without refunding any previous occupant, so callers clear the
        /// slot first, as AddUnit does via RemoveAt. Only units with m_Data are charged, matching
        /// the refund rule in RemoveAt.
        /// </summary>
        public void AddAt(int deployIndex, UnitInfo info) {
            UnitInfo[] cachedDeploy = m_PlayerInfo.GetCurrentDeploy();
            cachedDeploy[deployIndex] = info;

            if (info != null && info.m_Data != null) {
                CurrentCP -= (int)info.CurrentStatus.m_CP;
                m_DeployUI.OnDeselectUnit(CurrentCP, m_CurrentSelectionId);
            }
            m_DeployUI.RefreshCard(info, true);
            SelectCurrentGrid();
        }
    }
}
