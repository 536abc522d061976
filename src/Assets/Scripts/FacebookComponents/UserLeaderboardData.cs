/*
 * Serializable record of one leaderboard row: two identifier strings, a display name, a position
 * and an integer value.
 */
using System;

namespace Assets.Scripts.FacebookComponents
{
    [Serializable]
    public class UserLeaderboardData
    {
        public string PlayFabId;
        public string FacebookId;
        public string DisplayName;

        public int Position;
        public int LeaderboardValue;
    }
}
