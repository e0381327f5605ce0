/*
 * Downloads a configuration JSON from the address in an environment variable and applies it only
 * when it parses and carries a higher version than the caller's. When applied, it goes to the
 * shared configurator and its raw text into Settings.Config. An HTTP failure, timeout or JSON
 * error yields false instead of throwing, so callers only learn whether an update took place.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ZalvoTec.Services.Interfaces;

namespace ZalvoTec.Services
{
    /// <summary>
    /// Fetches the game configuration as JSON from the address in the setting
    /// ZALVOTEC_CONFIG_URL; a newer version is applied and stored.
    /// </summary>
    public class ConfigUpdateService : IConfigUpdateService
    {
        /// <summary>
        /// One client is shared across calls; a request running past ten seconds is cancelled and
        /// surfaces as TaskCanceledException, caught below.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly IGameConfiguratorService _gameConfigurator;

        public ConfigUpdateService(IGameConfiguratorService gameConfigurator)
        {
            _gameConfigurator = gameConfigurator;
        }

        public async Task<bool> TryUpdateConfigAsync(int currentVersion)
        {
            var address = Environment.GetEnvironmentVariable("ZALVOTEC_CONFIG_URL");
            if (string.IsNullOrEmpty(address))
                return false;

            try
            {
                var json = await Client.GetStringAsync(address);
                var config = GameConfiguratorService.Parse(json);
                // An equal version counts as no update, so fetching the same file again returns
                // false.
                if (config == null || config.Version <= currentVersion)
                    return false;

                _gameConfigurator.Config = config;
                // The raw JSON is what the configurator's constructor parses on the next start.
                Settings.Config = json;
                return true;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }
    }
}
