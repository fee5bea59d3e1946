/*
 * A character name tagged for the CharacterNames popup, paired with a sprite.
 */
using System;
using UnityEngine;

namespace Revolution.Game.Dialog
{
    [System.Serializable]
    public class DialogProfile
    {
        [PopUpNames(PopupType.CharacterNames)]
        public string m_Name;
        public Sprite m_Sprite;
    }
}
