/*
 * Serializable entry for one calendar day: name, icon, RewardType, and the Coins amount
 * DailyRewardHelper grants for Gems rewards.
 */
using System;
using UnityEngine;

namespace Scripts.UI.Rewards
{
    [Serializable]
    public class Reward
    {
        public string Name;
        public Sprite Icon;
        public RewardType Type;
        public int Coins;
        public string CharacterID;
        
        public Reward(){}
        public Reward(RewardType type)
        {
            Type = type;
        }
    }
}
