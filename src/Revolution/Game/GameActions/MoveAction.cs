/*
 * Moves the performer along the planned path with a DOTween path tween, taking one m_TimeStep per
 * tile. Tile occupancy is updated at each waypoint, and the final tile is settled when the tween
 * completes. The starting tile is saved first so CancelAction can return to it. Moving is paid
 * through ConsumeActionWithNoCost, and an ally Soldier crossing a forest tile increments an
 * achievement.
 */
using System;
using System.Collections.Generic;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;
using DG.Tweening;

namespace Revolution.Game.GameActions
{
    public class MoveAction : GameAction
    {
        private Transform m_Transform;
        private UnitController m_UnitController;

        [SerializeField]
        private TileController[] m_ForestTiles;


        [SerializeField]
        private float m_TimeStep = 0.4f;

        protected override void ConsumeCoast(InteractionData interactionData)
        {
            UnitController performer = interactionData.m_Performer;
            performer.ConsumeActionWithNoCost();
        }

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            // This is saved before any movement so a later cancel can put the unit back here.
            interactionData.m_LastPerformerPosition = interactionData.m_Performer.m_Tile;

            List<TileController> path = interactionData.m_CurrentPath;

            m_Transform = interactionData.m_Performer.gameObject.transform;
            m_UnitController = interactionData.m_Performer;

            DistributeAchievements(interactionData.m_Performer, path);


            Move(path, callBack);
        }

        private void DistributeAchievements(UnitController performer, List<TileController> path)
        {
            if (performer.IsAlly(Alignment.ALLY) && 
                performer.m_UnitData.m_Role == GameManager.Instance.RoleLayerManager.NameToLayer("Soldier"))
            {
                int desiredTiles = 0;
                // Tiles match by name, not by reference, and the break counts each path tile once.
                // Only a count above zero matters: a path through 2 forest tiles still increments
                // once.
                foreach(TileController tile in path)
                {
                    foreach(TileController desired in m_ForestTiles)
                    {
                        if(tile.name.Equals(desired.name))
                        {
                            desiredTiles++;
                            break;
                        }
                    }
                }

                if(desiredTiles > 0)
                {
                    GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID_CAMOUFLAGE", null);
                }
            }
        }

        private void Move(List<TileController> path, Action callBack)
        {
            CastState moveState = m_UnitController.m_StateController.m_MoveState as CastState;

            // An empty path calls back at once and leaves the state and the talent modifiers
            // untouched.
            if (path.Count == 0)
            {
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }

            m_UnitController.ClearTalentsModifiers();

            if (moveState != null)
            {
                m_UnitController.m_StateController.ChangeState(moveState);
            }

            Vector3[] vecPath = new Vector3[path.Count];
            for (int i = 0; i < vecPath.Length; i++)
            {
                // Each waypoint keeps the unit's current height and takes only x and z from its
                // tile.
                vecPath[i] = new Vector3(
                                 path[i].transform.position.x,
                                 m_Transform.position.y,
                                 path[i].transform.position.z);
            }

            // The total time grows with path length. For example, 3 tiles at 0.4 s take 1.2 s at
            // constant speed.
            float time = vecPath.Length * m_TimeStep;
            m_Transform.DOPath(vecPath, time, PathType.Linear, PathMode.Full3D
            ).SetEase(Ease.Linear
            ).OnWaypointChange(index =>
            {
                // Indexes past the end of path are ignored.
                if (index >= path.Count)
                {
                    return;
                }

                TileController currentTile = path[index];
                int previousIndex = index - 1;
                // For index 0, the previous position comes from the unit's m_Tile.
                Vector3 previousPosition = previousIndex >= 0 ? path[previousIndex].transform.position : m_UnitController.m_Tile.transform.position;
                // A move state that is not a CastState casts nothing; the unit still moves.
                if (moveState != null)
                {
                    moveState.Cast(currentTile.transform.position, previousPosition);
                }
                // The unit is released from its tile at every waypoint and takes the new tile only
                // when no unit is on it. An occupied tile is passed over without being claimed.
                m_UnitController.SetTile(null);

                if (currentTile.HasUnit == false)
                {
                    m_UnitController.m_Tile = currentTile;
                    currentTile.m_UnitInTile = m_UnitController;
                }
            }).OnComplete(() =>
            {
                // SetTile settles the unit on the last tile it claimed. The talent modifiers
                // cleared before the move are applied again for the new spot.
                m_UnitController.SetTile(m_UnitController.m_Tile);
                m_UnitController.ApplyTalentsModifiers();

                if (callBack != null)
                {
                    // The shared m_CurrentPath list is cleared only when a callback was given.
                    vecPath = null;
                    path.Clear();
                    callBack();
                }
            }
            );
        }
    }
}
