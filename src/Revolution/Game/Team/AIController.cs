/*
 * Runs the enemy team's turn by acting for one unit at a time: it takes the first active unit that
 * is still active in the hierarchy, asks that unit's Intelligence for its highest decision over a
 * set of candidate tiles, and turns the decision into the shared m_InteractionData, which is then
 * handed to PerformAction. OnTurnStarted starts this loop, and OnUnitFinished repeats it while
 * active units remain. Whenever there is no decision, no target or no usable path, a wait action
 * is performed instead. Before any turn, InitializeTeam builds the enemy roster from spawn data,
 * places the units on map tiles, then calls Setup and configures the towers. Start must run before
 * the first decision, because it creates the tile set that MakeAIDecision fills.
 */
namespace Revolution.Game.Team
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Revolution.Game.AI;
    using Revolution.Game.GameActions;
    using Revolution.Game.GameMenu;
    using Revolution.Game.Map;
    using Revolution.Game.Unit;
    using UnityEngine;
    using Debug = UnityEngine.Debug;
    using Random = UnityEngine.Random;

    /// <summary>
    /// AI team controller.
    /// </summary>
    public class AIController : TeamController
    {
        #region fields (4)
            /// <summary>
            /// Used only to clear the debug file at the start of a turn while debugging is on.
            /// </summary>
            private AIDebug m_Debug;
            /// <summary>
            /// Start sets this to false, and it gates every AIDebug log call in MakeAIDecision.
            /// </summary>
            private bool m_Debugging;
            /// <summary>
            /// Candidate tiles passed to GetHigestDecision; filled for each decision and cleared
            /// again before the action is performed.
            /// </summary>
            private HashSet<TileController> m_AllUnitTiles;
            /// <summary>
            /// Compared with the decision's type so that a move decision queues MoveAction only
            /// once.
            /// </summary>
            private Type m_MoveType = typeof(MoveAction);
        #endregion fields

            #region protected methods (2)
                /// <summary>
                /// Sets the team alignment.
                /// </summary>
                protected override void OnInitializeTeam()
                {
                    m_Alignment = Alignment.ENEMY;
                }

                /// <summary>
                /// Resets the talent modifiers of the alive units.
                /// </summary>
                protected override void OnResetTeam()
                {
                    // Null entries in the alive list are skipped rather than reset.
                    for (int i = 0; i < m_AllUnitsAlive.Count; i++)
                    {
                        if (m_AllUnitsAlive[i] != null)
                        {
                            m_AllUnitsAlive[i].UpdateTalentsModifiers(null);
                        }
                    }
                }
            #endregion protected methods

            #region public methods (5)
                /// <summary>
                /// Choses the team's AI decision.
                /// </summary>
                public void MakeAIDecision()
                {
                    // With no active units left, the team reports that it has finished without
                    // picking anyone.
                    if (m_ActiveUnits.Count == 0)
                    {
                        SendTeamFinishedEvent();
                        return;
                    }

                    UnitController currentUnit = m_ActiveUnits[0];
                    // An inactive first unit is moved to the non-active queue and the rest of the
                    // list is scanned. If removing it leaves the list empty, currentUnit stays
                    // null and the check below ends the turn.
                    if (!currentUnit.gameObject.activeInHierarchy)
                    {
                        m_NonActiveUnits.Enqueue(currentUnit);
                        m_ActiveUnits.Remove(currentUnit);
                        currentUnit = null;
                        for (int i = 0; i < m_ActiveUnits.Count; i++)
                        {
                            currentUnit = m_ActiveUnits[i];
                            if (currentUnit && currentUnit.gameObject.activeInHierarchy)
                            {
                                break;
                            }
                        }
                    }

                    if (currentUnit == null)
                    {
                        SendTeamFinishedEvent();
                        return;
                    }

                    // Only units with intelligence go through decision making; the others fall to
                    // the wait branch at the end.
                    if (currentUnit.HasIntelligence)
                    {
                        if (m_Debugging)
                        {
                            AIDebug.Debug("=================================================");
                            AIDebug.Debug(string.Format("{0} Making decision", currentUnit.name));
                        }

                        /// The AI Makes it's decision
                        Intelligence unitInteligence = currentUnit.Intelligence;

                        // Takes the tiles of every alive UnitController in the scene, of any team,
                        // and then adds the unit's combat-range tiles. The HashSet keeps one copy
                        // of a tile that is both occupied and in range.
                        UnitController[] interactables = FindObjectsOfType<UnitController>();
                        m_AllUnitTiles.Clear();
                        m_AllUnitTiles.UnionWith
                        (
                            interactables.Where(unit => unit.IsAlive)
                                         .Select(unit => unit.m_Tile)
                                         .ToList()
                        );

                        /// Tiles with enemyes.
                        List<TileController> tilesInCombatRange = unitInteligence.GetTilesInCombatRange();
                        m_AllUnitTiles.UnionWith(tilesInCombatRange);

                        /// Selecting the higest probabilty decision.
                        DecisionMaker unitDecision = unitInteligence.GetHigestDecision(m_AllUnitTiles.ToArray(), m_Debugging);

                        if (m_Debugging)
                        {
                            if (unitDecision != null)
                            {
                                AIDebug.Debug(string.Format("Highest Decision = {0}", unitDecision.name));
                            }
                            else
                            {
                                AIDebug.Debug(string.Format("Highest Decision = null"));
                            }

                            AIDebug.Debug("=================================================");
                        }

                        /// Performing the Decision
                        if (null != unitDecision)
                        {
                            // The performer is set first. A decision without a target tile still
                            // ends in a wait action.
                            m_InteractionData.m_Performer = currentUnit;
                            TileController startTile = currentUnit.m_Tile;
                            TileController endTile = unitDecision.Target;
                            if (endTile == null)
                            {
                                DecidePerformWaitAction(currentUnit);
                                return;
                            }
                            else
                            {
                                m_InteractionData.m_Receiver = endTile;
                            }

                            // A decision with a move zeroes reach, and otherwise a decision with
                            // reach zeroes move. For example, with move 4, reach 2 and
                            // ContainsMove, the search runs with (4, 0). The int casts truncate,
                            // so 3.7 becomes 3.
                            float moveStat = currentUnit.m_UnitInfo.CurrentStatus.m_Move;
                            float reachStat = currentUnit.m_UnitInfo.CurrentStatus.m_Reach;
                            if (unitDecision.ContainsMove)
                            {
                                reachStat = 0f;
                            }
                            else if (unitDecision.ContainsReach)
                            {
                                moveStat = 0f;
                            }

                            MapController map = currentUnit.Intelligence.m_MapController;
                            // Pathing runs only when the decision needs to move and the neighbour
                            // search returns true. When the search fails, no move is queued, but
                            // the decision's own action is still added below.
                            if (unitDecision.NeedsToMove && map.m_PathFinder.FindMoveAndReachNeighbours(startTile, (int)moveStat, (int)reachStat))
                            {
                                // A null or empty path turns the whole decision into a wait, with
                                // nothing else performed.
                                List<TileController> path = map.FindValidPath(startTile, endTile, unitDecision.GetDecisionType());
                                if (path != null && path.Count > 0)
                                {
                                    m_InteractionData.m_CurrentPath = path;
                                    m_InteractionData.m_Actions.Add(m_MoveType);
                                }
                                else
                                {
                                    DecidePerformWaitAction(currentUnit);
                                    return;
                                }
                            }

                            // The decision's action is queued after any move. A decision that is
                            // itself a move is not queued a second time.
                            if (m_MoveType != unitDecision.GetDecisionType())
                            {
                                m_InteractionData.m_Actions.Add(unitDecision.GetDecisionType());
                            }

                            // Emptied before acting, so candidates from this unit do not carry
                            // over into the next decision.
                            m_AllUnitTiles.Clear();
                            PerformAction(ref m_InteractionData);
                        }
                        else
                        {
                            // No decision was found, so the unit waits.
                            m_AllUnitTiles.Clear();
                            DecidePerformWaitAction(currentUnit);
                        }
                    }
                    else
                    {
                        // A unit with no intelligence waits, so the turn goes on to the next unit.
                        Debug.LogError(string.Format("AI of the {0} does no contains intelligence ", currentUnit.name));
                        // Waiting here keeps the turn moving; OnUnitFinished then picks the next
                        // active unit.
                        DecidePerformWaitAction(currentUnit);
                    }
                }

                /// <summary>
                /// Performs the wait action.
                /// </summary>
                /// <param name="currentUnit">Current unit.</param>
                private void DecidePerformWaitAction(UnitController currentUnit)
                {
                    // Drops any action types already queued, so the wait is the only action this
                    // unit performs.
                    m_InteractionData.m_Actions.Clear();
                    m_InteractionData.AddWaitAction();
                    m_InteractionData.m_Performer = currentUnit;
                    PerformAction(ref m_InteractionData);
                }

                /// <summary>
                /// Clear this instance.
                /// </summary>
                public override void ClearSelection()
                {
                    // Resets the shared interaction data that MakeAIDecision fills for each unit.
                    m_InteractionData.ClearData();
                }

                /// <summary>
                /// Ons the turn started.
                /// </summary>
                public override void OnTurnStarted()
                {
                    // The debug file is cleared once per turn, before the first decision is
                    // logged.
                    if (m_Debugging)
                    {
                        m_Debug.ClearFile();
                    }

                    MakeAIDecision();
                }

                /// <summary>
                /// Ons the unit finished.
                /// </summary>
                public override void OnUnitFinished()
                {
                    // Makes another decision only while units are still waiting to act; the
                    // team-finished event comes from MakeAIDecision.
                    if (m_ActiveUnits.Count > 0)
                    {
                        MakeAIDecision();
                    }
                }

                public override void SetUnitDirection(UnitController unit)
                {
                    // Enemy units face with a false flip, and player units with true.
                    unit.m_StateController.m_UnitFacade.FlipHorizontal(false);
                }
            #endregion public methods

            #region private methods (5)
                /// <summary>
                /// Gets the debug component and creates the tiles set.
                /// </summary>
                private void Start()
                {
                    // Runs before any decision, since MakeAIDecision uses m_AllUnitTiles without
                    // checking for null.
                    m_Debug = GetComponent<AIDebug>();
                    m_AllUnitTiles = new HashSet<TileController>();
                    m_Debugging = false;
                }

                /// <summary>
                /// Initializes the team.
                /// </summary>
                /// <param name="unitsInfo">Units info.</param>
                /// <param name="spawnController">Spawn controller.</param>
                /// <param name="interactionData">Interaction data.</param>
                /// <param name="combat">Combat.</param>
                internal override void InitializeTeam(UnitInfo[] unitsInfo, MapSpawnController spawnController, InteractionData interactionData, CombatController combat)
                {
                    // The deploying flag stays raised from here until the towers have been set up
                    // at the end of the method.
                    GameManager.Instance.m_IsDeploying = true;
                    m_CombatController = combat;

                    // The retake count is read only for retake missions. It counts as a second
                    // retake when the count is above 1: a count of 2 gives true, and a count of 1
                    // gives false.
                    int retakeMissionCount = 0;
                    if (combat.IsRetakeMission)
                    {
                        retakeMissionCount = combat.PlayerInfo.GetRetakeMissionsCount();
                    }

                    bool isSecondRetakeMission = retakeMissionCount > 1;

                    EnemySpawnData[] enemiesSpawnDatas = spawnController.GetEnemies(isSecondRetakeMission, combat.PlayerInfo.CurrentPhase.m_CurrentCP, combat.IsRetakeMission);
                    int numberEnemyes = enemiesSpawnDatas.Length;

                    TileController[] unitsTiles = new TileController[numberEnemyes];
                    // The unitsInfo argument is replaced by a new array sized from the spawn data,
                    // so the value passed in is not used.
                    unitsInfo = new UnitInfo[numberEnemyes];

                    bool spawnSucces = false;
                    for (int i = 0; i < numberEnemyes; i++)
                    {
                        // Levels are clamped to the range 1 to 3, so 5 becomes 3 and 0 becomes 1.
                        enemiesSpawnDatas[i].m_Level = Mathf.Clamp(enemiesSpawnDatas[i].m_Level, 1, 3);

                        // An AutoType of "None" gives a plain unit built from Role. Otherwise the
                        // unit is built from AutoType, and unless Role is "Auto" it also gets a
                        // pilot built from Role, marked as not a target.
                        if (enemiesSpawnDatas[i].AutoType.Equals("None"))
                        {
                            unitsInfo[i] = SetAiUnit(enemiesSpawnDatas[i]);
                        }
                        else
                        {
                            unitsInfo[i] = SetAiUnit(enemiesSpawnDatas[i], true);
                            if (!enemiesSpawnDatas[i].Role.Equals("Auto"))
                            {
                                unitsInfo[i].m_PilotInfo = SetAiUnit(enemiesSpawnDatas[i]);
                                unitsInfo[i].m_PilotInfo.m_Target = false;
                            }
                        }

                        // Setting tile.
                        TileController tile = null;
                        // Spawn coordinates are truncated to ints before the map lookup.
                        IntVector2 positon = new IntVector2((int)enemiesSpawnDatas[i].m_Position.x, (int)enemiesSpawnDatas[i].m_Position.y);
                        if (combat.m_MapController.TryGetTile(ref positon, out tile))
                        {
                            int previousIndex = i - 1;
                            // In retake missions, the previous entry's random range may move this
                            // unit onto a tile taken from that previous entry's spawn data.
                            // spawnSucces is fed back in, so after one success the later entries
                            // keep their own tiles.
                            if (combat.IsRetakeMission && i > 0 && enemiesSpawnDatas[previousIndex].m_HasRandomRange)
                            {
                                spawnSucces = GetRandomNeighbourTile(combat, enemiesSpawnDatas[previousIndex], spawnController.m_Asset.m_ProbalityOfSpawnInNeighbour, ref tile, ref spawnSucces);
                            }

                            unitsTiles[i] = tile;
                        }
                        else
                        {
                            // A position outside the map leaves this unit's tile entry unassigned,
                            // and the loop carries on.
                            Debug.LogErrorFormat("Trying to get a Tile = [{0}, {1}] out of the map range", positon.x, positon.y);
                        }
                    }

                    Setup(unitsInfo, unitsTiles, interactionData);

                    // SetupTowers iterates m_AllUnitsAlive, so it runs after Setup.
                    SetupTowers(spawnController);
                    GameManager.Instance.m_IsDeploying = false;
                }

                private bool GetRandomNeighbourTile(CombatController combat, EnemySpawnData enemiesSpawnData, float minProb, ref TileController freeNeighbourTile, ref bool spawnSucces)
                {
                    // Random.Range with floats includes both ends, so the roll lies in [0.1, 1].
                    // For example, with minProb 0.55 a roll of 0.4 passes and 0.8 fails. A minProb
                    // below 0.1 never passes, and one of 1 or more always does.
                    float value = Random.Range(0.1f, 1f);
                    if (value <= minProb)
                    {
                        TileController tile = combat.m_MapController.GetTileFromSpawnData(enemiesSpawnData);
                        // The tile is replaced only when one is found and no earlier relocation
                        // has succeeded.
                        if (tile != null && !spawnSucces)
                        {
                            freeNeighbourTile = tile;
                            return true;
                        }

                        return false;
                    }

                    return false;
                }

                private void SetupTowers(MapSpawnController spawnController)
                {
                    for (int i = 0; i < m_AllUnitsAlive.Count; i++)
                    {
                        // Only units flagged as towers are cast to TowerController and given the
                        // spawn controller's renderer setup.
                        if (m_AllUnitsAlive[i].IsTower)
                        {
                            TowerController tower = (TowerController)m_AllUnitsAlive[i];

                            tower.SetupTowerRenderer(spawnController);
                        }
                    }
                }


                /// <summary>
                /// Sets the ai unit.
                /// </summary>
                /// <returns>The ai unit.</returns>
                /// <param name="enemySpawnData">Enemy spawn data.</param>
                /// <param name="isAuto"><c>true</c> if is auto; otherwise, <c>false</c>.</param>
                private UnitInfo SetAiUnit(EnemySpawnData enemySpawnData, bool isAuto = false)
                {
                    // Builds a fresh UnitInfo whose role comes from AutoType for an auto unit and
                    // from Role otherwise. Level and target flag are copied from the spawn data.
                    UnitInfo unitInfo = new UnitInfo();

                    ///Set Enemy Default Roles
                    unitInfo.SetInitial(enemySpawnData.Team, isAuto ? enemySpawnData.AutoType : enemySpawnData.Role);

                    /// Set current unit properties.
                    unitInfo.m_CurrentLevel = enemySpawnData.m_Level;
                    unitInfo.m_Target = enemySpawnData.m_Target;

                    return unitInfo;
                }
            #endregion private methods
    }
}
