using System;
using System.IO;
using System.Runtime.CompilerServices;
using Acr.Settings;
using Xunit;

// The app keeps global state (settings, the application, popups): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvoTec.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// Every test run stores its settings in a fresh file of its own.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            CrossSettings.Current = new JsonFileSettings(Path.Combine(Path.GetTempPath(), $"zalvotec-tests-{Guid.NewGuid():N}.json"));
        }
    }
}
