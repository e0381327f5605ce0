/*
 * Maps each gameplay action to a fixed event name plus string parameters and forwards them through
 * the injected IEventTrackingService. Each method returns that service's task. Every public method
 * funnels through Track, which builds the parameter dictionary, so numbers and durations are
 * turned into strings before they get there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalvoTec.Services.Interfaces;

namespace ZalvoTec.Services
{
    /// <summary>
    /// Turns each gameplay action into one analytics event with its parameters.
    /// </summary>
    public class GameEventsTrackingService : IGameEventsTrackingService
    {
        private readonly IEventTrackingService _eventTracking;

        public GameEventsTrackingService(IEventTrackingService eventTracking)
        {
            _eventTracking = eventTracking;
        }

        public Task TrackLevelStartAsync(string source, int levelNumber) =>
            Track("level_start", ("source", source), ("level", $"{levelNumber}"));

        public Task TrackLevelRestartAsync(string source, int levelNumber) =>
            Track("level_restart", ("source", source), ("level", $"{levelNumber}"));

        public Task TrackLevelPauseAsync(string source, int levelNumber) =>
            Track("level_pause", ("source", source), ("level", $"{levelNumber}"));

        public Task TrackLevelLoadAsync(string source, int levelNumber) =>
            Track("level_load", ("source", source), ("level", $"{levelNumber}"));

        /// <summary>
        /// The custom TimeSpan pattern mm\:ss writes 1 min 5 s as 01:05; hours are not shown, so
        /// 1:02:03 is written as 02:03.
        /// </summary>
        public Task TrackLevelWonAsync(string source, int levelNumber, TimeSpan result, string reason) =>
            Track("level_won", ("source", source), ("level", $"{levelNumber}"), ("result", $"{result:mm\\:ss}"), ("reason", reason));

        public Task TrackLevelLostAsync(string source, int levelNumber, TimeSpan result) =>
            Track("level_lost", ("source", source), ("level", $"{levelNumber}"), ("result", $"{result:mm\\:ss}"));

        /// <summary>
        /// reason defaults to empty, so the reason parameter is still sent, then as an empty
        /// string.
        /// </summary>
        public Task TrackNavigationAsync(string source, string destination, string reason = "") =>
            Track("navigation", ("source", source), ("destination", destination), ("reason", reason));

        public Task TrackShareActionAsync(string source) => Track("share", ("source", source));

        public Task TrackSwipeAsync(int levelNumber) => Track("swipe", ("level", $"{levelNumber}"));

        private Task Track(string eventId, params (string name, string value)[] parameters)
        {
            var values = new Dictionary<string, string>();
            // A repeated name overwrites the earlier value through the indexer instead of throwing
            // as Add would.
            foreach (var (name, value) in parameters)
                values[name] = value;
            return _eventTracking.TrackEventAsync(eventId, values);
        }
    }
}
