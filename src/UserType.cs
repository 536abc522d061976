using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines the kinds of users.
/// </summary>
public enum UserType
{
    /// <summary>The current player.</summary>
    Current,
    /// <summary>A friend of the player.</summary>
    Friend,
    /// <summary>A player that is not a friend.</summary>
    Invitable
}
