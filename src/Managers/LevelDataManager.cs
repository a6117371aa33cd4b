/*
 * Loads level definitions from a tab-separated text asset, one level per line. Each line that
 * parses becomes a LevelData in list order, and any line that throws is skipped silently. For each
 * configured cell type, the cells field is searched for that type's coordinate list, which is then
 * split into positions. LevelDataLoadedEvent fires once after the whole file has been read.
 */
using FS.Events;
using FS.Managers;
using MatchThree.Events;
using MatchThree.Grid.Models;
using MatchThree.Models;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThree.Managers
{
    public class LevelDataManager : AbstractManager
    {
        private List<LevelData> levelsData = new List<LevelData>();
        private string[] cellTypes;

        public LevelDataManager(string[] cellTypes)
        {
            this.cellTypes = cellTypes;
        }

        private int maxLevels;

        public LevelData GetDataForLevel(int level)
        {
            // Indexes the list of parsed levels, not file lines; once a line is skipped, the two
            // no longer match.
            return levelsData[level];
        }

        private const int X_SIZE_CSV_INDEX = 1;
        private const int Y_SIZE_CSV_INDEX = 2;
        private const int CELLS_CSV_INDEX = 3;
        /// <summary>
        /// The end condition's type is in column 6 and its value in column 5.
        /// </summary>
        private const int END_CONDITION_TYPE_CSV_INDEX = 6;
        private const int END_CONDITION_CSV_INDEX = 5;
        private const int WIN_CONDITION_TYPE_CSV_INDEX = 4;
        private const int ONE_STAR_SCORE_CSV_INDEX = 7;
        private const int TWO_STARS_SCORE_CSV_INDEX = 8;
        private const int THREE_STARS_SCORE_CSV_INDEX = 9;

        private const string SKIPPED = "-";
        public const string TIMED_CONDITION = "seconds";
        public const string MOVES_CONDITION = "moves";

        public void LoadLevelsData(TextAsset file)
        {
            string[] lines = file.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                try
                {
                    LevelData data = ParseLine(lines[i]);
                    levelsData.Add(data);
                    // Holds the file line index of the last line that parsed, not a count of
                    // levels.
                    maxLevels = i;
                }
                catch (Exception)
                {

                }
            }
            EventManager.FireEvent(new LevelDataLoadedEvent());
        }

        public int MaxLevels
        {
            get
            {
                return maxLevels;
            }
        }

        private LevelData ParseLine(string line)
        {
            string[] fields = line.Split('\t');

            // int.Parse throws on a missing or non-numeric field; LoadLevelsData catches that and
            // drops the line.
            int xSize = int.Parse(fields[X_SIZE_CSV_INDEX]);
            int ySize = int.Parse(fields[Y_SIZE_CSV_INDEX]);
            Position gridBounds = new Position(xSize, ySize);

            string cellsToSpawn = fields[CELLS_CSV_INDEX];
            Dictionary<string, List<Position>> cellsPositions = new Dictionary<string, List<Position>>();
            foreach (string cell in cellTypes)
            {
                // Every configured type gets an entry, with an empty list when the type does not
                // appear in the cells field.
                cellsPositions.Add(cell, ParsePoints(GetCellsOfType(cell, cellsToSpawn)));
            }
            string endCondition = fields[END_CONDITION_TYPE_CSV_INDEX];
            int endConditionValue = int.Parse(fields[END_CONDITION_CSV_INDEX]);
            string winCondition = fields[WIN_CONDITION_TYPE_CSV_INDEX];

            int oneStarScore = int.Parse(fields[ONE_STAR_SCORE_CSV_INDEX]);
            int twoStarsScore = int.Parse(fields[TWO_STARS_SCORE_CSV_INDEX]);
            int threeStarsScore = int.Parse(fields[THREE_STARS_SCORE_CSV_INDEX]);

            return new LevelData(gridBounds, cellsPositions, endCondition, endConditionValue, winCondition, oneStarScore, twoStarsScore, threeStarsScore);
        }

        private string GetCellsOfType(string type, string input)
        {
            string cells = string.Empty;
            if (!input.Contains(type))
            {
                return cells;
            }
            // Uses the last occurrence of the type and skips one character after it. Example: type
            // "A" in "A:1,2;3,4B:-" starts reading at index 2 and stops at the letter B, giving
            // "1,2;3,4".
            int firstCellIndex = input.LastIndexOf(type) + type.Length + 1;
            string afterType = input.Substring(firstCellIndex);
            for (int i = 0; i < afterType.Length; i++)
            {
                if (!char.IsLetter(afterType[i]))
                {
                    cells += afterType[i];
                }
                else
                {
                    return cells;
                }
            }
            return cells;
        }

        private List<Position> ParsePoints(string data)
        {
            List<Position> cellPositions = new List<Position>();
            // A field of exactly "-" means no cells of this type.
            if (!SKIPPED.Equals(data))
            {
                string[] posStrings = data.Split(';');

                foreach (string posString in posStrings)
                {
                    string[] xy = posString.Trim().Split(',');
                    // Segments without a comma, such as the empty piece after a trailing
                    // semicolon, are ignored. Example: "1,2;3,4;" gives (1,2) and (3,4).
                    if (xy.Length > 1)
                    {
                        cellPositions.Add(new Position(int.Parse(xy[0]), int.Parse(xy[1])));
                    }
                }
            }
            return cellPositions;
        }
    }
}
