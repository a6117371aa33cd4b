/*
 * Exercises the board's matching and swap rules on CompoundGrid's model grids, with no cell views.
 * The constructor builds a minimal scene through EngineHost.Build and waits for the object pool to
 * finish preloading. NewBoard hands each new CompoundGrid to ThreadController.Instance before it
 * creates the special-cell grid, and Board fills the cell grid from text rows. MatchOnThread asks
 * the ThreadController for one default pass and blocks the test thread until the callback fires,
 * after which Matched reads the IsMatched flags left on the cells. So a board must be registered
 * with the ThreadController before a test calls MatchOnThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MatchThree.Behaviours;
using MatchThree.Controllers;
using MatchThree.Grid.Models;
using MatchThree.Models;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;
using StrategyType = MatchThree.Models.MatchStrategy<MatchThree.Grid.Models.Cell>.StrategyType;

namespace MatchThree.Tests
{
    /// <summary>
    /// The board's rules, through CompoundGrid's model grids and the match thread (no cell views):
    /// the scene gives them only a camera, the pool's input tile (its collider is the cell size)
    /// and the ThreadController.
    /// </summary>
    public class BoardRulesTests : RulesTestBase
    {
        /// <summary>
        /// Cell types the board is built with; the r, g, b and y entries of Types name the same
        /// four strings.
        /// </summary>
        private static readonly string[] Colours = { "red", "green", "blue", "yellow" };
        /// <summary>
        /// Layout letters for Board; any other letter throws KeyNotFoundException while the board
        /// is filled.
        /// </summary>
        private static readonly Dictionary<char, string> Types = new Dictionary<char, string>
        {
            { 'r', "red" }, { 'g', "green" }, { 'b', "blue" }, { 'y', "yellow" }, { 'd', Cell.DEFAULT_TYPE }
        };

        /// <summary>
        /// xUnit makes a fresh instance per test, so every test gets this scene and a preloaded
        /// pool.
        /// </summary>
        public BoardRulesTests()
        {
            // ScreenController sets this before the ThreadController wakes; the matcher's poll
            // interval is read from it.
            Application.targetFrameRate = 60;
            EngineHost.Build(() =>
            {
                new GameObject("Main Camera").AddComponent<Camera>();
                GameObject tile = new GameObject("input");
                tile.AddComponent<PoolableGameObject>();
                tile.AddComponent<BoxCollider2D>().size = Vector2.one;
                EngineHost.MakePrefab(tile);
                ObjectPool pool = new GameObject("ObjectPool").AddComponent<ObjectPool>();
                SetField(pool, "poolableInfo", new[]
                {
                    new ObjectPool.PoolableInfo { prefab = tile, type = ObjectPool.ObjectType.INPUT_CELL, copiesCount = 1 }
                });
                new GameObject("ThreadController").AddComponent<ThreadController>();
            });
            // RunUntil must report that IsLoading cleared within its limit, or the constructor
            // fails before any test runs.
            ObjectPool.Instance.PreloadObjects();
            Assert.True(EngineHost.RunUntil(() => !ObjectPool.Instance.IsLoading, 1f));
        }

        /// <summary>
        /// Only the special-cell grid is created here. The cell grid stays empty, so Board can
        /// place cells by hand or a test can call CellModelsGrid.Create. Registering the board with
        /// ThreadController first is what lets MatchOnThread work on it.
        /// </summary>
        private static CompoundGrid NewBoard(int columns, int rows, Dictionary<string, List<Position>> specials = null)
        {
            LevelData level = new LevelData(new Position(columns, rows), specials ?? new Dictionary<string, List<Position>>(),
                "moves", 20, "red:10", 100, 200, 300);
            CompoundGrid board = new CompoundGrid(Colours, level, Vector2.zero);
            ThreadController.Instance.Grid = board;
            board.SpecialCellModelsGrid.Create();
            return board;
        }

        /// <summary>
        /// A board laid out by hand, rows given top first; r g b y are colours, d a default cell.
        /// </summary>
        private static CompoundGrid Board(Dictionary<string, List<Position>> specials, params string[] rows)
        {
            CompoundGrid board = NewBoard(rows[0].Length, rows.Length, specials);
            for (int row = 0; row < rows.Length; row++)
            {
                for (int col = 0; col < rows[0].Length; col++)
                {
                    // Strings are read bottom up, so the last string is row 0: in Board(null,
                    // "gbgb", "rrrg") the reds sit at (0,0), (1,0) and (2,0). Width comes from the
                    // first string, so no row may be shorter.
                    board.CellModelsGrid.AddElement(new Cell(Types[rows[rows.Length - 1 - row][col]], col, row));
                }
            }
            return board;
        }

        /// <summary>
        /// One default matching pass on the match thread, as CompoundGrid starts it; the matches
        /// and the delayed matches together.
        /// </summary>
        private static List<MatchInfo<Cell>> MatchOnThread()
        {
            // The callback runs on the match thread. The test thread waits up to ten seconds, and
            // Set happening before Wait returns makes the write to found visible here. Possible
            // moves are ignored.
            List<MatchInfo<Cell>> found = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                ThreadController.Instance.DefaultMatchAsync((matches, delayed, possible) =>
                {
                    found = matches.Concat(delayed).ToList();
                    done.Set();
                });
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)), "the match thread did not answer");
            }
            return found;
        }

        private static string[] Matched(CompoundGrid board)
        {
            // Empty positions are null and skipped; each matched cell becomes "x,y", sorted so the
            // order of discovery does not matter.
            return board.CellModelsGrid.Grid2D.Cells.Cast<Cell>().Where(c => c != null && c.IsMatched)
                .Select(c => c.X + "," + c.Y).OrderBy(p => p).ToArray();
        }

        [Fact]
        public void ThreeInALineAreFoundAndMarkedAndNothingElse()
        {
            // The second string is row 3, with red at x 0 to 2, and column 4 holds yellow at y 2,
            // 3 and 4. The greens at (2,0) and (3,0), and at (3,0) and (3,1), stop one short, so
            // exactly two lines of three are expected.
            CompoundGrid board = Board(null,
                "gbgby",
                "rrrgy",
                "gbgby",
                "bgbgr",
                "gbggb");

            List<MatchInfo<Cell>> matches = MatchOnThread();

            Assert.Equal(2, matches.Count);
            Assert.All(matches, m => Assert.Equal(3, m.Matches.Count));
            Assert.Equal(new[] { "0,3", "1,3", "2,3", "4,2", "4,3", "4,4" }, Matched(board));
        }

        [Fact]
        public void NoInitialBoardHasAMatch()
        {
            // Twenty seeds give twenty repeatable random 8 by 8 boards; each must come out of
            // CellModelsGrid.Create with no line to match.
            for (int seed = 0; seed < 20; seed++)
            {
                Random.InitState(seed);
                CompoundGrid board = NewBoard(8, 8);
                // What CompoundGrid.Create does before it builds the views.
                SetField(board, "threadController", ThreadController.Instance);
                board.CellModelsGrid.Create();

                Assert.Empty(MatchOnThread());
            }
        }

        [Theory]
        [InlineData(0, 0, 1, 0, true)]   // neighbours
        [InlineData(0, 0, 1, 1, false)]  // diagonal
        [InlineData(0, 0, 2, 0, false)]  // two apart
        [InlineData(3, 2, 4, 2, false)]  // a default cell
        [InlineData(1, 1, 1, 2, false)]  // under a live frozen cell
        [InlineData(2, 1, 2, 2, true)]   // the frozen cell there is broken
        public void CanSwapOnlyPlainNeighboursOutsideLiveSpecialCells(int col1, int row1, int col2, int row2, bool allowed)
        {
            // The bottom row is "byrgy" and the top row "rgbyd", so (3,2) is yellow and (4,2) the
            // default cell; (1,2) and (2,2) are frozen.
            CompoundGrid board = Board(new Dictionary<string, List<Position>>
                {
                    { SpecialCell.FROZEN, new List<Position> { new Position(1, 2), new Position(2, 2) } }
                },
                "rgbyd",
                "gbygb",
                "byrgy");
            // Life 0 breaks the frozen cell at (2,2) while (1,2) stays live, giving the last two
            // cases.
            board.SpecialCellModelsGrid.Grid2D[2, 2].Life = 0;

            Assert.Equal(allowed, board.CanSwap(new Position(col1, row1), new Position(col2, row2)));
        }

        [Theory]
        [InlineData(3, new[] { 0 })]
        [InlineData(4, new[] { StrategyType.HORIZONTAL_BOMB, StrategyType.VERTICAL_BOMB, StrategyType.BOTH_AXIS })]
        [InlineData(5, new[] { StrategyType.TYPE })]
        public void TheMovedCellOfALongerLineBecomesAPowerUp(int length, int[] powerUps)
        {
            // Row 1 is length reds padded to six with the start of "gbg": 3 gives "rrrgbg", 4
            // "rrrrgb", 5 "rrrrrg". The rows above and below stop any other line.
            CompoundGrid board = Board(null,
                "gbgbgb",
                new string('r', length) + "gbg".Substring(0, 6 - length),
                "bgbgbr");
            // Grid2D[1, 1] is the second red of the line, marked as the cell the player moved, so
            // the match must name it as initiator.
            Cell moved = board.CellModelsGrid.Grid2D[1, 1];
            moved.MovedByPlayer = true;

            MatchInfo<Cell> match = Assert.Single(MatchOnThread());

            Assert.Equal(length, match.Matches.Count);
            Assert.Same(moved, match.MatchInitiator);
            // A line of four may yield any of the listed power-ups, so the value only has to be
            // among them.
            Assert.Contains(moved.CellNextSpecialType.Type, powerUps);
        }

        [Theory]
        [InlineData(StrategyType.HORIZONTAL_BOMB, new[] { "0,2", "1,2", "2,2", "3,2" })]
        [InlineData(StrategyType.VERTICAL_BOMB, new[] { "1,0", "1,1", "1,2", "1,3" })]
        public void ATriggeredLineBombMatchesItsRowOrColumn(int bombType, string[] cleared)
        {
            // Each row shifts the colours by one, so no three match on their own and only the
            // triggered bomb can start a match.
            CompoundGrid board = Board(null,
                "rgby",
                "gbyr",
                "byrg",
                "yrgb");
            // Grid2D[1, 2] is the blue in the second string; a horizontal bomb there clears row 2,
            // a vertical one column 1.
            Cell bomb = board.CellModelsGrid.Grid2D[1, 2];
            bomb.CellSpecialType = new Cell.SpecialType(bombType);
            bomb.IsTriggered = true;

            MatchInfo<Cell> match = Assert.Single(MatchOnThread());

            Assert.Equal(bombType, match.Strategy.Type.TypeId);
            Assert.Equal(cleared, Matched(board));
            // Spent, so it does not fire again.
            Assert.False(bomb.IsSpecial);
        }

        [Fact]
        public void ABonusPowerUpFindsNoCell_WhenEveryCellIsAPowerUpOrADeliveryPiece()
        {
            // Every cell is made a power-up and the middle of the top row a delivery piece,
            // leaving GetRandomCell no cell it may pick.
            CompoundGrid board = Board(null,
                "rgb",
                "gbr");
            foreach (Cell cell in board.CellModelsGrid.Grid2D.Cells) cell.CellSpecialType = Cell.SpecialType.X_BOMB;
            board.CellModelsGrid.Grid2D[1, 1].IsDelivery = true;

            Assert.Null(board.GetRandomCell());
        }

        [Fact]
        public void TheMatchThreadAnswers_WithTheFrameRateTargetLeftAtUnitysDefault()
        {
            // Unity's default of -1 is set again, and UpdateTickTime makes the match thread take
            // it up before the pass is requested.
            Application.targetFrameRate = -1;
            ThreadController.Instance.UpdateTickTime();
            // A few idle ticks.
            Thread.Sleep(100);
            Board(null,
                "gbgb",
                "rrrg");

            // The single match is the red line in the bottom row; getting an answer at all is what
            // this test checks.
            Assert.Single(MatchOnThread());
        }
    }
}
