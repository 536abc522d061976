/*
 * Declares an empty MonoBehaviour and a serializable record of a gem count plus achievement
 * entries, each an id with an integer value.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class SavesManager : MonoBehaviour
    {
    }

    [Serializable]
    public class SavesData
    {
        public int Gems;
        public AchievementData[] Achievements;

        [Serializable]
        public class AchievementData
        {
            public string Id;
            public int Value;
        }
    }
}
