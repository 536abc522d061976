/// <summary>
/// Operations that need the game server (some of them might run on lobby server too, like create room).
/// </summary>
internal enum JoinType
{
	/// <summary>
	/// Values follow declaration order, so inserting a member shifts every later one.
	/// </summary>
	CreateRoom,   // will fail if room exists
	JoinRoom,     // user wants to play with friends and knows the name. will fail if room is full or closed
	JoinRandomRoom, // join *some* room that matches filter
    JoinOrCreateRoom	// a mix of "join" then "create" if failed
}
