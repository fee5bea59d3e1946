/*
 * Holds the state of one grid tile: the search values PathFinder writes, the unit standing on it,
 * and runtime info built from its TileData asset. Walkability, move cost and modifiers all read
 * that info, so Init or Setup with a TileData must run before they are used. Buffs from units are
 * counted per side in TileInfo, and changes are passed on to the tile's occupant.
 */
using System;
using UnityEngine;
using Revolution.Game.Unit;

namespace Revolution.Game.Map
{
	[Serializable]
    public struct PathFinderValues
    {
        /// <summary>
        /// H is the heuristic grid distance, G the cost so far in steps of 10, and F their sum, as
        /// set by PathFinder's A* search.
        /// </summary>
        public int m_H;
        public int m_G;
        public int m_F;

        //Custo de movimento acumulado usado para percorrer os vizinhos.
        public int m_CurrentMoveCoast;
        /// <summary>
        /// Set to 0 for tiles the flood marks Move; all five values are zeroed together between
        /// searches.
        /// </summary>
        public int m_CurrentReach;

        public void ResetValues()
        {
            m_F = m_H = m_G = m_CurrentMoveCoast = m_CurrentReach = 0;
        }
    }

    public class TileController : BaseInteractableController
    {
        [HideInInspector]
        public TileInfo m_TileInfo;

        [SerializeField]
        internal TileData m_InitialTileData;

        public IntVector2 m_IntPosition;

        [HideInInspector]
        public TileController m_Parent;

        public PathFinderValues m_pathFinderValues;

        internal UnitController m_UnitInTile;

        public MeshRenderer m_TileGrassMesh;

        public Type m_CurrentAction;

        [Tooltip("The act that this tile belongs to")]
        [Range(1, 3)]
        [SerializeField]
        internal int m_DefaultActNumber = 1;

        public void Init()
        {
            m_pathFinderValues = new PathFinderValues();
            Setup(m_InitialTileData);
        }

        public void ResetPathValues()
        {
            m_Parent = null;
            m_pathFinderValues.ResetValues();
        }

        /// <summary>
        /// Data that is not a TileData leaves m_TileInfo unchanged.
        /// </summary>
        public override void Setup(ScriptableObject data)
        {
            var tileData = data as TileData;
            if (tileData != null)
            {
                m_TileInfo = new TileInfo(tileData);
            }
        }

        public IntVector2 Position
        {
            get
            {
                return m_IntPosition;
            }

            set
            {
                if (value != m_IntPosition)
                {
                    m_IntPosition = value;
                }
            }
        }

        internal bool IsWalkable
        {
            get
            {
                // A move cost of -1 marks a tile as blocked; 0 and above can be entered.
                return CurrentMoveCost > -1;
            }
        }

        internal void SetMaterial(Material newMaterial)
        {
            // The grass renderer is found on first need as the last MeshRenderer under this object
            // and then cached; if none is found, the call does nothing. Assigning sharedMaterial
            // sets the material without creating a per-renderer instance.
            if (m_TileGrassMesh == null)
            {
                var viewGrass = GetComponentsInChildren<MeshRenderer>();
                if (viewGrass.Length == 0)
                {
                    return;
                }
                m_TileGrassMesh = viewGrass[viewGrass.Length - 1];
            }

            m_TileGrassMesh.sharedMaterial = newMaterial;
        }

        internal bool HasUnit
        {
            get
            {
                return m_UnitInTile != null;
            }
        }

        public int CurrentMoveCost
        {
            get
            {
                return m_TileInfo.m_MoveCost;
            }
        }

        public StatusSet GetModifiers(UnitController unitContoller)
        {
            // The buff is added only while some unit on the asking unit's side buffs this tile.
            if (m_TileInfo.HaveModifier(unitContoller))
            {
                return m_TileInfo.m_ModifierSet + m_TileInfo.m_BuffModifier;
            }
            return m_TileInfo.m_ModifierSet;
        }

        ///<summary>Adds a unit to the number of units buffing this tile</summary>
        public void AddUnitBuff(UnitController unitBuffing, StatusSet modifier)
        {
            // The tile stores one buff value, so each call replaces the previous modifier while
            // the count of buffing units keeps growing.
            m_TileInfo.m_BuffModifier = modifier;
            m_TileInfo.AddUnitBuffing(unitBuffing);

            // The occupant is handed this tile again through SetTile after the buff changes.
            if (HasUnit)
                m_UnitInTile.SetTile(this);
        }

        ///<summary>Removes a unit from the number of units buffing this tile</summary>
        public void RemoveUnitBuff(UnitController unitBuffing)
        {
            m_TileInfo.RemoveUnitBuffing(unitBuffing);

            // The occupant loses the buff only once no unit of its own side still buffs the tile;
            // it keeps the tile's own modifiers.
            if (HasUnit && !m_TileInfo.HaveModifier(m_UnitInTile))
                m_UnitInTile.AddTileModifiers();
        }

        /// <summary>
        /// Calcula a distancia de Manhattan no grid
        /// </summary>
        public float ManhattanDistance(TileController other)
        {
            return IntVector2.ManhattanDistance(ref m_IntPosition, ref other.m_IntPosition);
        }
    }
}
