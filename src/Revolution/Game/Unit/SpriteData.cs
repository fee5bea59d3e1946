namespace Revolution.Game.Unit
{
    using System;

    /// <summary>
    /// Sprite data.
    /// </summary>
    [Serializable]
    public class SpriteData
    {
        /// <summary>
        /// Prefab identifier.
        /// </summary>
        [PoolEnumAttribute]
        public int m_PrefabId;

        /// <summary>
        /// Sprite reference.
        /// </summary>
        public SpriteRef[] m_SpritesRef;
    }

    /// <summary>
    /// Sprite reference.
    /// </summary>
    [Serializable]
    public class SpriteRef
    {
        /// <summary>
        /// The sprite reference used in shop (winning).
        /// </summary>
        public string m_RewardSpriteRef;

        /// <summary>
        /// The sprite reference used in deploy (choosing).
        /// </summary>
        public string m_DeploySpriteRef;
    }
}
