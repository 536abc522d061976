/*
 * Left is zero under Flags, so it means no bits are set. Compare it by equality, because HasFlag
 * returns true for zero.
 */
using System;

namespace GameManagment.GameModeModule.Enums
{
    [Flags]
    public enum GameModeSide
    {
        Left = 0,
        Right
    }
}
