/*
 * Controls the player's team: it marks the team as ALLY, deploys its units on a 3×3 block of tiles
 * starting from the map's deploy position, and turns clicks into messaging events that the combat
 * side handles. MakeInputDecision either selects a performer, sending SELECT_UNIT or
 * RANGE_FOR_ACTION, or targets a clicked unit's tile with UNIT_INTERACTION, writing the performer
 * or receiver into the InteractionData it is given. SelectNewUnit cycles through the active units
 * with an endless enumerator that is created at the end of InitializeTeam, so InitializeTeam must
 * run before it.
 */
namespace Revolution.Game.Team
{
    using System;
    using System.Collections.Generic;
    using TortaRia.Core;
    using TortaRia.Core.Messaging;
    using TortaRia.Core.Messaging.EventSystem;
    using Revolution.Game.GameMenu;
    using Revolution.Game.Map;
    using Revolution.Game.Messaging;
    using Revolution.Game.Messaging.Event;
    using Revolution.Game.Unit;
    using UnityEngine;

    /// <summary>
    /// Controlls player's team.
    /// </summary>
    public class PlayerController : TeamController
    {
        #region fields (2)
            public TeamData m_TeamDataTest;
            /// <summary>
            /// Endless enumerator over the active units, created in InitializeTeam and advanced
            /// once per SelectNewUnit call.
            /// </summary>
            private IEnumerator<UnitController> m_UnitsEnumerator;
        #endregion fields

        #region protected methods (2)
            /// <summary>
            /// Sets the team alignment.
            /// </summary>
            protected override void OnInitializeTeam()
            {
                m_Alignment = Alignment.ALLY;
            }

            /// <summary>
            /// Resets the talent modifiers of the alive units.
            /// </summary>
            protected override void OnResetTeam()
            {
                // Null entries in the alive list are skipped.
                for (int i = 0; i < m_AllUnitsAlive.Count; i++)
                {
                    if (m_AllUnitsAlive[i] != null)
                    {
                        m_AllUnitsAlive[i].UpdateTalentsModifiers(null);
                    }
                }
            }
        #endregion protected methods

        #region public methods (4)
            /// <summary>
            /// Clear this instance.
            /// </summary>
            public override void ClearSelection()
            {
                // These three turn overrides only log a warning; player turns are driven by
                // MakeInputDecision and SelectNewUnit.
                Debug.LogWarning("AIController::ClearSelection");
            }

            /// <summary>
            /// Ons the turn started.
            /// </summary>
            public override void OnTurnStarted()
            {
                Debug.LogWarning("AIController::OnTurnStarted");
            }

            /// <summary>
            /// Ons the unit finished.
            /// </summary>
            public override void OnUnitFinished()
            {
                Debug.LogWarning("AIController::OnUnitFinished");
            }

            public override void SetUnitDirection(UnitController unit)
            {
                // Player units are flipped, and AI units are not.
                unit.m_StateController.m_UnitFacade.FlipHorizontal(true);
            }
        #endregion public methods

        #region private methods (6)
            /// <summary>
            /// Initializes the team.
            /// </summary>
            /// <param name="unitsInfo">Units info.</param>
            /// <param name="spawnController">Spawn controller.</param>
            /// <param name="interactionData">Interaction data.</param>
            /// <param name="combat">Combat.</param>
            internal override void InitializeTeam(UnitInfo[] unitsInfo, MapSpawnController spawnController, InteractionData interactionData, CombatController combat)
            {
                m_CombatController = combat;

                // Nine slots for a 3×3 block. Columns go right from the deploy x and rows go down
                // from the deploy y, so a base of (5, 8) covers x 5 to 7 on rows 8, 7 and 6.
                TileController[] unitsTiles = new TileController[9];
                Vector2 basePositon = spawnController.GetDeployPosition();

                int baseX = (int)basePositon.x;
                int baseY = (int)basePositon.y;
                int tileIndex = 0;
                for (int y = 0; y < 3; y++)
                {
                    for (int x = 0; x < 3; x++)
                    {
                        IntVector2 positon = new IntVector2(baseX + x, baseY - y);
                        // tileIndex advances only when a tile is found, so found tiles fill
                        // consecutive slots from index 0.
                        if (combat.m_MapController.TryGetTile(ref positon, out unitsTiles[tileIndex]))
                        {
                            tileIndex++;
                        }
                        else
                        {
                            Debug.LogErrorFormat("Trying to get a Tile = [{0}, {1}] out of the map range", positon.x, positon.y);
                        }
                    }
                }

                Setup(unitsInfo, unitsTiles, interactionData);
                // The enumerator is created after Setup, which it follows when it reads
                // m_ActiveUnits.
                m_UnitsEnumerator = GetCurrentUnitEnumerator();
            }

            internal bool MakeInputDecision(InteractionData data)
            {
                UnitController currentSelectedUnit = data.m_CurrentClickedInteractable as UnitController;
                // Clicks on anything other than a unit are rejected, as are units that cannot act
                // when no performer has been chosen yet.
                if (currentSelectedUnit == null || (data.m_Performer == null && !currentSelectedUnit.CanPerformAnyAction))
                {
                    return false;
                }

                /// Selecting the AI decision
                if (data.m_Performer == null || data.m_Receiver == currentSelectedUnit)
                {
                    Alignment teamAlignment = currentSelectedUnit.m_UnitInfo.m_Alignment;
                    // The player cannot select enemy units as performers.
                    if (teamAlignment == Alignment.ENEMY)
                    {
                        return false;
                    }

                    /// Get Character
                    data.m_Performer = currentSelectedUnit;
                    // A no-cost action takes priority over a costed one. If neither is possible,
                    // the method returns false with m_Performer already set.
                    if (currentSelectedUnit.CanPerformActionWithNoCost)
                    {
                        /// Send event to combat controll that a unit as been clicked.
                        this.SendSelectUnitEvent(data);
                        return true;
                    }

                    if (currentSelectedUnit.CanPerformActionWithCost)
                    {
                        /// Send event to combat controll that a unit as been clicked.
                        this.SendRangeForActionsEvent(data);
                        return true;
                    }
                }
                else
                {
                    // Interaction branch: the clicked unit's tile must carry a current action, and
                    // that tile becomes the receiver.
                    if (currentSelectedUnit.m_Tile == null || currentSelectedUnit.m_Tile.m_CurrentAction == null)
                    {
                        return false;
                    }

                    /// Send event to combat controll that a unit as been clicked.
                    data.m_Receiver = currentSelectedUnit.m_Tile;
                    this.SendUnitInteractionEvent(data);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Sends unit interaction event.
            /// </summary>
            private void SendUnitInteractionEvent(InteractionData interactionData)
            {
                UnitInteractionEvent resultEvent = new UnitInteractionEvent(interactionData);
                // All three senders wrap the same InteractionData in a UnitInteractionEvent and
                // dispatch it on the "GamePlay" channel, differing only in the event id.
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.UNIT_INTERACTION, resultEvent);
            }

            /// <summary>
            /// Sends range for actions event.
            /// </summary>
            private void SendRangeForActionsEvent(InteractionData interactionData)
            {
                UnitInteractionEvent resultEvent = new UnitInteractionEvent(interactionData);
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.RANGE_FOR_ACTION, resultEvent);
            }

            /// <summary>
            /// Sends select unit event.
            /// </summary>
            private void SendSelectUnitEvent(InteractionData interactionData)
            {
                UnitInteractionEvent resultEvent = new UnitInteractionEvent(interactionData);
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.SELECT_UNIT, resultEvent);
            }

            internal bool HasHeroes()
            {
                foreach (var unit in this.m_AllUnits)
                {
                    // Checks m_AllUnits, not only the alive units, so a fallen hero still counts.
                    if (unit.m_Hero) return true;
                }
                return false;
            }
        #endregion private methods
    
            #region properties (1)
                /// <summary>
                /// Gets a value indicating whether this <see cref="PlayerController" /> can select unit.
                /// </summary>
                /// <value><c>true</c> if can select unit; otherwise, <c>false</c>.</value>
                public bool CanSelectUnit
                {
                    get
                    {
                        // Selection is allowed only while some unit can still act and no unit is
                        // in the middle of an action.
                        return HasActiveUnits() && !HasUnitPerformingAction();
                    }
                }
            #endregion properties

            public IEnumerator<UnitController> GetCurrentUnitEnumerator()
            {
                // The index wraps to 0 whenever it goes past the list, including when the list has
                // shrunk. With three units, it yields indices 0, 1, 2, 0, and so on.
                int currentIndex = 0;
                while (true)
                {
                    // An empty active list yields null, which SelectNewUnit skips; the enumerator
                    // goes on and selects again once the list is filled.
                    if (m_ActiveUnits == null || m_ActiveUnits.Count == 0)
                    {
                        yield return null;
                        continue;
                    }

                    if (currentIndex >= m_ActiveUnits.Count)
                        currentIndex = 0;

                    // With one active unit, that unit is yielded from both statements, so it comes
                    // back on two consecutive MoveNext calls.
                    if (m_ActiveUnits.Count == 1)
                    {
                        currentIndex = 0;
                        yield return m_ActiveUnits[currentIndex];
                    }

                    yield return m_ActiveUnits[currentIndex];

                    currentIndex++;
                    if (currentIndex >= m_ActiveUnits.Count)
                        currentIndex = 0;
                }
            }

            public void SelectNewUnit(InteractionData data)
            {
                // MoveNext keeps returning true because the loop never ends; a null Current only
                // means that no unit is active.
                if (m_UnitsEnumerator.MoveNext())
                {
                    UnitController current = m_UnitsEnumerator.Current;
                    if (current == null)
                        return;

                    // Same precedence as MakeInputDecision. A unit that can do neither action is
                    // skipped, and data stays unchanged.
                    if (current.CanPerformActionWithNoCost)
                    {
                        data.m_Performer = current;
                        this.SendSelectUnitEvent(data);
                    }
                    else if (current.CanPerformActionWithCost)
                    {
                        data.m_Performer = current;
                        this.SendRangeForActionsEvent(data);

                    }
                }
            }
    }
}
