/*
 * Contract for recording each level's completion time, querying stored results, and notifying
 * listeners through ProgressChanged.
 */
using System;
using ZalvoTec.CustomEventArgs;

namespace ZalvoTec.Services.Abstractions.Interfaces
{
    public interface IGameProgressService
    {
        event EventHandler<LevelProgressUpdateEventArgs> ProgressChanged;
        void TrackResult(int level, TimeSpan result);
        bool TryGetResult(int level, out TimeSpan result);
        bool HasLevel(int level);
        int LastComplete { get; }
    }
}
