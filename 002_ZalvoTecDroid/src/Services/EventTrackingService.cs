/*
 * Implements the shared event-tracking interface on Android with Firebase Analytics. The two
 * shorter overloads pass into the dictionary overload, one with no parameters and one with a
 * single name/value pair. That overload copies each pair into a Bundle as a string, logs the event
 * synchronously and returns an already completed task.
 */
using Android.OS;
using Firebase.Analytics;
using ZalvoTec.Services.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using Application = Android.App.Application;
using Xamarin.Forms.Internals;

namespace ZalvoTec.Droid.Services
{
    /// <summary>
    /// Keeps every member of the class from being removed by the linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EventTrackingService : IEventTrackingService
    {
        public Task TrackEventAsync(string eventId)
        {
            return TrackEventAsync(eventId, null);
        }

        public Task TrackEventAsync(string eventId, string paramName, string value)
        {
            return TrackEventAsync(eventId, new Dictionary<string, string>() { { paramName, value } });
        }

        public Task TrackEventAsync(string eventId, IDictionary<string, string> parameters)
        {
            var analytics = FirebaseAnalytics.GetInstance(Application.Context);

            // A null dictionary logs the event with no bundle, while an empty dictionary logs an
            // empty bundle.
            if (parameters == null)
            {
                analytics.LogEvent(eventId, null);
            }
            else
            {
                var bundle = new Bundle();
                foreach (var parameter in parameters)
                {
                    bundle.PutString(parameter.Key, parameter.Value);
                }

                analytics.LogEvent(eventId, bundle);
            }

            return Task.CompletedTask;
        }
    }
}
