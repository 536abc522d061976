using System;
using System.Globalization;
using GameManagment;
using UnityEngine;
using static Assets.Scripts.Utils.Constants;

namespace Achievements
{
    /// <summary>
    /// Scene singleton that counts achievement progress in the game data. What an update reaches
    /// is sent to OnAchievementUpdate; its listener AhievementMessage shows it and pays the Reward.
    /// Game modes add the same Reward to the total shown after a match.
    /// </summary>
    public class AchievementManager : MonoBehaviour
    {
        /// <summary>
        /// The achievement counted by CheckForDailyAchievement.
        /// </summary>
        private const string DailyAchievementId = "achievement_FirstWin";

        public static AchievementManager Instance { get; private set; }

        public event Action<AchievementData> OnAchievementUpdate;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// The achievement's entry in the game data, or null when no entry has this id.
        /// </summary>
        public AchievementData GetAchievement(string id)
        {
            return GameDataBase.Instance.Data.Achievements.Find(x => x.Id == id);
        }

        /// <summary>
        /// True once a stage is received, or, for an achievement without stages, once it has been
        /// counted.
        /// </summary>
        public bool AchievmentAchieved(string id)
        {
            AchievementData achievement = GetAchievement(id);
            if (achievement == null)
            {
                return false;
            }
            if (achievement.AchievementStages.Count > 0)
            {
                return achievement.AchievementStages.Exists(x => x.IsRecieved);
            }
            return achievement.Count > 0;
        }

        /// <summary>
        /// Adds value to the count and receives every stage whose NeededValue is reached; an
        /// achievement without stages is reached by every update. Returns a copy of the achievement
        /// whose Reward is what this update earned: Reward for each stage reached (or once without
        /// stages), 0 when nothing was reached. A reached achievement is sent to OnAchievementUpdate
        /// as that same copy. An unknown id is logged and earns nothing.
        /// </summary>
        public AchievementData UpdateAchievemennt(string id, int value = 1)
        {
            AchievementData achievement = GetAchievement(id);
            if (achievement == null)
            {
                Debug.Log($"There's no {id} achievement");
                return new AchievementData() { Id = id };
            }

            achievement.Count += value;

            int reachedCount = 0;
            if (achievement.AchievementStages.Count > 0)
            {
                for (int i = 0; i < achievement.AchievementStages.Count; i++)
                {
                    AchievementStage stage = achievement.AchievementStages[i];
                    if (!stage.IsRecieved && achievement.Count >= stage.NeededValue)
                    {
                        stage.IsRecieved = true;
                        reachedCount++;
                    }
                }
            }
            else if (value > 0)
            {
                reachedCount = 1;
            }

            AchievementData reached = new AchievementData()
            {
                Id = achievement.Id,
                Name = achievement.Name,
                Description = achievement.Description,
                Icon = achievement.Icon,
                Reward = achievement.Reward * reachedCount,
                Count = achievement.Count,
                AchievementStages = achievement.AchievementStages,
                Characters = achievement.Characters
            };

            if (reachedCount > 0 && OnAchievementUpdate != null)
            {
                OnAchievementUpdate(reached);
            }
            return reached;
        }

        /// <summary>
        /// The first call on a calendar day counts the daily achievement and returns true; later
        /// calls that day return false. The day is kept in PlayerPrefs.
        /// </summary>
        public bool CheckForDailyAchievement()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (PlayerPrefs.GetString(PlayerPrefsKeys.LastVSComputerMatchFinished) == today)
            {
                return false;
            }
            PlayerPrefs.SetString(PlayerPrefsKeys.LastVSComputerMatchFinished, today);
            UpdateAchievemennt(DailyAchievementId);
            return true;
        }
    }
}
