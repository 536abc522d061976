using System;

/// <summary>
/// Data structure for bitmask things related to PhotonPlayer- and Room-properties  
/// </summary>
/// <remarks>
/// Watch out: the "None"-type "0" can't be used for flags but used as selector/comparison value.
/// </remarks>
[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0x0,
    Game = 0x1,
    /// <summary>
    /// Each real flag must be a single distinct bit; the next one would be 0x4.
    /// </summary>
    Actor = 0x2,
    GameAndActor = 0x3, // Game | Actor
}
