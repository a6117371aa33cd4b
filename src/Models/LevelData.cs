/*
 * Holds one level's setup: its size, a map from cell type names to positions, the end and win
 * conditions, and the three star score thresholds. Only AmtTillEndCondition can change after
 * construction.
 */
using System.Collections.Generic;
using MatchThree.Grid.Models;

namespace MatchThree.Models
{
    public class LevelData
    {
        private Dictionary<string, List<Position>> typesToPos = new Dictionary<string, List<Position>>();
        private Position levelSize;
        private string endCondition;
        private int amtTillEndCondition;
        private string winCondition;
        private int oneStarScore;
        private int twoStarsScore;
        private int threeStarsScore;

        public LevelData(Position levelSize, Dictionary<string, List<Position>> typesToPos, string endCondition, int amtTillEndCondition, string winCondition, int oneStarScore, int twoStarsScore, int threeStarsScore)
        {
            this.levelSize = levelSize;
            // The dictionary passed in replaces the field's empty initial one. A null argument
            // leaves TypesToPos null, and EmptyCellPositions then throws.
            this.typesToPos = typesToPos;
            this.endCondition = endCondition;
            this.amtTillEndCondition = amtTillEndCondition;
            this.winCondition = winCondition;
            this.oneStarScore = oneStarScore;
            this.twoStarsScore = twoStarsScore;
            this.threeStarsScore = threeStarsScore;
        }

        public Position LevelSize => levelSize;

        public string EndConditionType => endCondition;

        public int AmtTillEndCondition
        {
            get
            {
                return amtTillEndCondition;
            }
            set { amtTillEndCondition = value;}
        }
        
        public Dictionary<string, List<Position>> TypesToPos => typesToPos;

        public List<Position> EmptyCellPositions
        {
            get
            {
                // Looks up the key SpecialCell.EMPTY. When the key is present, the stored list
                // itself is returned, so changing it changes the level data. A missing key yields
                // a new empty list on each call, and changes to that list are not kept.
                if (TypesToPos.ContainsKey(SpecialCell.EMPTY))
                {
                    return TypesToPos[SpecialCell.EMPTY];
                }

                return new List<Position>();
            }
        }

        public string WinCondition => winCondition;

        public int OneStarScore => oneStarScore;

        public int TwoStarsScore => twoStarsScore;

        public int ThreeStarsScore => threeStarsScore;
    }
}
