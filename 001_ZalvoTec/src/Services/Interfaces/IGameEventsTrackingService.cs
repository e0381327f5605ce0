/*
 * Reports game events, each tagged with a source string: level start, restart, pause, load, win
 * and loss with the elapsed time, navigation, sharing and swipes.
 */
using System;
using System.Threading.Tasks;

namespace ZalvoTec.Services.Interfaces
{
    public interface IGameEventsTrackingService
    {
        Task TrackLevelStartAsync(string source, int levelNumber);
        Task TrackLevelRestartAsync(string source, int levelNumber);
        Task TrackLevelPauseAsync(string source, int levelNumber);
        Task TrackLevelLoadAsync(string source, int levelNumber);
        Task TrackLevelWonAsync(string source, int levelNumber, TimeSpan result, string reason);
        Task TrackLevelLostAsync(string source, int levelNumber, TimeSpan result);
        /// <summary>
        /// reason defaults to an empty string when omitted.
        /// </summary>
        Task TrackNavigationAsync(string source, string destination, string reason = "");
        Task TrackShareActionAsync(string source);
        Task TrackSwipeAsync(int levelNumber);
    }
}
