/*
 * Swaps a background image for the detail sprite of the shown unit's team: the team layer is
 * turned into a name through the game manager, and the combat UI controller maps that name to a
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolution.Game.Unit;

namespace Revolution.Game.UI
{
    public class BackgroundDetailTeamInfoComponent : UnitInfoComponent
    {
        /// <summary>
        ///  to handle background teams
        /// </summary>
        [SerializeField]
        private Image m_BackgroundTeam;


        public override void Show(UnitController unit, InteractionData data)
        {
            string teamColor = GameManager.Instance.TeamLayerManager.LayerToName(unit.m_UnitData.m_Team);
            m_BackgroundTeam.sprite = m_Controller.GetDetailSprite(teamColor);
        }

    }
}
