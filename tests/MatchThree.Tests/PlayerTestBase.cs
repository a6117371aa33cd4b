using System;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Player;
using UnityEngine;
using Xunit;

namespace MatchThree.Tests
{
    /// <summary>
    /// Boots the Player's scenes (the same ones `dotnet run --project examples/Player` plays) on empty
    /// PlayerPrefs in a temporary data folder, with a fixed seed.
    /// </summary>
    public abstract class PlayerTestBase : RulesTestBase
    {
        protected readonly Game Game = new Game();

        /// <summary>What the last command printed (the screens shown while it ran).</summary>
        protected string Screen;

        protected PlayerTestBase(int seed = 7)
        {
            Screen = Game.Boot(null, seed);
        }

        /// <summary>Runs typed commands, as from standard input; returns the last one's screens.</summary>
        protected string Run(params string[] commands)
        {
            foreach (var command in commands) Screen = Game.Run(command);
            return Screen;
        }

        /// <summary>Goes back to the menu through the game's own SceneController, e.g. after setting progress.</summary>
        protected string ReloadMenu()
        {
            SceneController.Instance.LoadUIScene();
            return Screen = Game.Settle();
        }

        /// <summary>Matching swipes until the condition holds (at most that many).</summary>
        protected void SwipeUntil(Func<bool> done, int most = 30)
        {
            for (int i = 0; i < most && !done(); i++) Run(FindSwipe(true));
            Assert.True(done());
        }

        /// <summary>The board's cell types by [column, row] (row 0 at the bottom), read from the game's grid.</summary>
        protected static string[,] Board()
        {
            var cells = MatchGridController.Instance.Grid.CellModelsGrid.Grid2D;
            var types = new string[cells.Size.X, cells.Size.Y];
            for (int c = 0; c < cells.Size.X; c++)
                for (int r = 0; r < cells.Size.Y; r++) types[c, r] = cells[c, r]?.Type;
            return types;
        }

        /// <summary>A swipe command on two different plain colours that makes a line of three (or makes none).</summary>
        protected static string FindSwipe(bool makesLine)
        {
            var t = Board();
            for (int c = 0; c < t.GetLength(0); c++)
                for (int r = 0; r < t.GetLength(1); r++)
                    foreach (var (dc, dr, dir) in new[] { (1, 0, "right"), (0, 1, "up") })
                    {
                        int c2 = c + dc, r2 = r + dr;
                        if (c2 >= t.GetLength(0) || r2 >= t.GetLength(1) || t[c, r] == null || t[c2, r2] == null
                            || t[c, r] == t[c2, r2] || t[c, r] == "colored" || t[c2, r2] == "colored") continue;
                        (t[c, r], t[c2, r2]) = (t[c2, r2], t[c, r]);
                        bool line = Line(t, c, r) || Line(t, c2, r2);
                        (t[c, r], t[c2, r2]) = (t[c2, r2], t[c, r]);
                        if (line == makesLine) return $"swipe {c} {r} {dir}";
                    }
            throw new InvalidOperationException("no such swipe on this board");
        }

        private static bool Line(string[,] t, int c, int r)
        {
            int Count(int dc, int dr)
            {
                int n = 0;
                for (int x = c + dc, y = r + dr; x >= 0 && y >= 0 && x < t.GetLength(0) && y < t.GetLength(1) && t[x, y] == t[c, r]; x += dc, y += dr) n++;
                return n;
            }
            return Count(1, 0) + Count(-1, 0) >= 2 || Count(0, 1) + Count(0, -1) >= 2;
        }

        /// <summary>Leaves the level as the game does (the event bus is static, so a live level's handlers
        /// must go), quits the Player (OnApplicationQuit stops the match thread) and destroys every object.</summary>
        protected override void Stop()
        {
            if (LevelController.Instance != null) LevelController.Instance.CleanUp();
            Game.Shutdown();
            EngineHost.Reset();
        }
    }
}
