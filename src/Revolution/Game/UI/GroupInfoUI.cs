/*
 * Acts as a composite over every other UnitInfoComponent on the same GameObject. Init collects
 * them, excluding itself, and initialises each with the controller, so Init must run before Show.
 * Show then forwards the same unit and data to each of them.
 */
using System.Linq;
using UnityEngine;
using Revolution.Game.Unit;
namespace Revolution.Game.UI
{
    public class GroupInfoUI : UnitInfoComponent
    {
        private UnitInfoComponent[] m_Infos;

        public override void Init(CombatUIController controller)
        {
            base.Init(controller);
            m_Infos = GetComponents<UnitInfoComponent>().Where(t => t != this).ToArray();
            for (int i = 0; i < m_Infos.Length; i++)
            {
                if (m_Infos[i] != this)
                {
                    m_Infos[i].Init(controller);
                }
            }
        }

        public override void Show(UnitController unit, InteractionData data)
        {
            for (int i = 0; i < m_Infos.Length; i++)
            {
                m_Infos[i].Show(unit, data);
            }
        }
    }
}
