using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms.Headless;
using Xunit;
using ZalvoTec.Core.Enums;
using ZalvoTec.Pages;
using static ZalvoTec.Tests.App.GameSession;

namespace ZalvoTec.Tests.App
{
    /// <summary>
    /// The jobs of GamePage and its popups, played from MainPage as a user would.
    /// </summary>
    public class GameJobsTests
    {
        // A stone near the left edge, which a cut at a fifth of the width traps, and one in the
        // middle, which a trail down the middle runs into.
        private static readonly string Stones = Config(new[] { (8f, 65f), (50f, 65f) });

        [Fact]
        public void OpeningTheGameSizesTheFieldAndLoadsTheLevel()
        {
            // Disposal at the end of the test closes popups and modal pages and throws if anything
            // failed on the main thread, so a test whose assertions pass can still fail there.
            using var driver = new AppDriver(config: Stones);
            var game = driver.OpenGame();

            Assert.True(game.SkGame.GameParameter.Width > 0);
            // Field, hamster, its trail and the level's two stones.
            Assert.Equal(5, game.SkGame.World.BodyList.Count);
            // The quotes match a text as the tree writes it, whole, so "00:00" is not found inside
            // a longer text.
            Assert.Contains("\"TAP TO BEGIN\"", driver.Tree);
            Assert.Contains("\"00:00\"", driver.Tree);
        }

        [Fact]
        public void TapOnTheFieldStartsPlayAndTheTimer()
        {
            using var driver = new AppDriver(config: Stones);
            driver.OpenGame();

            driver.Begin();
            // The condition runs on the main thread and so reads HeadlessScreen.Tree itself; the
            // clock leaves 00:00 only after a second of play, within WaitFor's default 15 seconds.
            driver.WaitFor(() => !HeadlessScreen.Tree().Contains("\"00:00\""));

            Assert.DoesNotContain("TAP TO BEGIN", driver.Tree);
            Assert.Contains("event: level_start source=tap_on_game_field level=1", driver.Output);
        }

        [Fact]
        public void SwipeMovesTheHamsterWithItsSoundAndTheFirstSwipeAfterARestartIsTracked()
        {
            using var driver = new AppDriver(config: Stones);
            var game = driver.OpenGame();
            // Restarting first makes the swipes below the first ones after a restart, which is the
            // case whose tracking is checked.
            driver.Tap("ic_restart.svg");
            driver.Begin();
            var start = game.SkGame.Hamster.Position;

            // Down and then right, so both coordinates must grow; the screen's y grows downward.
            driver.Move(Direction.Down, 0.3f);
            driver.Move(Direction.Right, 0.1f);

            Assert.True(game.SkGame.Hamster.Position.Y > start.Y);
            Assert.True(game.SkGame.Hamster.Position.X > start.X);
            Assert.Contains("audio: play swipe_sound", driver.Output);
            // Two swipes but exactly one tracked line: only the first swipe after the restart is
            // sent.
            Assert.Single(driver.Output.Split('\n'), l => l.StartsWith("event: swipe level=1"));
        }

        [Fact]
        public void ClosedTrailCutsTheFieldShowsTheLevelImageAndKillsTheEnemyInTheCutPart()
        {
            // The stone at 8 lies in the left fifth that the cut takes away; the one at 90,120
            // stays outside it, so the level is not won and play goes on.
            using var driver = new AppDriver(config: Config(new[] { (8f, 65f), (90f, 120f) }));
            var game = driver.OpenGame();
            driver.Begin();

            driver.CutTheLeftFifth();
            // Five bodies as at the start less the stone trapped in the cut part.
            driver.WaitFor(() => game.SkGame.World.BodyList.Count == 4);

            // The cut is at a fifth of the width, so the cleared share is expected from 0.2 to
            // 0.35.
            Assert.InRange(game.GameProgress, 0.2f, 0.35f);
            Assert.Contains("audio: play cut_sound", driver.Output);
            Assert.Contains("audio: play monster_death", driver.Output);
            Assert.True(game.GameStatus.HasFlag(GameStatus.Started));
            // The level's image shows where the field was cut away, the field's own background
            // where it remains.
            var file = Path.GetTempFileName();
            HeadlessPlatform.Invoke(() => HeadlessScreen.Shot(file));
            using var shot = SKBitmap.Decode(file);
            var field = game.SkGame.GameParameter;
            // Field fractions become pixels of the shot: in world units X plus x times Width,
            // scaled by WorldCoef, and for y also 50 dp times the density from the top; with X 0,
            // Width 100 and WorldCoef 3, x 0.1 gives pixel 30.
            SKColor At(float x, float y) => shot.GetPixel(
                (int) ((field.X + x * field.Width) * ZalvoTec.Core.Utils.CoreUtils.WorldCoef),
                (int) ((field.Y + y * field.Height) * ZalvoTec.Core.Utils.CoreUtils.WorldCoef + 50 * HeadlessScreen.Density));
            // 0.1 lies in the cut fifth and 0.6 in the remaining field, so unequal colours show
            // the image on one side and the background on the other.
            Assert.NotEqual(At(0.1f, 0.3f), At(0.6f, 0.3f));
        }

        [Fact]
        public void WinStoresTheTimeAsksForARatingAndOffersNextLevelShareAndHome()
        {
            // Level 1 has only the stone at the left edge, so the cut kills every enemy and wins;
            // level 2 has one stone in the middle.
            using var driver = new AppDriver(config: Config(new[] { (8f, 65f) }, new[] { (50f, 65f) }));
            driver.OpenGame();
            driver.Begin();

            driver.CutTheLeftFifth();
            // The rating page comes first because the fresh driver sets ShowRate.
            driver.WaitFor(() => driver.Top is FeedbackPage);

            Assert.Contains("audio: play victory_sound", driver.Output);
            Assert.Contains("reason=enemies_killed", driver.Output);
            Assert.True(Settings.Results.TryGetValue(1, out var time));
            driver.Tap("No, thanks");
            driver.WaitFor(() => driver.Top is LevelCompletePage);
            Assert.Contains("\"Level complete\"", driver.Tree);
            // In a regular interpolated string "mm\\:ss" yields the format mm\:ss, which a
            // TimeSpan needs for a literal colon; 65 seconds shows as "01:05".
            Assert.Contains($"\"{time:mm\\:ss}\"", driver.Tree);
            driver.Tap("ic_popup_share.svg");
            Assert.Contains("share: ZalvoTec: I finished level 1 in", driver.Output);

            driver.Tap("ic_popup_next.svg");
            // Waiting for TAP TO BEGIN as well makes sure level 2 has loaded, not only that
            // GamePage is on top.
            driver.WaitFor(() => driver.Top is GamePage && HeadlessScreen.Tree().Contains("TAP TO BEGIN"));
            Assert.Contains("event: level_load source=popup_next_button level=2", driver.Output);
            // Level 2 holds one stone in the middle.
            Assert.Equal(4, driver.Game().SkGame.World.BodyList.Count);
        }

        [Fact]
        public void WinOnTheLastLevelKeepsABetterTimeAndShowsTheNoteInsteadOfNext()
        {
            using var driver = new AppDriver(config: Config(new[] { (8f, 65f) }, new[] { (8f, 65f) }));
            // The stored results change on the main thread, and Results is assigned back to
            // itself, as the driver does after clearing it, so its setter runs with the new
            // entries.
            driver.Do(() =>
            {
                Settings.Results[1] = TimeSpan.FromSeconds(1);
                Settings.Results[2] = TimeSpan.FromSeconds(1);
                Settings.Results = Settings.Results;
            });
            driver.OpenGame();
            driver.Begin();

            driver.CutTheLeftFifth();
            driver.WaitFor(() => driver.Top is LevelCompletePage);

            // The game opens on level 2, the last; the stored second beats the time of this win,
            // so it is kept and shown as 00:01.
            Assert.Equal(TimeSpan.FromSeconds(1), Settings.Results[2]);
            Assert.Contains("\"00:01\"", driver.Tree);
            Assert.Contains("You have completed the last level!", driver.Tree);
            Assert.Contains("\"Congratulations!\"", driver.Tree);
            Assert.DoesNotContain("ic_popup_next.svg", driver.Tree);
        }

        [Fact]
        public void LossOffersRetryAndTheRewardedReplayAndEverySecondEndShowsAnAdvert()
        {
            using var driver = new AppDriver(config: Stones);
            var game = driver.OpenGame();
            driver.Begin();
            // Right to the middle, then down into the stone at 50,65, which ends the level as a
            // loss.
            driver.Move(Direction.Right, 0.5f);
            driver.Move(Direction.Down);
            driver.WaitFor(() => driver.Top is LevelFailedPage);
            Assert.Contains("audio: play defeat_sound", driver.Output);
            // No advert on the first end of a level; the second end, below, shows one.
            Assert.DoesNotContain("ad: interstitial", driver.Output);

            driver.Tap("ic_popup_retry.svg");
            Assert.Equal(GameStatus.Reseted | GameStatus.Looping, game.GameStatus);
            driver.Begin();
            var stoodStill = game.SkGame.Hamster.Position;
            driver.Move(Direction.Right, 0.5f);
            driver.Move(Direction.Down);
            driver.WaitFor(() => driver.Top is LevelFailedPage);
            Assert.Contains("ad: interstitial shown", driver.Output);

            driver.Tap("View advert to replay");
            driver.WaitFor(() => driver.Top is PausePage);
            Assert.Contains("ad: rewarded shown", driver.Output);
            // Precision 1 compares the coordinates rounded to one decimal place: the rewarded
            // replay puts the hamster back where the retried level began.
            Assert.Equal(stoodStill.X, game.SkGame.Hamster.Position.X, 1);
            Assert.Equal(stoodStill.Y, game.SkGame.Hamster.Position.Y, 1);

            driver.Tap("ic_home.svg");
            driver.WaitFor(() => driver.Top is MainPage);
            Assert.Equal(GameStatus.Undefined, game.SkGame.Status);
        }

        [Fact]
        public void PausePopupContinuesRestartsAndBackPausesAndResumes()
        {
            using var driver = new AppDriver(config: Stones);
            var game = driver.OpenGame();
            driver.Begin();

            driver.Tap("ic_pause.svg");
            Assert.IsType<PausePage>(driver.Top);
            Assert.False(game.GameStatus.HasFlag(GameStatus.Started));
            // Back on the pause popup closes it and restarts play; back on the game page, below,
            // opens it.
            driver.Back();
            Assert.IsType<GamePage>(driver.Top);
            Assert.True(game.GameStatus.HasFlag(GameStatus.Started));

            driver.Back();
            Assert.IsType<PausePage>(driver.Top);
            driver.Tap("ic_play.svg");
            Assert.True(game.GameStatus.HasFlag(GameStatus.Started));

            driver.Tap("ic_pause.svg");
            driver.Tap("ic_restart.svg");
            // The restart from the pause popup finishes after the popup closes, hence the wait for
            // the reset state.
            driver.WaitFor(() => driver.Top is GamePage && game.GameStatus == (GameStatus.Reseted | GameStatus.Looping));
            Assert.Contains("event: level_restart source=popup_restart_button level=1", driver.Output);
        }

        [Fact]
        public void RestartHelpAndSoundButtons()
        {
            // The second stone outside the cut keeps the level going, so restart is tested during
            // play with progress above zero.
            using var driver = new AppDriver(config: Config(new[] { (8f, 65f), (90f, 120f) }));
            var game = driver.OpenGame();
            driver.Begin();
            driver.CutTheLeftFifth();
            driver.WaitFor(() => game.GameProgress > 0);

            driver.Tap("ic_restart.svg");
            Assert.Equal(0, game.GameProgress);
            // Restart brings back all five bodies, the killed stone included.
            Assert.Equal(5, game.SkGame.World.BodyList.Count);

            driver.Tap("ic_help.svg");
            Assert.IsType<RulesPage>(driver.Top);
            Assert.False(game.SkGame.Status.HasFlag(GameStatus.Started));
            driver.Back();
            // Back from the rules leaves the pause popup rather than the game, so play resumes
            // only with ic_play.
            Assert.IsType<PausePage>(driver.Top);
            driver.Tap("ic_play.svg");

            // The sound button's image shows in the tree by its SVG path and switches between on
            // and off.
            driver.Tap("ic_sound_on.svg");
            Assert.True(Settings.IsMute);
            Assert.Contains("ic_sound_off.svg", driver.Tree);
            driver.Tap("ic_sound_off.svg");
            Assert.False(Settings.IsMute);
        }

        [Fact]
        public void SleepPausesTheGameAndTheSoundsAndResumeResumesTheSounds()
        {
            using var driver = new AppDriver(config: Stones);
            var game = driver.OpenGame();
            driver.Begin();

            driver.Sleep();
            driver.WaitFor(() => driver.Top is PausePage);
            Assert.False(game.GameStatus.HasFlag(GameStatus.Started));
            Assert.Contains("audio: pause main_theme", driver.Output);

            driver.Resume();
            // Searching only after the last pause line counts a play of the theme written after
            // the resume, not the one at start.
            Assert.Contains("audio: play main_theme", driver.Output.Substring(driver.Output.LastIndexOf("audio: pause main_theme", StringComparison.Ordinal)));
        }
    }
}
