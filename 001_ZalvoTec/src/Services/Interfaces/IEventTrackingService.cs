/*
 * Records analytics events by id, with no parameters, one named parameter, or a dictionary of
 * parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoTec.Services.Interfaces
{
    public interface IEventTrackingService
    {
        Task TrackEventAsync(string eventId);
        Task TrackEventAsync(string eventId, string paramName, string value);
        Task TrackEventAsync(string eventId, IDictionary<string, string> parameters);
    }
}
