/*
 * Builds the pieces the core tests share: an SkGame from one-colour SVG circles, a small field in
 * engine units, and levels made only of stones, each with its own position and velocity. The tests
 * use CreateGame first, then ResetAsync with Parameters, then LoadLevelAsync with a Level.
 * WaitUntil and Within add deadlines, so a stuck game loop fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using nkast.Aether.Physics2D.Common;
using SkiaSharp;
using ZalvoTec.Core;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.Skia;
using ZalvoTec.Core.Skia.Models;
using ZalvoTec.Core.Skia.Models.Enums;

namespace ZalvoTec.Tests.Core
{
    /// <summary>
    /// Builds an SkGame the way GameViewModel does, with plain SVG art and a small field.
    /// </summary>
    internal static class GameFixtures
    {
        /// <summary>
        /// A 16 x 16 circle filled with one colour, enough to give a sprite visible pixels.
        /// </summary>
        public static string Svg(string colour) =>
            $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\"><circle cx=\"8\" cy=\"8\" r=\"8\" fill=\"{colour}\"/></svg>";

        /// <summary>
        /// Density 1 fixes the scale at 32 screen units an engine unit, which the pixel checks in
        /// the tests rely on.
        /// </summary>
        public static SkGame CreateGame()
        {
            // 32 screen units an engine unit; the app sets the display's density.
            ZalvoTec.Core.Utils.CoreUtils.Density = 1;
            // One enemy type, "stone", with a sprite for moving and one for dying.
            var enemies = new Dictionary<string, SkEnemyConfig>
            {
                ["stone"] = new SkEnemyConfig
                {
                    Sprite = new Dictionary<EnemyState, string[]>
                    {
                        [EnemyState.Move] = new[] { Svg("gray") },
                        [EnemyState.Die] = new[] { Svg("black") }
                    }
                }
            };
            // The hamster has one orange sprite for every direction, Stop included.
            var hamster = new Dictionary<Direction, IEnumerable<string>>
            {
                [Direction.Stop] = new[] { Svg("orange") },
                [Direction.Left] = new[] { Svg("orange") },
                [Direction.Right] = new[] { Svg("orange") },
                [Direction.Up] = new[] { Svg("orange") },
                [Direction.Down] = new[] { Svg("orange") }
            };
            // A 10 x 10 green field background; drawing tests look for green inside the field.
            var field = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"10\" height=\"10\"><rect width=\"10\" height=\"10\" fill=\"green\"/></svg>";
            return new SkGame(enemies, field, hamster);
        }

        /// <summary>
        /// A field 8 x 6 engine units at (1, 1); the hamster starts at its top-left corner.
        /// </summary>
        public static GameParameters Parameters => new GameParameters
        {
            X = 1, Y = 1, Width = 8, Height = 6, UnitSize = new System.Drawing.SizeF(0.5f, 0.5f)
        };

        /// <summary>
        /// Each tuple gives a stone's position and velocity in engine units; an empty call gives a
        /// level with no enemies.
        /// </summary>
        public static SkLevel<IEnumerable<SkEnemyConfig>> Level(params (float x, float y, float vx, float vy)[] enemies) =>
            new SkLevel<IEnumerable<SkEnemyConfig>>
            {
                Number = 1,
                Background = Png(),
                Enemies = enemies.Select(e => new SkEnemyConfig
                {
                    Type = "stone", Position = new Vector2(e.x, e.y), Velocity = new Vector2(e.vx, e.vy)
                }).ToArray()
            };

        /// <summary>
        /// A 4 x 4 blue PNG, base64-encoded, as the level background.
        /// </summary>
        private static string Png()
        {
            using var bitmap = new SKBitmap(4, 4);
            bitmap.Erase(SKColors.Blue);
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            return Convert.ToBase64String(data.ToArray());
        }

        /// <summary>
        /// Polls every 5 ms and throws TimeoutException once the deadline passes; a condition
        /// already true returns without sleeping.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException();
                Thread.Sleep(5);
            }
        }

        public static async Task<T> Within<T>(Task<T> task, int seconds = 10)
        {
            // Races the task with a delay; if time runs out the task keeps running unobserved.
            // Otherwise awaiting it again returns its result or rethrows its exception.
            if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))) != task)
                throw new TimeoutException();
            return await task;
        }
    }
}
