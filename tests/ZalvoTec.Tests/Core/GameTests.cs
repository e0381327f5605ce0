using System.Threading.Tasks;
using SkiaSharp;
using Xunit;
using ZalvoTec.Core.Enums;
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

            using var surface = SKSurface.Create(new SKImageInfo(320, 256));
            surface.Canvas.Clear();
            game.Draw(surface.Canvas);
            using var pixels = surface.Snapshot();
            using var bitmap = SKBitmap.FromImage(pixels);
            // 32 screen units an engine unit: the field's background inside, the stone at (6, 4).
            Assert.Equal(SKColors.Green, bitmap.GetPixel(4 * 32, 5 * 32));
            Assert.NotEqual(SKColors.Green, bitmap.GetPixel(6 * 32, 4 * 32));
            Assert.NotEqual(SKColors.Transparent, bitmap.GetPixel(6 * 32, 4 * 32));
            // The hamster left the corner going down the left edge: its sprite is drawn there.
            Assert.NotEqual(SKColors.Transparent, bitmap.GetPixel(32, (int) (game.Hamster.Position.Y * 32)));
        }
    }
}
