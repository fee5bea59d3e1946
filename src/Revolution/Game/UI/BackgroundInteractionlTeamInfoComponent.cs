/*
 * Swaps the background image for the interaction sprite of the shown unit's team: the team layer
 * manager turns the layer into a name, and the combat UI controller maps that name to a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolution.Game.Unit;


namespace Revolution.Game.UI
{
    public class BackgroundInteractionlTeamInfoComponent : UnitInfoComponent
    {
        /// <summary>
        /// to handle interaction of team
        /// </summary>
        [SerializeField]
        private Image m_BackgroundInteractionTeam;

        public override void Show(UnitController unit, InteractionData data)
        {
            string teamColor = GameManager.Instance.TeamLayerManager.LayerToName(unit.m_UnitData.m_Team);
            m_BackgroundInteractionTeam.sprite = m_Controller.GetInteractionSprite(teamColor);
        }

    }
}
