/*
 * Persists game preferences and per-level time results through Acr.Settings, each stored under its
 * property name as the key. The boolean and string properties go to storage on every get and set
 * and return a default when nothing is stored. Results is read once and then cached.
 */
using Acr.Settings;
using System;
using System.Collections.Generic;

namespace ZalvoTec
{
    public static class Settings
	{
        /// <summary>
        /// Edits to the returned dictionary are not saved until the dictionary is assigned back to
        /// Results.
        /// </summary>
        private static Dictionary<int, TimeSpan> _results;
        public static Dictionary<int, TimeSpan> Results
        {
            get => _results ?? (_results = CrossSettings.Current.Get<Dictionary<int, TimeSpan>>(nameof(Results), new Dictionary<int, TimeSpan>()));
            // Writes to storage and to the cache, so the getter returns the assigned dictionary.
            set => CrossSettings.Current.Set(nameof(Results), _results = value);
        }

        public static bool IsMute
        {
            get => CrossSettings.Current.Get(nameof(IsMute), false);
            set => CrossSettings.Current.Set(nameof(IsMute), value);
        }

        public static bool ShowRate
        {
            // ShowRate and IsFirstRun both read as true until they are first set.
            get => CrossSettings.Current.Get(nameof(ShowRate), true);
            set => CrossSettings.Current.Set(nameof(ShowRate), value);
        }

        public static bool IsFirstRun
        {
            get => CrossSettings.Current.Get(nameof(IsFirstRun), true);
            set => CrossSettings.Current.Set(nameof(IsFirstRun), value);
        }

        public static string Config
        {
            get => CrossSettings.Current.Get(nameof(Config), string.Empty);
            set => CrossSettings.Current.Set(nameof(Config), value);
        }
    }
}
