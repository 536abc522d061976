using System;

namespace Achievements
{
    /// <summary>
    /// One step of a staged achievement: reached when the achievement's Count gets to NeededValue.
    /// Saved with the player's progress.
    /// </summary>
    [Serializable]
    public class AchievementStage
    {
        public string StageNumber;
        public int NeededValue;
        public bool IsRecieved;
    }
}
