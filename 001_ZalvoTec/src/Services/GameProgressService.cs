using System;
using System.Linq;
using ZalvoTec.CustomEventArgs;
using ZalvoTec.Services.Abstractions.Interfaces;

namespace ZalvoTec.Services
{
    /// <summary>
    /// Best times per level, kept in Settings.Results.
    /// </summary>
    public class GameProgressService : IGameProgressService
    {
        public event EventHandler<LevelProgressUpdateEventArgs> ProgressChanged;

        /// <summary>
        /// The highest level with a result, 0 when none is stored.
        /// </summary>
        public int LastComplete => Settings.Results.Keys.DefaultIfEmpty(0).Max();

        public void TrackResult(int level, TimeSpan result)
        {
            var results = Settings.Results;
            results[level] = result;
            Settings.Results = results;
            ProgressChanged?.Invoke(this, new LevelProgressUpdateEventArgs(level, result));
        }

        public bool TryGetResult(int level, out TimeSpan result) => Settings.Results.TryGetValue(level, out result);

        public bool HasLevel(int level) => Settings.Results.ContainsKey(level);
    }
}
