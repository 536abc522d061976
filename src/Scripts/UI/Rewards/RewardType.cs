namespace Scripts.UI.Rewards
{
    /// <summary>
    /// What a reward gives: coins (roulette), coins for the daily calendar (Gems), a hero, or a
    /// chest that opens the roulette.
    /// </summary>
    public enum RewardType
    {
        Coins,
        Gems,
        Character,
        Chest
    }
}
