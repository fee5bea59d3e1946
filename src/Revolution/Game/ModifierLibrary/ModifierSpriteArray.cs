/*
 * Asset listing modifier names paired with sprites. ModifierSpriteLibrary loads these pairs into a
 * dictionary keyed by name.
 */
using System;
using UnityEngine;

namespace Revolution.Game.ModifierLibrary
{
    public class ModifierSpriteArray : ScriptableObject
    {
        public ModifierSprite[] m_Array;
    }

    [Serializable]
    public class ModifierSprite
    {
        public string m_ModifierName;
        public Sprite m_ModifierSprite;
    }
}
