/*
 * Builds a grid of the child tiles by their positions and drives what is shown on it: the selected
 * tile, move and reach highlights, markers on autos that can be boarded, and path markers through
 * DisplayPathController. Init must run first. It creates the DisplayTileSelection and the list of
 * autos in range, which LoadMap's clearing pass uses, and then the PathFinder. Each selection
 * change clears the old highlights in two chained coroutines, asks PathFinder for new ranges and
 * paints them. CalculateDisplayType picks each tile's display, and that display also sets the
 * tile's action.
 */
using Revolution.Art;
using Revolution.Game.GameActions;
using Revolution.Game.Unit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Revolution.Game.Map
{
    public class MapController : MonoBehaviour
    {
        /// <summary>
        /// Indexed [x, y] by each tile's Position; cells with no child tile stay null.
        /// </summary>
        public TileController[,] m_Map;
        public PathFinder m_PathFinder;
        internal DisplayTileSelection m_DisplayTileSelection;

        [SerializeField]
        internal int m_Width = 25;

        [SerializeField]
        internal int m_Height = 25;

        private Animator m_HighlightControllerAnim;

        /// <summary>
        /// Tile shown as Selected or Enemy by SelectSingleTile; UnselectSingle and ClearSelection
        /// reset it to null.
        /// </summary>
        private TileController m_CurrentSingleTileSelected;
        private int m_PulseHash = Animator.StringToHash("pulse");
        private BlendFrameController BlendFrameController;
        private DisplayPathController m_DisplayPathController;
        /// <summary>
        /// Unoccupied autos whose empty indicator is shown; ClearDisplayTiles hides each one and
        /// empties the list.
        /// </summary>
        private List<AutoController> m_AutosInRange;

        public void Init(MapDisplayMaterialsData[] mapDisplayMaterials)
        {
            name = "MapController";
            HighlightController holighgter = FindObjectOfType<HighlightController>();
            m_HighlightControllerAnim = holighgter.GetComponent<Animator>();
            m_DisplayTileSelection = new DisplayTileSelection
            {
                m_MapDisplayMaterials = mapDisplayMaterials
            };
            m_AutosInRange = new List<AutoController>();
            // m_DisplayTileSelection and m_AutosInRange must exist before this call, because
            // LoadMap starts ClearDisplayTiles, which uses both at once.
            if (m_Map == null || m_Map.Length == 0)
            {
                LoadMap();
            }

            BlendFrameController blend = FindObjectOfType<BlendFrameController>();
            if (blend)
            {
                blend.Init(this);
            }

            m_PathFinder = new PathFinder(this);
        }

        private void Start()
        {
            m_DisplayPathController = FindObjectOfType<DisplayPathController>();
        }

        public void LoadMap()
        {
            // Only active tiles are collected, since includeInactive is false.
            TileController[] currentTileControllers = GetComponentsInChildren<TileController>(false);
            m_Width = 0;
            m_Height = 0;

            for (int i = 0; i < currentTileControllers.Length; i++)
            {
                // The grid is sized from the largest coordinates plus one, so tiles reaching x 24
                // and y 9 give a 25 by 10 grid. Positions must be 0 or more to fit it.
                m_Width = Mathf.Max(m_Width, currentTileControllers[i].Position.x);
                m_Height = Mathf.Max(m_Height, currentTileControllers[i].Position.y);
            }

            m_Width++;
            m_Height++;

            // Create new map
            m_Map = new TileController[m_Width, m_Height];

            // Assign argument to new coords
            for (int i = 0; i < currentTileControllers.Length; i++)
            {
                TileController currentTileController = currentTileControllers[i];
                currentTileController.Init();
                // Two tiles on the same position leave only the later one in the grid.
                m_Map[currentTileController.Position.x, currentTileController.Position.y] = currentTileController;
            }

            // Paints every collected tile NotSelected, which also resets its action.
            StartCoroutine(ClearDisplayTiles(currentTileControllers));
        }

        /// <summary>
        /// Resets each given tile to NotSelected, shows target arrows again on units there, stops
        /// the pulse and hides every tracked empty-auto indicator. All of this runs as soon as the
        /// coroutine starts. The yield only delays the callback by one frame, so chaining two
        /// clears runs the last callback two frames later.
        /// </summary>
        private IEnumerator ClearDisplayTiles(IEnumerable<TileController> tileControllers, Action callback = null)
        {
            IEnumerator<TileController> tileEnumerator = tileControllers.GetEnumerator();
            while (tileEnumerator.MoveNext())
            {
                TileController tile = tileEnumerator.Current;
                m_DisplayTileSelection.DisplayTile(tile, DisplayType.NotSelected);
                if (tile.HasUnit)
                {
                    tile.m_UnitInTile.ShowTargetArrow();
                }
            }
            m_HighlightControllerAnim.SetBool(m_PulseHash, false);

            for (int i = 0; i < m_AutosInRange.Count; i++)
            {
                m_AutosInRange[i].HideEmptyIndicator();
            }
            m_AutosInRange.Clear();

            yield return null;

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Candidate indices for the random spawn search, reused between calls and cleared at the
        /// start of each one.
        /// </summary>
        private readonly List<int> m_AvailableSpawnPositions = new List<int>(100);
        /// <summary>
        /// With a random range, it draws cells from the rectangle that starts at m_Position and
        /// spans m_XRange columns and m_YRange rows, each signed for direction. It returns the
        /// first drawn tile that exists, can be walked and is empty, and removes each rejected
        /// index, so each cell is tried at most once. Without a random range, m_Position must lie
        /// inside the grid, and the tile there is returned as is.
        /// </summary>
        public TileController GetTileFromSpawnData(EnemySpawnData data)
        {
            if (data.m_HasRandomRange == true)
            {
                int x, y, randomPositionIndex;
                // A zero range on either axis stores no positions, so the search is skipped, an
                // error is logged and null is returned.
                int numberOfPosStored = Math.Abs(data.m_XRange * data.m_YRange);
                int xDirection = Math.Sign(data.m_XRange);
                int yDirection = Math.Sign(data.m_YRange);
                int numberOfLinesInDirection = Math.Abs(data.m_YRange);
                int xyIndex;
                IntVector2 tileOrigin;
                // The float position is cast to int, which drops its fraction toward zero.
                tileOrigin.x = (int)data.m_Position.x;
                tileOrigin.y = (int)data.m_Position.y;

                m_AvailableSpawnPositions.Clear();
                for (int i = 0; i < numberOfPosStored; i++)
                {
                    m_AvailableSpawnPositions.Add(i);
                }

                // Loop over all tiles until we find a valid one or fail
                while (m_AvailableSpawnPositions.Count > 0)
                {
                    // Get a random pos from available ones
                    randomPositionIndex = UnityEngine.Random.Range(0, m_AvailableSpawnPositions.Count);
                    // Get the position from list
                    xyIndex = m_AvailableSpawnPositions[randomPositionIndex];
                    // An index maps to a column by division and to a row by remainder over the row
                    // count. With origin (5,5), m_XRange -2 and m_YRange 3 there are 6 indices;
                    // index 4 gives x = 5 - 1 = 4 and y = 5 + 1 = 6, and the cells span x 5 to 4
                    // and y 5 to 7.
                    x = tileOrigin.x + ((xyIndex / numberOfLinesInDirection) * xDirection);
                    y = tileOrigin.y + ((xyIndex % numberOfLinesInDirection) * yDirection);

                    // A cell off the grid or with no tile is rejected like a blocked one.
                    IntVector2 spawnPosition = new IntVector2(x, y);
                    TileController possibleSpawnTile;
                    if (TryGetTile(ref spawnPosition, out possibleSpawnTile) && possibleSpawnTile.IsWalkable && !possibleSpawnTile.HasUnit)
                    {
                        return possibleSpawnTile;
                    }
                    else
                    {
                        m_AvailableSpawnPositions.RemoveAt(randomPositionIndex);
                    }
                }

                Debug.LogError(string.Format("[MapController] Specified Tile Range does not contain a valid tile!"));
                return null;
            }
            return m_Map[(int)data.m_Position.x, (int)data.m_Position.y];
        }

        /// <summary>
        /// Only unoccupied autos get the empty indicator; other units are passed over.
        /// </summary>
        private void TryToSetEmptyAutoIndicator(UnitController unit, bool show)
        {
            if (unit.IsAuto)
            {
                AutoController auto = (AutoController)unit;
                if (!auto.IsOccupied)
                {
                    SetEmptyAutoInRange(auto, show);
                }
            }
        }

        private void TryToHideTarget(UnitController unit)
        {
            unit.HideTargetArrow();
        }

        private void TryToShowTarget(UnitController unit)
        {
            unit.ShowTargetArrow();
        }

        /// <summary>
        /// Showing adds the auto to m_AutosInRange and hiding removes one entry of it, so
        /// ClearDisplayTiles can later hide every indicator still shown.
        /// </summary>
        private void SetEmptyAutoInRange(AutoController auto, bool show)
        {
            if (show)
            {
                auto.ShowEmptyIndicator();
                m_AutosInRange.Add(auto);
            }
            else
            {
                auto.HideEmptyIndicator();
                m_AutosInRange.Remove(auto);
            }
        }

        /// <summary>
        /// A tile holding an enemy unit is painted Enemy, and every other tile is painted Selected.
        /// An unoccupied auto on the tile also gets its empty indicator.
        /// </summary>
        internal void SelectSingleTile(TileController currentTileCliked)
        {
            m_CurrentSingleTileSelected = currentTileCliked;
            if (currentTileCliked && currentTileCliked.m_UnitInTile)
            {
                TryToSetEmptyAutoIndicator(currentTileCliked.m_UnitInTile, true);
                if (currentTileCliked.m_UnitInTile.m_UnitInfo.m_Alignment == Alignment.ENEMY)
                {
                    m_DisplayTileSelection.DisplayTile(currentTileCliked, DisplayType.Enemy);
                    return;
                }
            }

            m_DisplayTileSelection.DisplayTile(currentTileCliked, DisplayType.Selected);
        }

        /// <summary>
        /// Clicking the selected tile again only unselects it; clicking another tile moves the
        /// selection there.
        /// </summary>
        internal void ToggleSingleTile(TileController currentTileCliked)
        {
            TileController oldTileSelected = m_CurrentSingleTileSelected;
            // The old tile is read first because UnselectSingle sets the field to null.
            UnselectSingle();
            if (oldTileSelected == currentTileCliked)
            {
                return;
            }
            SelectSingleTile(currentTileCliked);
        }

        internal void UnselectSingle()
        {
            if (m_CurrentSingleTileSelected)
            {
                m_DisplayTileSelection.DisplayTile(m_CurrentSingleTileSelected, DisplayType.NotSelected);            
                if (m_CurrentSingleTileSelected.HasUnit)
                {
                    // Deselecting an empty vehicle's tile hides the marker its selection showed.
                    TryToSetEmptyAutoIndicator(m_CurrentSingleTileSelected.m_UnitInTile, false);
                    TryToShowTarget(m_CurrentSingleTileSelected.m_UnitInTile);
                }
                m_CurrentSingleTileSelected = null;
            }
        }

        /// <summary>
        /// Shows the move and reach ranges of the unit on the clicked tile, using move and reach
        /// values read before the coroutines start. Both clears run before the new search, so they
        /// act on the previous highlights. On success move tiles are painted first and reach tiles
        /// after, so a tile in both lists ends with its reach display.
        /// </summary>
        internal void Change(TileController currentTileClicked, UnitInfo unitInfo)
        {
            UnselectSingle();

            List<TileController> moveSelection = m_PathFinder.GetCurrentMoveSelection();
            List<TileController> reachSelection = m_PathFinder.GetCurrentReachSelection();

            int moveValue = (int)unitInfo.CurrentStatus.m_Move;
            int reachValue = (int)unitInfo.CurrentStatus.m_Reach;
            StartCoroutine(ClearDisplayTiles(moveSelection, () =>
            {
                StartCoroutine(ClearDisplayTiles(reachSelection, () =>
                {
                    bool success = m_PathFinder.FindMoveAndReachNeighbours(currentTileClicked, moveValue, reachValue);
                    if (success == true)
                    {
                        moveSelection = m_PathFinder.GetCurrentMoveSelection();
                        reachSelection = m_PathFinder.GetCurrentReachSelection();
                        StartCoroutine(DisplayMoveSelection(currentTileClicked, DisplayType.Move));
                        StartCoroutine(DisplayReachSelection(currentTileClicked));
                        // The clicked tile is painted last, over whatever the range passes gave
                        // it.
                        SelectSingleTile(currentTileClicked);
                    }
                }));
            }));
        }

        /// <summary>
        /// Works like Change, but both ranges start from Enemy, which CalculateDisplayType turns
        /// into EnemyMove for an enemy origin. Reach is painted before move, so a tile in both
        /// lists ends with its move display.
        /// </summary>
        internal void ChangeToShowEnemy(TileController currentTileClicked, UnitInfo unitInfo)
        {
            UnselectSingle();

            List<TileController> moveSelection = m_PathFinder.GetCurrentMoveSelection();
            List<TileController> reachSelection = m_PathFinder.GetCurrentReachSelection();

            int moveValue = (int)unitInfo.CurrentStatus.m_Move;
            int reachValue = (int)unitInfo.CurrentStatus.m_Reach;
            StartCoroutine(ClearDisplayTiles(moveSelection, () =>
            {
                StartCoroutine(ClearDisplayTiles(reachSelection, () =>
                {
                    bool success = m_PathFinder.FindMoveAndReachNeighbours(currentTileClicked, moveValue, reachValue);
                    if (success == true)
                    {
                        moveSelection = m_PathFinder.GetCurrentMoveSelection();
                        reachSelection = m_PathFinder.GetCurrentReachSelection();
                        StartCoroutine(DisplayReachSelection(currentTileClicked, false, DisplayType.Enemy));
                        StartCoroutine(DisplayMoveSelection(currentTileClicked, DisplayType.Enemy));
                        SelectSingleTile(currentTileClicked);
                    }
                }));
            }));
        }

        /// <summary>
        /// Shows only the reach range. The search gets a move value of 0, and reach tiles are
        /// painted with onlyReach set, which turns tiles with no unit into Eject when the origin's
        /// unit is an auto.
        /// </summary>
        internal void ChangeRange(TileController currentTileClicked, UnitInfo unitInfo)
        {
            UnselectSingle();

            List<TileController> moveSelection = m_PathFinder.GetCurrentMoveSelection();
            List<TileController> reachSelection = m_PathFinder.GetCurrentReachSelection();

            int reachValue = (int)unitInfo.CurrentStatus.m_Reach;
            this.StartCoroutine(ClearDisplayTiles(moveSelection, () =>
            {
                StartCoroutine(ClearDisplayTiles(reachSelection, () =>
                {
                    bool success = m_PathFinder.FindMoveAndReachNeighbours(currentTileClicked, 0, reachValue);
                    if (success == true)
                    {
                        reachSelection = m_PathFinder.GetCurrentReachSelection();
                        StartCoroutine(DisplayReachSelection(currentTileClicked, true));
                        m_CurrentSingleTileSelected = currentTileClicked;
                        m_DisplayTileSelection.DisplayTile(currentTileClicked, DisplayType.Selected);
                        SelectSingleTile(currentTileClicked);

                    }
                }));
            }));
        }

        /// <summary>
        /// Each reach tile starts from defaultType and is refined by CalculateDisplayType before
        /// painting. A Buff result only changes the look, because the tile's action is then set to
        /// the Reach entry. The pulse is switched on once all tiles are painted.
        /// </summary>
        private IEnumerator DisplayReachSelection(TileController originTile, bool onlyReach = false, DisplayType defaultType = DisplayType.Reach)
        {
            DisplayType displayType = DisplayType.NotSelected;
            List<TileController> reachSelection = m_PathFinder.GetCurrentReachSelection();
            for (int i = 0; i < reachSelection.Count; i++)
            {
                TileController currentTile = reachSelection[i];
                displayType = defaultType;
                CalculateDisplayType(ref displayType, originTile, currentTile, onlyReach);

                m_DisplayTileSelection.DisplayTile(currentTile, displayType);
                if (displayType == DisplayType.Buff)
                {
                    m_DisplayTileSelection.SetAction(currentTile, DisplayType.Reach);
                }
            }
            m_HighlightControllerAnim.SetBool(m_PulseHash, true);

            yield return null;
        }

        /// <summary>
        /// The same pass over the move selection, with Buff tiles given the Move entry's action.
        /// </summary>
        private IEnumerator DisplayMoveSelection(TileController originTile, DisplayType defaultType = DisplayType.Move)
        {
            List<TileController> moveSelection = m_PathFinder.GetCurrentMoveSelection();
            DisplayType displayType = DisplayType.NotSelected;
            for (int i = 0; i < moveSelection.Count; i++)
            {
                TileController currentTile = moveSelection[i];
                displayType = defaultType;
                CalculateDisplayType(ref displayType, originTile, currentTile);

                m_DisplayTileSelection.DisplayTile(currentTile, displayType);
                if (displayType == DisplayType.Buff)
                {
                    m_DisplayTileSelection.SetAction(currentTile, DisplayType.Move);
                }
            }

            m_HighlightControllerAnim.SetBool(m_PulseHash, true);

            yield return null;
        }

        /// <summary>
        /// Chooses the display for currentTile as seen from the unit on originTile, and through
        /// DisplayTile that also sets the tile's action. If either tile has no unit, the default is
        /// kept, except that onlyReach with an auto origin gives Eject. A tile that holds a
        /// modifier for the origin unit and is in the move selection gives Buff. Otherwise the unit
        /// on the tile decides the result.
        /// </summary>
        private void CalculateDisplayType(ref DisplayType displayType, TileController originTile, TileController currentTile, bool onlyReach = false)
        {
            UnitController unitController = originTile.m_UnitInTile;
            // An enemy origin turns any default other than Reach into EnemyMove.
            if(unitController && unitController.m_UnitInfo.m_Alignment == Alignment.ENEMY && displayType != DisplayType.Reach)
            {
                displayType = DisplayType.EnemyMove;
            }

            UnitController unitInTile = currentTile.m_UnitInTile;
            if (!currentTile.HasUnit || !originTile.HasUnit)
            {
                if(onlyReach && unitController.IsAuto)
                {
                    displayType = DisplayType.Eject;
                } else if (unitController && currentTile.m_TileInfo.HaveModifier(unitController))
                {
                    List<TileController> moveSelection = m_PathFinder.GetCurrentMoveSelection();
                    for (int j = 0; j < moveSelection.Count; j++)
                    {
                        if (currentTile == moveSelection[j])
                        {
                            displayType = DisplayType.Buff;
                        }
                    }
                }
                return;
            }

            if (unitInTile.IsAuto)
            {
                AutoController auto = unitInTile as AutoController;
                bool isEngenniner = originTile.m_UnitInTile.m_UnitData.m_BaseTalent is Game.GameTalents.EngenieerTalent;
                // An occupied auto has its empty indicator hidden and shows Enemy to a foe, Repair
                // to an origin with EngenieerTalent, or NotSelected otherwise.
                if (auto != null && auto.IsOccupied)
                {
                    SetEmptyAutoInRange(auto, false);
                    if (auto.IsEnemy(originTile.m_UnitInTile.m_UnitInfo.m_Alignment))
                    {
                        displayType = DisplayType.Enemy;
                    }
                    else if (isEngenniner)
                    {
                        displayType = DisplayType.Repair;
                    }
                    else
                    {
                        displayType = DisplayType.NotSelected;
                    }
                }
                else
                {
                    // From an auto origin, an empty auto is shown NotSelected with its indicator
                    // hidden. Other origins show its indicator, with Selected when the origin unit
                    // is an enemy of ALLY and JoinAuto, whose action is JoinInAction, for the
                    // rest.
                    if (originTile.m_UnitInTile.IsAuto)
                    {
                        if (auto != null)
                        {
                            SetEmptyAutoInRange(auto, false);
                        }
                        displayType = DisplayType.NotSelected;
                    }
                    else if (originTile.m_UnitInTile.IsEnemy(Alignment.ALLY))
                    {
                        SetEmptyAutoInRange(auto, true);
                        displayType = DisplayType.Selected;
                    }
                    else
                    {
                        SetEmptyAutoInRange(auto, true);
                        displayType = DisplayType.JoinAuto;
                    }
                }
            }
            else if (unitInTile.IsEnemy(originTile.m_UnitInTile.m_UnitInfo.m_Alignment))
            {
                displayType = DisplayType.Enemy;
            }
            else if (unitInTile.IsAlly(originTile.m_UnitInTile.m_UnitInfo.m_Alignment))
            {
                // A medic origin gets Heal on allied units except towers; other origins leave
                // allies NotSelected.
                bool hasMedicTalent = originTile.m_UnitInTile.m_UnitData.m_BaseTalent is Game.GameTalents.MedicTalent;
                if(hasMedicTalent)
                {
                    if(unitInTile is TowerController)
                    {
                        displayType = DisplayType.NotSelected;
                    } else
                    {
                        displayType = DisplayType.Heal;
                    }
                }
                else if (currentTile.HasUnit)
                {
                    displayType = DisplayType.NotSelected;
                }
                else if (!currentTile.HasUnit && unitController != null && currentTile.m_TileInfo.HaveModifier(unitController))
                {
                    displayType = DisplayType.Buff;
                }
                else
                {
                    displayType = DisplayType.NotSelected;
                }
            }
        }

        /// <summary>
        /// Yielding the inner enumerator makes this coroutine run DisplayPathController's steps; if
        /// Start found no controller it does nothing.
        /// </summary>
        private IEnumerator DisplayPath(TileController[] path)
        {
            if(m_DisplayPathController != null)
            {
                yield return m_DisplayPathController.DisplayPath(path);
            }
        }

        internal void ClearDisplayPath()
        {
            if (m_DisplayPathController != null)
            {
                m_DisplayPathController.ClearDisplayPath();
            }
        }

        /// <summary>
        /// This resets the selected tile without touching its auto indicator or target arrow, which
        /// UnselectSingle would handle. The callback runs after both clears, two frames later.
        /// </summary>
        internal void ClearSelection(Action callback = null)
        {
            List<TileController> moveSelection = m_PathFinder.GetCurrentMoveSelection();
            List<TileController> reachSelection = m_PathFinder.GetCurrentReachSelection();
            if (m_CurrentSingleTileSelected)
            {
                m_DisplayTileSelection.DisplayTile(m_CurrentSingleTileSelected, DisplayType.NotSelected);
                m_CurrentSingleTileSelected = null;
            }
            StartCoroutine(ClearDisplayTiles(moveSelection, () =>
            {
                this.StartCoroutine(ClearDisplayTiles(reachSelection, callback));
            }));
        }

        /// <summary>
        /// Returns false outside the grid and where the grid has no tile, so a true result always
        /// gives a tile.
        /// </summary>
        internal bool TryGetTile(ref IntVector2 currentPosition, out TileController tileController)
        {
            int x = currentPosition.x;
            int y = currentPosition.y;

            tileController = null;

            bool isInside = x >= 0 && x < m_Width && y >= 0 && y < m_Height;
            if (isInside)
            {
                tileController = m_Map[x, y];
            }

            return isInside && tileController != null;
        }

        /// <summary>
        /// A null action type or MoveAction asks PathFinder for a move path, and any other action
        /// uses FindPathToPerform. On success the markers are redrawn and a copy of PathFinder's
        /// path is returned; on failure the markers are cleared and null is returned.
        /// </summary>
        public List<TileController> FindValidPath(TileController tileFrom, TileController tileTo, Type actionType )
        {
            if(actionType == null || actionType == typeof(MoveAction))
            {
                bool foundPath = m_PathFinder.FindValidPathToMove(tileFrom, tileTo, false, true);
                
                if (foundPath)
                {
                    List<TileController> currentPath = m_PathFinder.GetCurrentPath();
                    CanculateAndDisplayPath(tileFrom, tileTo, currentPath);
                    return new List<TileController>(currentPath);
                }

                ClearDisplayPath();
                
            }
            else
            {
                if (m_PathFinder.FindPathToPerform(tileFrom, tileTo))
                {
                    List<TileController> currentPath = m_PathFinder.GetCurrentPath();
                    CanculateAndDisplayPath(tileFrom, tileTo, currentPath);
                    return new List<TileController>(currentPath);
                }
                else
                {
                    ClearDisplayPath();
                }
            }

            return null;
        }

        /// <summary>
        /// Adding both end tiles gives DisplayPathController the first and last directions, since
        /// it puts markers only on the entries between the ends. An empty path returns before
        /// clearing, so old markers stay.
        /// </summary>
        private void CanculateAndDisplayPath(TileController tileFrom, TileController tileTo, List<TileController> currentPath)
        {
            if (currentPath == null || currentPath.Count == 0)
            {
                return;
            }

            ClearDisplayPath();

            List<TileController> path = new List<TileController>();
            path.Add(tileFrom);
            path.AddRange(currentPath);
            path.Add(tileTo);
            StartCoroutine(DisplayPath(path.ToArray()));

        }

        /// <summary>
        /// Returns None if IsReachable rejects the neighbour, and Move if its stored move cost fits
        /// moveValue. Otherwise it returns Reach if one step past currentTile's reach fits
        /// reachValue, and the new reach stays stored on the tile. With reachValue 2, a current
        /// reach of 1 gives 2 and Reach; a current reach of 2 gives 3, which is undone, and None.
        /// </summary>
        internal TileRangeType CanInTeractWithTile(TileController originTile, TileController currentTile, TileController neighbourTile, int moveValue, int reachValue)
        {
            if (!IsReachable(originTile, neighbourTile))
            {
                return TileRangeType.None;
            }

            int moveCoast = neighbourTile.m_pathFinderValues.m_CurrentMoveCoast;

            if (moveCoast <= moveValue)
            {
                return TileRangeType.Move;
            }

            int previousReach = neighbourTile.m_pathFinderValues.m_CurrentReach;
            // When currentTile is the neighbour itself, its own reach is raised by one instead.
            if (currentTile != neighbourTile)
            {
                neighbourTile.m_pathFinderValues.m_CurrentReach = 1 + currentTile.m_pathFinderValues.m_CurrentReach;
            }
            else
            {
                neighbourTile.m_pathFinderValues.m_CurrentReach++;
            }

            int reach = neighbourTile.m_pathFinderValues.m_CurrentReach;
            if(reach <= reachValue)
            {
                return TileRangeType.Reach;
            }

            // This undoes the change above, so a rejected tile keeps its old reach for later
            // checks.
            neighbourTile.m_pathFinderValues.m_CurrentReach = previousReach;

            return TileRangeType.None;
        }

        /// <summary>
        /// A walkable tile is reachable when it is next to the origin. Failing that, it is
        /// reachable when some side, in PathFinder's directions, has a walkable tile on the grid.
        /// If the tile being checked holds a unit, that side tile must also be empty.
        /// </summary>
        internal bool IsReachable(TileController originTile, TileController tileToVerify)
        {
            if (!tileToVerify.IsWalkable)
            {
                return false;
            }

            int distance = CalculateGridDistance(originTile, tileToVerify);

            if (distance == 1)
            {
                return true;
            }


            for (int i = 0; i < PathFinder.DIRECTION_COUNT; i++)
            {
                IntVector2 newPosition = tileToVerify.Position + this.m_PathFinder.m_DirectionModifier[i];

                TileController current;
                bool foundTile = this.TryGetTile(ref newPosition, out current);
                bool isWalkabel = false;
                if(current != null)
                {
                    isWalkabel = current.IsWalkable;
                }
                // A side that falls off the grid or on a hole is skipped; another side may pass.
                if (!foundTile)
                {
                    continue;
                }

                // A side tile's unit matters only when the tile being checked holds a unit.
                bool hasUnit = tileToVerify.HasUnit? current.HasUnit:false;
                if (foundTile && isWalkabel && !hasUnit)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the walkable tiles on the grid around tile, in PathFinder's direction order.
        /// </summary>
        internal TileController[] GetNeigbourTiles(TileController tile)
        {
            List<TileController> list = new List<TileController>();

            for (int i = 0; i < PathFinder.DIRECTION_COUNT; i++)
            {
                IntVector2 newPosition = tile.Position + this.m_PathFinder.m_DirectionModifier[i];

                TileController currentTile;
                bool foundTile = this.TryGetTile(ref newPosition, out currentTile);

                if (foundTile && currentTile.IsWalkable)
                {
                    list.Add(currentTile);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Manhattan distance on the integer positions: (2,3) to (5,1) is 3 + 2 = 5.
        /// </summary>
        internal int CalculateGridDistance( TileController startTileController, TileController goalTileController)
        {
            return IntVector2.ManhattanDistance(ref goalTileController.m_IntPosition, ref startTileController.m_IntPosition);
        }

        internal bool HasMoveSelection {
            get {
                List<TileController> moveSelection = m_PathFinder.GetCurrentMoveSelection();
                return moveSelection.Count > 0;
            }
        }

        internal bool IsTileInReach(TileController tileTo)
        {
            List<TileController> reachSelection = m_PathFinder.GetCurrentReachSelection();
            if(reachSelection == null || reachSelection.Count ==0)
            {
                return false;
            }
            return reachSelection.Contains(tileTo);
        }

        /// <summary>
        /// Returns the closest move tile by grid distance whose action is MoveAction and that is
        /// empty and walkable. Ties keep the earliest in the list, and null is returned when none
        /// qualifies. Buff and EnemyMove tiles count, since their action is MoveAction.
        /// </summary>
        internal TileController GetNearestMoveTileFromReach(TileController tileToInRange)
        {
            List<TileController> moveTiles = m_PathFinder.GetCurrentMoveSelection();
            TileController nearest = null;
            int min = int.MaxValue;
            for (int i = 0; i < moveTiles.Count;i++)
            {
                TileController currentTile = moveTiles[i];
                int currentDistance = CalculateGridDistance(currentTile, tileToInRange);
                bool checkType = currentTile.m_CurrentAction == typeof(MoveAction);
                checkType = checkType && !currentTile.HasUnit  && currentTile.IsWalkable;
                if (min > currentDistance && checkType)
                {
                    min = currentDistance;
                    nearest = currentTile;
                }

            }
            return nearest;
        }
    }
}
