using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Grid.Models;
using MatchThree.Models;
using MatchThree.UI;
using MatchThree.UI.Behaviours;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MatchThree.Player
{
    /// <summary>
    /// Plays Unity's part: registers the scenes, builds the boot objects once, loads "UI", runs frames and
    /// turns typed commands into touches, clicks and drags. Every method returns what the screen showed.
    /// </summary>
    public sealed class Game
    {
        private static readonly FieldInfo SceneLoading = typeof(SceneController).GetField("isLoading", BindingFlags.Instance | BindingFlags.NonPublic);
        private readonly StringBuilder output = new StringBuilder();
        private readonly Dictionary<AudioSource, int> heard = new Dictionary<AudioSource, int>();
        private bool sceneActivated;

        /// <summary>True after quit (or Application.Quit); the match thread has been told to stop.</summary>
        public bool Finished { get; private set; }

        /// <summary>Registers the scenes, builds the boot objects, loads "UI" and runs until the pool has
        /// preloaded. dataPath (else $MATCHTHREE_DATA) is where PlayerPrefs are kept; a seed fixes Random
        /// so that a command file replays the same game.</summary>
        public string Boot(string dataPath = null, int? seed = null)
        {
            if (dataPath != null) EngineHost.DataPath = dataPath;
            if (seed != null) UnityEngine.Random.InitState(seed.Value);
            Register("UI", Scenes.UI);
            Register("Transition", Scenes.Transition);
            Register("EndlessScene", () => Scenes.Level(false));
            Register("BossScene", () => Scenes.Level(true));
            EngineHost.Build(Scenes.Boot);
            EngineHost.LoadScene("UI");
            RunUntilIdle();
            output.Clear();
            return Flush();
        }

        private void Register(string name, Action build) => EngineHost.RegisterScene(name, () =>
        {
            build();
            sceneActivated = true;
        });

        /// <summary>Runs one typed command and then frames until the game is idle; returns the screens shown.</summary>
        public string Run(string command)
        {
            var a = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return "";
            try
            {
                switch (a[0].ToLowerInvariant())
                {
                    case "swipe": Swipe(int.Parse(a[1]), int.Parse(a[2]), a[3].ToLowerInvariant()); break;
                    case "click": Click(string.Join(" ", a.Skip(1))); break;
                    case "drag": Drag(float.Parse(a[1], CultureInfo.InvariantCulture)); break;
                    case "wait": RunFor(float.Parse(a[1], CultureInfo.InvariantCulture)); return Flush();
                    case "quit": Shutdown(); return "bye\n";
                    default: output.Append("unknown command: ").Append(command).Append('\n'); return Flush();
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                output.Append("usage: swipe COL ROW up|down|left|right | click NAME | drag DX | wait SECONDS | quit\n");
                return Flush();
            }
            return Settle();
        }

        /// <summary>Sends OnApplicationQuit, which stops the match thread so the process can end.</summary>
        public void Shutdown()
        {
            if (Finished) return;
            Finished = true;
            EngineHost.Quit();
        }

        private string Flush()
        {
            output.Append(Screen());
            if (EngineHost.QuitRequested) Shutdown();
            var s = output.ToString();
            output.Clear();
            return s;
        }

        // ------------------------------------------------------------ frames

        private static MatchGridController Board =>
            MatchGridController.Instance != null && MatchGridController.Instance.Grid != null ? MatchGridController.Instance : null;

        private static bool Loading => SceneController.Instance != null && (bool)SceneLoading.GetValue(SceneController.Instance);

        /// <summary>One frame; a freshly activated scene is printed once its Starts have run. While the board
        /// waits for the match thread the frame sleeps a little, so game time does not race ahead of it.</summary>
        private void Step()
        {
            EngineHost.Frame();
            if (sceneActivated)
            {
                sceneActivated = false;
                output.Append(Screen());
            }
            if (Board != null && Board.IsBoardBusy()) Thread.Sleep(1);
        }

        private void RunFor(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += EngineHost.DeltaTime) Step();
        }

        /// <summary>Runs frames until the game is idle (for a change made through the game's own classes) and
        /// returns what the screen showed.</summary>
        public string Settle()
        {
            RunUntilIdle();
            return Flush();
        }

        /// <summary>Until no scene has been loading and the board has been idle and taking input for half a second
        /// (windows opened at the end have started and close animations have run); at most a minute of game
        /// time or half a minute of real time.</summary>
        private void RunUntilIdle()
        {
            var clock = Stopwatch.StartNew();
            float idle = 0;
            for (float t = 0; t < 60f && clock.Elapsed.TotalSeconds < 30; t += EngineHost.DeltaTime)
            {
                if (Loading || Board != null && (Board.IsLevelBusy() || InputController.Instance.IgnoreInput)) idle = 0;
                else if (idle >= 0.5f) return;
                Step();
                idle += EngineHost.DeltaTime;
            }
        }

        // ------------------------------------------------------------ input

        /// <summary>A touch that begins on the cell's screen point, moves 100 pixels that way and lifts.</summary>
        private void Swipe(int col, int row, string direction)
        {
            if (Board == null) { output.Append("no board\n"); return; }
            var step = direction == "up" ? Vector2.up : direction == "down" ? Vector2.down : direction == "left" ? Vector2.left
                : direction == "right" ? Vector2.right : throw new FormatException();
            Vector2 start = Camera.main.WorldToScreenPoint(Board.GridPosToWorld(new Position(col, row)));
            EngineHost.SetTouches(new Touch(0, start, TouchPhase.Began));
            Step();
            EngineHost.SetTouches(new Touch(0, start + step * 100f, TouchPhase.Moved));
            Step();
            EngineHost.SetTouches();
            Step();
        }

        /// <summary>Invokes onClick of the first visible, active and interactable button with that name (or label).</summary>
        private void Click(string name)
        {
            var button = Find<Button>().FirstOrDefault(b => b.isActiveAndEnabled && b.interactable && Visible(b)
                && (b.name == name || b.GetComponentInChildren<TMP_Text>()?.text == name));
            if (button == null) output.Append("no button ").Append(name).Append('\n');
            else button.onClick.Invoke();
        }

        /// <summary>The level map's pointer down, five drag steps of DX/5 pixels and pointer up.</summary>
        private void Drag(float dx)
        {
            var scroll = Find<LevelPanelScroll>().FirstOrDefault();
            if (scroll == null) { output.Append("no level map\n"); return; }
            var press = new Vector2(EngineHost.ScreenWidth / 2f, EngineHost.ScreenHeight / 2f);
            var e = new PointerEventData { position = press, pressPosition = press };
            scroll.OnPointerDown(e);
            Step();
            for (int i = 1; i <= 5; i++)
            {
                var p = press + new Vector2(dx * i / 5f, 0);
                e.delta = p - e.position;
                e.position = p;
                scroll.OnDrag(e);
                Step();
            }
            scroll.OnPointerUp(e);
        }

        private static IEnumerable<C> Find<C>() => EngineHost.Roots().SelectMany(r => r.GetComponentsInChildren<C>());

        /// <summary>On screen: UI positions are in pixels, world objects go through the camera.</summary>
        private static bool Visible(Component c)
        {
            Vector3 p = c.transform.position;
            if (!(c.transform is RectTransform) || c is TextMeshPro)
            {
                if (Camera.main == null) return false;
                p = Camera.main.WorldToScreenPoint(p);
            }
            return p.x >= 0 && p.x <= EngineHost.ScreenWidth && p.y >= 0 && p.y <= EngineHost.ScreenHeight;
        }

        // ------------------------------------------------------------ the screen

        /// <summary>The scene; the board as rows of cell types, top row first ("frozen:red" is ice over a red
        /// cell, "red|", "red-" and "red+" are column, row and both-axis power-ups, "*" marks a hint, "." no cell);
        /// then every visible text and named image, one line per holder
        /// (a button or an image with children, else the parent: "Name: text [sprite] [bar 40%]"); then what OnGUI drew, the alerts, the floating points, sounds played since the last screen and the music playing.</summary>
        public string Screen()
        {
            var sb = new StringBuilder("== ").Append(EngineHost.ActiveSceneName).Append(" ==\n");
            if (Board != null)
            {
                var grid = Board.Grid;
                var size = grid.CellModelsGrid.Size();
                for (int row = size.Y - 1; row >= 0; row--)
                {
                    for (int col = 0; col < size.X; col++) sb.Append(Cell(grid, col, row).PadRight(13)).Append(' ');
                    sb.Append('\n');
                }
            }
            var lines = new Dictionary<GameObject, List<string>>();
            foreach (var g in Find<Graphic>())
            {
                string shown = g is TMP_Text t ? t.text : g is Image i && !string.IsNullOrEmpty(i.sprite?.name)
                    ? "[" + i.sprite.name + (i.fillAmount < 1f ? $" {Mathf.RoundToInt(i.fillAmount * 100)}%" : "") + "]" : null;
                if (string.IsNullOrEmpty(shown) || !g.enabled || !Visible(g)) continue;
                var holder = g.GetComponent<Button>() != null || g.transform.childCount > 0 || g.transform.parent == null ? g.gameObject : g.transform.parent.gameObject;
                if (!lines.TryGetValue(holder, out var list)) lines[holder] = list = new List<string>();
                list.Add(shown);
            }
            foreach (var line in lines) sb.Append(line.Key.name).Append(": ").Append(string.Join(" ", line.Value)).Append('\n');
            foreach (var label in EngineHost.GuiLabels) sb.Append("gui: ").Append(label).Append('\n');
            foreach (var alert in AlertWatch.Seen) sb.Append("alert: ").Append(alert).Append('\n');
            AlertWatch.Seen.Clear();
            if (PointsWatch.Seen.Count > 0) sb.Append("points: ").Append(string.Join(" ", PointsWatch.Seen)).Append('\n');
            PointsWatch.Seen.Clear();
            // What the (unmuted) speakers gave out since the last screen, and the music that keeps playing.
            var sources = Find<AudioSource>().ToList();
            var sounds = sources.Where(a => !a.loop && !a.mute).SelectMany(a => a.Played.Skip(heard.TryGetValue(a, out var n) ? n : 0)).ToList();
            foreach (var a in sources) heard[a] = a.Played.Count;
            if (sounds.Count > 0) sb.Append("sound: ").Append(string.Join(" ", sounds.Select(c => c.name))).Append('\n');
            foreach (var a in sources.Where(a => a.loop && a.isPlaying && !a.mute)) sb.Append("music: ").Append(a.clip.name).Append('\n');
            return sb.ToString();
        }

        /// <summary>By special type id: none, column, row, both axes, colour (the cell's type is "colored"), area.</summary>
        private static readonly string[] PowerUpMarks = { "", "|", "-", "+", "", "" };

        private static string Cell(CompoundGrid grid, int col, int row)
        {
            var cell = grid.CellModelsGrid.Grid2D[col, row];
            var special = grid.SpecialCellModelsGrid.Grid2D[col, row];
            var s = cell == null ? "." : cell.Type + PowerUpMarks[cell.CellSpecialType.Type];
            if (special != null && special.IsAlive) s = cell == null ? special.Type : special.Type + ":" + s;
            var view = cell == null ? null : grid.GetGameObjectBehaviour(new Position(col, row));
            return view != null && view.GetComponent<Animator>()?.playingState == "Hint" ? s + "*" : s;
        }
    }
}
