// Stand-in for Acr.Settings: the app's settings, kept in a JSON file instead of the phone's preferences.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Acr.Settings
{
    public interface ISettings
    {
        T Get<T>(string key, T defaultValue = default);
        void Set<T>(string key, T value);
    }

    public static class CrossSettings
    {
        /// <summary>
        /// The settings in use: the file that ZALVOTEC_SETTINGS names, else
        /// ApplicationData/ZalvoTec/settings.json. A test may set a JsonFileSettings of its own file.
        /// </summary>
        public static ISettings Current { get; set; } = new JsonFileSettings(JsonFileSettings.DefaultPath);
    }

    /// <summary>
    /// Values by key in one JSON file: read once on first use and kept in memory; each Set writes the file.
    /// </summary>
    public class JsonFileSettings : ISettings
    {
        private readonly object _lock = new object();
        private JObject _values;

        public JsonFileSettings(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
        }

        public static string DefaultPath =>
            Environment.GetEnvironmentVariable("ZALVOTEC_SETTINGS") is string path && path.Length > 0
                ? path
                : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalvoTec", "settings.json");

        public string Path { get; }

        public T Get<T>(string key, T defaultValue = default)
        {
            lock (_lock)
            {
                return Values.TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (_lock)
            {
                Values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                File.WriteAllText(Path, Values.ToString(Formatting.Indented));
            }
        }

        private JObject Values => _values ?? (_values = File.Exists(Path) ? JObject.Parse(File.ReadAllText(Path)) : new JObject());
    }
}
