using UnityEngine;
using UnityEngine.UI;
using Revolution.Game.Unit;

namespace Revolution.Game.UI
{
    /// <summary>
    /// Picks the base background sprite from the name of the unit's team layer.
    /// </summary>
    public class BackgroundTeamInfoComponent : UnitInfoComponent
    {
        /// <summary>
        ///  to handle background teams
        /// </summary>
        [SerializeField]
        private Image m_BackgroundTeam;

        public override void Show(UnitController unit, InteractionData data)
        {
            GetbackgroundTeam(unit);
        }
        /// <summary>
        /// Universal method allowing to recover the color of the team according to the active unit
        /// </summary>
        /// <param name="unit"></param> unit controller active
        private void GetbackgroundTeam(UnitController unit)
        {
            string teamColor = GameManager.Instance.TeamLayerManager.LayerToName(unit.m_UnitData.m_Team);
            m_BackgroundTeam.sprite = m_Controller.GetBaseSprite(teamColor);
        }
    }
}
