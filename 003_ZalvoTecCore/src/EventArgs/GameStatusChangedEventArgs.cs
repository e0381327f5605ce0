/*
 * Carries the status a game has just switched to, possibly several flags combined, such as Paused
 * and Won.
 */
using System;
using ZalvoTec.Core.Enums;

namespace ZalvoTec.Core.EventArgs
{
    public class GameStatusChangedEventArgs : System.EventArgs
    {
        public GameStatus Status { get; }

        public GameStatusChangedEventArgs(GameStatus status)
        {
            Status = status;
        }
    }
}
