/*
 * Attempts a config update given the current version and reports success.
 */
using System.Threading.Tasks;

namespace ZalvoTec.Services.Interfaces
{
    public interface IConfigUpdateService
    {
        Task<bool> TryUpdateConfigAsync(int currentVersion);
    }
}
