/// <summary>Matchmaking defines how players get into rooms that match their filter.</summary>
public enum MatchmakingMode : byte
{
	/// <summary>
    /// Fills up rooms (oldest first) to get players together as fast as possible.
	/// </summary>
    FillRoom=0,

	/// <summary>
    /// Distributes players across available rooms sequentially but takes filter into account.
	/// </summary>
    SerialMatching=1,

	/// <summary>
    /// Joins a (fully) random room.
	/// </summary>
    RandomMatching=2
}
