/*
 * Serializable quest data for score quests, adding nothing to QuestData.
 */
using System;

namespace MatchThree.Models
{
    [Serializable]
    public class ScoreQuestData: QuestData
    {
    }
}
