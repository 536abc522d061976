/*
 * Serializable player data that adds lists of achievement stages and achievement characters to the
 * PlayerData base.
 */
using System.Collections.Generic;
using Achievements;

namespace GameManagment
{
    [System.Serializable]
    public class AchievementsData : PlayerData
    {
        public List<AchievementStage> Stages;
        public List<CharacterForAchievement> Characters;
    }
}
