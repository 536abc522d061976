/*
 * Serializable tier reward settings: which kind of reward, and how many coins.
 */
using System;
using UnityEngine;

namespace Scripts.Tournament
{
    [Serializable]
    public class TournamentReward
    {
        public enum RewardType
        {
            Coins,
            CoinsOrCharacter
        }

        public RewardType Type;
        public int CoinAmmount;
    }
}
