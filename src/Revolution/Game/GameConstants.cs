/*
 * Groups shared constants: an error message for null asset references, four name strings, nested
 * string constants under Combat and SaveKey, and -1 as the invalid tile index.
 */
using Revolution.Game.GameLayers;
using UnityEngine;

namespace Revolution.Game
{
    public static class GameConstants
    {
        public const string MISSING_ASSET = "asset can not be null. Check the reference.";

        public static readonly string m_Mercenaries = "Mercenaries";
        public static readonly string m_Republic = "Republic";
        public static readonly string m_Mountain = "Mountain";
        public static readonly string m_Sovereigns = "Sovereigns";

        public static class Combat
        {
            public const string OBJECT_TURN = "Turn";
            public const string OBJECT_PLAYER_UNITS = "Units";
        }

        public static class SaveKey
        {
            public const string MISSION_BRIEFING = "MissionBriefing";
            public const string PLAYER_INFO = "PlayerInfo";
        }

        public static class Tile
        {
            public const int INVALID_TILE = -1;
        }
    }
}
