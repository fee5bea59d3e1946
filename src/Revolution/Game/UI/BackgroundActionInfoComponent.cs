/*
 * Tints a background image by the kind of action the interaction carries, asking the combat UI
 * controller for the color; the base class's Init must have set that controller before Show runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolution.Game.Unit;


namespace Revolution.Game.UI
{
    public class BackgroundActionInfoComponent : UnitInfoComponent
    {

        [SerializeField]
        private Image m_BackgroundTeam;

        public override void Show(UnitController unit, InteractionData data)
        {
            // The order sets priority: when several actions exist, attack wins over heal, heal
            // over repair and repair over join-in; with none of them the image turns black.
            if (data.HasAttack())

            {
                m_BackgroundTeam.color = m_Controller.GetBackgroundActionColor(data.m_AttackType);
            }
            else if (data.HasHeal())
            {
                m_BackgroundTeam.color = m_Controller.GetBackgroundActionColor(data.m_HealType);
            }
            else if (data.HasRepair())
            {
                m_BackgroundTeam.color = m_Controller.GetBackgroundActionColor(data.m_RepairType);
            }
            else if (data.HasJoinIn())
            {
                m_BackgroundTeam.color = m_Controller.GetBackgroundActionColor(data.m_JoinInType);
            }
            else
            {
                m_BackgroundTeam.color = Color.black;
            }


        }
    }
}
