/*
 * Runs one match-three board as a stack of eight grid layers (cell models, special-cell models,
 * input, their game objects, frame and background) and keeps them in step. A move swaps two cells.
 * The `ThreadController` then finds matches and reports them to `OnAsyncMatchEnd`. A chain of
 * coroutines on `MatchGridController` plays the matches, refills the board, may nudge delivery
 * pieces and matches again until nothing changes. Coroutines and the board-busy checks share
 * `matchState`, `isDirty`, `needsRefresh` and the two match collections. `Create` must run before
 * any move, because it subscribes to match events and fetches the thread controller; `Destroy`
 * undoes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FS.Controllers;
using FS.Coroutines.Utils;
using FS.Events;
using FS.Helpers;
using MatchThree.Behaviours;
using MatchThree.Board.Events;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.Grid.Models;
using MatchThree.Managers;
using MatchThree.UI;
using UnityEngine;

namespace MatchThree.Models
{
    public class CompoundGrid
    {
        public delegate void OnRefresh();

        /// <summary>
        /// Pool that random power-ups draw from; `Random.Range(0, Length)` with int arguments
        /// excludes the upper bound, so the index is always 0, 1 or 2.
        /// </summary>
        private Cell.SpecialType[] typesForRngSpawn = 
        {
            Cell.SpecialType.HORIZONTAL_BOMB,
            Cell.SpecialType.VERTICAL_BOMB,
            Cell.SpecialType.X_BOMB
        };

        private const float ORIGINAL_HINT_DELAY = 5.0f;
        private const float BOT_DELAY = 0.15f;

        private float hintDelay = ORIGINAL_HINT_DELAY;
        /// <summary>
        /// Set when a move, freeze or destroy starts a matching cycle and cleared only when
        /// `StartMatching` finds nothing left to do, so `IsCompoundBoardBusy` stays true through
        /// the whole cascade.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// While true, `NearestUnmatched` does not pull special, delivery or colored cells down, so
        /// a reshuffle refills only the ordinary cells it deleted.
        /// </summary>
        private bool isReshuffling;
        /// <summary>
        /// Accumulates across `StartMatching` runs: it becomes true once any match was played, and
        /// `Refresh` resets it after refilling.
        /// </summary>
        private bool needsRefresh;

        /// <summary>
        /// Every layer in a fixed order; `Create`, `Destroy`, `Update`, `IsBoardBusy` and `CanSwap`
        /// all walk this list, so a layer left out of it would never be built, cleared, ticked or
        /// asked.
        /// </summary>
        private List<AbstractGrid> allGrids;
        private StaticGameObjectsGrid frameGrid;
        private StaticGameObjectsGrid cellBackgroundGrid;
        private MatchableCellGameObjectGrid cellGameObjectsGrid;
        private SpecialCellGameObjectsGrid specialCellGameObjectsGrid;
        private CellModelGrid cellModelsGrid;
        private SpecialCellGrid specialCellModelsGrid;
        private InputGameObjectsGrid inputGameObjectsGrid;
        private InputCellGrid inputModelsGrid;
        private Action<CellMatchedEvent> onCellMatched;
        /// <summary>
        /// Matches ready to be played, drained one per tick by `StartMatching`.
        /// </summary>
        private Queue<MatchInfo<Cell>> queuedMatches;
        /// <summary>
        /// Matches held back until their target cell is matched; `onCellMatched` moves each one
        /// into `queuedMatches` at that point.
        /// </summary>
        private List<MatchInfo<Cell>> delayedMatches;

        private float lastHintTime;

        private ThreadController threadController;

        /// <summary>
        /// Wraps an int state so the three shared instances can be compared by value;
        /// `IsCompoundBoardBusy` relies on the numeric order IDLE &lt; RUNNING &lt; COMPLETED.
        /// </summary>
        public class MatchState
        {
            public const int STATE_IDLE = 1;
            public const int STATE_RUNNING = 2;
            public const int STATE_COMPLETED = 3;

            public static MatchState IDLE = new MatchState(STATE_IDLE);
            public static MatchState RUNNING = new MatchState(STATE_RUNNING);
            public static MatchState COMPLETED = new MatchState(STATE_COMPLETED);

            private int state;

            public MatchState(int state)
            {
                this.state = state;
            }

            public int State
            {
                get
                {
                    return state;
                }
            }

            /// <summary>
            /// Equal when both are `MatchState` with the same int, so a new `MatchState(2)` equals
            /// `RUNNING`.
            /// </summary>
            public override bool Equals(System.Object obj)
            {
                // If parameter is null return false.
                if (obj == null || !(obj is MatchState))
                {
                    return false;
                }

                MatchState p = (MatchState)obj;
                if (this == obj)
                    return true;

                return Equals(this.State, p.State);
            }

            public override int GetHashCode()
            {
                return state.GetHashCode();
            }
        }

        /// <summary>
        /// Set to RUNNING while the thread controller searches, COMPLETED when it reports back, and
        /// IDLE again by `WaitForUI` once every layer is idle.
        /// </summary>
        private MatchState matchState = MatchState.IDLE;

        /// <summary>
        /// Best move the last search found, or null; it drives the hint, the autopilot and the
        /// reshuffle decision in `MatchAsync`.
        /// </summary>
        private MatchInfo<Cell> possibleMatchInfo;

        /// <summary>
        /// Passed as `shouldDelay` to default matching; `ExplodePowerUps` turns it off.
        /// </summary>
        private bool delayMatches = true;
        private bool isMatchInitiatedByPlayer;
        /// <summary>
        /// Lets `StartMatching` run `SwapDelivery` only once per settled board; a successful player
        /// move resets it to false.
        /// </summary>
        private bool hasSwappedDelivery;

        private bool autopilot;

        private float lastMoveTime;
        private List<Direction> allDirections = new List<Direction>() {
            Direction.UP,
            Direction.DOWN,
            Direction.LEFT,
            Direction.RIGHT
        };
        /// <summary>
        /// Autopilot takes effect only in debug builds, whatever value was set.
        /// </summary>
        public bool Autopilot
        {
            get
            {
                return autopilot && Debug.isDebugBuild;
            }
            set
            {
                autopilot = value;
            }
        }

        public InputCellGrid InputModelsGrid
        {
            get
            {
                return inputModelsGrid;
            }
        }

        public InputGameObjectsGrid InputGameObjectsGrid
        {
            get
            {
                return inputGameObjectsGrid;
            }
        }

        public CellModelGrid CellModelsGrid
        {
            get
            {
                return cellModelsGrid;
            }
        }

        public SpecialCellGrid SpecialCellModelsGrid
        {
            get
            {
                return specialCellModelsGrid;
            }
        }

        public MatchableCellGameObjectGrid CellGameObjectsGrid
        {
            get
            {
                return cellGameObjectsGrid;
            }
        }

        public OnRefresh OnGridRefresh;

        /// <summary>
        /// Cumulative thresholds against a roll of 0–99, checked in the order of the swappable
        /// directions. With UP and LEFT open, a roll of 30 fails UP (30 &lt; 10 is false) and picks
        /// LEFT (30 &lt; 65). When no threshold passes, the last open direction is taken.
        /// </summary>
        private Dictionary<Direction, int> deliverySwapDirectionDistribution = new Dictionary<Direction, int>() {
            { Direction.UP, 10 },
            { Direction.DOWN, 25 },
            { Direction.LEFT, 65 },
            { Direction.RIGHT, 100 }
        };

        public CompoundGrid(string[] cellTypes, LevelData currentLevelData, Vector2 gridCenter)
        {
            allGrids = new List<AbstractGrid>();
            queuedMatches = new Queue<MatchInfo<Cell>>();
            delayedMatches = new List<MatchInfo<Cell>>();

            // Runs for every matched cell. If a delayed match targets that cell, the match is
            // moved to the play queue. A cell that carries a pending special type is replaced at
            // once by a newly spawned cell. Only the first delayed match with that target is moved
            // per event.
            onCellMatched = delegate (CellMatchedEvent evnt)
            {
                var matchedCell = evnt.MatchedCell;
                var removeAtIndex = -1;
                for(var i = 0; i < delayedMatches.Count; i++)
                {
                    var match = delayedMatches[i];
                    var target = match.Strategy.Target;
                    if(target.Equals(matchedCell))
                    {
                        removeAtIndex = i;
                        queuedMatches.Enqueue(match);
                        break;
                    }
                }

                if(!matchedCell.CellNextSpecialType.Equals(Cell.SpecialType.NONE))
                {
                    SpawnRandomCell(matchedCell.X, matchedCell.Y);
                }

                // The removal is done after the loop so the index found inside it stays valid.
                if (removeAtIndex != -1)
                {
                    delayedMatches.RemoveAt(removeAtIndex);
                }
            };

            cellModelsGrid = new CellModelGrid(
                cellTypes,
                currentLevelData.EmptyCellPositions,
                currentLevelData.LevelSize.X,
                currentLevelData.LevelSize.Y,
                this
            );

            inputModelsGrid = new InputCellGrid(
                currentLevelData.LevelSize.X,
                currentLevelData.LevelSize.Y,
                this
            );

            specialCellModelsGrid = new SpecialCellGrid(
                currentLevelData.TypesToPos,
                currentLevelData.LevelSize.X,
                currentLevelData.LevelSize.Y,
                this
            );

            specialCellGameObjectsGrid = new SpecialCellGameObjectsGrid(
                specialCellModelsGrid,
                gridCenter,
                currentLevelData.LevelSize.X,
                currentLevelData.LevelSize.Y,
                this
            );

            cellBackgroundGrid = new StaticGameObjectsGrid (
                gridCenter,
                currentLevelData.LevelSize.X,
                currentLevelData.LevelSize.Y,
                StaticGameObjectsGrid.StaticGridType.BACKGROUND,
                this
            );

            // Two larger than the level in each axis, which leaves room for a one-cell border
            // around the playfield.
            frameGrid = new StaticGameObjectsGrid (
                gridCenter,
                currentLevelData.LevelSize.X + 2,
                currentLevelData.LevelSize.Y + 2,
                StaticGameObjectsGrid.StaticGridType.FRAME,
                this
            );

            inputGameObjectsGrid = new InputGameObjectsGrid(
                gridCenter,
                currentLevelData.LevelSize.X,
                currentLevelData.LevelSize.Y,
                this
            );

            cellGameObjectsGrid = new MatchableCellGameObjectGrid(
                gridCenter,
                currentLevelData.LevelSize.X,
                currentLevelData.LevelSize.Y,
                this
            );

            allGrids.Add(specialCellModelsGrid);
            allGrids.Add(cellModelsGrid);
            allGrids.Add(inputModelsGrid);
            allGrids.Add(inputGameObjectsGrid);
            allGrids.Add(cellGameObjectsGrid);
            allGrids.Add(specialCellGameObjectsGrid);
            allGrids.Add(frameGrid);
            allGrids.Add(cellBackgroundGrid);
        }

        /// <summary>
        /// True while any layer is still animating or a thread search is RUNNING; a COMPLETED
        /// search does not count here, which lets `WaitForUI` finish and reset the state to IDLE.
        /// </summary>
        public bool IsBoardBusy()
        {
            foreach (var grid in allGrids)
            {
                if (grid.IsBoardBusy())
                {
                    return true;
                }
            }

            return matchState.State == MatchState.RUNNING.State;
        }

        /// <summary>
        /// Wider than `IsBoardBusy`: it also counts a search result that has not been consumed yet
        /// (COMPLETED) and any cascade still flagged by `isDirty`.
        /// </summary>
        public bool IsCompoundBoardBusy()
        {
            return IsBoardBusy() || matchState.State > MatchState.IDLE.State
                || isDirty;
        }

        #region public methods

        /// <summary>
        /// Both cells are read before the model move so the `MovedByPlayer` check looks at the two
        /// pieces being swapped. Then both view and model are swapped, and a matching pass is
        /// started on the controller.
        /// </summary>
        public void MakeMove(Position firstPos, Position secondPos)
        {
            Cell secondCell = cellModelsGrid.Grid2D[secondPos.X, secondPos.Y];
            Cell firstCell = cellModelsGrid.Grid2D[firstPos.X, firstPos.Y];

            cellModelsGrid.MakeMove(firstPos, secondPos);

            if (secondCell.MovedByPlayer || firstCell.MovedByPlayer)
            {
                isMatchInitiatedByPlayer = true;
            }
            // The view is swapped before the model, and this runs before the match coroutine
            // starts, so the coroutine sees the board after the move.
            SwapCells(firstPos, secondPos);
            AbstractController<MatchGridController>.Instance.StartCoroutine(MatchAsync());
        }

        /// <summary>
        /// Creates a model cell at the slot and then its game object, so model and view both hold
        /// the new cell.
        /// </summary>
        public void SpawnRandomCell(int col, int row)
        {
            Cell cell = cellModelsGrid.CreateRandomElementAt(col, row);
            cellGameObjectsGrid.CreateGridObject(cell);
        }

        public void RemoveCell(int col, int row)
        {
            cellModelsGrid.DeleteElementAt(col, row);
            cellGameObjectsGrid.Remove(col, row);
        }

        public void SwapCells(Position firstPos, Position secondPos)
        {
            cellGameObjectsGrid.SwapElements(firstPos, secondPos);
            cellModelsGrid.SwapElements(firstPos, secondPos);
        }

        /// <summary>
        /// Subscribing first means matched-cell events raised while the layers are built or during
        /// the first pass already reach `onCellMatched`. `threadController` must be set before
        /// `StartMatch`, because the matching steps call it.
        /// </summary>
        public void Create()
        {
            EventManager.Subscribe(onCellMatched);

            threadController = AbstractController<ThreadController>.Instance;

            foreach (var grid in allGrids)
            {
                grid.Create();
            }
            StartMatch();
        }

        public void Destroy()
        {
            EventManager.Unsubscribe(onCellMatched);

            foreach (var grid in allGrids) {
                grid.Clear();
            }
            // Stops the matching, refresh and delivery coroutines started on that controller, so
            // no cascade keeps touching the cleared layers.
            AbstractController<MatchGridController>.Instance.StopAllCoroutines();
        }

        private bool ShouldWaitForUI()
        {
            return IsBoardBusy();
        }

        #endregion

        #region 1. pattern matching

        /// <summary>
        /// Callback for the thread controller's search. It appends the new matches to the queues
        /// and stores the next possible move. Marking COMPLETED keeps `IsCompoundBoardBusy` true
        /// until a coroutine's `WaitForUI` sets IDLE.
        /// </summary>
        public void OnAsyncMatchEnd(List<MatchInfo<Cell>> matches, List<MatchInfo<Cell>> delayedMatches, MatchInfo<Cell> possibleMatchInfo)
        {
            this.possibleMatchInfo = possibleMatchInfo;

            foreach (var match in matches)
            {
                queuedMatches.Enqueue(match);
            }

            foreach (var delayed in delayedMatches)
            {
                this.delayedMatches.Add(delayed);
            }

            matchState = MatchState.COMPLETED;
        }

        /// <summary>
        /// Clears the last match record and sets RUNNING before calling the thread controller, then
        /// starts `MatchAsync`, whose `WaitForUI` holds until the search leaves RUNNING. Resetting
        /// `lastHintTime` delays the next hint by the full `hintDelay`.
        /// </summary>
        public void StartPowerUpAsyncMatching(Cell.SpecialType powerUpType, Cell cellForPowerUp)
        {
            cellModelsGrid.LastMatchesInfo.Clear();

            matchState = MatchState.RUNNING;
            lastHintTime = Time.timeSinceLevelLoad;
            threadController.PowerUpMatchAsync(OnAsyncMatchEnd, powerUpType, cellForPowerUp);
            StartMatch();
        }

        private void StartDefaultAsyncMatching()
        {
            cellModelsGrid.LastMatchesInfo.Clear();

            matchState = MatchState.RUNNING;
            lastHintTime = Time.timeSinceLevelLoad;
            threadController.DefaultMatchAsync(OnAsyncMatchEnd, shouldDelay: delayMatches);
        }

        public void MatchPowerUp(Cell.SpecialType powerUpType, Cell cellForPowerUp)
        {
            StartPowerUpAsyncMatching(powerUpType, cellForPowerUp);
        }

        /// <summary>
        /// One matching pass. It waits for the board, runs a default search only when nothing is
        /// queued yet, and settles a player move. Then it either reshuffles, when there are no
        /// matches and no possible move, or plays the queue. `Refresh` and `SwapDelivery` both end
        /// by calling this again, so passes repeat until a pass ends with nothing to play or
        /// refill.
        /// </summary>
        private IEnumerator MatchAsync()
        {
            isDirty = true;
            yield return WaitForUI();

            if (!HasMatches())
            {
                StartDefaultAsyncMatching();
                yield return WaitForUI();
            }

            // A player swap that made no match is swapped back; one that matched raises
            // `CellsSwappedEvent` and allows one delivery swap later in this cycle.
            if (isMatchInitiatedByPlayer)
            {
                if (!HasMatches())
                {
                    RevertLastMove();
                }
                else
                {
                    EventManager.FireEvent(new CellsSwappedEvent());
                    hasSwappedDelivery = false;
                }

                isMatchInitiatedByPlayer = false;
            }

            if(!HasMatches() && possibleMatchInfo == null)
            {
                yield return Reshuffle();
            }
            else
            {
                yield return StartMatching();
            }
        }

        /// <summary>
        /// Polls every 0.01 s until no layer is animating and no search is RUNNING, then marks the
        /// state IDLE.
        /// </summary>
        private IEnumerator WaitForUI()
        {
            while (ShouldWaitForUI()) {
                yield return Yielder.Get(0.01f);
            }

            matchState = MatchState.IDLE;
        }

        /// <summary>
        /// Plays queued matches one per tick. It keeps looping while delayed matches remain,
        /// because those only reach the queue when `onCellMatched` fires for their targets. After
        /// the board settles it chooses: refill if anything was matched, else swap deliveries once,
        /// else end the cycle and notify `OnGridRefresh`.
        /// </summary>
        private IEnumerator StartMatching()
        {
            needsRefresh = queuedMatches.Count > 0 || delayedMatches.Count > 0 || needsRefresh;

            while (queuedMatches.Count > 0 || delayedMatches.Count > 0)
            {
                if (queuedMatches.Count > 0)
                {
                    cellGameObjectsGrid.StartMatching(queuedMatches.Dequeue());
                }

                yield return Yielder.Get(0.01f);
            }

            yield return WaitForUI();

            matchState = MatchState.IDLE;

            if (needsRefresh)
            {
                yield return Refresh();
            }
            else if(!hasSwappedDelivery)
            {
                yield return SwapDelivery();
            }
            else
            {
                isDirty = false;
                lastMoveTime = Time.timeSinceLevelLoad;
                // Only this branch clears `isDirty`, so the board counts as free again only after
                // a pass that neither matched nor moved a delivery.
                OnGridRefresh();
                yield return null;
            }
       }
        /// <summary>
        /// Counts only `queuedMatches`; matches still waiting in `delayedMatches` do not count.
        /// </summary>
        private bool HasMatches()
        {
            return queuedMatches.Count > 0;
        }

        /// <summary>
        /// Wraps a coroutine so it can be yielded as a nested step inside another coroutine, which
        /// `ExplodePowerUps` does with `MatchAsync`.
        /// </summary>
        IEnumerator StartCoroutine(IEnumerator coroutine)
        {
            yield return coroutine;
        }

        private IEnumerator WaitForPlayer()
        {
            var lastHintTime = Time.timeSinceLevelLoad;
            while (!isMatchInitiatedByPlayer && !isDirty)
            {
                if (Time.timeSinceLevelLoad - lastHintTime > hintDelay)
                {
                    lastHintTime = Time.timeSinceLevelLoad;
                    cellGameObjectsGrid.HighlightPossibleMatch(possibleMatchInfo);
                }

                yield return Yielder.Get(0.01f);
            }
        }

        /// <summary>
        /// Does nothing while the level is paused. Otherwise it ticks every layer, lets the
        /// autopilot play the stored possible move at most once per `BOT_DELAY` seconds, and
        /// re-highlights the hint every `hintDelay` seconds. For example, with matching started at
        /// 12.0 s the hint shows after 17.0 s and then every 5 s.
        /// </summary>
        public void Update()
        {
            if (AbstractController<LevelController>.Instance.IsPaused)
            {
                return;
            }
            foreach (var grid in allGrids) {
                grid.OnFrameUpdate();
            }

            if (Autopilot && possibleMatchInfo != null && Time.timeSinceLevelLoad - lastMoveTime > BOT_DELAY
                && !AbstractController<MatchGridController>.Instance.IsLevelBusy())
            {
                AutoMove(possibleMatchInfo);
                lastMoveTime = Time.timeSinceLevelLoad;
            }

            if (possibleMatchInfo != null && Time.timeSinceLevelLoad - lastHintTime > hintDelay)
            {
                lastHintTime = Time.timeSinceLevelLoad;
                cellGameObjectsGrid.HighlightPossibleMatch(possibleMatchInfo);
            }
        }

        /// <summary>
        /// Freezes each cell's special layer and redraws it, then starts a refresh cycle; `isDirty`
        /// is set first so the board reports busy at once.
        /// </summary>
        public void FreezeCells(List<Cell> cells)
        {
            foreach (var cell in cells)
            {
                specialCellModelsGrid.FreezeCell(cell.X, cell.Y);
                specialCellGameObjectsGrid.UpdateCell(cell.X, cell.Y);
            }

            isDirty = true;
            AbstractController<MatchGridController>.Instance.StartCoroutine(Refresh());
        }

        /// <summary>
        /// Picks up to `howMany` random cells of the type, skipping empty slots and cells waiting
        /// for refresh.
        /// </summary>
        public List<Cell> GetCellsOfType(string type, int howMany)
        {
            return Randomizer
                    .GetRandomElementsIn2DArray(cellModelsGrid.Grid2D.Cells, howMany, (cell) => {
                      return cell != null && cell.Type.Equals(type) && !cell.NeedsRefresh;
                    });
        }

        /// <summary>
        /// As `GetCellsOfType`, but also skips any position whose special layer holds a living
        /// item.
        /// </summary>
        public List<Cell> GetNonFrozenCellsOfType(string type, int howMany)
        {
            return Randomizer
                    .GetRandomElementsIn2DArray(cellModelsGrid.Grid2D.Cells, howMany, (cell) => {
                        return cell != null && cell.Type.Equals(type) &&
                            (specialCellModelsGrid.Grid2D[cell.X, cell.Y] == null || !specialCellModelsGrid.Grid2D[cell.X, cell.Y].IsAlive)
                            && !cell.NeedsRefresh;
                    });
        }

        /// <summary>
        /// Turns the stored swap direction into the neighbouring position: UP is Y+1, DOWN Y−1,
        /// LEFT X−1, RIGHT X+1. It does nothing while input is ignored.
        /// </summary>
        private void AutoMove(MatchInfo<Cell> possibleMatchInfo)
        {
            if (AbstractController<InputController>.Instance.IgnoreInput)
            {
                return;
            }

            Cell matchInitiator = possibleMatchInfo.MatchInitiator;
            PossibleMatchStrategy<Cell> strategy = possibleMatchInfo.Strategy as PossibleMatchStrategy<Cell>;
            possibleMatchInfo = null;

            switch (strategy.SwapDirection.Heading) {
                case Direction.HEADING_UP:
                    MakeMove(matchInitiator.Position, cellModelsGrid.Grid2D[matchInitiator.X, matchInitiator.Y+1].Position);
                    break;
                case Direction.HEADING_DOWN:
                    MakeMove(matchInitiator.Position, cellModelsGrid.Grid2D[matchInitiator.X, matchInitiator.Y-1].Position);
                    break;
                case Direction.HEADING_LEFT:
                    MakeMove(matchInitiator.Position, cellModelsGrid.Grid2D[matchInitiator.X-1, matchInitiator.Y].Position);
                    break;
                case Direction.HEADING_RIGHT:
                    MakeMove(matchInitiator.Position, cellModelsGrid.Grid2D[matchInitiator.X+1, matchInitiator.Y].Position);
                    break;
            }
        }

        #endregion

        #region 2. reshuffling

        /// <summary>
        /// Gravity and refill, row by row from row 0 upward. Each reachable cell that needs a
        /// refresh takes the nearest usable cell above it by swapping, or gets a new random cell
        /// when there is none. Because the used cell moves to a higher row, that row fixes it later
        /// in the same scan. The coroutine yields once per row, so the refill shows row by row.
        /// </summary>
        private IEnumerator Refresh()
        { 
            for (var row = 0; row < CellModelsGrid.Size().Y; row++)
            {
                for (int col = 0; col < CellModelsGrid.Size().X; col++)
                {
                    var cell = CellModelsGrid.Grid2D[col, row];

                    if (cell == null)
                    {
                        continue;
                    }

                    // Clears the player flag on every cell, so later cascade matches are not
                    // treated as player moves.
                    cell.MovedByPlayer = false;
                    if (IsCellReachable(cell) && cell.NeedsRefresh)
                    {
                        var nearest = NearestUnmatched(cell);
                        if(nearest == null)
                        {
                            // A cell that is already matched is not removed again before its slot
                            // is refilled.
                            if(!cell.IsMatched)
                            {
                                RemoveCell(col, row);
                            }
                            SpawnRandomCell(col, row);
                        }
                        else
                        {
                            SwapCells(nearest.Position, cell.Position);
                        }
                    }
                }

                yield return Yielder.Get(0.01f);
            }

            isReshuffling = false;
            needsRefresh = false;
            yield return MatchAsync();
        }

        /// <summary>
        /// Flags the cells and starts a refresh cycle.
        /// </summary>
        public void DestroyCells(List<Cell> cells)
        {
            isDirty = true;
            foreach (var cell in cells)
            {
                cell.IsDirty = true;
            }

            AbstractController<MatchGridController>.Instance.StartCoroutine(Refresh());
        }

        /// <summary>
        /// Swaps the last recorded pair back through `MakeMove`. Their `MovedByPlayer` flags are
        /// cleared first, so the return swap does not set `isMatchInitiatedByPlayer` again.
        /// Afterwards the swap links and the move record are cleared.
        /// </summary>
        private void RevertLastMove()
        {
            var cells = cellModelsGrid.GetLastMove();

            cells[0].MovedByPlayer = false;
            cells[1].MovedByPlayer = false;

            MakeMove(cells[0].Position, cells[1].Position);
            cells[0].LastSwappedWith = null;
            cells[1].LastSwappedWith = null;
            cellModelsGrid.RemoveLastMove();
        }

        public void SpawnRandomPowerUp(int howMany)
        {
            CreatePowerUp(howMany);
        }

        /// <summary>
        /// Deletes every model cell except empty, delivery, special and default ones, then refills
        /// through `Refresh` with `isReshuffling` set, so only the deleted cells are replaced.
        /// </summary>
        public IEnumerator Reshuffle()
        {
            isReshuffling = true;

            AbstractController<InfoTextController>.Instance.MainAlert("No matches! " + '\n' + "Reshuffling...");

            var grid = cellModelsGrid.Grid2D;
            for (var row = 0; row < grid.Size.Y; row++)
            {
                for (int col = 0; col < grid.Size.X; col++)
                {
                    Cell cell = grid[col, row];

                    if (cell == null || cell.IsDelivery || cell.IsSpecial || cell.IsDefault)
                    {
                        continue;
                    }

                    cellModelsGrid.DeleteElementAt(cell.X, cell.Y);
                }
            }

            yield return Refresh();
        }

        /// <summary>
        /// Stops early once `GetRandomCell` finds no eligible cell, so fewer than `howMany`
        /// power-ups may be made.
        /// </summary>
        public void CreatePowerUp(int howMany = 1)
        {
            for (int i = 0; i < howMany; i++)
            {
                Cell boomerCell = GetRandomCell();
                if(boomerCell == null)
                {
                    break;
                }
                CreatePowerUpAt(boomerCell);
            }
        }

        /// <summary>
        /// Gives the slot a random pending special type, then replaces its game object and model
        /// cell at the same position.
        /// </summary>
        public void CreatePowerUpAt(Cell cellForPowerUp)
        {
            cellForPowerUp.CellNextSpecialType = typesForRngSpawn[UnityEngine.Random.Range(0, typesForRngSpawn.Length)];
            cellGameObjectsGrid.Remove(cellForPowerUp.X, cellForPowerUp.Y);
            Cell newCell = cellModelsGrid.CreateRandomElementAt(cellForPowerUp.X, cellForPowerUp.Y);
            cellGameObjectsGrid.CreateGridObject(newCell);
        }

        /// <summary>
        /// Replaces every occupied slot with a new cell that carries a random pending special type.
        /// </summary>
        public void MassPowerUp()
        {
            var grid = cellModelsGrid.Grid2D;
            for (var col = 0; col < grid.Size.X; col++)
            {
                for (int row = 0; row < grid.Size.Y; row++)
                {
                    Cell cell = grid[col, row];
                    if (cell != null)
                    {
                        cell.CellNextSpecialType = typesForRngSpawn[UnityEngine.Random.Range(0, typesForRngSpawn.Length)];
                        RemoveCell(col, row);
                        SpawnRandomCell(col, row);
                    }
                }
            }
        }

        /// <summary>
        /// Marks every special cell as triggered and turns off delayed matching. The nested
        /// `MatchAsync` makes the caller wait for the whole pass.
        /// </summary>
        public IEnumerator ExplodePowerUps()
        {
            TriggerAllPowerUps();
            delayMatches = false;

            yield return StartCoroutine(MatchAsync());
        }

        private void StartMatch()
        {
            AbstractController<MatchGridController>.Instance.StartCoroutine(MatchAsync());
        }

        private void TriggerAllPowerUps()
        {
            var grid = cellModelsGrid.Grid2D;
            var maxCols = grid.Size.X;
            var maxRows = grid.Size.Y;

            for (var col = 0; col < maxCols; col++)
            {
                for (var row = 0; row < maxRows; row++)
                {
                    var cell = grid[col, row];
                    if(cell != null && cell.IsSpecial)
                    {
                        cellModelsGrid.Grid2D[cell.X, cell.Y].IsTriggered = true;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a uniform random slot; int `Random.Range` excludes the maximum, so column and row
        /// stay inside the grid.
        /// </summary>
        public Cell GetRandomCell()
        {
            var grid = cellModelsGrid.Grid2D;
            var maxCols = grid.Size.X;
            var maxRows = grid.Size.Y;

            var randCol = UnityEngine.Random.Range(0, maxCols);
            var randRow = UnityEngine.Random.Range(0, maxRows);
            var randCell = cellModelsGrid.Grid2D[randCol, randRow];

            // Empty slots, delivery pieces and existing specials are never chosen; a new random
            // position is drawn instead while another cell is left, else there is none (null).
            if (randCell == null || randCell.IsDelivery || randCell.IsSpecial)
            {
                return grid.Find(cell => !cell.IsDelivery && !cell.IsSpecial) == null ? null : GetRandomCell();
            }

            return randCell;
        }

        /// <summary>
        /// Scans column by column, bottom row first, and moves each delivery piece that is not
        /// already in its column's lowest occupied row. The neighbour direction is picked at random
        /// from those both the model and special layers allow. Each swap waits for its animation,
        /// then the pass ends with `MatchAsync`.
        /// </summary>
        public IEnumerator SwapDelivery()
        {
            var grid = cellModelsGrid.Grid2D;
            var maxCol = grid.Size.X;
            var maxRow = grid.Size.Y;
            var swappableDirections = new List<Direction>();
            var swappedCells = new List<Cell>();

            for (var currentCol = 0; currentCol < maxCol; currentCol++)
            {
                for (var currentRow = 0; currentRow < maxRow; currentRow++)
                {
                    var current = grid[currentCol, currentRow];

                    // A piece swapped upward lands in a row this scan has not reached yet; listing
                    // it in `swappedCells` stops it being moved twice.
                    if (current == null || !current.IsDelivery || swappedCells.Contains(current))
                    {
                        continue;
                    }

                    var minRow = cellModelsGrid.GetMinNonNullInColumn(current.X);
                    var inLastRow = current.Y == minRow;

                    if(inLastRow)
                    {
                        continue;
                    }

                    foreach (var direction in allDirections)
                    {
                        Cell nextCell = cellModelsGrid.NextInDirection(current.X, current.Y, direction);
                        if (nextCell != null && cellModelsGrid.CanSwap(current.Position, nextCell.Position)
                                && specialCellModelsGrid.CanSwap(current.Position, nextCell.Position))
                        {
                            swappableDirections.Add(direction);
                        }
                    }

                    if(swappableDirections.Count > 0)
                    {
                        int rng = UnityEngine.Random.Range(0, 100);
                        Cell nextCellInRngDirection = null;
                        foreach (var direction in swappableDirections)
                        {
                            // The last open direction is always accepted, so a piece with at least
                            // one open direction is always moved. For example, a roll of 70 with
                            // only UP and DOWN open fails both thresholds and takes DOWN.
                            if(rng < deliverySwapDirectionDistribution[direction] || swappableDirections.IndexOf(direction) == (swappableDirections.Count - 1))
                            {
                                nextCellInRngDirection =  cellModelsGrid.NextInDirection(current.X, current.Y, direction);
                                SwapCells(current.Position, nextCellInRngDirection.Position);
                                swappedCells.Add(current);
                                swappableDirections.Clear();
                                yield return WaitForUI();
                                break;
                            }
                        }
                    }
                }
            }

            hasSwappedDelivery = true;
            yield return MatchAsync();
        }

        /// <summary>
        /// A living blocker in the same column at or above the target row.
        /// </summary>
        private bool IsCellBlockingTarget(SpecialCell cell, GridItem target)
        {
            return cell != null && cell.X == target.X
                && cell.Y >= target.Y && cell.IsBlocker && cell.IsAlive;
        }

        /// <summary>
        /// A cell counts as reachable only when no living blocker sits in its column at or above
        /// it, so `Refresh` leaves cells under a blocker untouched.
        /// </summary>
        public bool IsCellReachable(Cell cell)
        {
            var blocked = specialCellModelsGrid.Grid2D.Find(IsCellBlockingTarget, cell);
            return blocked == null;
        }

        public CellBehaviour GetGameObjectBehaviour(Position position)
        {
            return cellGameObjectsGrid.Grid2D[position.X, position.Y];
        }

        /// <summary>
        /// Walks up the column from the cell's own row and returns the first occupied cell above it
        /// that needs no refresh and has no living blocker in rows [cell.Y, current.Y). A delivery
        /// piece is also passed over when a living "frozen" special lies in that range. It returns
        /// null when nothing qualifies, and `Refresh` then spawns a new cell.
        /// </summary>
        public Cell NearestUnmatched(Cell cell)
        {
            var grid = cellModelsGrid.Grid2D;

            for (var i = cell.Y; i < grid.Size.Y; i++)
            {
                var current = grid[cell.X, i];
                if(current == null)
                {
                    continue;
                }

                if(isReshuffling && (current.IsSpecial || current.IsDelivery || current.IsColored))
                {
                    continue;
                }

                if(!current.NeedsRefresh && current.Y > cell.Y)
                {
                    if(current.IsDelivery && HasSpecialColumnInBetween(cell.X, cell.Y, current.Y, "frozen"))
                    {
                        continue;
                    }

                    if(!HasBlockerInBetween(cell.X, cell.Y, current.Y))
                    {
                        return current;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks the half-open range [startRow, endRow), so the starting row counts and the end
        /// row does not.
        /// </summary>
        private bool HasBlockerInBetween(int col, int startRow, int endRow)
        {
            var specialGrid = specialCellModelsGrid.Grid2D;
            for(var i = startRow; i < endRow; i++)
            {
                var cell = specialGrid[col, i];
                if (cell != null && cell.IsAlive && cell.IsBlocker)
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasSpecialColumnInBetween(int col, int startRow, int endRow, string specialType)
        {
            var specialGrid = specialCellModelsGrid.Grid2D;
            for(var i = startRow; i < endRow; i++)
            {
                var cell = specialGrid[col, i];
                if (cell != null && cell.IsAlive && cell.Type.Equals(specialType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every layer must allow the swap and the board must not be busy.
        /// </summary>
        public bool CanSwap(Position positionOne, Position positionTwo)
        {
            foreach (var grid in allGrids)
            {
                if(!grid.CanSwap(positionOne, positionTwo))
                {
                    return false;
                }
            }

            return !IsBoardBusy();
        }

        /// <summary>
        /// Asks the thread controller whether the target cell takes part in at least `howMany`
        /// matches.
        /// </summary>
        public bool HasMatches(Cell target, int howMany = 1)
        {
            return threadController.HasMatches(target, howMany);
        }

        /// <summary>
        /// Uses the world position of the input object at the cell's slot.
        /// </summary>
        public Vector2 CellToWorldPosition (Cell cell) {
            return inputGameObjectsGrid.Grid2D[cell.X, cell.Y].transform.position;
        }

        #endregion
    }
}
