using System;
using System.Linq;

namespace MatchThree.Player
{
    /// <summary>
    /// dotnet run --project examples/Player [--data DIR] [--seed N] [--language NAME] &lt; commands.txt — one command a line:
    /// swipe COL ROW up|down|left|right, click NAME, drag DX, wait SECONDS, quit.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var game = new Game();
            string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            // The device's language (a SystemLanguage name, e.g. Spanish).
            if (Option("--language") != null) UnityEngine.EngineHost.SystemLanguage = Enum.Parse<UnityEngine.SystemLanguage>(Option("--language"));
            // A fixed seed by default, so that a file of commands replays the same game.
            Console.Write(game.Boot(Option("--data"), int.Parse(Option("--seed") ?? "1")));
            string line;
            while (!game.Finished && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.Write("> " + line.Trim() + "\n" + game.Run(line));
            }
            game.Shutdown();
        }
    }
}
