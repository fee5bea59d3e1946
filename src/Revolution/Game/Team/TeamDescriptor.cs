/*
 * A Unity asset that describes a team by numeric id, title and banner sprite.
 */
using UnityEngine;

namespace Revolution.Game.Team
{
    public class TeamDescriptor : ScriptableObject
    {
        public int m_TeamID;
        public string m_Title;
        public Sprite m_BannerSprite;
    }
}
