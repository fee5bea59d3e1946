/*
 * Consideration that keeps target tiles whose initial tile data equals m_TileDataType, regardless
 * of what stands on them.
 */
using Revolution.Game.Map;
using UnityEngine;

namespace Revolution.Game.AI
{
    public class IsEspecialTile : Consideration
    {
        [SerializeField]
        private TileData m_TileDataType;

        protected override void DoFilter(Intelligence intelligence, TileController current)
        {
            if (current.m_InitialTileData == m_TileDataType)
            {
                m_FilteredUnits.Add(current);
            }
        }
    }
}
