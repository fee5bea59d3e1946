/*
 * Keeps a growable pool of UIEmptyAutoArrow instances under this transform and hands one to an
 * AutoController on request. GetArrow reuses the first pooled arrow that reports IsAvailable and
 * only instantiates a new one when none is free. New arrows are parented here, reset to a local
 * identity transform, given the HUD controller and set up before joining the pool. Init must run
 * before GetArrow, since it creates the pool list.
 */
using Revolution.Game.Unit;
using Revolution.UI.GameCombat;

using System.Collections.Generic;

using UnityEngine;

namespace Revolution.Game.UI
{
    public class CombatEmptyAutoArrowController : MonoBehaviour
    {
        [SerializeField]
        private UIEmptyAutoArrow m_Prefab;

        private List<UIEmptyAutoArrow> m_Pool;
        private CombatHUDController m_CombatHUDController;

        internal void Init(CombatHUDController controller)
        {
            m_CombatHUDController = controller;
            m_Pool = new List<UIEmptyAutoArrow>();
        }

        internal void GetArrow(AutoController autoController)
        {
            for (int i = 0; i < m_Pool.Count; i++)
            {
                if (m_Pool[i].IsAvailable)
                {
                    m_Pool[i].Setup(autoController);
                    return;
                }
            }
            CreateNewArrow(autoController);
        }

        private UIEmptyAutoArrow CreateNewArrow(AutoController autoController)
        {
            UIEmptyAutoArrow newArrow = Instantiate(m_Prefab);
            newArrow.transform.SetParent(transform);
            newArrow.transform.localPosition = Vector3.zero;
            newArrow.transform.localScale = Vector3.one;
            newArrow.transform.localRotation = Quaternion.identity;
            newArrow.Init(m_CombatHUDController);
            newArrow.Setup(autoController);

            // Arrows are only ever added, so the pool grows to the largest number in use at once.
            m_Pool.Add(newArrow);

            return newArrow;
        }
    }
}
