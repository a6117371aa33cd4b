/*
 * Finds matches on a match-three board on a dedicated worker thread. Callers queue a MatchTask
 * through DefaultMatch or PowerUpMatch, and the loop in Run dequeues and runs each task in order.
 * A task first gathers any power-up clear, then regular line matches, delivery-cell matches and
 * triggered power-ups, and then one possible move as a hint. It hands the result to the task's
 * callback on the worker thread. Match strategies bundle the comparison, collection, stepping and
 * post-processing delegates that the grid's AllMatches and NextMatch apply. Many collectors share
 * one scratch list of cells, which each empties before it returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MatchThree.Grid.Models;
using MatchThree.Managers;
using MatchThree.Models;
using UnityEngine;

namespace MatchThree.Managers
{
  /// <summary>
  /// Start must run before any task is queued, because AddTask rejects work while the thread is not
  /// alive.
  /// </summary>
  public class AsyncMatcher
  {
    /// <summary>
    /// Carries one queued request: the function to run, the callback for its results, and the
    /// parameters that function reads back from the task.
    /// </summary>
    public class MatchTask
    {
      /// <summary>
      /// Receives the immediate matches, the matches set aside for later, and a possible-move hint,
      /// which may be null.
      /// </summary>
      public delegate void PostMatchCallback(List<MatchInfo<Cell>> matches, List<MatchInfo<Cell>> delayedMatches, MatchInfo<Cell> possibleMatch);

      public delegate void AllMatchFunction(PostMatchCallback callback, MatchTask currentTask);

      private AllMatchFunction matchFunction;
      private PostMatchCallback postMatchCallback;
      private Cell target;
      private Cell.SpecialType powerUpType;
      /// <summary>
      /// Defaults to true, so triggered power-ups not moved by the player go to the delayed list
      /// unless a caller turns this off.
      /// </summary>
      private bool shouldDelay = true;

      public MatchTask(AllMatchFunction matchFunction, PostMatchCallback postMatchCallback)
      {
        this.matchFunction = matchFunction;
        this.postMatchCallback = postMatchCallback;
      }

      public Cell Target
      {
        get { return target; }
        set { target = value; }
      }

      public Cell.SpecialType PowerUpType
      {
        get { return powerUpType; }
        set { powerUpType = value; }
      }

      public bool ShouldDelay
      {
        get { return shouldDelay; }
        set { shouldDelay = value; }
      }

      /// <summary>
      /// Passes the task itself so the match function can read Target, PowerUpType and ShouldDelay.
      /// </summary>
      public void Match()
      {
        matchFunction(postMatchCallback, this);
      }
    }

    /// <summary>
    /// This order (up, down, left, right) sets which direction the hint search tries first and the
    /// order HasMatches checks.
    /// </summary>
    private static List<Direction> allDirections = new List<Direction>() {Direction.UP, Direction.DOWN, Direction.LEFT, Direction.RIGHT};
    private static System.Random rng = new System.Random();

    private Thread matchThread;
    private int sleepTime;
    /// <summary>
    /// Run polls this flag; Stop clears it, and the finally blocks check it so callbacks stop after
    /// shutdown.
    /// </summary>
    private bool isRunning = true;
    /// <summary>
    /// Shared between the caller threads and the worker; every access takes a lock on the queue
    /// itself.
    /// </summary>
    private Queue<MatchTask> tasks = new Queue<MatchTask>();
    /// <summary>
    /// Scratch list shared by the recursive collectors; each one copies it into its MatchInfo and
    /// clears it, so it is empty between calls.
    /// </summary>
    private List<Cell> matches = new List<Cell>();

    private CompoundGrid grid;
    private MatchStrategy<Cell> defaultStrategy;
    private MatchStrategy<Cell> deliveryStrategy;

    /// <summary>
    /// Only creates the thread; nothing runs until Start. A .NET Thread cannot be started twice, so
    /// Start works once per instance.
    /// </summary>
    public AsyncMatcher()
    {
      UpdateTickTime();
      matchThread = new Thread(Run);
    }

    public CompoundGrid Grid
    {
      get { return grid; }
      set { grid = value; }
    }

    public void UpdateTickTime()
    {
      // The sleep is about one frame length in milliseconds. For example, a 60 fps target gives
      // floor(1000/60) = 16 ms. Unity's default target (-1, the platform's own rate) counts as
      // 60, the rate ScreenController sets.
      sleepTime = Mathf.FloorToInt(1000f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));
    }

    public void Start()
    {
      isRunning = true;
      matchThread.Start();
    }

    /// <summary>
    /// Drops queued tasks but leaves the thread running; a task already dequeued still finishes and
    /// calls back.
    /// </summary>
    public void Pause()
    {
      lock(tasks) {
        tasks.Clear();
      }
    }

    /// <summary>
    /// Runs one task at a time, so tasks and the shared scratch list never overlap on this thread;
    /// when the queue is empty it sleeps one tick.
    /// </summary>
    private void Run()
    {
      try
      {
        while (isRunning)
        {
          // Without a grid every match function would dereference null, so pending work is
          // dropped, under the lock like the other queue accesses.
          if (null == grid)
            lock (tasks) tasks.Clear();
          MatchTask task = null;
          lock (tasks)
          {
            if (tasks.Count > 0)
            {
              task = tasks.Dequeue();
            }
          }
          if (null != task)
          {
            task.Match();
          }
          else
          {
            Thread.Sleep(sleepTime);
          }
        }
      }
      catch (Exception ex)
      {
        // The catch sits outside the loop, so any exception from a task or callback is logged and
        // ends the worker; later AddTask calls then throw.
        Debug.Log(ex);
      }
    }

    /// <summary>
    /// Blocks the caller until the current task, or at most one sleep, is over.
    /// </summary>
    public void Stop()
    {
      isRunning = false;
      // The loop ends on isRunning within one sleep; Thread.Abort throws on .NET.
      matchThread.Join();
    }

    private void AddTask(MatchTask task)
    {
      // Fails fast rather than queue work that no thread would ever run.
      if (!matchThread.IsAlive || !isRunning)
        throw new UnityException("Houston we have a problem " + matchThread.IsAlive + " " + isRunning);
      lock (tasks)
      {
        tasks.Enqueue(task);
      }
    }

    /// <summary>
    /// Queues a full-board scan; shouldDelay chooses whether triggered power-ups not moved by the
    /// player are reported as delayed.
    /// </summary>
    public void DefaultMatch(MatchTask.PostMatchCallback callback, Cell target = null, bool shouldDelay = true)
    {
      MatchTask task = new MatchTask(GetAllMatches, callback);
      task.ShouldDelay = shouldDelay;
      AddTask(task);
    }

    /// <summary>
    /// Queues a scan that first fires the given power-up at target, then runs the same scans as
    /// DefaultMatch.
    /// </summary>
    public void PowerUpMatch(MatchTask.PostMatchCallback callback, Cell.SpecialType powerUpType, Cell target)
    {
      MatchTask task = new MatchTask(GetAllMatchesPowerUp, callback);
      task.Target = target;
      task.PowerUpType = powerUpType;
      AddTask(task);
    }

    /// <summary>
    /// Appends rather than replaces, so several strategies can fill one list.
    /// </summary>
    public void PopulateMatchesForStrategy(MatchStrategy<Cell> strategy, List<MatchInfo<Cell>> matches)
    {
      CellModelGrid cellModelsGrid = grid.CellModelsGrid;
      matches.AddRange(cellModelsGrid.AllMatches(strategy, false));
    }

    private void AddDefaultMatch(List<MatchInfo<Cell>> matches)
    {
      PopulateMatchesForStrategy(DefaultMatchStrategy(), matches);
    }

    private void AddDeliveryMatch(List<MatchInfo<Cell>> matches)
    {
      PopulateMatchesForStrategy(DeliveryMatchStrategy(), matches);
    }

    /// <summary>
    /// Keeps firing triggered special cells until none are left. Each call to MatchTriggeredCell
    /// clears the trigger on the cell it returns, which is what lets the loop end.
    /// </summary>
    private void AddTriggeredMatches(List<MatchInfo<Cell>> matches, List<MatchInfo<Cell>> delayedMatches = null)
    {
      for (MatchInfo<Cell> triggeredMatch = MatchTriggeredCell();
        null != triggeredMatch;
        triggeredMatch = MatchTriggeredCell())
      {
        // A match is delayed only when a delayed list is given and its strategy's target was not
        // moved by the player; with a null list every match is immediate.
        if(!triggeredMatch.Strategy.Target.MovedByPlayer && null != delayedMatches)
        {
          delayedMatches.Add(triggeredMatch);
        }else
        {
          matches.Add(triggeredMatch);
        }
      }
    }

    /// <summary>
    /// Same pipeline as GetAllMatches, with the requested power-up's match placed first in the
    /// list.
    /// </summary>
    private void GetAllMatchesPowerUp(MatchTask.PostMatchCallback callback, MatchTask task)
    {
      List<MatchInfo<Cell>> matches = new List<MatchInfo<Cell>>();
      List<MatchInfo<Cell>> delayedMatches = new List<MatchInfo<Cell>>();
      CellModelGrid cellModelsGrid = grid.CellModelsGrid;
      MatchInfo<Cell> possibleMatch = null;
      try
      {
        MatchInfo<Cell> powerUpMatch = GetPowerUpMatch(task.PowerUpType, task.Target);
        if (null != powerUpMatch)
          matches.Add(powerUpMatch);
        AddDefaultMatch(matches);
        AddDeliveryMatch(matches);
        AddTriggeredMatches(matches, task.ShouldDelay? delayedMatches : null);
        // Stops at the first direction that yields a possible move, so at most one hint is
        // returned.
        foreach (Direction dir in allDirections)
        {
          possibleMatch = cellModelsGrid.NextMatch(PossibleMatchStrategy(dir), true);
          if (null != possibleMatch)
            break;
        }
      }
      finally
      {
        // The finally delivers whatever was gathered even if a step throws; the exception still
        // propagates afterwards and ends the worker loop.
        if (isRunning)
        {
          callback(matches, delayedMatches, possibleMatch);
        }
      }
    }

    /// <summary>
    /// Builds the result in order: regular line matches, then delivery matches, then triggered
    /// power-ups, then the hint search.
    /// </summary>
    private void GetAllMatches(MatchTask.PostMatchCallback callback, MatchTask task)
    {
      List<MatchInfo<Cell>> matches = new List<MatchInfo<Cell>>();
      List<MatchInfo<Cell>> delayedMatches = new List<MatchInfo<Cell>>();
      MatchInfo<Cell> possibleMatch = null;
      CellModelGrid cellModelsGrid = grid.CellModelsGrid;
      try
      {
        AddDefaultMatch(matches);
        AddDeliveryMatch(matches);
        AddTriggeredMatches(matches, task.ShouldDelay ? delayedMatches : null);
        foreach (Direction dir in allDirections)
        {
          possibleMatch = cellModelsGrid.NextMatch(PossibleMatchStrategy(dir), true);
          if (null != possibleMatch)
            break;
        }
      }
      finally
      {
        if (isRunning)
        {
          callback(matches, delayedMatches, possibleMatch);
        }
      }
    }

    /// <summary>
    /// Scans column by column and returns the power-up match of the first cell that is both
    /// triggered and special, or null when none is found.
    /// </summary>
    private MatchInfo<Cell> MatchTriggeredCell()
    {
      Cell[,] cells = grid.CellModelsGrid.Grid2D.Cells;
      int columns = cells.GetLength(0);
      int rows = cells.GetLength(1);
      for (int i = 0; i < columns; i++)
      {
        for (int j = 0; j < rows; j++)
        {
          Cell cell = cells[i, j];
          if (null == cell)
            continue;
          if (cell.IsTriggered && cell.IsSpecial)
            return MatchTriggeredPowerUp(cell);
        }
      }
      return null;
    }

    /// <summary>
    /// Built once and cached with bounds from the current grid size; CleanUp clears the cache so
    /// the next call picks up a new grid. A run needs at least three cells.
    /// </summary>
    public MatchStrategy<Cell> DefaultMatchStrategy()
    {
      if (null == defaultStrategy)
      {
        CellModelGrid g = grid.CellModelsGrid;
        MatchStrategy<Cell>.Bounds bounds = new MatchStrategy<Cell>.Bounds();
        bounds.Min = new Position(0, 0);
        bounds.Max = new Position(g.Grid2D.Size.X, g.Grid2D.Size.Y);
        defaultStrategy = new MatchStrategy<Cell>(
          CellTypeMatch,
          GetMatchingItems,
          GetNextInDirection,
          IsMatchable,
          3,
          MatchStrategy<Cell>.StrategyType.DEFAULT_STRATEGY,
          bounds,
          null,
          DefaultMatchesPostProcess
        );
      }
      return defaultStrategy;
    }

    /// <summary>
    /// Bounds span only the target's own square, so the search starts from the target alone;
    /// MatchAllOtherTypes then scans the whole board.
    /// </summary>
    private MatchStrategy<Cell> GetAllWithTypeStrategy(Cell target, int range = 1)
    {
      MatchStrategy<Cell>.Bounds bounds = new MatchStrategy<Cell>.Bounds();
      bounds.Min = new Position(target.X, target.Y);
      bounds.Max = new Position(target.X + 1, target.Y + 1);
      return new MatchStrategy<Cell>(
        CellTypeMatch,
        MatchAllOtherTypes,
        GetNextInDirection,
        AlwaysMatchable,
        1,
        MatchStrategy<Cell>.StrategyType.TYPE_STRATEGY,
        bounds,
        target,
        BonusMatchesPostProcess
      );
    }

    /// <summary>
    /// With MatchCount 1, MatchAllNeighbours takes a 3x3 square around the target.
    /// </summary>
    private MatchStrategy<Cell> GetNearbyStrategy(Cell target, int range = 1)
    {
      MatchStrategy<Cell>.Bounds bounds = new MatchStrategy<Cell>.Bounds();
      bounds.Min = new Position(target.X, target.Y);
      bounds.Max = new Position(target.X + 1, target.Y + 1);
      return new MatchStrategy<Cell>(
        AnyCellMatch,
        MatchAllNeighbours,
        GetNextInDirection,
        IsMatchable,
        1,
        MatchStrategy<Cell>.StrategyType.BOMB_STRATEGY,
        bounds,
        target,
        BonusMatchesPostProcess
      );
    }

    /// <summary>
    /// Axis strategies use MatchCount 0 and AlwaysMatchable, so the walkers take every cell that
    /// AnyCellMatch accepts along the line.
    /// </summary>
    private MatchStrategy<Cell> GetAxisTypeStrategy(Cell target, MatchStrategy<Cell>.StrategyType axisMatchType)
    {
      MatchStrategy<Cell> strategy = null;
      MatchStrategy<Cell>.Bounds bounds = new MatchStrategy<Cell>.Bounds();
      bounds.Min = new Position(target.X, target.Y);
      bounds.Max = new Position(target.X + 1, target.Y + 1);
      // HORIZONTAL_BOMB clears the row, VERTICAL_BOMB the column, and BOTH_AXIS both. Any other id
      // returns null.
      switch (axisMatchType.TypeId)
      {
        case MatchStrategy<Cell>.StrategyType.HORIZONTAL_BOMB:
          strategy = new MatchStrategy<Cell>(
            AnyCellMatch,
            GetNextHorizontal,
            GetNextInDirection,
            AlwaysMatchable,
            0,
            axisMatchType,
            bounds,
            target,
            BonusMatchesPostProcess
          );
          break;
        case MatchStrategy<Cell>.StrategyType.VERTICAL_BOMB:
          strategy = new MatchStrategy<Cell>(
            AnyCellMatch,
            GetNextVertical,
            GetNextInDirection,
            AlwaysMatchable,
            0,
            axisMatchType,
            bounds,
            target,
            BonusMatchesPostProcess
          );
          break;
        case MatchStrategy<Cell>.StrategyType.BOTH_AXIS:
          strategy = new MatchStrategy<Cell>(
            AnyCellMatch,
            GetNextBothAxis,
            GetNextInDirection,
            AlwaysMatchable,
            0,
            axisMatchType,
            bounds,
            target,
            BonusMatchesPostProcess
          );
          break;
      }
      return strategy;
    }

    /// <summary>
    /// Cached like the default strategy. MatchDeliveryCell makes one-cell matches, so a delivery
    /// cell is collected on its own and not as part of a line.
    /// </summary>
    public MatchStrategy<Cell> DeliveryMatchStrategy()
    {
      if (null == deliveryStrategy)
      {
        CellModelGrid g = grid.CellModelsGrid;
        MatchStrategy<Cell>.Bounds bounds = new MatchStrategy<Cell>.Bounds();
        bounds.Min = new Position(0, 0);
        bounds.Max = new Position(g.Size().X, g.Size().Y);
        deliveryStrategy = new MatchStrategy<Cell>(
          OnlyDeliveryMatch,
          MatchDeliveryCell,
          GetNextInDirection,
          IsMatchable,
          2,
          MatchStrategy<Cell>.StrategyType.DEFAULT_STRATEGY,
          bounds,
          null,
          DefaultMatchesPostProcess
        );
      }
      return deliveryStrategy;
    }

    /// <summary>
    /// Builds a fresh strategy for each direction. The direction-specific stepper makes the walk
    /// behave as if the strategy's target had been swapped that way.
    /// </summary>
    private MatchStrategy<Cell> PossibleMatchStrategy(Direction direction)
    {
      CellModelGrid g = grid.CellModelsGrid;
      Grid2D<Cell> grid2d = g.Grid2D;
      MatchStrategy<Cell>.Bounds bounds = new MatchStrategy<Cell>.Bounds();
      bounds.Min = new Position(0, 0);
      bounds.Max = new Position(grid2d.Size.X, grid2d.Size.Y);
      MatchStrategy<Cell>.NextForMatch generalDirectionStrategy = null;
      switch (direction.Heading)
      {
        case Direction.HEADING_LEFT:
          generalDirectionStrategy = GetNextInLeftPossibleDirection;
          break;
        case Direction.HEADING_RIGHT:
          generalDirectionStrategy = GetNextInRightPossibleDirection;
          break;
        case Direction.HEADING_UP:
          generalDirectionStrategy = GetNextInUpPossibleDirection;
          break;
        case Direction.HEADING_DOWN:
          generalDirectionStrategy = GetNextInDownPossibleDirection;
          break;
      }
      return new PossibleMatchStrategy<Cell>(
        CellTypeMatch,
        GetMatchingItems,
        generalDirectionStrategy,
        IsMatchable,
        3,
        MatchStrategy<Cell>.StrategyType.DEFAULT_STRATEGY,
        bounds,
        direction,
        null,
        null
      );
    }

    public bool IsMatchable(Cell cell)
    {
      return cell.IsMatchable();
    }

    public bool AlwaysMatchable(Cell cell)
    {
      return true;
    }

    /// <summary>
    /// Each strategy uses this plain neighbour lookup for the grid's adjacency; only the
    /// possible-move strategy replaces it as the walker.
    /// </summary>
    private Cell GetNextInDirection(Cell current, MatchStrategy<Cell> strategy, Direction direction)
    {
      return grid.CellModelsGrid.NextInDirection(current.X, current.Y, direction);
    }

    /// <summary>
    /// Runs the vertical and horizontal walks one after the other; each empties the shared list
    /// before the next begins.
    /// </summary>
    public MatchInfo<Cell> GetNextBothAxis(Cell target, MatchStrategy<Cell> strategy)
    {
      MatchInfo<Cell> verticalMatch = GetNextVertical(target, strategy);
      MatchInfo<Cell> horizontalMatch = GetNextHorizontal(target, strategy);

      List<Cell> res = new List<Cell>();
      res.AddRange(verticalMatch.Matches);
      // The target lies on both axes; it is listed once.
      res.AddRange(horizontalMatch.Matches.FindAll(cell => !cell.Equals(target)));

      return new MatchInfo<Cell>(strategy, target, new List<Cell>(res));
    }

    public MatchInfo<Cell> GetNextVertical(Cell target, MatchStrategy<Cell> strategy)
    {
      // GetAllInDirection skips cells already in the shared list, so a cell picked up going up is
      // not added again going down.
      matches.AddRange(GetAllInDirection(target, Direction.UP, strategy));
      matches.AddRange(GetAllInDirection(target, Direction.DOWN, strategy));
      MatchInfo<Cell> matchInfo = new MatchInfo<Cell>(strategy, target, new List<Cell>(matches));
      matches.Clear();
      return matchInfo;
    }

    public MatchInfo<Cell> GetNextHorizontal(Cell target, MatchStrategy<Cell> strategy)
    {
      matches.AddRange(GetAllInDirection(target, Direction.RIGHT, strategy));
      matches.AddRange(GetAllInDirection(target, Direction.LEFT, strategy));
      MatchInfo<Cell> matchInfo = new MatchInfo<Cell>(strategy, target, new List<Cell>(matches));
      matches.Clear();
      return matchInfo;
    }

    /// <summary>
    /// Collects every cell along the grid line from the target that the strategy accepts. It does
    /// not stop at the first rejected cell, and it leaves out cells already in the shared list.
    /// </summary>
    public List<Cell> GetAllInDirection(Cell target, Direction direction, MatchStrategy<Cell> strategy)
    {
      List<Cell> res = new List<Cell>();
      foreach (Cell nextCell in grid.CellModelsGrid.GetAllInDirection(target.X, target.Y, direction))
      {
        if (strategy.CanMatch(target, nextCell) && !matches.Contains(nextCell))
          res.Add(nextCell);
      }
      return res;
    }

    private Cell GetNextInUpPossibleDirection(Cell current, MatchStrategy<Cell> strategy, Direction direction)
    {
      return GetNextInPossibleDirection(current, strategy, direction, Direction.UP);
    }

    private Cell GetNextInLeftPossibleDirection(Cell current, MatchStrategy<Cell> strategy, Direction direction)
    {
      return GetNextInPossibleDirection(current, strategy, direction, Direction.LEFT);
    }

    private Cell GetNextInRightPossibleDirection(Cell current, MatchStrategy<Cell> strategy, Direction direction)
    {
      return GetNextInPossibleDirection(current, strategy, direction, Direction.RIGHT);
    }

    private Cell GetNextInDownPossibleDirection(Cell current, MatchStrategy<Cell> strategy, Direction direction)
    {
      return GetNextInPossibleDirection(current, strategy, direction, Direction.DOWN);
    }

    /// <summary>
    /// Steps the walker over a board where strategy.Target is pretend-swapped with its neighbour
    /// next in generalDirection. No step is taken when no such neighbour exists or either grid's
    /// CanSwap refuses.
    /// </summary>
    private Cell GetNextInPossibleDirection(Cell current, MatchStrategy<Cell> strategy, Direction direction,
      Direction generalDirection)
    {
      Cell res = null;
      bool sameDirection = direction.Heading == generalDirection.Heading;
      Cell target = strategy.Target;
      Cell next = GetNextInDirection(target, strategy, generalDirection);
      if (null == next || !Grid.CellModelsGrid.CanSwap(next.Position, target.Position, 1)
          || !Grid.SpecialCellModelsGrid.CanSwap(next.Position, target.Position, 0))
        return res;
      // The walk starting on the moved cell may not head back across the swap.
      bool isMovedCell = current.Equals(target);
      if (isMovedCell && IsOppositeDirection(direction, generalDirection))
        return null;
      // When current and next differ by one on the walk's axis, with the offset its heading gives,
      // and the walk runs across the swap direction, the target is returned in next's square.
      if (current.Y - next.Y == 1 && direction.Heading == Direction.HEADING_DOWN && !sameDirection)
        return target;
      if (next.Y - current.Y == 1 && direction.Heading == Direction.HEADING_UP && !sameDirection)
        return target;
      if (current.X - next.X == 1 && direction.Heading == Direction.HEADING_LEFT && !sameDirection)
        return target;
      if (next.X - current.X == 1 && direction.Heading == Direction.HEADING_RIGHT && !sameDirection)
        return target;
      // From the moved cell itself, the walk continues from next's square, where the swap would
      // put it.
      if (isMovedCell)
        return GetNextInDirection(next, strategy, direction);
      // Any other cell must match the moved cell's type for the walk to go on.
      if (!strategy.CanMatch(strategy.Target, current))
        return null;
      return GetNextInDirection(current, strategy, direction);
    }

    /// <summary>
    /// Same type, not a delivery cell and currently matchable; a null on either side never matches.
    /// </summary>
    private bool CellTypeMatch(Cell target, Cell other)
    {
      return target != null && other != null && target.Type.Equals(other.Type) && !other.IsDelivery &&
             other.IsMatchable();
    }

    /// <summary>
    /// Ignores type and accepts any matchable non-delivery cell, except where the special-cell
    /// layer has an entry that is empty.
    /// </summary>
    private bool AnyCellMatch(Cell target, Cell other)
    {
      if (null == other || null == target)
        return false;
      SpecialCell specialCell = grid.SpecialCellModelsGrid.Grid2D[other.X, other.Y];
      return !other.IsDelivery && (null == specialCell || !specialCell.IsEmpty) && other.IsMatchable();
    }

    /// <summary>
    /// Accepts a delivery cell whose Y equals the value GetMinNonNullInColumn reports for its
    /// column. A cell the player just moved is refused while the cell it was swapped with is not
    /// matched.
    /// </summary>
    private bool OnlyDeliveryMatch(Cell target, Cell other)
    {
      return other != null
             && other.IsDelivery
             && other.Y == grid.CellModelsGrid.GetMinNonNullInColumn(other.X)
             && !(other.MovedByPlayer && grid.CellModelsGrid.GetLastMove() != null && grid.CellModelsGrid.GetLastMove().Contains(other) && other.LastSwappedWith != null && !other.LastSwappedWith.IsMatched);
    }

    /// <summary>
    /// Fills the shared list by flood fill from target and returns a copy when it holds at least
    /// MatchCount cells; otherwise it returns null.
    /// </summary>
    public MatchInfo<Cell> GetMatchingItems(Cell target, MatchStrategy<Cell> strategy)
    {
      MatchCell(target, strategy);
      // The shared matches list is cleared when too few cells were found too: the next call must
      // start on a fresh list, so a partial result would otherwise leak into it.
      if (matches.Count < strategy.MatchCount)
      {
        matches.Clear();
        return null;
      }
      MatchInfo<Cell> matchInfo = new MatchInfo<Cell>(strategy, target, new List<Cell>(matches));
      matches.Clear();
      return matchInfo;
    }

    /// <summary>
    /// Adds cell when a run of MatchCount or more passes through it, then recurses into neighbours
    /// along the run. With MatchCount 3 on a row A B C, starting at A: right=2, so A is added and B
    /// visited; B has 1+1, so it is added and C visited; C has left=2, so it is added too.
    /// </summary>
    public void MatchCell(Cell cell, MatchStrategy<Cell> strategy)
    {
      // The Contains check stops the recursion from revisiting cells, so each cell is handled at
      // most once per fill.
      if (cell == null || !cell.IsMatchable() || matches.Contains(cell)) return;
      int up = MatchesInDirection(cell, strategy, Direction.UP);
      int down = MatchesInDirection(cell, strategy, Direction.DOWN);
      int left = MatchesInDirection(cell, strategy, Direction.LEFT);
      int right = MatchesInDirection(cell, strategy, Direction.RIGHT);
      // Lines through the cell must reach MatchCount - 1 other cells on one axis; for MatchCount
      // 3, two neighbours such as up 1 and down 1 are enough.
      if (up + down >= strategy.MatchCount - 1 || left + right >= strategy.MatchCount - 1)
        matches.Add(cell);
      // A branch continues along an axis whole run qualifies, or in one direction alone when that
      // side already holds enough cells, so a corner cell can spread into both arms.
      if (up + down >= strategy.MatchCount - 1 || up >= strategy.MatchCount - 1)
      {
        Cell upNext = strategy.GetNextInDirection(cell, Direction.UP);
        if (strategy.CanMatch(cell, upNext)) MatchCell(upNext, strategy);
      }
      if (up + down >= strategy.MatchCount - 1 || down >= strategy.MatchCount - 1)
      {
        Cell downNext = strategy.GetNextInDirection(cell, Direction.DOWN);
        if (strategy.CanMatch(cell, downNext)) MatchCell(downNext, strategy);
      }
      if (left + right >= strategy.MatchCount - 1 || left >= strategy.MatchCount - 1)
      {
        Cell next = strategy.GetNextInDirection(cell, Direction.LEFT);
        if (strategy.CanMatch(cell, next)) MatchCell(next, strategy);
      }
      if (left + right >= strategy.MatchCount - 1 || right >= strategy.MatchCount - 1)
      {
        Cell next = strategy.GetNextInDirection(cell, Direction.RIGHT);
        if (strategy.CanMatch(cell, next)) MatchCell(next, strategy);
      }
    }

    public MatchInfo<Cell> MatchTriggeredPowerUp(Cell cell)
    {
      // Clearing the flag first keeps AddTriggeredMatches from picking the same cell again.
      cell.IsTriggered = false;
      return GetPowerUpMatch(cell.CellSpecialType, cell);
    }

    /// <summary>
    /// Target's special type picks one of five strategies. Any other type gives null, so no match
    /// is added.
    /// </summary>
    private MatchInfo<Cell> GetPowerUpMatch(Cell.SpecialType powerUpType, Cell target = null)
    {
      CellModelGrid cellsGrid = grid.CellModelsGrid;
      MatchInfo<Cell> match = null;
      switch (powerUpType.Type)
      {
        case MatchStrategy<Cell>.StrategyType.VERTICAL_BOMB:
          match = cellsGrid.NextMatch(
            GetAxisTypeStrategy(target, MatchStrategy<Cell>.StrategyType.VERTICAL_BOMB_STRATEGY), false);
          break;
        case MatchStrategy<Cell>.StrategyType.HORIZONTAL_BOMB:
          match = cellsGrid.NextMatch(
            GetAxisTypeStrategy(target, MatchStrategy<Cell>.StrategyType.HORIZONTAL_BOMB_STRATEGY), false);
          break;
        case MatchStrategy<Cell>.StrategyType.BOTH_AXIS:
          match = cellsGrid.NextMatch(GetAxisTypeStrategy(target, MatchStrategy<Cell>.StrategyType.BOTH_AXIS_STRATEGY),
            false);
          break;
        case MatchStrategy<Cell>.StrategyType.TYPE:
          match = cellsGrid.NextMatch(GetAllWithTypeStrategy(target), false);
          break;
        case MatchStrategy<Cell>.StrategyType.BOMB:
          match = cellsGrid.NextMatch(GetNearbyStrategy(target), false);
          break;
      }
      return match;
    }

    /// <summary>
    /// Returns a one-cell match when the strategy accepts the cell against itself; otherwise it
    /// returns null.
    /// </summary>
    public MatchInfo<Cell> MatchDeliveryCell(Cell cell, MatchStrategy<Cell> strategy)
    {
      if (strategy.CanMatch(cell, cell))
        matches.Add(cell);
      if (matches.Count == 0) return null;
      MatchInfo<Cell> matchInfo = new MatchInfo<Cell>(strategy, cell, new List<Cell>(matches));
      matches.Clear();
      return matchInfo;
    }

    /// <summary>
    /// Takes every accepted cell in a square of radius MatchCount, clamped to the grid. For target
    /// (0,5), MatchCount 1 on an 8x8 grid, x runs 0..1 and y runs 4..6.
    /// </summary>
    public MatchInfo<Cell> MatchAllNeighbours(Cell target, MatchStrategy<Cell> strategy)
    {
      CellModelGrid g = grid.CellModelsGrid;
      List<Cell> targetedCells = new List<Cell>();
      Grid2D<Cell> grid2d = g.Grid2D;
      Position limits = g.Size();
      int xStart = Mathf.Clamp(target.X - strategy.MatchCount, 0, limits.X);
      int yStart = Mathf.Clamp(target.Y - strategy.MatchCount, 0, limits.Y);
      int xEnd = Mathf.Clamp(target.X + strategy.MatchCount + 1, 0, limits.X);
      int yEnd = Mathf.Clamp(target.Y + strategy.MatchCount + 1, 0, limits.Y);
      for (int i = xStart; i < xEnd; i++)
      {
        for (int j = yStart; j < yEnd; j++)
        {
          if (strategy.CanMatch(target, grid2d[i, j]))
            targetedCells.Add(grid2d[i, j]);
        }
      }
      MatchInfo<Cell> match = new MatchInfo<Cell>(strategy, target, new List<Cell>(targetedCells));
      targetedCells.Clear();
      return match;
    }

    /// <summary>
    /// Counts the total matches in direction
    /// </summary>
    /// <param name="target">the cell to count matches</param>
    /// <param name="strategy">the strategy within the matches count occurs</param>
    /// <param name="direction">the direction of the count</param>
    public int MatchesInDirection(Cell target, MatchStrategy<Cell> strategy, Direction direction)
    {
      int matchesCount = 0;
      // Counts only consecutive accepted cells from target's neighbour onward; the first rejected
      // cell, or the edge, ends the count.
      for (Cell next = strategy.GetNextInDirection(target, direction);
        strategy.CanMatch(target, next);
        next = strategy.GetNextInDirection(next, direction))
      {
        matchesCount++;
      }

      return matchesCount;
    }

    /// <summary>
    /// Collects every cell on the board that matches the reference cell's type, using the
    /// strategy's comparison.
    /// </summary>
    public MatchInfo<Cell> MatchAllOtherTypes(Cell target, MatchStrategy<Cell> strategy)
    {
      Cell swappedWith = strategy.Target;
      CellModelGrid g = grid.CellModelsGrid;
      Grid2D<Cell> grid2d = g.Grid2D;
      Position limits = g.Grid2D.Size;
      // A colored target is included itself, and the cell it was last swapped with becomes the
      // reference for the board scan.
      if (swappedWith.IsColored)
      {
        matches.Add(strategy.Target);
        swappedWith = strategy.Target.LastSwappedWith;
      }

      for (int i = 0; i < limits.X; i++)
      {
        for (int j = 0; j < limits.Y; j++)
        {
          if (strategy.CanMatch(swappedWith, grid2d[i, j]))
          {
            matches.Add(grid2d[i, j]);
          }
        }
      }
      MatchInfo<Cell> matchInfo = new MatchInfo<Cell>(strategy, strategy.Target, new List<Cell>(matches));
      matches.Clear();
      return matchInfo;
    }

    /// <summary>
    /// Orders matched cells by descending Y. For Y values 1, 3, 2 the result is 3, 2, 1.
    /// </summary>
    public MatchInfo<Cell> AllMatchesPostProcess(MatchInfo<Cell> matchInfo)
    {
      if (null == matchInfo) return null;
      // The comparison is positive when cell2 is higher, so higher Y values come first.
      matchInfo.Matches.Sort((Cell cell1, Cell cell2) =>
      {
        return (cell2.Y - cell1.Y);
      });
      return matchInfo;
    }

    /// <summary>
    /// Picks the cell that starts the match and decides what special cell a large match earns.
    /// </summary>
    public MatchInfo<Cell> DefaultMatchesPostProcess(MatchInfo<Cell> matchInfo)
    {
      matchInfo = AllMatchesPostProcess(matchInfo);
      if (null == matchInfo) return null;
      List<Cell> matches = matchInfo.Matches;
      CellModelGrid g = grid.CellModelsGrid;
      Cell movedCellNode = null;
      // The first cell moved by the player is preferred as the match's starting cell.
      foreach (Cell cell in matches)
      {
        if (cell.MovedByPlayer)
        {
          movedCellNode = cell;
          break;
        }
      }

      // With no moved cell, or one that already has a special type pending, the best-connected
      // cell is used instead.
      if (null == movedCellNode || !movedCellNode.CellNextSpecialType.Equals(Cell.SpecialType.NONE))
      {
        if (matches.Count > 0)
          movedCellNode = GetBiggestMatchNode(matches);
      }

      // Five or more cells give a type bomb. Exactly four give one of three bombs: rng.Next(0,3)
      // is above 1 only for 2, giving an X bomb one time in three; otherwise a coin flip picks
      // horizontal or vertical, one third each.
      if (matches.Count > 4)
        movedCellNode.CellNextSpecialType = Cell.SpecialType.TYPE_BOMB;
      else if (matches.Count == 4)
        movedCellNode.CellNextSpecialType = rng.Next(0,3) > 1?Cell.SpecialType.X_BOMB : rng.Next(0,2) > 0 ? Cell.SpecialType.HORIZONTAL_BOMB : Cell.SpecialType.VERTICAL_BOMB;
      // Set even when no special type is assigned, so consumers always see which cell began the
      // match.
      matchInfo.MatchInitiator = movedCellNode;

      return matchInfo;
    }

    /// <summary>
    /// Needs a non-empty list, since match[0] is read first; the default post-process checks Count
    /// before calling it.
    /// </summary>
    public Cell GetBiggestMatchNode(List<Cell> match)
    {
      Cell node = match[0];
      int max = 0;
      foreach (Cell matchCell in match)
      {
        List<Cell> verticalNeighbours = match.FindAll(item => (item.X == matchCell.X && (item.Y - 1 == matchCell.Y || item.Y + 1 == matchCell.Y)));
        List<Cell> horizontalNeighbours = match.FindAll(item => (item.Y == matchCell.Y && (item.X - 1 == matchCell.X || item.X + 1 == matchCell.X)));
        // Keeps the cell with the most orthogonal neighbours in the match. On a tie, a later cell
        // replaces it only if it has both vertical and horizontal neighbours, so junctions of L or
        // T shapes win.
        if (max < verticalNeighbours.Count + horizontalNeighbours.Count || (verticalNeighbours.Count > 0 && horizontalNeighbours.Count > 0 && max == verticalNeighbours.Count + horizontalNeighbours.Count))
        {
          node = matchCell;
          max = verticalNeighbours.Count + horizontalNeighbours.Count;
        }
      }
      return node;
    }

    /// <summary>
    /// After sorting, resets the target's trigger and special type when its special type equals the
    /// strategy's type id.
    /// </summary>
    public MatchInfo<Cell> BonusMatchesPostProcess(MatchInfo<Cell> matchInfo)
    {
      matchInfo = AllMatchesPostProcess(matchInfo);
      if (matchInfo.Strategy.Type.TypeId == matchInfo.Strategy.Target.CellSpecialType.Type)
      {
        matchInfo.Strategy.Target.IsTriggered = false;
        matchInfo.Strategy.Target.CellSpecialType = Cell.SpecialType.NONE;
      }
      return matchInfo;
    }

    /// <summary>
    /// Checks each direction on its own and needs more than howMany consecutive default matches.
    /// With howMany 1, a target at the end of a three-cell line returns true; one in the middle,
    /// with one neighbour on each side, does not.
    /// </summary>
    public bool HasMatches(Cell target, int howMany = 1)
    {
      foreach (Direction axis in allDirections)
      {
        if (MatchesInDirection(target, DefaultMatchStrategy(), axis) > howMany)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Treats two directions as opposite when their Heading values differ by exactly one.
    /// </summary>
    private bool IsOppositeDirection(Direction directionOne, Direction directionTwo)
    {
      return (directionOne.Heading - directionTwo.Heading == 1 || directionOne.Heading - directionTwo.Heading == -1);
    }

    /// <summary>
    /// Forces the cached strategies to be rebuilt, for instance after the grid or its size changes.
    /// </summary>
    public void CleanUp()
    {
      defaultStrategy = null;
      deliveryStrategy = null;
    }
  }
}
