/*
 * Base for AI scoring assets. Each subclass's DoFilter adds the target tiles it accepts to
 * m_FilteredUnits. Score runs DoFilter over every target, replaces the caller's array with the
 * kept tiles, and returns 1 if any remain or 0 if none do. Evaluate maps a score through m_Curve.
 * CheckIsInFilter restricts units by role when m_RoleFilter has entries.
 */
using System.Collections.Generic;
using Revolution.Game.Data.Mission;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;
using System;
using System.Linq;
using Revolution.Game.GameMenu;

namespace Revolution.Game.AI
{
    public abstract class Consideration : ScriptableObject
    {
        public string Name;
        public AnimationCurve m_Curve;

        [GameLayers.RoleLayer]
        [SerializeField] protected List<int> m_RoleFilter;
        /// <summary>
        /// A buffer owned by this asset and reused across Score calls. It is cleared at the start
        /// of each call, so earlier results do not carry over.
        /// </summary>
        protected List<TileController> m_FilteredUnits;
        protected bool m_HasFilter;

        [SerializeField]  protected ConsiderationActionType    m_ActionType;

        protected abstract void DoFilter(Intelligence intelligence, TileController current);

        private void OnEnable()
        {   
            m_FilteredUnits = new List<TileController>();
            
            if (m_RoleFilter != null)
            {
                m_HasFilter = m_RoleFilter.Count > 0;
            }
        }

        public virtual float Score(Intelligence intelligence, ref TileController[] targets)
        {   
            // m_HasFilter is recomputed here as well as in OnEnable, so role-list edits made after
            // the asset loaded still take effect.
            if (m_RoleFilter != null)
            {
                m_HasFilter = m_RoleFilter.Count > 0;
            }

            m_FilteredUnits.Clear();
            for(int i = 0; i < targets.Length; ++i)
            {
                var current = targets[i];
                
                DoFilter(intelligence, current);
            }

            // With Order, every original target not already kept is appended after the filtered
            // ones. The result then holds all targets, filtered ones first, and scores 1 whenever
            // targets is non-empty.
            if (m_ActionType == ConsiderationActionType.Order)
            {
                for (int i = 0; i < targets.Length; i++)
                {
                    var target = targets[i];
                    if (!m_FilteredUnits.Contains(target))
                    {
                        m_FilteredUnits.Add(target);
                    }
                }
            }

            // Because targets is passed by ref, the caller's array becomes the filtered set.
            targets = m_FilteredUnits.ToArray();

            return targets.Length > 0 ? 1 : 0;
        }

        public float Evaluate(float score)
        {
            return m_Curve.Evaluate(score);
        }

        public virtual void Reset()
        {
            Name = this.GetType().Name;
            // A straight curve from (0,0) to (1,1), so Evaluate returns its input unchanged for
            // scores between 0 and 1.
            m_Curve = new AnimationCurve( new Keyframe(0,0), new Keyframe(1,1));
        }

        /// <summary>
        /// Returns true when no role filter is set. Otherwise it returns true only if the unit's
        /// role is in m_RoleFilter.
        /// </summary>
        protected bool CheckIsInFilter(UnitController currentUnit)
        {
            if (m_HasFilter)
            {
                int role = currentUnit.m_UnitInfo.m_Role;

                return m_RoleFilter.Contains(role);
            }

            return true;
        }
    }
}
