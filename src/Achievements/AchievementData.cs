using System;
using System.Collections.Generic;
using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// One achievement of the game data. Description may hold "{num}" for a stage's NeededValue.
    /// With stages, each stage reached pays Reward once; without stages, every update pays it.
    /// Not the same as Assets.Scripts.SavesData.AchievementData, which is only an id and a value.
    /// </summary>
    [Serializable]
    public class AchievementData
    {
        public string Id;
        public string Name;
        public string Description;
        public Sprite Icon;
        public float Reward;
        public int Count;
        public List<AchievementStage> AchievementStages = new List<AchievementStage>();
        public List<CharacterForAchievement> Characters = new List<CharacterForAchievement>();

        /// <summary>
        /// StageNumber of the last received stage, or "" when none is received.
        /// </summary>
        public string LastStage
        {
            get
            {
                string lastStage = "";
                for (int i = 0; i < AchievementStages.Count; i++)
                {
                    if (AchievementStages[i].IsRecieved)
                    {
                        lastStage = AchievementStages[i].StageNumber;
                    }
                }
                return lastStage;
            }
        }
    }
}
