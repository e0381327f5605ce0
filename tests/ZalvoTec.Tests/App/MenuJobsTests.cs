using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Acr.Settings;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms.Headless;
using Xunit;
using ZalvoTec.Core.Enums;
using ZalvoTec.Pages;
using ZalvoTec.Services.Abstractions.Interfaces;
using ZalvoTec.ViewModels.Extra;
using static ZalvoTec.Tests.App.GameSession;

namespace ZalvoTec.Tests.App
{
    /// <summary>
    /// The jobs outside the game page: menus, settings, progress and the configuration update.
    /// </summary>
    public class MenuJobsTests
    {
        /// <summary>
        /// Resolves the progress service from the app's container and records a level time through
        /// driver.Do, so the pages see the same progress they would after a real win.
        /// </summary>
        private static void StoreResult(AppDriver driver, int level, int seconds) =>
            driver.Do(() => ((IGameProgressService) driver.App.Container.Resolve(typeof(IGameProgressService)))
                .TrackResult(level, TimeSpan.FromSeconds(seconds)));

        [Fact]
        public void MainPageShowsTheNextLevelAndItsButtonsOpenTheirPages()
        {
            using var driver = new AppDriver();
            // Level 1 finished in 83 seconds makes level 2 the next one, which the restarted main
            // page shows in its label.
            StoreResult(driver, 1, 83);
            driver.Back();
            // The restarted driver builds the main page from the stored result rather than from a
            // fresh state.
            using var restarted = new AppDriver(fresh: false);
            Assert.Contains("Label [30,404 300x100] \"2\"", restarted.Tree);
            // Baseline count of theme plays, compared after the page round trip below.
            var themes = restarted.Output.Split('\n').Count(l => l.StartsWith("audio: play main_theme"));

            restarted.Tap("ic_star.svg");
            Assert.IsType<LevelListPage>(restarted.Top);
            restarted.Back();
            restarted.Tap("ic_help.svg");
            Assert.IsType<RulesPage>(restarted.Top);
            restarted.Back();
            restarted.Tap("ic_settings.svg");
            Assert.IsType<SettingsPage>(restarted.Top);
            restarted.Back();
            // The theme loops on; coming back to the main page starts no second one.
            Assert.Equal(themes, restarted.Output.Split('\n').Count(l => l.StartsWith("audio: play main_theme")));
            restarted.Tap("ic_play.svg");
            restarted.Begin();
            // The level begun from the main page's play button is the one its label named.
            Assert.Contains("event: level_start source=tap_on_game_field level=2", restarted.Output);
            // Billing answers unpaid, so the banner stays.
            Assert.Contains("AdView", restarted.Tree);
        }

        [Fact]
        public void LevelListOpensLevelsAfterCompletedOnesAndUpdatesWithNewResults()
        {
            using var driver = new AppDriver();
            StoreResult(driver, 1, 83);
            driver.Tap("ic_star.svg");
            var tiles = driver.Tree;
            // 83 seconds prints as "01:23" and the opened level without a result prints "--".
            // Assert.Single requires exactly one dumped line with the locked icon.
            Assert.Contains("\"01:23\"", tiles);
            Assert.Contains("\"--\"", tiles);
            Assert.Single(tiles.Split('\n'), l => l.Contains("ic_lockedLevel.svg"));

            // A locked tile does nothing: the list stays on top.
            driver.Tap("ic_lockedLevel.svg");
            Assert.IsType<LevelListPage>(driver.Top);
            // A result stored while the list is open updates its tiles without reopening: 61
            // seconds shows "01:01" and no locked icon remains.
            StoreResult(driver, 2, 61);
            Assert.Contains("\"01:01\"", driver.Tree);
            Assert.DoesNotContain("ic_lockedLevel.svg", driver.Tree);

            // Level 3 is open now, so its tile opens the game and logs where the load came from.
            driver.Tap("\"3\"");
            driver.WaitFor(() => driver.Top is GamePage);
            Assert.Contains("event: level_load source=level_list_button level=3", driver.Output);
        }

        /// <summary>
        /// Rows: a locked tile shows nothing, an open tile without time shows dashes, 83 s gives
        /// "01:23", and 3723 s (1 h 2 min 3 s) gives "02:03" because hours are not shown.
        /// </summary>
        [Theory]
        [InlineData(0, false, "")]
        [InlineData(0, true, "--")]
        [InlineData(83, true, "01:23")]
        [InlineData(3723, true, "02:03")]
        public void LevelTileTimeShowsMinutesAndSecondsOrDashes(int seconds, bool opened, string time)
        {
            // Opened starts true and is then set to the row's value, so a locked row is reached by
            // a change from opened.
            var tile = new LevelViewModel(null, null, 1) { Opened = true, Result = TimeSpan.FromSeconds(seconds) };
            tile.Opened = opened;
            Assert.Equal(time, tile.Time);
            Assert.EndsWith(opened ? "ic_level.svg" : "ic_lockedLevel.svg", tile.Background.Values.First());
        }

        [Fact]
        public void RulesTurnPagesAndOpenByThemselvesOnlyOnTheFirstRun()
        {
            // On a first run, play opens the rules first; the dump shows the page counter as "1\3"
            // and page 1 has no previous button.
            using (var first = new AppDriver(firstRun: true))
            {
                first.Tap("ic_play.svg");
                Assert.IsType<RulesPage>(first.Top);
                Assert.Contains("\\n1\\3\"", first.Tree);
                Assert.DoesNotContain("ic_previous_button.svg", first.Tree);

                first.Tap("ic_next_button.svg");
                // Page turns are awaited on the live screen tree rather than asserted at once.
                first.WaitFor(() => HeadlessScreen.Tree().Contains("\\n2\\3\"") && HeadlessScreen.Tree().Contains("ic_previous_button.svg"));
                first.Tap("ic_next_button.svg");
                first.WaitFor(() => HeadlessScreen.Tree().Contains("\\n3\\3\""));
                Assert.DoesNotContain("ic_next_button.svg", first.Tree);
            }

            // After the first run, play goes straight to the game and the rules stay closed.
            using var restarted = new AppDriver(fresh: false);
            restarted.Tap("ic_play.svg");
            restarted.WaitFor(() => restarted.Top is GamePage);
        }

        [Fact]
        public void SettingsSwitchSoundOpenDocumentsAndRemoveAdsUnpaid()
        {
            using var driver = new AppDriver();
            driver.Tap("ic_settings.svg");
            // The settings page shows the app version and the sound state.
            Assert.Contains($"\"{VersionTracking.CurrentVersion}\"", driver.Tree);
            Assert.Contains("\"On\"", driver.Tree);

            driver.Tap("ic_sound_button.svg");
            Assert.Contains("\"Off\"", driver.Tree);
            Assert.True(Settings.IsMute);
            Assert.Contains("muted", driver.Output);
            // Each document button logs one launcher line with its own address.
            driver.Tap("Terms of service");
            driver.Tap("Privacy policy");
            Assert.Contains("launcher: open https://docs.example/terms-of-service", driver.Output);
            Assert.Contains("launcher: open https://docs.example/privacy-policy", driver.Output);
            Assert.DoesNotContain("Your subscription is active", driver.Tree);

            // With billing unpaid, the purchase is asked for, the app returns to the main page and
            // no subscription is recorded.
            driver.Tap("Remove ads");
            driver.WaitFor(() => driver.Top is MainPage);
            Assert.Contains("billing: purchase remove_ads_subscription (Subscription) asked, not paid", driver.Output);
            Assert.False(Helpers.BillingHelper.IsSubscriptionExist);
        }

        [Fact]
        public void SubscriptionShowsItsNoteAndHidesTheBanner()
        {
            // CrossInAppBilling.Current is the test's UnpaidInAppBilling; a Purchased entry added
            // before the driver starts makes the app count a subscription. The finally block
            // removes it and clears the static flag for later tests.
            var billing = (UnpaidInAppBilling) CrossInAppBilling.Current;
            billing.AddPurchase(new InAppBillingPurchase { State = PurchaseState.Purchased, PurchaseToken = "test" });
            try
            {
                using var driver = new AppDriver();
                Assert.True(Helpers.BillingHelper.IsSubscriptionExist);
                driver.Tap("ic_settings.svg");
                Assert.Contains("Your subscription is active", driver.Tree);
                Assert.DoesNotContain("AdView", driver.Tree);
            }
            finally
            {
                billing.ClearPurchases();
                Helpers.BillingHelper.IsSubscriptionExist = false;
            }
        }

        [Fact]
        public void SubmittingTheRatingOpensTheStoreAndStopsFurtherPrompts()
        {
            // Two levels, each with a still stone at x 8 in the 100 x 130 field; cutting the left
            // fifth traps it and wins level 1, and the rating prompt opens before the
            // level-complete page.
            using var driver = new AppDriver(config: Config(new[] { (8f, 65f) }, new[] { (8f, 65f) }));
            driver.OpenGame();
            driver.Begin();
            driver.CutTheLeftFifth();
            driver.WaitFor(() => driver.Top is FeedbackPage);

            // Submit turns the prompt off for good and opens the store listing.
            driver.Tap("Submit");
            driver.WaitFor(() => driver.Top is LevelCompletePage);
            Assert.False(Settings.ShowRate);
            Assert.Contains("store: open listing YOUR_ANDROID_APP_ID", driver.Output);
        }

        [Fact]
        public void ProgressAndSettingsSurviveARestart()
        {
            using (var first = new AppDriver())
            {
                // The first run stores a result and mutes the sound; both must come back after the
                // restart.
                StoreResult(first, 1, 83);
                first.Tap("ic_settings.svg");
                first.Tap("ic_sound_button.svg");
            }

            // A new run reads the settings file again.
            CrossSettings.Current = new JsonFileSettings(((JsonFileSettings) CrossSettings.Current).Path);
            // Clears Settings' private static results cache so the second run reads results from
            // the file again.
            typeof(Settings).GetField("_results", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            using var second = new AppDriver(fresh: false);
            Assert.Contains("\"2\"", second.Tree);
            second.Tap("ic_settings.svg");
            Assert.Contains("\"Off\"", second.Tree);
        }

        [Fact]
        public async Task NewerConfigurationFromTheServerIsStoredAndUsedOlderOrNoneChangesNothing()
        {
            // Four levels, stamped with version 1000 by Config.
            var newer = Config(new[] { (50f, 65f) }, new[] { (50f, 65f) }, new[] { (50f, 65f) }, new[] { (50f, 65f) });
            using var server = new HttpListener();
            // Random port between 20000 and 39999, since Next's upper bound is excluded.
            var address = $"http://127.0.0.1:{new Random().Next(20000, 40000)}/config.json";
            server.Prefixes.Add(address.Replace("config.json", ""));
            server.Start();
            // Answers exactly one request with the newer configuration.
            var served = Task.Run(async () =>
            {
                var context = await server.GetContextAsync();
                var body = Encoding.UTF8.GetBytes(newer);
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            });
            Environment.SetEnvironmentVariable("ZALVOTEC_CONFIG_URL", address);
            try
            {
                using var driver = new AppDriver();
                await served;
                // The lowercase match on "level.svg" counts both open and locked tiles, so 4 means
                // every level of the new configuration is listed.
                driver.WaitFor(() => Settings.Config == newer);
                driver.Tap("ic_star.svg");
                Assert.Equal(4, driver.Tree.Split('\n').Count(l => l.Contains("SvgButton") && l.ToLower().Contains("level.svg")));

                // The same version again, then no server: nothing changes.
                var update = new ZalvoTec.Services.ConfigUpdateService(new ZalvoTec.Services.GameConfiguratorService());
                // A second listener task answers the next request with the same body.
                served = Task.Run(async () =>
                {
                    var context = await server.GetContextAsync();
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(newer));
                    context.Response.Close();
                });
                // Passing 1000, equal to the served version, yields false.
                Assert.False(await update.TryUpdateConfigAsync(1000));
                // With the listener stopped the request fails, the call yields false, and the
                // stored configuration stays the newer one.
                server.Stop();
                Assert.False(await update.TryUpdateConfigAsync(1));
                Assert.Equal(newer, Settings.Config);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZALVOTEC_CONFIG_URL", null);
            }
        }

        [Fact]
        public void TrackedActionsReachAnalyticsWithTheirParameters()
        {
            // Opening the level list and then tile 1 logs two navigation events and the level
            // load.
            using var driver = new AppDriver();
            driver.Tap("ic_star.svg");
            driver.Tap("\"1\"");
            Assert.Contains("event: navigation source=main_page_levels_button destination=levels_page reason=", driver.Output);
            Assert.Contains("event: navigation source=level_list_button destination=game_page reason=", driver.Output);
            Assert.Contains("event: level_load source=level_list_button level=1", driver.Output);
        }
    }
}
