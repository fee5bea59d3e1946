/*
 * Works out which grid tiles a unit can move to or reach, and finds step-by-step paths through
 * that area. FindMoveAndReachNeighbours runs a breadth-first flood from the unit's tile. It
 * classifies each neighbour through MapController.CanInTeractWithTile, records the result in the
 * m_MapState grid and in the move and reach lists, and then prunes tiles that cannot be used.
 * FindValidPathToMove and FindPathToPerform then run an A*-style search that, unless told to
 * ignore the selection, only enters cells marked Move, so a flood must have run first. Per-tile
 * search data lives in each TileController's m_pathFinderValues and m_Parent, and the getters hand
 * out the live internal lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Revolution.Game.Unit;

namespace Revolution.Game.Map
{
    public class PathFinder
    {
        /// <summary>
        /// Every neighbour loop here uses the four orthogonal entries of m_DirectionModifier, so
        /// diagonal cells are only looked at by the separate pass in GetFreeNearestFreeTile.
        /// </summary>
        public const int DIRECTION_COUNT = 4;

        /// <summary>
        /// Representa os movimentos que saem de um ponto qualquer do grid cada indice representa um direçao
        /// especifica, que é decidido na inicalizaçao dos modificadores temos quatro direçoes:
        /// 0: (-1, 0)
        /// 1: (0, -1)
        /// 2: (1, 0)
        /// 3: (0, 1)
        /// </summary>
        public IntVector2[] m_DirectionModifier = new IntVector2[DIRECTION_COUNT]
        {
            new IntVector2(-1, 0),
            new IntVector2(0, -1),
            new IntVector2(1, 0),
            new IntVector2(0, 1)
        };

        /// <summary>
        /// Supplies tiles by position, grid distances and the interaction rule, and gives the map
        /// size used for m_MapState.
        /// </summary>
        private MapController m_MapController;

        /// <summary>
        /// Breadth-first frontier of the flood; m_CurrentSelectionQueueSet holds the instance IDs
        /// of exactly the tiles in it, so membership checks need no queue scan.
        /// </summary>
        private Queue<TileController> m_CurrentSelectionQueue;

        /// <summary>
        /// Tiles classified Move by the last flood, kept in step with the Move entries of
        /// m_MapState; A* heuristics are precomputed only for these tiles unless the whole map is
        /// searched.
        /// </summary>
        private List<TileController> m_CurrentMoveSelection;

        /// <summary>
        /// Tiles classified Reach by the last flood, kept in step with the Reach entries of
        /// m_MapState.
        /// </summary>
        private List<TileController> m_CurrentReachSelection;

        /// <summary>
        /// Result of the last path search: it runs from the first step to the destination, leaves
        /// out the starting tile, and is cleared at the start of each search.
        /// </summary>
        private List<TileController> m_CurrentValidPath;

        /// <summary>
        /// Tiles the flood examined and classified None; they are kept only so
        /// ResetCurrentPathSelection can clear the move cost written into them.
        /// </summary>
        private List<TileController> m_VerifieldTiles;

        private HashSet<int> m_CurrentSelectionQueueSet;

        private List<TileController> m_OpenList;

        /// <summary>
        /// Instance-ID mirrors of m_OpenList and m_ClosedList, used for constant-time membership
        /// tests in the A* loop.
        /// </summary>
        private HashSet<int> m_OpenSet;

        private List<TileController> m_ClosedList;

        private HashSet<int> m_ClosedSet;

        /// <summary>
        /// Per-cell classification indexed [x, y] and sized from the map's width and height; it is
        /// reset to None at each flood, filled with Move or Reach, and read by the pruning,
        /// nearest-tile and path searches.
        /// </summary>
        private TileRangeType[,] m_MapState;

        public PathFinder(MapController mapController)
        {
            var comparer = new IntComparer();

            m_MapController = mapController;

            m_VerifieldTiles = new List<TileController>();

            m_CurrentMoveSelection = new List<TileController>();

            m_CurrentReachSelection = new List<TileController>();

            m_CurrentSelectionQueue = new Queue<TileController>();

            m_CurrentValidPath = new List<TileController>();


            m_OpenList = new List<TileController>(20);

            m_ClosedList = new List<TileController>(200);

            m_CurrentSelectionQueueSet = new HashSet<int>(comparer);

            m_OpenSet = new HashSet<int>(comparer);

            m_ClosedSet = new HashSet<int>(comparer);

            m_MapState = new TileRangeType[mapController.m_Width, mapController.m_Height];
           
        }

        /// <summary>
        /// Limpa o array que representa as seleçoes do mapa
        /// </summary>
        private void ClearSelection()
        {
			// Limpa a seleçao de move anterior.
            ResetCurrentPathSelection();

			// Limpa seleçoes desnecessarias.
            m_VerifieldTiles.Clear();

			// Limpa as seleçoes de movimento.
            m_CurrentMoveSelection.Clear();

			// Limpa as seleçoes de reach.
            m_CurrentReachSelection.Clear();

			// Limpa a fila para esta prox checagem.
            m_CurrentSelectionQueue.Clear();

            // The ID set must be cleared together with the queue, or leftover IDs would make the
            // next flood skip those tiles as already queued.
            m_CurrentSelectionQueueSet.Clear();

			// Limpa o cache de state como none.
            for (int i = 0, len = m_MapState.GetLength(0); i < len; i++)
            {
                // Every cell goes back to None, so a mark left by an earlier flood cannot be taken
                // as part of this one.
                for (int j = 0, leng = m_MapState.GetLength(1); j < leng; j++)
                {
                    m_MapState[i, j] = TileRangeType.None;
                }
            }
        }


        /// <summary>
        /// Apaga seleçoes inuteis em um vetor representando as possiveis interaçoes de uma unidade no grid
        /// </summary>
        private void RemoveUreachableNeighbors(TileController startTile, List<TileController> allSelection)
        {
            // Walks the list from the end so that removing the current tile does not shift entries
            // still to be visited. A Move tile is kept when it is unoccupied or adjacent to the
            // start; an occupied Move tile farther away is kept only if a neighbour is a free,
            // walkable Move tile. A Reach tile is kept only if a usable neighbour could serve it.
            // With no move tiles at all, tiles are kept. Tiles removed earlier in the pass already
            // read as None for later checks.
            for (int i = allSelection.Count - 1; i >= 0; i--)
            {
                var tile = allSelection[i];
                bool canRemove = true;

				// Se a Tile atual é de movimento.
                if (m_MapState[tile.Position.x, tile.Position.y] == TileRangeType.Move)
                {
                    // Example: an occupied Move tile at grid distance 1 is kept at once, while one
                    // at distance 3 needs a free walkable Move neighbour to stay.
                    int manhatanDistance = m_MapController.CalculateGridDistance(startTile, tile);

                    // Caso exista uma unidade e esteja distante mais de 1 celula...
                    if (tile.HasUnit && manhatanDistance > 1)
                    {
                        for (int j = 0; j < DIRECTION_COUNT; j++)
                        {
                            IntVector2 neighbourTilePos = tile.Position + m_DirectionModifier[j];         // Pega os vizinhos da celula.

                            TileController neighbourTile;
                            
							// Tenta recuperar uma Tile da posição.
                            if (!m_MapController.TryGetTile(ref neighbourTilePos, out neighbourTile))
                            {
                                continue;
                            }

							// Se o movimento for maior que 0
                            if (m_CurrentMoveSelection.Count > 0)
                            {
                                if (m_MapState[neighbourTile.Position.x, neighbourTile.Position.y] == TileRangeType.Move
                                    && neighbourTile.IsWalkable && !neighbourTile.HasUnit)
                                {
                                    canRemove = false;
                                    break;
                                }
                            }
                            else
                            {
                                canRemove = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        canRemove = false;
                    }
                }
                else if (m_MapState[tile.Position.x, tile.Position.y] == TileRangeType.Reach)
                {
                    for (int j = 0; j < DIRECTION_COUNT; j++)
                    {
                        IntVector2 neighbourTilePos = tile.Position + m_DirectionModifier[j];

                        TileController neighbourTile;
                     
						// Tenta pegar a tile da posição.
                        if (!m_MapController.TryGetTile(ref neighbourTilePos, out neighbourTile))
                        {
                            continue;
                        }
                        
                        if (m_CurrentMoveSelection.Count > 0)
                        {
                            // Reach comes from the unit on the start tile; with no unit it stays
                            // -1, which takes the non-1 branch below.
                            UnitController unitController = startTile.m_UnitInTile;
                            float reach = -1;

                            if (unitController)
                            {
                                reach = unitController.m_UnitInfo.CurrentStatus.m_Reach;
                            }

                            bool walkable = neighbourTile.IsWalkable;

                            // A neighbour holding a non-auto unit is never walkable. With an auto
                            // unit, the neighbour also needs the AutoController to be unoccupied,
                            // and if the unit is not an AutoController only the tile's own
                            // walkability counts.
                            if (neighbourTile.HasUnit)
                            {
                                if (neighbourTile.m_UnitInTile.IsAuto)
                                {
                                    AutoController autoController = neighbourTile.m_UnitInTile as AutoController;

                                    if (autoController != null)
                                    {
                                        walkable = walkable && !autoController.IsOccupied;
                                    }
                                }
                                else
                                {
                                    walkable = false;
                                }
                            }

                            // For reach exactly 1, only a walkable neighbouring Move tile keeps
                            // this tile; for any other reach value, a walkable neighbour marked
                            // either Move or Reach is enough.
                            if (reach == 1)
                            {
                                if (walkable)
                                {
                                    if ((m_MapState[neighbourTile.Position.x, neighbourTile.Position.y] == TileRangeType.Move))
                                    {
                                        canRemove = false;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (walkable)
                                {
                                    if ((m_MapState[neighbourTile.Position.x, neighbourTile.Position.y] != TileRangeType.None))
                                    {
                                        canRemove = false;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            canRemove = false;
                            break;
                        }
                    }
                }

                if (canRemove)
                {
                    // Removal clears the tile's action and path values, takes it out of both lists
                    // and marks it None.
                    tile.m_CurrentAction = null;

                    tile.ResetPathValues();

                    m_CurrentMoveSelection.Remove(tile);

                    m_CurrentReachSelection.Remove(tile);

                    m_MapState[tile.Position.x, tile.Position.y] = TileRangeType.None;
                }
            }
        }

        /// <summary>
        /// Returns true when at least one tile is left in either selection after pruning. Earlier
        /// results are discarded first, so the lists and m_MapState always describe the latest
        /// call. Reach tiles are pruned before move tiles, so they are judged against the move area
        /// as it stood before its own pruning.
        /// </summary>
        public bool FindMoveAndReachNeighbours(TileController startTile, int unitMove, int unitReach)
        {
            ClearSelection();
            
            UnitController unitController = startTile.m_UnitInTile;
            // Checked once per flood; the talent changes each tile's cost through
            // GetCurrentMoveCoast.
            bool unitHasAdaptadoTalent = (unitController != null && unitController.HasTalent(typeof(GameTalents.AdaptadoTalent)));

            // Stays 1 only until the first neighbour has been costed. It multiplies the current
            // tile's accumulated cost in the sum below, so that first neighbour gets just its own
            // cost.
            int isInitialTile = 1;
            m_CurrentSelectionQueue.Enqueue(startTile);
            m_CurrentSelectionQueueSet.Add(startTile.GetInstanceID());

            while (m_CurrentSelectionQueue.Count > 0)
            {
                TileController currentTile = m_CurrentSelectionQueue.Dequeue();
                // The ID leaves the set on dequeue, so a processed tile can be enqueued again if
                // it is reset to None, which happens when a Reach tile is upgraded to Move.
                m_CurrentSelectionQueueSet.Remove(currentTile.GetInstanceID());

                for (int i = 0; i < DIRECTION_COUNT; i++)
                {
                    IntVector2 neighbourTilePos = currentTile.Position + m_DirectionModifier[i];

                    TileController neighbourTile;
                    // Skips off-map cells, the start tile and tiles still waiting in the queue.
                    if (!m_MapController.TryGetTile(ref neighbourTilePos, out neighbourTile) || 
                        neighbourTile == startTile || m_CurrentSelectionQueueSet.Contains(neighbourTile.GetInstanceID())) continue;

                    int currentMoveCost = GetCurrentMoveCoast(unitHasAdaptadoTalent, neighbourTile);

                    // Propaga o custo acumulado, exceto a partir da celula inicial
                    currentMoveCost += (1 - isInitialTile)*currentTile.m_pathFinderValues.m_CurrentMoveCoast;

                    isInitialTile = 0;

                    // Example: if the current tile has accumulated 2 and the neighbour costs 1,
                    // the neighbour stores 3; this overwrites any cost from an earlier visit to
                    // the same tile.
                    neighbourTile.m_pathFinderValues.m_CurrentMoveCoast = currentMoveCost;

                    var tileRangeType = TileRangeType.None;

                    int neighbourInstanceId = neighbourTile.GetInstanceID();

                    if (m_CurrentSelectionQueueSet.Contains(neighbourInstanceId))
                    {
                        int cachedMove = neighbourTile.m_pathFinderValues.m_CurrentMoveCoast;
                        int cachedReach = neighbourTile.m_pathFinderValues.m_CurrentReach;

                        if (cachedMove <= unitMove)
                        {
                            tileRangeType = TileRangeType.Move;
                        }
                        else if (cachedReach <= unitReach)
                        {
                            tileRangeType = TileRangeType.Reach;
                        }
                    }
                    else
                    {
                        // Classification is delegated to MapController, given the origin, the tile
                        // being expanded, the neighbour and the unit's move and reach.
                        tileRangeType = m_MapController.CanInTeractWithTile(startTile, currentTile, neighbourTile, unitMove, unitReach);
                    }


                    if (tileRangeType == TileRangeType.None)
                    {
                        // Rejected tiles are not enqueued, so the flood stops at them; they are
                        // recorded only so their stored cost can be reset later.
                        m_VerifieldTiles.Add(neighbourTile);
                    }
                    else
                    {
                        // A tile first seen as Reach but now found movable is taken out of the
                        // reach selection and set to None, so the block below re-adds it as Move
                        // and enqueues it again.
                        if (tileRangeType == TileRangeType.Move && m_MapState[neighbourTilePos.x, neighbourTilePos.y] == TileRangeType.Reach)
                        {
                            neighbourTile.m_pathFinderValues.m_CurrentReach = 0;
                            m_CurrentReachSelection.Remove(neighbourTile);
                            m_MapState[neighbourTilePos.x, neighbourTilePos.y] = TileRangeType.None;
                        }

                        // Only unmarked tiles are enqueued and added to a list, which keeps each
                        // tile in at most one selection.
                        if (m_MapState[neighbourTilePos.x, neighbourTilePos.y] == TileRangeType.None)
                        {
                            if (!m_CurrentSelectionQueueSet.Contains(neighbourInstanceId))
                            {
                                m_CurrentSelectionQueue.Enqueue(neighbourTile);
                                m_CurrentSelectionQueueSet.Add(neighbourInstanceId);
                            }

                            switch (tileRangeType)
                            {
                                case TileRangeType.Move:
                                    // Move tiles carry no reach value.
                                    neighbourTile.m_pathFinderValues.m_CurrentReach = 0;
                                    m_CurrentMoveSelection.Add(neighbourTile);
                                    m_MapState[neighbourTilePos.x, neighbourTilePos.y] = TileRangeType.Move;
                                    break;
                                case TileRangeType.Reach:
                                    m_CurrentReachSelection.Add(neighbourTile);
                                    m_MapState[neighbourTilePos.x, neighbourTilePos.y] = TileRangeType.Reach;
                                    break;
                            }
                        }


                        // A tile already marked Move that is now seen as Reach stays Move; only
                        // its reach value is cleared.
                        if (m_MapState[neighbourTilePos.x, neighbourTilePos.y] == TileRangeType.Move && tileRangeType == TileRangeType.Reach)
                        {
                            neighbourTile.m_pathFinderValues.m_CurrentReach = 0;
                        }
                    }
                } //fim for
            }

            RemoveUreachableNeighbors(startTile, m_CurrentReachSelection);
            RemoveUreachableNeighbors(startTile, m_CurrentMoveSelection);

            return m_CurrentMoveSelection.Count > 0 || m_CurrentReachSelection.Count > 0;
        }
	
        /// <summary>
        /// Verifica se a unidade tem o talento de ADAPTADO; caso tenha, retorna o Minimo entre 1 e o custo de movimento
        /// da tile, caso não tenha, retorna o custo de movimento da tile
        /// </summary>
        /// <param name="unitHasAdaptadoTalent">Possui o Talento da Unidade</param>
        /// <param name="nextTile">Tile analisada</param>
        private int GetCurrentMoveCoast(bool unitHasAdaptadoTalent, TileController nextTile)
        {
            // Example: with the talent, a tile costing 3 counts as 1, while a cost of -1 stays -1,
            // so blocked tiles stay blocked because IsWalkable needs a cost above -1.
            if (unitHasAdaptadoTalent)
            {
                return Mathf.Min(1, nextTile.CurrentMoveCost);
            }
            else
            {
                return nextTile.CurrentMoveCost;
            }
        }

        /// <summary>
        /// Verifica se o caminho que a unidade está prestes a andar é valido
        /// </summary>
        internal bool FindPathToPerform(TileController tileFrom, TileController tileTo)
        {
            // Moves next to the target rather than onto it. A free Move tile beside tileTo is
            // chosen first, and then a path to it is searched inside the current move selection,
            // where occupied Move tiles may be passed through. Returns false when the target is
            // within one cell or no such tile exists.
            var finalTileTo = GetFreeNearestFreeTile(tileFrom, tileTo);

            if (finalTileTo == null)
                return false;

            return FindValidPathToMove(tileFrom, finalTileTo, false, true);
        }

        /// <summary>
        /// Picks the free cell beside tileTo from which to approach it, and returns null when
        /// tileTo is at most one cell from tileFrom. Orthogonal neighbours that are unoccupied Move
        /// tiles are tried first; the one nearest tileFrom wins, and the first one found wins ties.
        /// Only if none qualifies are the four diagonal cells tried, and those must also lie within
        /// the reach of the unit on tileFrom.
        /// </summary>
        private TileController GetFreeNearestFreeTile(TileController tileFrom, TileController tileTo)
        {
            int nearestHValue = int.MaxValue;
            TileController nearestTile = null;

            int manhatanTiles = m_MapController.CalculateGridDistance(tileFrom, tileTo);

			// Caso a Tile em questão esteja a uma celula ou menos, retorne null.
            if (manhatanTiles <= 1)
            {
                return null;
            }

            for (int i = 0; i < DIRECTION_COUNT; i++)
            {
                var neighbourTilePos = tileTo.Position + m_DirectionModifier[i];         // Pega a celula vizinha.
                TileController neighbourTile;
                if (m_MapController.TryGetTile(ref neighbourTilePos, out neighbourTile) && !neighbourTile.HasUnit)
                {
                    if (m_MapState[neighbourTile.Position.x, neighbourTile.Position.y] == TileRangeType.Move)
                    {
                        int aux = m_MapController.CalculateGridDistance(tileFrom, neighbourTile);

                        if (aux < nearestHValue)
                        {
                            nearestHValue = aux;
                            nearestTile = neighbourTile;
                        }
                    }
                }
            }

            if (nearestTile == null)
            {
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (i == 0 && j == 0)
                            continue;

                        // Of the 3x3 block around tileTo, only the four corners pass this check,
                        // because the centre and the orthogonal cells were handled above.
                        if (i != 0 && j != 0)
                        {
                            var gridPos = tileTo.Position + new IntVector2(i, j);
                            TileController neighbourTile;
                            if (m_MapController.TryGetTile(ref gridPos, out neighbourTile) && !neighbourTile.HasUnit)
                            {
                                if (m_MapState[neighbourTile.Position.x, neighbourTile.Position.y] == TileRangeType.Move)
                                {
                                    var aux2 = m_MapController.CalculateGridDistance(tileFrom, neighbourTile);
                                    // The reach is read from the unit on tileFrom and truncated to
                                    // an int, so this pass expects tileFrom to be occupied.
                                    // Example: reach 2 accepts a corner tile at grid distance 2
                                    // from tileFrom but not one at 3.
                                    var currentReachStatus = (int)tileFrom.m_UnitInTile.m_UnitInfo.CurrentStatus.m_Reach;
                                    if ((currentReachStatus >= aux2) && (aux2 < nearestHValue))
                                    {
                                        nearestHValue = aux2;
                                        nearestTile = neighbourTile;
                                    }
                                }
                            }
                        }
                    }
                }
            }

			// Retorna a melhor Tile.
            return nearestTile;
        }

        /// <summary>
        /// Pega o caminho mais curto e valido do FromTile até o destiny e coloca no vetor Current Valid Path, caso não tenha
        /// caminho o retorno é false
        /// </summary>
        internal bool FindValidPathToMove(TileController fromTile, TileController targetTile, bool ignoreSelection = false, bool ignoreOccupiedTiles = true)
        {
            // finalTile may be swapped below for the nearest Move tile, while targetTile keeps the
            // caller's choice; the occupied-tile filter still uses targetTile to let the target
            // through.
            TileController finalTile = targetTile;

            if (m_CurrentValidPath != null)
            {
                m_CurrentValidPath.Clear();
            }

            // With an empty move selection no search runs and false is returned, even when
            // ignoreSelection is set.
            if (m_CurrentMoveSelection.Count > 0)
            {
                if (!ignoreSelection)
                {
                    if (m_MapState[finalTile.Position.x, finalTile.Position.y] != TileRangeType.Move)
                    {
                        // A Reach target is replaced by the nearest free Move tile; a target
                        // marked None keeps finalTile as given.
                        if (m_MapState[finalTile.Position.x, finalTile.Position.y] == TileRangeType.Reach)
                        {
                            finalTile = FindNearestMoveTileTo(targetTile);
                        }

                        if (finalTile == null)
                        {
                            return false;
                        }
                    }
                }
                
                //Método auxiliar caso a celula destino seja igual a celula atual (pathdetection n suporta)
                if (fromTile == finalTile)
                {
                    return false;
                }

                TileController currentTile = null;

                // Clears the path data of every selected tile, so G, H, F and parents from an
                // earlier search do not carry over.
                ResetCurrentPathSelection();

                m_OpenList.Add(fromTile); // initial tile
                m_OpenSet.Add(fromTile.GetInstanceID());

                for (int i = 0; i < m_CurrentMoveSelection.Count; i++)
                {
                    TileController tile = m_CurrentMoveSelection[i];
                    // H is a grid distance in cells, while each step adds 10 to G. Example: a tile
                    // two steps out and 3 cells from the goal has G 20, H 3 and F 23.
                    tile.m_pathFinderValues.m_H = m_MapController.CalculateGridDistance(tile, finalTile); // gera um valor H para cada tile.
                }

                if (ignoreSelection)
                {
                    // When searching the whole map, every tile gets an H and loses its parent,
                    // because tiles outside the selection were not reset above.
                    for (int i = 0; i < m_MapController.m_Map.GetLength(0); i++)
                    {
                        for (int j = 0; j < m_MapController.m_Map.GetLength(1); j++)
                        {
                            TileController tile = m_MapController.m_Map[i, j];
                            if (tile != null)
                            {
                                tile.m_pathFinderValues.m_H = m_MapController.CalculateGridDistance(tile, finalTile); // gera um valor H para cada tile.
                                tile.m_Parent = null;
                            }
                        }
                    }
                }

                bool reachedTarget = false;
                // Each round takes the open tile with the lowest F (the earliest in the list on
                // ties), closes it and expands its four neighbours; the loop ends on reaching
                // finalTile or when nothing is left open.
                while (m_OpenList.Count > 0 && !reachedTarget)
                {
                    int min = int.MaxValue;

                    for (int i = 0; i < m_OpenList.Count; i++)
                    {
                        TileController tile = m_OpenList[i];
                        if (tile.m_pathFinderValues.m_F < min)
                        {
                            currentTile = tile;
                            min = tile.m_pathFinderValues.m_F;
                        }
                    }

                    if (currentTile != null)
                    {
                        m_OpenList.Remove(currentTile);
                        m_OpenSet.Remove(currentTile.GetInstanceID());
                    }


                    m_ClosedList.Add(currentTile);
                    if (currentTile != null)
                    {
                        m_ClosedSet.Add(currentTile.GetInstanceID());
                    }

                    for (int i = 0; i < DIRECTION_COUNT; i++)
                    {
                        IntVector2 neighbourTilePos = currentTile.Position + m_DirectionModifier[i];         // Pega os vizinhos da celula.

                        TileController neighbourTile;
                        if (!m_MapController.TryGetTile(ref neighbourTilePos, out neighbourTile))
                        {
                            continue;
                        }

                        int neighbourTileInstanceId = neighbourTile.GetInstanceID();


                        // Whole-map searches accept any walkable tile and, when occupied tiles are
                        // not ignored, refuse occupied ones other than targetTile; otherwise only
                        // Move cells of the last flood are entered.
                        if (ignoreSelection)
                        {
                            if (!neighbourTile.IsWalkable)
                                continue;

                            if (!ignoreOccupiedTiles)
                                if (neighbourTile != targetTile && neighbourTile.HasUnit)
                                    continue;
                        }
                        else if (m_MapState[neighbourTile.Position.x, neighbourTile.Position.y] != TileRangeType.Move)
                            continue;


                        // finalTile is accepted as soon as it is seen, without entering the open
                        // list, so the first route that touches it is kept. Parents are then
                        // followed back and each tile that has a parent is added, which leaves out
                        // the start (expected to have no parent) and collects the path in reverse.
                        if (neighbourTile == finalTile)
                        {
                            neighbourTile.m_Parent = currentTile;
                            TileController currentValidPathTile = neighbourTile;

                            while (currentValidPathTile.m_Parent != null)
                            {
                                m_CurrentValidPath.Add(currentValidPathTile);
                                currentValidPathTile = currentValidPathTile.m_Parent;
                            }
                            reachedTarget = true;
                            break;
                        }
                        else if (!m_ClosedSet.Contains(neighbourTileInstanceId))
                        {
                            // A newly opened tile gets a G one step (10) beyond its parent and F =
                            // G + H.
                            if (!m_OpenSet.Contains(neighbourTileInstanceId))
                            {
                                m_OpenList.Add(neighbourTile);
                                m_OpenSet.Add(neighbourTileInstanceId);
                                neighbourTile.m_Parent = currentTile;
                                neighbourTile.m_pathFinderValues.m_G = currentTile.m_pathFinderValues.m_G + 10;
                                neighbourTile.m_pathFinderValues.m_F = neighbourTile.m_pathFinderValues.m_G + neighbourTile.m_pathFinderValues.m_H;
                            }
                        }
                        else
                        {
                            // For a tile already closed, a cheaper route only changes its parent;
                            // its G and F stay as they were.
                            int aux_g = currentTile.m_pathFinderValues.m_G + 10;
                            if (aux_g < neighbourTile.m_pathFinderValues.m_G)
                            {
                                neighbourTile.m_Parent = currentTile;
                            }
                        }
                    } //fim for
                }

                // After a whole-map search, tiles outside the move selection have their values
                // zeroed so later searches start clean; Move tiles are left for
                // ResetCurrentPathSelection.
                if (ignoreSelection)
                {
                    for (int i = 0; i < m_MapController.m_Map.GetLength(0); i++)
                    {
                        for (int j = 0; j < m_MapController.m_Map.GetLength(1); j++)
                        {
                            TileController tile = m_MapController.m_Map[i, j];
                            int tileInstanceId = tile != null ? tile.GetInstanceID() : 0;

                            if (tileInstanceId != 0)
                            {
                                if (m_MapState[tile.Position.x, tile.Position.y] != TileRangeType.Move)
                                {
                                    tile.m_pathFinderValues.m_H = 0;
                                    tile.m_pathFinderValues.m_G = 0;
                                    tile.m_pathFinderValues.m_F = 0;
                                    tile.m_Parent = null;
                                }
                            }
                        }
                    }
                }
            }

            bool containsValidPath = m_CurrentValidPath.Count > 0;

            // Open and closed data are emptied after each search, so the next search starts from
            // fromTile alone.
            m_OpenList.Clear();
            m_OpenSet.Clear();
            m_ClosedList.Clear();
            m_ClosedSet.Clear();

            if (containsValidPath)
            {
                // The parent walk collected tiles from finalTile backward; reversing puts them in
                // walking order, first step first.
                m_CurrentValidPath.Reverse();
            }

            return containsValidPath;
        }

        /// <summary>
        /// Procura a celula que esteja mais perto da celula objetivo
        /// </summary>
        internal TileController FindNearestMoveTileTo(TileController targetTile)
        {

            // Returns the first free Move tile adjacent to targetTile as soon as it is found.
            // Otherwise it returns the free Move tile with the smallest grid distance (the
            // earliest in the list on ties), or null when there are no free Move tiles.
            int shortest = int.MaxValue;
            TileController nearestTile = null;
            for (int i = 0; i < m_CurrentMoveSelection.Count; i++)
            {
                var tile = m_CurrentMoveSelection[i];
                if (tile.HasUnit)
                {
                    continue;
                }
                int distance = m_MapController.CalculateGridDistance(tile, targetTile);
                if (distance == 1)
                    return tile;

                if (distance < shortest)
                {
                    shortest = distance;
                    nearestTile = tile;
                }
            }

            return nearestTile;
        }

        /// <summary>
        /// Must run while the selection lists still hold the last flood's tiles, which is why
        /// ClearSelection calls it before clearing them. It zeroes each tile's parent and all of
        /// its path values, including the move cost and reach the flood stored.
        /// </summary>
        private void ResetCurrentPathSelection()
        {
            m_CurrentValidPath.Clear();

            for (int i = 0; i < m_CurrentMoveSelection.Count; i++)
            {
                TileController tile = m_CurrentMoveSelection[i];
                tile.ResetPathValues();
            }

            for (int i = 0; i < m_CurrentReachSelection.Count; i++)
            {
                TileController tile = m_CurrentReachSelection[i];
                tile.ResetPathValues();
            }

            for (int i = 0; i < m_VerifieldTiles.Count; i++)
            {
                TileController tile = m_VerifieldTiles[i];
                tile.ResetPathValues();
            }
        }

        /// <summary>
        /// Returns the live list, which the next path search clears and refills; copy it to keep a
        /// path.
        /// </summary>
        internal List<TileController> GetCurrentPath()
        {
            return m_CurrentValidPath;
        }

        /// <summary>
        /// Live list, cleared and refilled in place by the next FindMoveAndReachNeighbours call.
        /// </summary>
        public List<TileController> GetCurrentMoveSelection()
        {
            return m_CurrentMoveSelection;
        }

        /// <summary>
        /// Live list, cleared and refilled in place by the next FindMoveAndReachNeighbours call.
        /// </summary>
        public List<TileController> GetCurrentReachSelection()
        {
            return m_CurrentReachSelection;
        }
    };
}
