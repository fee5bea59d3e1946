/*
 * Hands out target arrows to units from a pool of reusable arrows under this transform. Init must
 * run first, because it stores the HUD controller and creates the pool list. GetArrow then reuses
 * the first arrow that reports itself available, or it instantiates a new one and adds it to the
 * pool.
 */
namespace Revolution.Game.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class TargetArrowController : MonoBehaviour
    {
        [SerializeField]
        private UITargetArrow m_Prefab;

        private List<UITargetArrow> m_Pool;
        private Revolution.UI.GameCombat.CombatHUDController m_CombatHUDController;

        internal void Init(Revolution.UI.GameCombat.CombatHUDController controller)
        {
            m_CombatHUDController = controller;
            m_Pool = new List<UITargetArrow>();
        }

        internal void GetArrow(Game.Unit.UnitController unitController)
        {
            for (int i = 0; i < m_Pool.Count; i++)
            {
                // The scan is in pool order, so the earliest free arrow is always picked first.
                if (m_Pool[i].IsAvailable)
                {
                    m_Pool[i].Setup(unitController);
                    return;
                }
            }
            CreateNewArrow(unitController);
        }

        /// <summary>
        /// A new arrow is parented here with its local position, rotation and scale reset. It is
        /// then initialised with the HUD controller before it is set up for the unit.
        /// </summary>
        private UITargetArrow CreateNewArrow(Game.Unit.UnitController unitController)
        {
            var Arrow = Instantiate(m_Prefab);
            Arrow.transform.SetParent(transform);
            Arrow.transform.localPosition = Vector3.zero;
            Arrow.transform.localScale = Vector3.one;
            Arrow.transform.localRotation = Quaternion.identity;
            Arrow.Init(m_CombatHUDController);
            Arrow.Setup(unitController);
            m_Pool.Add(Arrow);
            return Arrow;
        }
    }
}
