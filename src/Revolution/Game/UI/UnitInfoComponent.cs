/*
 * Base for the combat HUD's unit panels: Init stores the combat UI controller that subclasses read
 * in Show, so Init has to run first.
 */
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.UI
{
    public abstract class UnitInfoComponent : MonoBehaviour
    {
        protected CombatUIController m_Controller;
        public abstract void Show(UnitController unit, InteractionData data);
        public virtual void Init(CombatUIController controller)
        {
            m_Controller = controller;
        }
    }
}
