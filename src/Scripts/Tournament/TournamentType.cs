namespace Scripts.Tournament
{
    /// <summary>
    /// Tournament difficulty: 5, 10 or 15 opponents.
    /// </summary>
    public enum TournamentType
    {
        Easy,
        Medium,
        Hard
    }
}
