using System;
using System.Collections.Generic;
using System.Linq;
using FS.Events;
using MatchThree.Behaviours;
using MatchThree.Board.Events;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.Grid.Models;
using MatchThree.Models;
using MatchThree.UI.Behaviours;
using TMPro;
using UnityEngine;
using Xunit;

namespace MatchThree.Tests
{
    /// <summary>Issue 9's board jobs, played through the Player's scenes: power-ups, special cells,
    /// delivery pieces, quests and score.</summary>
    public class BoardJobTests : PlayerTestBase
    {
        /// <summary>A match as it was reported: its strategy's type id, its cells' places and types then,
        /// and the floating points on screen right after the score took it.</summary>
        private sealed class Fired
        {
            public int Kind;
            public List<string> Cells, Types, Shown;
        }

        /// <summary>Seed 3 deals level 13 a first move that lines up five.</summary>
        public BoardJobTests() : base(3) { }

        /// <summary>Unlocks the levels up to that one and plays it from the map's page that shows it.</summary>
        private void Play(int level)
        {
            GameDataController.Instance.SetMaxLevel(level - 1);
            ReloadMenu();
            for (int page = 0; page < (level - 1) / 6; page++) Run("drag -400");
            Run("click " + level, "click Play");
        }

        private static Cell[,] Models => MatchGridController.Instance.Grid.CellModelsGrid.Grid2D.Cells;

        private static string At(int x, int y) => x + "," + y;

        /// <summary>The board's matchable cells by place (delivery pieces, colour bombs and default cells
        /// left out), and the straight lines of three or more through a place on such a board (and the
        /// two together where they cross there, an L or T of five or more).</summary>
        private static Cell[,] Matchable()
        {
            var t = (Cell[,])Models.Clone();
            foreach (var c in Models)
                if (c != null && (c.IsDelivery || c.IsColored || c.IsDefault)) t[c.X, c.Y] = null;
            return t;
        }

        private static IEnumerable<List<(Cell Cell, int X, int Y)>> Lines(Cell[,] t, int x, int y)
        {
            bool Same(int i, int j) => t[i, j]?.Type == t[x, y].Type;
            var lines = new List<List<(Cell, int, int)>>();
            foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
            {
                var line = new List<(Cell, int, int)>();
                int x0 = x, y0 = y;
                while (x0 - dx >= 0 && y0 - dy >= 0 && Same(x0 - dx, y0 - dy)) { x0 -= dx; y0 -= dy; }
                for (int i = x0, j = y0; i < t.GetLength(0) && j < t.GetLength(1) && Same(i, j); i += dx, j += dy) line.Add((t[i, j], i, j));
                if (line.Count >= 3) lines.Add(line);
            }
            if (lines.Count == 2) lines.Add(lines[0].Union(lines[1]).ToList());
            return lines;
        }

        /// <summary>A swipe of two different matchable cells the board lets swap, after which a line
        /// through one of them (its cells with their places after the swap) meets the goal; null if
        /// there is none.</summary>
        private static string Find(Func<List<(Cell Cell, int X, int Y)>, bool> goal)
        {
            var t = Matchable();
            foreach (var c in t)
                foreach (var (dx, dy, dir) in new[] { (1, 0, "right"), (0, 1, "up") })
                {
                    var o = c == null || c.X + dx >= t.GetLength(0) || c.Y + dy >= t.GetLength(1) ? null : t[c.X + dx, c.Y + dy];
                    if (o == null || c.Type == o.Type || c.IsSpecial && o.IsSpecial || !MatchGridController.Instance.Grid.CanSwap(c.Position, o.Position)) continue;
                    int x = c.X, y = c.Y;
                    (t[x, y], t[x + dx, y + dy]) = (o, c);
                    bool found = Lines(t, x, y).Concat(Lines(t, x + dx, y + dy)).Any(goal);
                    (t[x, y], t[x + dx, y + dy]) = (c, o);
                    if (found) return $"swipe {x} {y} {dir}";
                }
            return null;
        }

        /// <summary>The swipe find gives, after as many other moves as it takes for one to turn up (boards
        /// differ from run to run once a power-up fires: the matcher draws its kind unseeded).</summary>
        private string Next(Func<string> find)
        {
            string swipe;
            for (int move = 0; (swipe = find()) == null && move < 20; move++) Run(Find(line => true));
            return swipe;
        }

        /// <summary>Runs commands (or an action and then frames until the board is idle) and returns the
        /// matches reported meanwhile, and the trails that were flying when a cell's view was matched.</summary>
        private (List<Fired> Matches, HashSet<string> Trails) Watch(params string[] commands) => Watch(() => Run(commands));

        private (List<Fired> Matches, HashSet<string> Trails) Watch(Action act)
        {
            var matches = new List<Fired>();
            var trails = new HashSet<string>();
            Action<CellsMatchedEvent> onMatches = e => matches.Add(new Fired
            {
                Kind = e.MatchInfo.Strategy.Type.TypeId,
                Cells = e.MatchInfo.Matches.Select(c => At(c.X, c.Y)).ToList(),
                Types = e.MatchInfo.Matches.Select(c => c.Type).ToList(),
                Shown = EngineHost.Roots().Select(r => r.GetComponent<FloatingTextBehaviour>()).Where(f => f != null && f.IsActive())
                    .Select(f => f.GetComponentInChildren<TextMeshPro>().text).ToList()
            });
            Action<CellMatchedEvent> onCell = e => trails.UnionWith(EngineHost.Roots().Select(r => r.GetComponent<TrailBehaviour>())
                .Where(trail => trail != null && trail.IsPerforming()).Select(trail => trail.name));
            EventManager.Subscribe(onMatches);
            EventManager.Subscribe(onCell);
            try
            {
                act();
            }
            finally
            {
                EventManager.Unsubscribe(onMatches);
                EventManager.Unsubscribe(onCell);
            }
            return (matches, trails);
        }

        /// <summary>Every place a match cleared, once.</summary>
        private static HashSet<string> Cleared(List<Fired> matches) => matches.SelectMany(m => m.Cells).ToHashSet();

        private static string[] Where(Func<Cell, bool> which) =>
            Models.Cast<Cell>().Where(c => c != null && which(c)).Select(c => At(c.X, c.Y)).OrderBy(p => p).ToArray();

        private static SpecialCell[] Specials(string type) => MatchGridController.Instance.Grid.SpecialCellModelsGrid.Grid2D.Cells
            .Cast<SpecialCell>().Where(s => s != null && s.IsAlive && s.Type == type).ToArray();

        /// <summary>Whether a live special cell of that type lies on the place or next to it.</summary>
        private static bool Beside(int x, int y, string type) => Specials(type).Any(s => Math.Abs(s.X - x) + Math.Abs(s.Y - y) <= 1);

        /// <summary>A quest's count as its panel shows it (a finished quest's slot is hidden).</summary>
        private void AssertQuest(string type, int left)
        {
            if (left > 0) Assert.Contains($"Quest: [{type}] {left}\n", Screen);
            else Assert.DoesNotContain($"Quest: [{type}]", Screen);
        }

        /// <summary>The board as the screen last showed it, top row first.</summary>
        private string[][] Rows() => Screen.Substring(Screen.LastIndexOf("== EndlessScene ==")).Split('\n').Skip(1)
            .Take(Models.GetLength(1)).Select(row => row.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();

        [Fact]
        public void FourOrFiveInALineMakePowerUps_ThatClearARowAColumnAnAreaOrAColour_WithTheirTrails()
        {
            // A score quest of 3000 lasts through all of these.
            Play(13);

            // Five matched leave a colour bomb; swapped with a neighbour it clears that neighbour's colour.
            // A cell that becomes a power-up is matched only once the others have folded into it.
            bool early = false;
            Action<CellMatchedEvent> folded = e => early |= !e.MatchedCell.CellNextSpecialType.Equals(Cell.SpecialType.NONE)
                && MatchGridController.Instance.Grid.CellGameObjectsGrid.AreCellsBusy();
            EventManager.Subscribe(folded);
            Run(Next(() => Find(line => line.Count >= 5)));
            EventManager.Unsubscribe(folded);
            Assert.False(early);
            Assert.Contains("colored", Screen);
            var bomb = Models.Cast<Cell>().First(c => c != null && c.IsColored);
            int x = bomb.X > 0 ? bomb.X - 1 : 1;
            string from = At(bomb.X, bomb.Y), to = At(x, bomb.Y);
            var colour = Where(c => c.Type == Models[x, bomb.Y].Type).Append(from).ToHashSet();
            var fired = Watch($"swipe {bomb.X} {bomb.Y} {(x < bomb.X ? "left" : "right")}");
            Assert.Contains(fired.Matches, m => m.Kind == MatchStrategy<Cell>.StrategyType.TYPE && m.Cells.Contains(to));
            Assert.Subset(Cleared(fired.Matches), colour);
            Assert.Contains("TypeTrail", fired.Trails);

            // Four in a line leave a column (|), row (-) or both-axis (+) power-up, shown on the board;
            // a line through it fires it along its column and/or row.
            Run(Next(() => Find(line => line.Count == 4)));
            Cell power = null;
            Func<Cell, Func<List<(Cell Cell, int X, int Y)>, bool>> through = c => line => line.Contains((c, c.X, c.Y));
            var shot = Next(() =>
            {
                // A line through it where it stands.
                power = Models.Cast<Cell>().FirstOrDefault(c => c != null && c.IsSpecial && Find(through(c)) != null);
                return power == null ? null : Find(through(power));
            });
            int kind = power.CellSpecialType.Type;
            Assert.Contains(power.Type + "|-+"[kind - 1], Screen);
            bool column = kind != MatchStrategy<Cell>.StrategyType.HORIZONTAL_BOMB, row = kind != MatchStrategy<Cell>.StrategyType.VERTICAL_BOMB;
            var cross = Where(c => column && c.X == power.X || row && c.Y == power.Y);
            fired = Watch(shot);
            Assert.Contains(fired.Matches, m => m.Kind == kind);
            Assert.Subset(Cleared(fired.Matches), cross.ToHashSet());
            if (column) Assert.Contains("VerticalTrail", fired.Trails);
            if (row) Assert.Contains("HorizontalTrail", fired.Trails);

            // The area bomb from the power-up bar clears the cells around a cell.
            GameDataController.Instance.AquirePowerUp(PowerUp.BOMB);
            fired = Watch("click BOMB");
            var area = fired.Matches.Single(m => m.Kind == MatchStrategy<Cell>.StrategyType.BOMB).Cells
                .Select(p => p.Split(',').Select(int.Parse).ToArray()).ToList();
            Assert.InRange(area.Count, 4, 9);
            Assert.True(area.Max(p => p[0]) - area.Min(p => p[0]) <= 2 && area.Max(p => p[1]) - area.Min(p => p[1]) <= 2);
            Assert.Contains("BombTrail", fired.Trails);

            // Set off on a cell that is not itself matched (as when two power-ups are swapped
            // together), the both-axis power-up lists each cell of its column and row once.
            var centre = Models.Cast<Cell>().First(c => c != null
                && !Models.Cast<Cell>().Any(o => o != null && o.IsSpecial && (o.X == c.X || o.Y == c.Y)));
            cross = Where(c => c.X == centre.X || c.Y == centre.Y);
            fired = Watch(() =>
            {
                MatchGridController.Instance.Grid.MatchPowerUp(Cell.SpecialType.X_BOMB, centre);
                Screen = Game.Settle();
            });
            Assert.Equal(cross, fired.Matches.First(m => m.Kind == MatchStrategy<Cell>.StrategyType.BOTH_AXIS).Cells.OrderBy(p => p));
        }

        [Fact]
        public void FrozenBlockedAndEmptyCellsFollowTheLayout_MatchesBesideThemBreakThem_BlockersHoldTheirCell()
        {
            // Level 12: empty top corners, blockers on the bottom corners, ice at (2,2), (6,2), (2,6) and (6,6).
            Play(12);
            var rows = Rows();
            Assert.Equal(new[] { "empty", "empty", "blocked:default", "blocked:default" }, new[] { rows[0][0], rows[0][8], rows[8][0], rows[8][8] });
            Assert.Equal(new[] { rows[2][2], rows[2][6], rows[6][2], rows[6][6] }, rows.SelectMany(r => r).Where(c => c.StartsWith("frozen:")));
            Assert.Contains("Quest: [frozen] 4\n", Screen);
            Assert.Contains("Quest: [blocked] 2\n", Screen);

            // An empty place takes no swap.
            var before = Board();
            Run("swipe 1 8 left");
            Assert.Equal(before, Board());
            Assert.Contains("Moves: Moves 35\n", Screen);

            // A match beside a blocker or on or beside ice breaks it, and a freed place fills; nothing
            // falls into the place of a blocker still standing.
            for (int move = 0; move < 10 && (Specials(SpecialCell.BLOCKED_TYPE).Length == 2 || Specials(SpecialCell.FROZEN_TYPE).Length == 4); move++)
                Run(Find(line => line.Any(p => Beside(p.X, p.Y, SpecialCell.BLOCKED_TYPE) || Beside(p.X, p.Y, SpecialCell.FROZEN_TYPE))) ?? Find(line => true));
            rows = Rows();
            int blockers = Specials(SpecialCell.BLOCKED_TYPE).Length, ice = Specials(SpecialCell.FROZEN_TYPE).Length;
            Assert.InRange(blockers, 0, 1);
            Assert.InRange(ice, 0, 3);
            Assert.Equal(blockers, new[] { rows[8][0], rows[8][8] }.Count(c => c == "blocked:default"));
            Assert.DoesNotContain("default", new[] { rows[8][0], rows[8][8] }.Where(c => !c.StartsWith("blocked")));
            Assert.Equal(ice, rows.SelectMany(r => r).Count(c => c.StartsWith("frozen:")));
            AssertQuest("blocked", blockers);
            AssertQuest("frozen", ice);
        }

        [Fact]
        public void DeliveryPiecesAppearWanderAndAreCollectedAtTheBottom_CountedByTheirQuest()
        {
            // Level 5 asks for two stars.
            Play(5);
            Fired pickup = null;
            bool wandered = false;
            int left = 2;
            for (int move = 0; move < 30 && pickup == null; move++)
            {
                var stars = Models.Cast<Cell>().Where(c => c != null && c.IsDelivery).ToDictionary(c => c, c => c.X);
                // A line below a piece lets it fall.
                var fired = Watch(Find(line => line.Any(p => stars.Keys.Any(s => s.X == p.X && s.Y > p.Y))) ?? Find(line => true));
                wandered |= stars.Any(s => Models.Cast<Cell>().Contains(s.Key) && s.Key.X != s.Value);
                var pickups = fired.Matches.Where(m => m.Types.SequenceEqual(new[] { "star" })).ToList();
                left -= pickups.Count;
                pickup = pickups.FirstOrDefault();
            }
            Assert.True(wandered);
            Assert.NotNull(pickup);
            Assert.EndsWith(",0", pickup.Cells[0]);
            AssertQuest("star", left);
        }

        [Fact]
        public void MatchesLowerTheQuestCounts_ScorePointsThatFloatUp_ShowStreakCaptions_AndEarnStarsByThresholds()
        {
            // Level 1: ten red and ten blue; stars at 300, 600 and 1000 points.
            Play(1);
            int red = 10, blue = 10, score = 0;
            bool captioned = false;
            // Lines of four, five or more score a flat 50, 80 or 100; other matches 10 a cell.
            int Points(Fired m) => m.Kind == 0 && m.Cells.Count > 3 ? Math.Min(100, m.Cells.Count * 30 - 70) : 10 * m.Cells.Count;
            for (int move = 0; move < 20 && (score < 300 || !captioned); move++)
            {
                var fired = Watch(Find(line => true));
                foreach (var m in fired.Matches)
                {
                    // (A power-up set off where every cell is already taken clears, and shows, nothing.)
                    if (m.Cells.Count > 0) Assert.Contains(Points(m).ToString(), m.Shown);
                    score += Points(m);
                    red -= m.Types.Count(t => t == "red");
                    blue -= m.Types.Count(t => t == "blue");
                }
                Assert.Contains($"Score: Score {score}\n", Screen);
                // The bar fills to the three-star score.
                Assert.Contains(score < 1000 ? $"[score_bar {Mathf.RoundToInt(score * 1f / 1000 * 100)}%]" : "[score_bar]", Screen);
                AssertQuest("red", red);
                AssertQuest("blue", blue);
                int streak = fired.Matches.Where(m => m.Kind == 0).Sum(Points);
                string caption = streak >= 300 ? "Amazing!" : streak >= 150 ? "Great!" : streak >= 90 ? "Good!" : null;
                if (caption != null) Assert.Contains("Streak: " + caption + "\n", Screen);
                captioned |= caption != null;
            }
            Assert.True(captioned);
            Assert.Equal(score >= 600 ? 2 : 1, ScoreController.Instance.EarnedStarsCount);
        }
    }
}
