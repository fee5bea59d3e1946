/*
 * Abstract base for one side in combat. It spawns that side's units from pooled prefabs, tracks
 * them in several lists and routes queued actions to the unit that should perform them. m_AllUnits
 * keeps every unit added, m_AllUnitsAlive drops units that die, m_ActiveUnits holds units that may
 * still act this turn, and m_NonActiveUnits queues units waiting for ResetTeam to refresh them.
 * When a pilot joins a vehicle, the vehicle is replaced by a team-specific prefab, and it is
 * released again when the pilot ejects. The static m_AllAutos list is shared by every team. Setup
 * creates the lists, so it must run before any other member.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using System;
using UnityEngine.Playables;
using Revolution.Game.GameTalents;
using Revolution.Game.Messaging;

using Revolution.Game.GameMenu;
using Revolution.Game.GameActions;

namespace Revolution.Game.Team
{

    public abstract class TeamController : MonoBehaviour
    {
        private GameObject m_UnitHolder;
        private UnitController m_LasUnitPerformed = null;

        protected CombatController m_CombatController = null;

        protected List<UnitController> m_AllUnitsAlive;
        protected List<UnitController> m_AllUnits;
        protected List<UnitController> m_ActiveUnits;
        protected Queue<UnitController> m_NonActiveUnits;
        /// <summary>
        /// Static and shared by every team; it is null until ClearAutoList runs, so that call must
        /// come before the first Setup.
        /// </summary>
        protected static List<AutoController> m_AllAutos;

        internal Alignment m_Alignment;

        /// <summary>
        /// Count of actions in progress: UnitStartedPerforming raises it, UnitFinishedPerforming
        /// lowers it, and ClearUnitPerformance resets it to zero.
        /// </summary>
        public int m_HasUnitPerforming = 0;

        protected InteractionData m_InteractionData;
        internal int DeadUnits { get; private set; }

        protected int m_RepublicLayer;
        protected int m_SovereignsLayer;
        protected int m_HeroeLayer;

        internal abstract void InitializeTeam( UnitInfo[] unitsInfo,
                                               MapSpawnController spawnController,
                                               InteractionData interactionData,
                                               CombatController combat );

        public bool HasActiveUnits()
        {
            // A lone remaining active unit that is an empty vehicle does not count. For example,
            // [empty vehicle] gives false, while [piloted vehicle] or [soldier] gives true.
            if (m_ActiveUnits.Count == 1)
            {
                UnitController unitLast = m_ActiveUnits[0];
                if (unitLast.IsAuto && !((AutoController)unitLast).IsOccupied)
                    return false;
            }

            return m_ActiveUnits.Count > 0;
        }

        public bool HasUnitsAlive()
        {

            // Same rule as HasActiveUnits, applied to the alive list: a lone empty vehicle means
            // the team has no units left.
            if (m_AllUnitsAlive.Count == 1)
            {
                UnitController unitLast = m_AllUnitsAlive[0];
                if (unitLast.IsAuto && !((AutoController)unitLast).IsOccupied)
                    return false;
            }

            return m_AllUnitsAlive.Count > 0;
        }

        public bool HasMovingUnitsAlive()
        {
            return MovingUnitsAlive > 0 ;
        }

        public int UnitsAlive { get { return m_AllUnitsAlive.Count; } }
        public int MovingUnitsAlive { get { return AllMovingUnitsAlive.Count( ); } }

        public List<UnitController> AllUnitsAlive { get { return m_AllUnitsAlive; } }
        public List<UnitController> AllMovingUnitsAlive
        {
            get
            {
                // Builds a new filtered list on each call, so MovingUnitsAlive walks the alive
                // list every time it is read.
                return m_AllUnitsAlive.Where( u => !u.FixedUnit ).ToList( );
            }
        }

        public void AddActiveUnit( UnitController unit )
        {
            m_ActiveUnits.Add( unit );
            m_AllUnitsAlive.Add( unit );
            m_AllUnits.Add( unit );

        }


        /// <summary>
        ///  Envia las unidades que no estan activas a su respectivo queue
        /// </summary>
        internal void ResetTeam()
        {
            // Any unit still active is appended after the units that were already queued. As a
            // result, the rebuilt m_ActiveUnits lists finished units first and the units that had
            // not finished last.
            if (m_ActiveUnits.Count > 0)
            {
                for (int i = 0; i < m_ActiveUnits.Count; i++)
                {
                    UnitController unit = m_ActiveUnits[i];
                    // The Contains check keeps a unit from being queued twice and then added to
                    // m_ActiveUnits twice.
                    if (!m_NonActiveUnits.Contains(unit))
                        m_NonActiveUnits.Enqueue(unit);
                }
            }

            m_ActiveUnits.Clear();


      
            while (m_NonActiveUnits.Count > 0)
            {
                UnitController unit = m_NonActiveUnits.Dequeue();

                // Entries without unit info are dropped, and so are dead units. Only living units
                // are refreshed and made active again.
                if (unit.m_UnitInfo == null)
                    continue;

                if (unit.IsAlive)
                {
                    unit.Refresh();
                    m_ActiveUnits.Add(unit);
                }
            }

            // The subclass hook runs after the active list has been rebuilt.
            OnResetTeam( );
        }

        protected abstract void OnResetTeam();
        protected abstract void OnInitializeTeam();

        public List<UnitController> GetMyEmptyAutos( Alignment alignment )
        {
            List<UnitController> autosList = new List<UnitController>( );

            for( int i = 0; i < m_AllAutos.Count; i++ )
            {
                var auto = m_AllAutos[ i ];
                // Matches the alignment passed in, not this team's own. A vehicle qualifies if it
                // is currently allied with that alignment or was last held by it through
                // m_PreviousAlignment, and only if it has no pilot.
                if( auto.IsAlly( alignment ) || auto.m_PreviousAlignment == alignment )
                {
                    if( !auto.IsOccupied )
                        autosList.Add( m_AllAutos[ i ] );
                }
            }

            return autosList;
        }

        internal static void ClearAutoList()
        {
            m_AllAutos = new List<AutoController>( );
        }

        protected void Setup( UnitInfo[] unitsInfo, TileController[] tiles, InteractionData interactionData )
        {
            // Layer ids are read first because GetUnitInstace and AcquireAuto compare unit teams
            // against them.
            m_RepublicLayer = GameManager.Instance.TeamLayerManager.NameToLayer( "Republic" );

            m_SovereignsLayer = GameManager.Instance.TeamLayerManager.NameToLayer( "Sovereigns" );
            m_HeroeLayer = GameManager.Instance.TeamLayerManager.NameToLayer( "Heroe" );
            m_InteractionData = interactionData;
            m_AllUnitsAlive = new List<UnitController>( );
            m_AllUnits = new List<UnitController>( );
            m_ActiveUnits = new List<UnitController>( );
            m_NonActiveUnits = new Queue<UnitController>( );
            // The subclass hook runs after the lists exist and before any unit is spawned.
            OnInitializeTeam();
            HandleUnitSetup( unitsInfo, tiles );
            SetAllUnitDirection( unitsInfo );

            // Only empty vehicles are registered here. A vehicle that got a pilot during setup has
            // m_Controller pointing at the replacement AcquireAuto produced, and OnUnitJoinIn has
            // already registered that replacement.
            for( int i = 0; i < unitsInfo.Length; i++ )
            {
                if( unitsInfo[ i ] != null
                    && null != unitsInfo[ i ].m_Controller
                    && unitsInfo[ i ].IsAuto )
                {
                    var autoController = ( AutoController )unitsInfo[ i ].m_Controller;
                    if( !autoController.IsOccupied )
                    {
                        m_AllAutos.Add( autoController );
                    }
                }
            }
        }

        private void HandleUnitSetup( UnitInfo[] infos, TileController[] initialTiles )
        {
            m_UnitHolder = new GameObject( "Units" );
            m_UnitHolder.transform.SetParent( transform );

            // infos and initialTiles are parallel arrays, so infos[i] spawns on initialTiles[i],
            // and the tile array must be at least as long. Null entries are skipped.
            for( int i = 0; i < infos.Length; i++ )
            {
                if( infos[ i ] != null )
                    SetupUnit( infos[ i ], initialTiles[ i ] );
            }

            // Talent modifiers are applied only after every unit exists.
            for( int i = 0; i < m_AllUnitsAlive.Count; i++ )
                m_AllUnitsAlive[ i ].ApplyTalentsModifiers();

            // The holder is moved after every unit has been parented to it, so each child unit is
            // shifted down 0.3 along with it.
            m_UnitHolder.transform.position -= new Vector3( 0f, 0.3f, 0f );
        }

        private void SetupUnit( UnitInfo info, TileController tile )
        {
            UnitController unit = GetUnitInstace( info, tile );
            // A unit whose prefab is missing was logged by GetUnitInstace and is left out; a vehicle
            // whose pilot is missing stays empty.
            if( unit == null )
                return;

            GameManager.Instance.SoundManager.Load( info.m_Data.m_Role );

            // A vehicle with a pilot is not added to the lists here. OnUnitJoinIn replaces unit
            // with the acquired vehicle and registers it through AcquireAuto and UpdateJoinList.
            if( unit.IsAuto )
            {
                AutoController auto = (AutoController)unit;

                if( auto != null && info.m_PilotInfo != null )
                {
                    HumanController pilot = GetUnitInstace( info.m_PilotInfo, tile ) as HumanController;
                    if( pilot == null )
                        return;

                    auto.SetupPilotOnAuto( pilot );
                    OnUnitJoinIn( pilot, ref unit );
                    unit.Refresh();

                    // UpdateJoinList queued the new vehicle. During setup no other path enqueues,
                    // so this dequeue removes that entry again.
                    m_NonActiveUnits.Dequeue();
                }
            }
            else
            {
                m_AllUnitsAlive.Add( unit );

                m_AllUnits.Add( unit );
                m_ActiveUnits.Add( unit );
            }
        }

        private UnitController GetUnitInstace( UnitInfo info, TileController tile )
        {
            // Info without data is first initialized from its own team and role. Non-Sovereign
            // vehicles first take the pilot's team, or Republic when there is no pilot.
            if( info.m_Data == null )
            {
                if( info.m_Team != m_SovereignsLayer && info.IsAuto )
                {
                    if( info.m_PilotInfo == null )
                        info.SetInitial( m_RepublicLayer, info.m_Role );
                    else
                        info.SetInitial( info.m_PilotInfo.m_Team, info.m_Role );
                }
                info.SetInitial( info.m_Team, info.m_Role );
            }

            // Each talent's data is set up before the unit is created, so later modifier calls
            // work on prepared talents.
            for( int i = 0; i < info.m_TalentsSet.Count; i++ )
            {
                info.m_TalentsSet[i].m_Data.Setup();
            }

            UnitController unit = null;

            int prefabId = info.m_Data.m_PrefebId;
            // A failure to get the prefab from the pool is caught and logged, and the method then
            // returns null. SetupUnit skips such units.
            try
            {
                unit = (UnitController)GameManager.Instance.PoolManager.GetObjectFromPool( prefabId );
            }
            catch(Exception e)
            {
                string role = GameManager.Instance.RoleLayerManager.LayerToName( info.m_Role );
                string team = GameManager.Instance.TeamLayerManager.LayerToName( info.m_Team );

                Debug.LogError( "Missing prefab: Team " + team + " >> Role " + role );
                Debug.Log(e);
            }

            if( unit != null )
            {
                // Hero status comes from the data's team layer, not from info.m_Team.
                unit.m_Hero = info.m_Data.m_Team == m_HeroeLayer;
                ConfigUnit( unit, info, tile );
            }

            return unit;
        }

        private void ConfigUnit( UnitController unit, UnitInfo info, TileController tile )
        {
            unit.gameObject.name = unit.gameObject.name.Replace( "(Clone)", string.Empty );
            // Name becomes alignment, prefab name and active-count index, for example
            // "ALLY_Soldier (3)".
            unit.gameObject.name = m_Alignment + "_" + unit.gameObject.name + " (" + m_ActiveUnits.Count + ")";
            unit.transform.parent = m_UnitHolder.transform;
            unit.m_UnitInfo = info;
            unit.m_UnitInfo.m_Alignment = m_Alignment;

            // Registers this team's death handler as the unit's callback, so OnUnitDie runs when
            // the unit dies.
            unit.OnUnitDie = OnUnitDie;
            // Only an empty vehicle gets the vehicle arrow on the HUD, and target units also get a
            // target arrow.
            if( unit.IsAuto && info.m_PilotInfo == null )
            {
                m_CombatController.m_CombatHUD.GiveArrowToAuto( (AutoController)unit );
            }

            if( unit.m_UnitInfo.m_Target )
            {
                m_CombatController.m_CombatHUD.GiveArrowToTarget( unit );
            }

            unit.Setup( null );
            unit.SetUnitActions();
            unit.SetTile( tile );
            unit.UpdateStatuts( );

            // The back-reference is set last. SetAllUnitDirection and Setup read unit controllers
            // through info.m_Controller.
            info.m_Controller = unit;
        }



        internal void MarkUnitAsFinished()
        {
            // Reads the performer from the last stored interaction. A unit that can still act
            // stays active; otherwise it leaves the active list and is queued for ResetTeam only
            // if it is allied with this team.
            UnitController unitPerforming = m_InteractionData.m_Performer;
            if( !unitPerforming.CanPerformAnyAction )
            {
                m_ActiveUnits.Remove( unitPerforming );
                if( unitPerforming.IsAlly( m_Alignment ) )
                    m_NonActiveUnits.Enqueue( unitPerforming );
            }
        }

        internal IEnumerator WaitToEndTurn()
        {
            // Three end-of-frame waits pass before TEAM_FINISHED is dispatched on the "GamePlay"
            // channel.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            SendTeamFinishedEvent();
        }

        protected void SendTeamFinishedEvent()
        {
            Singleton<MessagingManager>.Instance.DispatchEvent( "GamePlay", CombatEvent.TEAM_FINISHED, null );
        }

        internal void UnitStartedPerforming()
        {
            m_HasUnitPerforming++;
        }

        internal void UnitFinishedPerforming()
        {
            m_HasUnitPerforming--;
        }

        internal void ClearUnitPerformance()
        {
            m_HasUnitPerforming = 0;
        }

        public bool HasUnitPerformingAction()
        {
            return m_HasUnitPerforming > 0;
        }

        /// <summary>
        /// The unit leaves the active and alive lists but stays in m_AllUnits, and DeadUnits counts
        /// it. The died event is raised before the lists change.
        /// </summary>
        internal virtual void OnUnitDie( UnitController unit )
        {
            m_CombatController.CallUnitDiedEvent( unit );
            DeadUnits++;
            m_ActiveUnits.Remove( unit );
            m_AllUnitsAlive.Remove( unit );

            unit.m_StateController.ChangeState( unit.m_StateController.m_IdleState );
            StartCoroutine( BlinkRemove( unit ) );
        }

        private IEnumerator BlinkRemove( UnitController unit )
        {
            // The collider is disabled at once. After 1.2 s the unit blinks at intervals shrinking
            // by 0.05 s from 0.3 s (0.3, 0.25, … about six blinks, roughly 1.05 s in total), and
            // then its GameObject is deactivated.
            unit.GetComponent<Collider>().enabled = false;
            yield return new WaitForSeconds(1.2f);
            float tMax = 0.3f;

            unit.GetRenderers();

            while ( tMax > 0f)
            {
                unit.Blink();
                yield return new WaitForSeconds(tMax);
                tMax -= 0.05f;
            }

            unit.gameObject.SetActive(false);
        }

        internal void PerformAction( ref InteractionData interactionData )
        {
            // The stored interaction is replaced. The action list is the one inside it, so
            // RemoveAt consumes the action for every holder of that list.
            m_InteractionData = interactionData;
            List<Type> actions = m_InteractionData.m_Actions;
            if (actions.Count <= 0)
            {
                Debug.LogError("Action list is empty");
                return;
            }

            Type currentAction = actions[0];

            if (currentAction == null)
            {
                Debug.LogError("Action to perform is null");
                return;
            }

            actions.RemoveAt( 0 );

            UnitController unitPerforming = null;
            // A counter-attack is performed by the unit on the receiver tile, not by the
            // interaction's performer.
            if (currentAction == m_InteractionData.m_CounterAttackType)
                unitPerforming = m_InteractionData.m_Receiver.m_UnitInTile;
            else
                unitPerforming = m_InteractionData.m_Performer;

            bool hasAction = unitPerforming.HasAction(currentAction);

            // Towers may always counter-attack, even without that action among their own.
            if (unitPerforming is TowerController && currentAction == m_InteractionData.m_CounterAttackType)
                hasAction = true;

            if (hasAction)
            {
                GameAction action = unitPerforming.GetGameAction(currentAction);
                if (action == null)
                {
                    Debug.LogError("Unit hasnt the action = " + currentAction.Name);
                    Debug.LogError("Unit  = " + unitPerforming.gameObject.name);
                }
                if (unitPerforming.CanPerformAction(currentAction))
                {
                    Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.PERFORMING_ACTION, new ActionEvent(currentAction, unitPerforming));
                    // When joining a vehicle, the vehicle takes the pilot's perform-start callback
                    // and the performing count is raised. OnUnitJoinIn lowers it again.
                    if (currentAction == m_InteractionData.m_JoinInType)
                    {
                        UnitController auto = m_InteractionData.m_Receiver.m_UnitInTile;
                        auto.m_StateController.OnPerformStart = unitPerforming.m_StateController.OnPerformStart;
                        UnitStartedPerforming();
                    }

                    if (action != null)
                        action.Perform(m_InteractionData, () => Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.ACTION_PERFORMED, new ActionEvent(currentAction, unitPerforming)));

                }
                else
                {
                    Debug.LogWarning(unitPerforming.gameObject.name + " is trying to performa a action without coast " + currentAction.Name);
                }
            }
            else
            {
                Debug.LogError("Unit hasnt the action = " + currentAction.Name);
            }
        }


        internal void ClearAndApplyTalents()
        {
            // Every alive unit is cleared before any is reapplied. Units whose GameObject is
            // inactive stay cleared.
            for (int i = 0; i < m_AllUnitsAlive.Count; i++)
            {
                m_AllUnitsAlive[i].ClearTalentsModifiers();
            }

            for (int i = 0; i < m_AllUnitsAlive.Count; i++)
            {
                if (m_AllUnitsAlive[i].gameObject.activeSelf)
                {
                    m_AllUnitsAlive[i].ApplyTalentsModifiers();
                }
            }
        }

        public void UpdateUnitsState()
        {
            // The performer goes idle if it can still act, otherwise tired. It is also remembered
            // for GetLastPerformedUnit.
            UnitController unit = m_InteractionData.m_Performer;
            m_LasUnitPerformed = unit;
            if (unit.CanPerformAnyAction)
            {
                unit.m_StateController.ChangeState(unit.m_StateController.m_IdleState);
            }
            else
            {
                unit.m_StateController.ChangeState(unit.m_StateController.m_TiredState);
            }

            if (null != m_InteractionData.m_Receiver)
            {
                TileController tileReceiver = m_InteractionData.m_Receiver;
                if (tileReceiver.m_UnitInTile != null)
                {
                    UnitController unitInTile = tileReceiver.m_UnitInTile;
                    // Acting on one's own tile stops here, so the performer's new state is not
                    // overwritten.
                    if (unit == unitInTile)
                        return;

                    // A vehicle that was just joined becomes tired. Any other receiver goes idle
                    // only if it can still pay for an action.
                    if (unitInTile.m_StateController.GetCurrentState() == unitInTile.m_StateController.m_JoinInState)
                    {
                        unitInTile.m_StateController.ChangeState(unitInTile.m_StateController.m_TiredState);
                    }
                    else if (unitInTile.CanPerformActionWithCost)
                    {
                        unitInTile.m_StateController.ChangeState(unitInTile.m_StateController.m_IdleState);
                    }
                }
            }
        }

        internal UnitController GetLastPerformedUnit()
        {
            // Unity's bool conversion also rejects a destroyed unit. Otherwise the last unit in
            // m_ActiveUnits is returned, or null if the list is empty.
            if( m_LasUnitPerformed
                && m_LasUnitPerformed.m_UnitInfo != null
                && m_LasUnitPerformed.IsAlive
                && m_ActiveUnits.Contains( m_LasUnitPerformed ) )
                return m_LasUnitPerformed;

            if( m_ActiveUnits.Count == 0 )
                return null;

            return m_ActiveUnits[ m_ActiveUnits.Count - 1 ];
        }

        public void OnUnitJoinIn( UnitController pilot, ref UnitController auto )
        {
            // auto is passed by ref and ends up pointing at the replacement from AcquireAuto. The
            // old vehicle's info is cloned first, so its variables can be copied onto the
            // replacement.
            UnitController autoPrevious = auto;
            UnitInfo previousUnitInfo = auto.m_UnitInfo.Clone();
            m_AllAutos.Remove( ( AutoController )autoPrevious );
            auto = AcquireAuto( auto, pilot );

            m_AllAutos.Add( ( AutoController )auto );
            auto.m_UnitInfo.CopyVariables( previousUnitInfo );

            //Clear old person data
            if( m_LasUnitPerformed && m_LasUnitPerformed == autoPrevious )
            {
                m_LasUnitPerformed = null;
            }
            autoPrevious.Clear();
            autoPrevious.Destroy();

            auto.m_StateController.ChangeState( auto.m_StateController.m_JoinInState );

            auto.m_UnitInfo.m_Alignment = m_Alignment;
            ( ( AutoController )auto ).m_PreviousAlignment = m_Alignment;

            UpdateJoinList( pilot, auto );
            // Lowers the performing count that PerformAction raised for the join action.
            UnitFinishedPerforming();

            // The interaction now names the vehicle as performer and the pilot's tile as receiver,
            // and UpdateUnitsState reads it that way.
            m_InteractionData.m_Performer = auto;
            m_InteractionData.m_Receiver = pilot.m_Tile;

            // Only the first "skill_pilot" talent is applied, and any later one is ignored.
            // OnUnitEject removes the same first match.
            var talents = pilot.m_UnitInfo.m_TalentsSet;
            for (int i = 0; i < talents.Count; i++)
            {
                TalentInfo talent = talents[i];
                if (talent.m_TalentName == "skill_pilot")
                {
                    auto.m_UnitInfo.AddPilotModifier(talent);
                    break;
                }
            }

            if( auto.m_UnitInfo.m_Target )
                auto.ShowTargetArrow();

        }


        protected void UpdateJoinList( UnitController pilot, UnitController auto )
        {
            // The pilot leaves the active list. The vehicle is queued rather than made active, so
            // it acts after the next ResetTeam.
            m_ActiveUnits.Remove( pilot );
            m_NonActiveUnits.Enqueue( auto );
            m_AllUnitsAlive.Add( auto );
        }

        public void OnUnitEject( UnitController pilot, UnitController auto )
        {
            // A surviving vehicle switches to the eject state, loses its alignment and gets the
            // empty-vehicle arrow again.
            if( auto.IsAlive )
            {
                auto.m_StateController.SetState( auto.m_StateController.m_EjectAutoState );
                auto.m_UnitInfo.m_Alignment = Alignment.NONE;
                m_CombatController.m_CombatHUD.GiveArrowToAuto( ( AutoController )auto );
            }

            var talents = pilot.m_UnitInfo.m_TalentsSet;
            for( int i = 0; i < talents.Count; i++ )
            {
                TalentInfo talent = talents[ i ];
                if( talent.m_TalentName == "skill_pilot" )
                {
                    auto.m_UnitInfo.RemovePilotModifier( talent );
                    break;
                }
            }

            UpdateEjectList( pilot, auto );

            // Runs after UpdateEjectList, so the vehicle leaves the alive list while a living
            // pilot is queued and kept alive.
            m_AllUnitsAlive.Remove( auto );
        }

        protected void UpdateEjectList( UnitController pilot, UnitController auto )
        {
            Debug.LogWarning( "UpdateEjectList" );
            m_ActiveUnits.Remove( auto );
            if( pilot.IsAlive )
            {
                m_NonActiveUnits.Enqueue( pilot );
                if( ! m_AllUnitsAlive.Contains( pilot ) )
                {
                    m_AllUnitsAlive.Add( pilot );
                }
            }
        }

        /// <summary>
        /// A hero pilot maps to the Mountain team when the prefab is Her_AdoSniper, and to
        /// Sovereigns otherwise. The Rep_OsoCampaign vehicle always maps to Republic. The vehicle
        /// data is then looked up by team and role.
        /// </summary>
        public UnitController AcquireAuto( UnitController auto,  UnitController pilot )
        {
            int team = pilot.m_UnitInfo.m_Team;

            if( team == GameManager.Instance.TeamLayerManager.NameToLayer( "Heroe" ) )
            {
                PoolEnum prefabId = ( PoolEnum )pilot.m_UnitData.m_PrefebId;
                if( prefabId == PoolEnum.Her_AdoSniper )
                    team = GameManager.Instance.TeamLayerManager.NameToLayer( "Mountain" );
                else
                    team = GameManager.Instance.TeamLayerManager.NameToLayer( "Sovereigns" );
            }

            if(( PoolEnum )auto.m_UnitData.m_PrefebId == PoolEnum.Rep_OsoCampaign)
            {
                team = GameManager.Instance.TeamLayerManager.NameToLayer("Republic");
            }

            // For example, a hero pilot with the Her_AdoSniper prefab looks up the Mountain
            // vehicle for the old vehicle's role.
            UnitData unitAuto = GameManager.Instance.UnitLibrary.Get( team, auto.m_UnitInfo.m_Role );

            m_ActiveUnits.Remove( auto );

            int prefabAcquiredAutoId = unitAuto.m_PrefebId;
            // The animator scale is saved so the new instance can keep the old one's scale.
            Vector3 prefabLocalScale = auto.m_Animator.transform.localScale;

            auto.FreeTargetArrow();


            AutoController acquiredAutoNew = ( AutoController )GameManager.Instance.PoolManager.GetObjectFromPool( prefabAcquiredAutoId );
            auto.m_Tile = null;

            auto.m_UnitInfo.SetData(unitAuto);

            // The same UnitInfo object, now holding the new data, is reused, so info.m_Controller
            // points at the new vehicle. ConfigUnit names it with the active count taken after the
            // old vehicle was removed.
            ConfigUnit(acquiredAutoNew, auto.m_UnitInfo, pilot.m_Tile);


            acquiredAutoNew.ImportConfig( ( AutoController )auto );

            acquiredAutoNew.SetupPilotOnAuto( ( HumanController )pilot );
            acquiredAutoNew.m_Animator.transform.localScale = prefabLocalScale;

            m_ActiveUnits.Add( acquiredAutoNew );

            return acquiredAutoNew;
        }

        public void SetAllUnitIdle()
        {
            for (int i = 0; i < m_ActiveUnits.Count; i++)
            {
                m_ActiveUnits[i].m_StateController.SetState(m_ActiveUnits[i].m_StateController.m_IdleState);
            }
        }

       

        public abstract void ClearSelection();

        public abstract void OnTurnStarted();

        public abstract void OnUnitFinished();

        public void SetAllUnitDirection(UnitInfo[] unitsInfo)
        {
            // Null infos and infos without a controller are skipped. Facing itself is left to the
            // subclass.
            for (int i = 0; i < unitsInfo.Length; i++)
            {
                if (unitsInfo[i] != null)
                {
                    UnitController unit = unitsInfo[i].m_Controller;
                    if ( null != unit )
                        SetUnitDirection( unit );
                }
            }
        }

        public abstract void SetUnitDirection( UnitController unit );
    }
}
