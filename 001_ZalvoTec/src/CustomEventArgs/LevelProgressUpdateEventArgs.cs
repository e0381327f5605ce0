/*
 * Event data that carries a level number and the time recorded for that level.
 */
using System;

namespace ZalvoTec.CustomEventArgs
{
    public class LevelProgressUpdateEventArgs : EventArgs
    {
        public int Level { get; }
        public TimeSpan Time { get; }

        public LevelProgressUpdateEventArgs(int level, TimeSpan time)
        {
            Level = level;
            Time = time;
        }
    }
}
