using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using nkast.Aether.Physics2D.Common;
using Xamarin.Forms.Headless;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.Skia.Models;
using ZalvoTec.Helpers;
using ZalvoTec.Pages;
using ZalvoTec.Services;
using ZalvoTec.ViewModels;

namespace ZalvoTec.Tests.App
{
    /// <summary>
    /// Plays a level of a test configuration from MainPage's play button, as a user would.
    /// </summary>
    internal static class GameSession
    {
        /// <summary>
        /// The shipped configuration with other levels: each a list of still stones at positions
        /// in field units (the field is 100 x 130).
        /// </summary>
        public static string Config(params (float x, float y)[][] levels)
        {
            var config = GameConfiguratorService.Parse(ResourceHelper.ReadEmbeddedContent("ZalvoTec.Resources.Config.config.json"));
            config.Version = 1000;
            config.Levels = levels.Select((stones, i) => new SkLevel<System.Collections.Generic.IEnumerable<SkEnemyConfig>>
            {
                Number = i + 1,
                Background = config.Levels[0].Background,
                Enemies = stones.Select(s => new SkEnemyConfig { Type = "stone", Position = new Vector2(s.x, s.y) }).ToArray()
            }).ToList();
            return JsonConvert.SerializeObject(config);
        }

        public static GameViewModel Game(this AppDriver driver) =>
            (GameViewModel) HeadlessPlatform.Run(() => HeadlessScreen.Layers[0].BindingContext);

        /// <summary>MainPage's play button, then the field is sized and the level loaded.</summary>
        public static GameViewModel OpenGame(this AppDriver driver)
        {
            driver.Tap("ic_play.svg");
            driver.WaitFor(() => HeadlessScreen.Layers[0] is GamePage && HeadlessScreen.Tree().Contains("TAP TO BEGIN"));
            return driver.Game();
        }

        /// <summary>A tap on the field starts play.</summary>
        public static void Begin(this AppDriver driver)
        {
            driver.Tap("SKGLView");
            driver.WaitFor(() => driver.Game().GameStatus.HasFlag(GameStatus.Started));
        }

        /// <summary>
        /// From the top-left corner: right a fifth of the width, then down across the field, which
        /// cuts away the strip on the left (a stone at x 8 is trapped in it).
        /// </summary>
        public static void CutTheLeftFifth(this AppDriver driver)
        {
            driver.Move(Direction.Right, 0.2f);
            driver.Move(Direction.Down);
        }

        /// <summary>
        /// Swipes and waits until the hamster has passed the given share of the field's width or
        /// height (0 at the left or top edge), or has stopped.
        /// </summary>
        public static void Move(this AppDriver driver, Direction direction, float share = float.NaN)
        {
            var game = driver.Game().SkGame;
            var (dx, dy) = direction switch
            {
                Direction.Left => (-100, 0), Direction.Right => (100, 0), Direction.Up => (0, -100), _ => (0, 100)
            };
            HeadlessPlatform.Run(() => HeadlessScreen.Swipe(dx, dy));
            var field = game.GameParameter;
            bool Passed()
            {
                var p = game.Hamster.Position;
                return direction switch
                {
                    Direction.Left => p.X <= field.X + share * field.Width,
                    Direction.Right => p.X >= field.X + share * field.Width,
                    Direction.Up => p.Y <= field.Y + share * field.Height,
                    _ => p.Y >= field.Y + share * field.Height
                };
            }

            var end = DateTime.Now.AddSeconds(10);
            Thread.Sleep(100);
            while (!(float.IsNaN(share) ? game.Hamster.LinearVelocity == Vector2.Zero : Passed()))
            {
                if (DateTime.Now > end || !game.Status.HasFlag(GameStatus.Started))
                    return;
                Thread.Sleep(2);
            }
        }
    }
}
