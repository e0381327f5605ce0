/*
 * Checks the geometry and state rules under play: which points an edge or a closed chain holds,
 * how a field keeps the larger part when a path cuts it, the order of game statuses, and when a
 * lost game can be restored. Geometry is tested on plain values and a single SkGameField in its
 * own World. Game tests build on GameFixtures and use WaitUntil so a stuck loop fails instead of
 * hanging.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Dynamics;
using Xunit;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.Models;
using ZalvoTec.Core.Skia.Units;
using ZalvoTec.Core.Utils;
using ZalvoTec.GameCore.EventArgs;
using static ZalvoTec.Tests.Core.GameFixtures;

namespace ZalvoTec.Tests.Core
{
    public class RulesTests
    {
        [Fact]
        public void EdgeContainsOnlyPointsBetweenItsEnds()
        {
            // A horizontal edge from (0, 0) to (4, 0): both ends count, points past them do not,
            // and 0.1 off the line is outside.
            var edge = new Edge(new Vector2(0, 0), new Vector2(4, 0));
            Assert.True(edge.ContainsPoint(new Vector2(0, 0)));
            Assert.True(edge.ContainsPoint(new Vector2(2.5f, 0)));
            Assert.True(edge.ContainsPoint(new Vector2(4, 0)));
            Assert.False(edge.ContainsPoint(new Vector2(-1, 0)));
            Assert.False(edge.ContainsPoint(new Vector2(5, 0)));
            Assert.False(edge.ContainsPoint(new Vector2(2, 0.1f)));
            // Axis checks look at one coordinate of a horizontal or vertical edge only.
            Assert.True(edge.ContainsXPoint(new Vector2(3, 7)));
            Assert.False(edge.ContainsYPoint(new Vector2(3, 0)));
            // A vertical edge given from y 5 down to y 1 still holds y 2; its x of 9 is not
            // checked.
            Assert.True(new Edge(new Vector2(1, 5), new Vector2(1, 1)).ContainsYPoint(new Vector2(9, 2)));
        }

        [Fact]
        public void PointInPolyCountsEdgesAsInsideAndHandlesConcaveShapes()
        {
            // An L shape: the notch at the top right is outside.
            var shape = new ChainShape(new Vertices(new[]
            {
                new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(4, 2),
                new Vector2(4, 4), new Vector2(0, 4)
            }), true);
            // (3, 2) lies on the notch's edge and counts as inside; (3, 1) is in the notch,
            // outside.
            Assert.True(shape.PointInPoly(new Vector2(1, 1)));
            Assert.True(shape.PointInPoly(new Vector2(3, 3)));
            Assert.True(shape.PointInPoly(new Vector2(3, 2)));
            Assert.False(shape.PointInPoly(new Vector2(3, 1)));
            Assert.False(shape.PointInPoly(new Vector2(5, 3)));
            // Six vertices give six edges, because the closed chain adds the edge back to the
            // start.
            Assert.Equal(6, shape.GetEdges().Length);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ClipKeepsTheLargerPartWhicheverWayThePathRuns(bool reversed)
        {
            // An 8 x 6 field at the origin, area 48.
            using var field = new SkGameField(0, 0, 8, 6);
            new World().Add(field);
            var cuts = new List<float>();
            field.Clipped += (s, e) => cuts.Add(e.CutRegionAmount);
            // From the top edge down to y 3, then right to the right edge.
            var path = new List<Vector2> { new Vector2(2, 0), new Vector2(2, 3), new Vector2(8, 3) };
            // Reversing the path gives the same cut, so the side that is kept does not depend on
            // the path's direction.
            if (reversed) path.Reverse();

            await field.ClipAsync(path);

            // The path splits off the 6 x 3 block at the top right (18 of 48); the L of 30 stays.
            Assert.Equal(new[] { 18f / 48 }, cuts, new RoundedComparer());
            // A point in the cut block is outside now; points in both arms of the L are inside.
            Assert.False(((ChainShape) field.ClippedFixture.Shape).PointInPoly(new Vector2(5, 1)));
            Assert.True(((ChainShape) field.ClippedFixture.Shape).PointInPoly(new Vector2(1, 1)));
            Assert.True(((ChainShape) field.ClippedFixture.Shape).PointInPoly(new Vector2(5, 5)));
            // The L has six corners, so six edges.
            Assert.Equal(6, field.ClippedEdges.Length);

            field.Reset();
            // Reset brings back the whole rectangle, cut block included.
            Assert.True(((ChainShape) field.ClippedFixture.Shape).PointInPoly(new Vector2(5, 1)));
        }

        /// <summary>
        /// Floats count as equal within 1e-3; every hash is 0, so Equals alone decides.
        /// </summary>
        private class RoundedComparer : IEqualityComparer<float>
        {
            public bool Equals(float x, float y) => System.Math.Abs(x - y) < 1e-3;
            public int GetHashCode(float obj) => 0;
        }

        [Fact]
        public async Task StatusFollowsRunStartPauseResetAndStop()
        {
            using var game = CreateGame();
            var seen = new List<GameStatus>();
            game.StatusChanged += (s, e) => seen.Add(e.Status);

            // Start and Pause do nothing before Run.
            game.Start();
            game.Pause();
            game.Run();
            await game.ResetAsync(Parameters);
            game.Start();
            game.Pause();
            // The repeated Pause adds no entry to the list.
            game.Pause();
            // Stop leaves Undefined.
            game.Stop();

            Assert.Equal(new[]
            {
                GameStatus.Looping,
                GameStatus.Paused | GameStatus.Looping,
                GameStatus.Reseted | GameStatus.Looping,
                GameStatus.Started | GameStatus.Looping,
                GameStatus.Paused | GameStatus.Looping,
                GameStatus.Undefined
            }, seen);
        }

        [Fact]
        public async Task RestoreAfterLossPutsTheHamsterWhereItLastStoodStill()
        {
            using var game = CreateGame();
            await game.ResetAsync(Parameters);
            await game.LoadLevelAsync(Level((3, 4.5f, 0, 0)));
            game.Run();
            game.Start();
            // Nothing is restored while the game runs.
            await game.ResetLastClipAsync();
            // The call during play used nothing up, so a restore is still possible.
            Assert.True(game.CanRestore);
            // Lets the running loop step before the hamster moves.
            System.Threading.Thread.Sleep(100);
            game.Hamster.Move(Direction.Right);
            WaitUntil(() => game.Hamster.Position.X >= 3);
            game.Hamster.Move(Direction.Down);
            // The still stone at (3, 4.5) sits on the way down from x 3, so the trail run ends in
            // a loss.
            WaitUntil(() => game.Status.HasFlag(GameStatus.Lost));
            // The loss is raised inside a world step; the step ends before anyone restores.
            System.Threading.Thread.Sleep(100);
            Assert.True(game.CanRestore);

            await game.ResetLastClipAsync();

            // The hamster is back at (1, 1), the corner where it last stood still.
            Assert.Equal(new Vector2(1, 1), game.Hamster.Position);
            // A restore can be used only once.
            Assert.False(game.CanRestore);
        }
    }
}
