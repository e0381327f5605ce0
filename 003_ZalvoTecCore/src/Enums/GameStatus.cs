/*
 * Game states as combinable bit flags, each member occupying one distinct bit from 1 to 256.
 */
using System;

namespace ZalvoTec.Core.Enums
{
    [Flags]
    public enum GameStatus
    {
        /// <summary>
        /// Undefined is 1 rather than 0, so a default GameStatus value matches no named member.
        /// </summary>
        Undefined    = 1,
        Paused       = 1 << 1,
        Reseted      = 1 << 2,
        Started      = 1 << 3,
        Looping      = 1 << 4,
        Won          = 1 << 5,
        EnemiesKilled= 1 << 6,
        FieldCut     = 1 << 7,
        Lost          = 1 << 8,
    }
}
