/*
 * Switches the combat turn HUD between player and enemy turns by changing the localized title term
 * and which buttons are shown. On the player turn, end-turn and next-unit are shown. On the enemy
 * turn, only the fasten button is shown, made interactable, and the banner is hidden.
 * SetTeamBanner turns the banner back on with the team's sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

using Revolution.Game;
namespace Revolution.UI.GameCombat
{
    public class UITurnControl : MonoBehaviour
    {
        public Image m_Banner;
        public Localize m_TurnTitle;

        public Button m_EndTurn;
        public Button m_FastenTurn;
        public Button m_ButtonNextUnit;

        public void PlayerTurn()
        {
            m_TurnTitle.SetTerm("Combat/turn_banner_player");

            m_EndTurn.gameObject.SetActive(true);
            m_FastenTurn.gameObject.SetActive(false);
            m_ButtonNextUnit.gameObject.SetActive(true);
        }

        public void EnemyTurn()
        {
            m_Banner.gameObject.SetActive(false);
            m_EndTurn.gameObject.SetActive(false);
            m_FastenTurn.gameObject.SetActive(true);
            m_FastenTurn.interactable = true;
            m_ButtonNextUnit.gameObject.SetActive(false);

            m_TurnTitle.SetTerm("Combat/turn_banner_enemy");
        }

        public void SetTeamBanner(int teamLayer)
        {
            m_Banner.gameObject.SetActive(true);

            // The sprite set is looked up by the team layer.
            var teamSprites = GameManager.Instance.TeamLibrary.GetTeam(teamLayer);

            m_Banner.sprite = teamSprites.m_BannerSprite;
        }
    }

}
