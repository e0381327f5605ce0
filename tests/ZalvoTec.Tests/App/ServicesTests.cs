/*
 * Tests two app services without any pages: the configurator turns the shipped configuration into
 * engine units for a field of given canvas size, and the progress service records results in the
 * settings file and reads them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.Settings;
using Xunit;
using ZalvoTec.Core.Utils;
using ZalvoTec.Services;

namespace ZalvoTec.Tests.App
{
    public class ServicesTests
    {
        [Fact]
        public void ShippedConfigurationPlacesEveryEnemyInsideTheFieldInEngineUnits()
        {
            // An empty stored configuration makes the configurator use the shipped one.
            Settings.Config = string.Empty;
            var configurator = new GameConfiguratorService();
            Assert.NotEmpty(configurator.Config.Levels);

            // A field drawn at (20, 20) with 1000 x 1400 canvas pixels.
            var engine = configurator.ToEngineUnits(20, 20, 1000, 1400);

            // Width must match 1000 pixels in engine units to 3 decimal places.
            Assert.Equal(1000f.ToEngineUnits(), engine.FieldSize.Width, 3);
            Assert.Equal(configurator.Config.Levels.Count, engine.Levels.Count);
            foreach (var enemy in engine.Levels.SelectMany(l => l.Enemies))
            {
                // Each enemy lies within the canvas rectangle from (20, 20) to (1020, 1420), in
                // engine units.
                Assert.InRange(enemy.Position.X, 20f.ToEngineUnits(), 1020f.ToEngineUnits());
                Assert.InRange(enemy.Position.Y, 20f.ToEngineUnits(), 1420f.ToEngineUnits());
                Assert.True(configurator.Config.Enemies.ContainsKey(enemy.Type));
            }
            // At least one shipped enemy moves.
            Assert.Contains(engine.Levels.SelectMany(l => l.Enemies), e => e.Velocity.Length() > 0);
        }

        [Fact]
        public void ResultIsStoredAndReadBackFromTheSettingsFile()
        {
            var progress = new GameProgressService();
            var raised = new List<int>();
            progress.ProgressChanged += (s, e) => raised.Add(e.Level);

            // One result raises ProgressChanged once, with level 7.
            progress.TrackResult(7, TimeSpan.FromSeconds(83));

            Assert.Equal(new[] { 7 }, raised);
            Assert.True(progress.HasLevel(7));
            Assert.True(progress.TryGetResult(7, out var time));
            Assert.Equal(TimeSpan.FromSeconds(83), time);
            Assert.Equal(7, progress.LastComplete);
            // A new JsonFileSettings over the same path reads the file, showing the result was
            // written there.
            var reloaded = new JsonFileSettings(((JsonFileSettings) CrossSettings.Current).Path);
            Assert.Equal(TimeSpan.FromSeconds(83), reloaded.Get<Dictionary<int, TimeSpan>>("Results")[7]);

            // The results assigned are the ones read from then on.
            Settings.Results = new Dictionary<int, TimeSpan> { [2] = TimeSpan.FromSeconds(5) };
            // The service reads the assigned dictionary: level 7 is gone and LastComplete becomes
            // 2.
            Assert.False(progress.HasLevel(7));
            Assert.Equal(2, progress.LastComplete);
        }
    }
}
