/*
 * Builds a leaderboard from a text asset and places the player's endless mode highscore into it.
 * Entries parses the asset on first access and caches the result sorted by score, highest first.
 * GetEntriesForPlayer inserts a "You" entry into a copy of that list, renumbers the ranks and
 * returns a window of entries around the player.
 */
using UnityEngine;
using FS.Controllers;
using MatchThree.Controllers;
using System.Collections.Generic;
using System;

namespace MatchThree.Util
{
    public class LadderGenerator : AbstractController<LadderGenerator>
    {
        [SerializeField]
        private TextAsset source;

        public class LadderEntry
        {
            private int id;
            public int ID
            {
                get
                {
                    return id;
                }
                set
                {
                    id = value;
                }
            }

            private string username;
            public string Username
            {
                get
                {
                    return username;
                }
            }

            private int highscore;
            public int Highscore
            {
                get
                {
                    return highscore;
                }
            }

            public LadderEntry(int id, string username, int highscore)
            {
                this.id = id;
                this.username = username;
                this.highscore = highscore;
            }
        }

        private List<LadderEntry> entries;
        public List<LadderEntry> Entries
        {
            get
            {
                if (entries == null)
                {
                    // Each line must be "name,score"; blank lines, such as a trailing newline, are
                    // skipped.
                    string[] split = source.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    entries = new List<LadderEntry>(split.Length);
                    for (int i = 0; i < split.Length; i++)
                    {
                        string[] lineSplit = split[i].Split(',');
                        // IDs follow file line order here; GetEntriesForPlayer replaces them with
                        // ranks.
                        entries.Add(new LadderEntry(i + 1, lineSplit[0], int.Parse(lineSplit[1])));
                    }
                    entries.Sort(delegate (LadderEntry item1, LadderEntry item2) {
                        // Subtracting the first score from the second sorts highest first.
                        return item2.Highscore - item1.Highscore;
                    });
                }
                return entries;
            }
        }

        public List<LadderEntry> GetEntriesForPlayer(int howMany = 4)
        {
            int endlessHighscore = GameDataController.Instance.EndlessLevelHighscore;
            int actualPlayerIndex = -1;

            // The copy is a new list holding the same entry objects, so the renumbering below also
            // changes the IDs seen through Entries.
            List<LadderEntry> copy = new List<LadderEntry>(Entries);
            // The player goes before the first lower score, or last when below every entry.
            for (int i = 0; i < Entries.Count; i++)
            {
                LadderEntry item = copy[i];
                // Only a strictly lower score triggers the insert, so ties rank above the player:
                // scores 900, 800 and 700 with a highscore of 800 place the player third.
                if (item.Highscore < endlessHighscore && actualPlayerIndex == -1) 
                {
                    copy.Insert(i, new LadderEntry(i + 1, "You", endlessHighscore));
                    actualPlayerIndex = i;
                }
            }
            if (actualPlayerIndex == -1)
            {
                actualPlayerIndex = copy.Count;
                copy.Add(new LadderEntry(copy.Count + 1, "You", endlessHighscore));
            }

            // Every entry below the player moves down one rank.
            for (int i = 0; i < copy.Count; i++)
            {
                copy[i].ID = i + 1;
            }

            List<LadderEntry> toReturn = new List<LadderEntry>();
            // Rounded up, so 5 gives 3.
            int halfOfHowMany = Mathf.CeilToInt(howMany / 2f);
            // With howMany 4 and 20 entries, half is 2, and a player at index 5 gives from 3 and
            // to 7; the loop below includes to, so it returns indexes 3 to 7, five entries.
            int from = Mathf.Clamp(actualPlayerIndex - halfOfHowMany, 0, Entries.Count);
            int to = Mathf.Clamp(actualPlayerIndex + halfOfHowMany, 0, Entries.Count);
            // Near the top the window moves down: a player at index 0 gives from 0 and to 4.
            if (actualPlayerIndex - halfOfHowMany < 0)
            {
                to = Mathf.Clamp(from + howMany, 0, Entries.Count);
            }
            // Near the bottom it moves up: a player placed last at index 20 gives to 20 and from
            // 16.
            if (actualPlayerIndex + halfOfHowMany >= Entries.Count)
            {
                from = Mathf.Clamp(to - howMany, 0, Entries.Count);
            }
            for (int i = from; i < to + 1; i++)
            {
                toReturn.Add(copy[i]);
            }
            return toReturn;
        }
    }
}
