using System;
using UnityEngine;

namespace Revolution.Game
{
    /// <summary>
    /// One encyclopedia page. The keys are localization terms under the "Encyclopedia/" prefix.
    /// </summary>
    [Serializable]
    public class EncyclopediaEntry
    {
        public EncyclopediaManager.Entries m_Id;
        public string m_TitleKey;
        public string m_ContentKey;
        public Sprite m_Image;
    }
}
