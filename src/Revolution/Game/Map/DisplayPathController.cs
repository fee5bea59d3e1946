/*
 * Places marker objects along a path of tiles. Each inner tile but the last gets a straight arrow
 * or a mirrored corner piece, and the last inner tile gets a head piece. Every marker is pushed
 * onto one stack, which Start creates, so ClearDisplayPath can destroy all of them before the next
 * path is drawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Revolution.Game.Map
{
    public class DisplayPathController : MonoBehaviour
    {
        [SerializeField]
        private BaseInteractableController m_ArrowPrefab;

        [SerializeField]
        private BaseInteractableController m_CornerPrefab;

        [SerializeField]
        private BaseInteractableController m_DirectionGuideLineHeadPrefab;

        /// <summary>
        /// Every marker spawned since the last clear. It is null until Start runs, and DisplayPath
        /// needs it by then because each spawn pushes onto it.
        /// </summary>
        private Stack<BaseInteractableController> m_CurrentDisplayPlath;

        private void Start()
        {
            m_CurrentDisplayPlath = new Stack<BaseInteractableController>();
        }

        /// <summary>
        /// The first and last tiles never get a marker: the loop visits only inner tiles j, with i
        /// the tile before and j + 1 the tile after. A path of two tiles spawns nothing, and with
        /// three tiles only the head lands on the middle tile. All spawning happens in the first
        /// step, before the single yield.
        /// </summary>
        internal IEnumerator DisplayPath(TileController[] path)
        {
            if (path == null || path.Length <=1)
            {
                yield break;
            }
            for(int i = 0, j = 1; j < (path.Length - 1) ; j++, i++)
            {
                Vector3 posA = path[i].transform.position;
                Vector3 posB = path[j].transform.position;
                Vector3 diff = (posB - posA).normalized;
                int nextIndex = j + 1;
                if (nextIndex < path.Length)
                {
                    Vector3 posC = path[nextIndex].transform.position;
                    Vector3 diff2 = (posC - posB).normalized;
                    // Only an exact dot product of 1, the same direction in and out, counts as
                    // straight; any turn or reversal is a corner.
                    bool isCorner = !(Vector3.Dot(diff, diff2) == 1);
                    if (isCorner)
                    {
                        // The last inner tile always gets the head piece, turn or not, pointing
                        // along the incoming direction.
                        if(nextIndex == path.Length - 1)
                        {
                            InstatiateArrow(m_DirectionGuideLineHeadPrefab, posB, diff);
                            continue;
                        }
                        InstatiateArrow(m_CornerPrefab, posB, diff);
                        // The corner just spawned is on top of the stack, so it is popped to scale
                        // it and pushed back to keep it tracked.
                        BaseInteractableController arrow  = m_CurrentDisplayPlath.Pop();
                        // The sign of the cross product's y gives the turn side, and the corner is
                        // mirrored on local z to match. East (1,0,0) then north (0,0,1) gives
                        // cross (0,-1,0) and a z scale of 1; turning south (0,0,-1) instead gives
                        // (0,1,0) and a z scale of -1.
                        Vector3 cross = Vector3.Cross(diff, diff2);
                        float newScale = -1 * cross.y;
                        arrow.transform.localScale = new Vector3(1, 1, newScale);
                        m_CurrentDisplayPlath.Push(arrow);
                    }
                    else
                    {
                        if (nextIndex == path.Length - 1)
                        {
                            InstatiateArrow(m_DirectionGuideLineHeadPrefab, posB, diff);
                            continue;
                        }
                        InstatiateArrow(m_ArrowPrefab, posB, diff);
                    }       
                }
                else
                {
                    // Not reached while the loop stops at Length - 1, because nextIndex is then
                    // always below Length.
                    if (nextIndex == path.Length - 1)
                    {
                        InstatiateArrow(m_DirectionGuideLineHeadPrefab, posB, diff);
                        continue;
                    }
                    InstatiateArrow(m_ArrowPrefab, posB, diff);
                }
            }
            yield return null;

        }

        private void InstatiateArrow(BaseInteractableController prefab, Vector3 currentPosition, Vector3 currentDirection)
        {
            // Atan2 gives the counterclockwise angle from +X in the XZ plane, and 360 minus its
            // degrees is a Y rotation that lays the prefab's local +X along the direction. East
            // (1,0,0) gives 360, the same as 0; north (0,0,1) gives 90 degrees and a yaw of 270.
            float angle = Mathf.Atan2(currentDirection.z, currentDirection.x);
            float degreeAngle = 360 - (angle * Mathf.Rad2Deg);
            BaseInteractableController newArrow = Instantiate(prefab);
            newArrow.transform.position = currentPosition;

            newArrow.transform.rotation = Quaternion.Euler(0, degreeAngle, 0);
            m_CurrentDisplayPlath.Push(newArrow);
        }

        internal void ClearDisplayPath()
        {
            // Returns early if Start has not created the stack yet. Otherwise it pops until empty,
            // so every tracked marker is destroyed and the stack is ready for the next path.
            if(m_CurrentDisplayPlath == null || m_CurrentDisplayPlath.Count == 0)
            {
                return;
            }

            while(m_CurrentDisplayPlath.Count > 0)
            {
                BaseInteractableController currentArrow = m_CurrentDisplayPlath.Pop();
                Destroy(currentArrow.gameObject);
            }

        }
    }
}
