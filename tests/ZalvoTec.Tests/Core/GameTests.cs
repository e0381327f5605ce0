using System;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xunit;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.Skia;
using ZalvoTec.Core.Skia.Abstractions.Interfaces;
using ZalvoTec.Core.Skia.Models.Enums;
using ZalvoTec.Core.Skia.Units;
using ZalvoTec.Core.Utils;
using ZalvoTec.GameCore.EventArgs;
using static ZalvoTec.Tests.Core.GameFixtures;

namespace ZalvoTec.Tests.Core
{
    public class GameTests
    {
        [Fact]
        public async Task ClosingTrailCutsTheSmallerPartAndKillsTheEnemyInIt()
        {
            using var game = CreateGame();
            await game.ResetAsync(Parameters);
            // A still enemy in the left strip that will be cut away, a moving one in the rest.
            await game.LoadLevelAsync(Level((2, 4, 0, 0), (7.5f, 4, 0, 2)));
            var cut = new TaskCompletionSource<FieldCutEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            game.Field.Clipped += (s, e) => cut.TrySetResult(e);
            var died = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            game.EnemyDied += (s, e) => died.TrySetResult(true);

            game.Run();
            game.Start();
            game.Hamster.Move(Direction.Right);
            WaitUntil(() => game.Hamster.Position.X >= 3);
            game.Hamster.Move(Direction.Down);

            var amount = (await Within(cut.Task)).CutRegionAmount;
            // The strip left of x = 3 or a little more is a quarter of the 8 x 6 field.
            Assert.InRange(amount, 0.25f, 0.3f);
            Assert.True(await Within(died.Task));
            WaitUntil(() => game.World.BodyList.Count == 4);
            Assert.True(game.Status.HasFlag(GameStatus.Started));
        }

        [Fact]
        public async Task OnlyAnEnemyRemovedDuringPlayCountsTowardsTheWin()
        {
            using var game = CreateGame();
            await game.ResetAsync(Parameters);
            await game.LoadLevelAsync(Level((6, 4, 0, 0)));
            // Without Run no step timer runs, so the world can be changed here while started.
            game.Start();

            game.World.Remove(game.Hamster.PathBody);

            Assert.Equal(GameStatus.Started | GameStatus.Looping, game.Status);
        }

        [Fact]
        public async Task EnemyOnTheWayAcrossTheFieldEndsTheLevelAsLost()
        {
            using var game = CreateGame();
            await game.ResetAsync(Parameters);
            await game.LoadLevelAsync(Level((3, 4.5f, 0, 0)));
            var lost = new TaskCompletionSource<GameStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            game.StatusChanged += (s, e) => { if (e.Status.HasFlag(GameStatus.Lost)) lost.TrySetResult(e.Status); };

            game.Run();
            game.Start();
            game.Hamster.Move(Direction.Right);
            WaitUntil(() => game.Hamster.Position.X >= 3);
            game.Hamster.Move(Direction.Down);

            var status = await Within(lost.Task);
            Assert.Equal(GameStatus.Paused | GameStatus.Looping | GameStatus.Lost, status);
        }

        [Fact]
        public async Task DrawPaintsFieldTrailHamsterAndEnemies()
        {
            using var game = CreateGame();
            await game.ResetAsync(Parameters);
            await game.LoadLevelAsync(Level((6, 4, 0, 0)));
            game.Run();
            game.Start();
            game.Hamster.Move(Direction.Down);
            WaitUntil(() => game.Hamster.Position.Y >= 3);

            using var bitmap = Picture(game);
            // 32 screen units an engine unit: the field's background inside, the stone at (6, 4).
            Assert.Equal(SKColors.Green, bitmap.GetPixel(4 * 32, 5 * 32));
            Assert.NotEqual(SKColors.Green, bitmap.GetPixel(6 * 32, 4 * 32));
            Assert.NotEqual(SKColors.Transparent, bitmap.GetPixel(6 * 32, 4 * 32));
            // The hamster left the corner going down the left edge: its sprite is drawn there.
            Assert.NotEqual(SKColors.Transparent, bitmap.GetPixel(32, (int) (game.Hamster.Position.Y * 32)));

            // Each body is drawn once a frame, as when they are drawn one by one.
            Assert.Equal(Overdraw(c => { foreach (var body in game.World.BodyList.OfType<ISkiaDrawable>()) body.Draw(c); }),
                Overdraw(game.Draw));
            // The sprites' pictures are loaded once: every reading gives the same ones.
            var stone = game.World.BodyList.OfType<SkEnemy<BodyTypeProviders.Static>>().Single().Sprite;
            Assert.Same(stone[EnemyState.Move].First(), stone[EnemyState.Move].First());
            Assert.Same(game.Hamster.Sprite[Direction.Down].First(), game.Hamster.Sprite[Direction.Down].First());
        }

        /// <summary>What the game draws on a 320 x 256 canvas.</summary>
        private static SKBitmap Picture(SkGame game)
        {
            using var surface = SKSurface.Create(new SKImageInfo(320, 256));
            surface.Canvas.Clear();
            game.Draw(surface.Canvas);
            using var pixels = surface.Snapshot();
            return SKBitmap.FromImage(pixels);
        }

        /// <summary>How many times each pixel of a 320 x 256 canvas is drawn on.</summary>
        private static byte[] Overdraw(Action<SKCanvas> draw)
        {
            using var counts = new SKBitmap(new SKImageInfo(320, 256, SKColorType.Alpha8));
            using (var canvas = new SKCanvas(counts))
            using (var overdraw = new SKOverdrawCanvas(canvas))
                draw(overdraw);
            return counts.Bytes;
        }

        [Fact]
        public async Task ATrailOfAThousandTurnsIsDrawn()
        {
            using var game = CreateGame();
            await game.ResetAsync(Parameters);
            await game.LoadLevelAsync(Level());
            // Without Run no step timer runs: the world is stepped here, a turn after each step,
            // down and right in turn from the top-left corner.
            for (var turn = 0; turn < 1002; turn++)
            {
                game.Hamster.Move(turn % 2 == 0 ? Direction.Down : Direction.Right);
                game.World.Step(TimeSpan.FromMilliseconds(1.5));
                game.Hamster.PostStep();
            }

            using var bitmap = Picture(game);
            // The staircase runs from (1, 1) to about (5.5, 5.5), 32 screen units an engine unit.
            Assert.True(game.Hamster.Position.X > 5);
            Assert.NotEqual(SKColors.Green, bitmap.GetPixel(4 * 32, 4 * 32));
        }
    }
}
