/*
 * Reads the real level and boss tables through LevelDataController and checks what one row of each
 * turns into. The constructor builds the controller in a scene and hands it the two TextAssets by
 * setting its private fields, the way the scene would. Every test then asks the controller for a
 * row by zero-based index.
 */
using System.Collections.Generic;
using System.Linq;
using MatchThree.Controllers;
using MatchThree.Grid.Models;
using MatchThree.Models;
using UnityEngine;
using Xunit;

namespace MatchThree.Tests
{
    /// <summary>
    /// The level and boss tables (src/Resources) as LevelDataController reads them.
    /// </summary>
    public class LevelDataTests : RulesTestBase
    {
        private readonly LevelDataController tables;

        public LevelDataTests()
        {
            EngineHost.Build(() =>
            {
                LevelDataController controller = new GameObject("LevelDataController").AddComponent<LevelDataController>();
                // Resources looks up these names, given without extensions, under
                // EngineHost.ResourcesPath.
                SetField(controller, "levelsFile", Resources.Load<TextAsset>("levels"));
                SetField(controller, "bossLevelsFile", Resources.Load<TextAsset>("boss_levels"));
            });
            tables = LevelDataController.Instance;
        }

        private static string[] Points(List<Position> positions)
        {
            return positions.Select(p => p.X + "," + p.Y).ToArray();
        }

        /// <summary>
        /// Table id 14 (index 13, the header row is not a level): "Empty:4,8Frozen:0,4;1,4;7,4;8,4",
        /// quests "Frozen:4;circle:3;yellow:20", 35 moves.
        /// </summary>
        [Fact]
        public void ALevelRowGivesItsBoardSpecialCellsAndQuests()
        {
            LevelData level = tables.GetLevelData(13);

            Assert.Equal(9, level.LevelSize.X);
            Assert.Equal(9, level.LevelSize.Y);
            Assert.Equal(new[] { "4,8" }, Points(level.EmptyCellPositions));
            // Positions come back in the order the table lists them.
            Assert.Equal(new[] { "0,4", "1,4", "7,4", "8,4" }, Points(level.TypesToPos[SpecialCell.FROZEN]));
            // A type the row does not mention still has a key, with an empty list.
            Assert.Empty(level.TypesToPos[SpecialCell.BLOCKED]);
            Assert.Equal("moves", level.EndConditionType);
            Assert.Equal(35, level.AmtTillEndCondition);
            Assert.Equal(new[] { 1200, 2400, 3600 }, new[] { level.OneStarScore, level.TwoStarsScore, level.ThreeStarsScore });

            // Quests must come back in the string's order: Frozen becomes a CellSpecialTypeQuest,
            // circle a DeliveryQuest and a colour a CellTypeQuest, each with its count as HowMany.
            Assert.Collection(tables.GetQuests(13),
                q => Assert.Equal(("Frozen", 4f), (Assert.IsType<CellSpecialTypeQuest>(q).Type, ((TypeQuest)q).HowMany)),
                q => Assert.Equal(("circle", 3f), (Assert.IsType<DeliveryQuest>(q).Type, ((TypeQuest)q).HowMany)),
                q => Assert.Equal(("yellow", 20f), (Assert.IsType<CellTypeQuest>(q).Type, ((TypeQuest)q).HowMany)));
        }

        /// <summary>
        /// Table id 7: no special cells, "score:1500", 60 seconds; the boss table's only row.
        /// </summary>
        [Fact]
        public void AScoreLevelAndTheBossLayoutParse()
        {
            LevelData level = tables.GetLevelData(6);

            // With no special cells, every type's list is empty rather than absent.
            Assert.All(level.TypesToPos.Values, Assert.Empty);
            Assert.Equal("seconds", level.EndConditionType);
            Assert.Equal(60, level.AmtTillEndCondition);
            // A score quest's HowMany is the target score, here 1500.
            Assert.Equal(1500f, Assert.IsType<ScoreQuest>(Assert.Single(tables.GetQuests(6))).HowMany);

            // The boss table is indexed on its own, from zero.
            LevelData boss = tables.GetBossLevelData(0);
            Assert.Equal(new[] { 7, 8 }, new[] { boss.LevelSize.X, boss.LevelSize.Y });
            Assert.Equal(new[] { "0,0", "6,0" }, Points(boss.TypesToPos[SpecialCell.FROZEN]));
            // Boss levels end on time as well, after 180 seconds.
            Assert.Equal(("seconds", 180), (boss.EndConditionType, boss.AmtTillEndCondition));
        }
    }
}
