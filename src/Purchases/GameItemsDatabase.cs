using System.Collections.Generic;
using Achievements;
using UnityEngine;

namespace Purchases
{
    /// <summary>
    /// The game data asset, loaded from Resources as "GameItemsDataBase". Progress (owned heroes,
    /// achievement counts, finished weapon tutorials) is kept in these same entries while the game
    /// runs; GameDataBase saves and restores it.
    /// </summary>
    public class GameItemsDatabase : ScriptableObject
    {
        public List<CharacterData> Characters = new List<CharacterData>();
        public List<WeaponData> Weapons = new List<WeaponData>();
        public List<AchievementData> Achievements = new List<AchievementData>();
    }
}
