/*
 * Drives the player's unit, a dynamic circle that moves along one axis at a time over the field's
 * region and traces a chain path while off its edges. Move only records a requested direction.
 * PostStep applies it, snaps the unit back when it leaves the region, and on leaving hands the
 * fixed path points to Field.ClipAsync. Path holds fixed turning points plus at most one ephemeral
 * point for the current position. PathBody carries a chain built from those points. Contacts with
 * that chain or with enemies can raise Collided, and the chain's own handler also calls DieAsync.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using ZalvoTec.Core.Abstractions.Interfaces;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.Models;
using ZalvoTec.Core.Utils;

namespace ZalvoTec.Core.Abstractions
{
    public abstract class BaseHamster
        : BaseDynamicGameUnit, IMortalUnit<Utils.BodyTypeProviders.Dynamic>
    {
        public float AbsVelocity { get; }

        protected readonly BaseGameField Field;
        protected readonly List<(Vector2 point, bool ephemeral)> Path;

        public event EventHandler<IBaseGameUnit> Collided;

        public Body PathBody { get; }

        protected Direction Direction { get; private set; }
        protected Direction DirectionRequest { get; private set; }

        protected BaseHamster(BaseGameField field, SizeF size) : base(size)
        {
            AbsVelocity = 6;

            Field = field;
            Path = new List<(Vector2 point, bool ephemeral)>();

            // Holds the trail chain apart from the unit's circle; its fixture is swapped only by
            // SetPathFixture and ResetPathFixture.
            PathBody = new Body {BodyType = BodyType.Static};

            // The radius is half the width; the second argument is the density.
            CreateCircle(Size.Width * 0.5f, 0.5f);
            SetCollisionCategories(Categories.Hamster);
            SetCollidesWith(Category.All);
            OnCollision += HamsterOnCollision;
        }

        /// <summary>
        /// Clears only the unit's motion and trail; the field is left as it is.
        /// </summary>
        public void Reset()
        {
            ResetPathFixture();
            LinearVelocity = Vector2.Zero;
            DirectionRequest = Direction = Direction.Stop;

            lock (Path)
            {
                Path.Clear();
            }
        }

        public virtual Task DieAsync()
        {
            Die?.Invoke(this, System.EventArgs.Empty);
            return Task.CompletedTask;
        }

        public event EventHandler Die;

        public override async void PostStep()
        {
            base.PostStep();

            // Both flags are taken before any snap this step. onField means the position is inside
            // the region polygon, and onEdge means some region edge contains it.
            var onField = CoreUtils.PointInPoly((ChainShape) Field.ClippedFixture.Shape, Position);
            var possibleEdges = Field.ClippedEdges.Where(e => e.ContainsPoint(Position)).ToArray();
            var onEdge = possibleEdges.FirstOrDefault() != default(Edge);

            if (Direction != Direction.Stop)
            {
                // Nearest point on a region edge along the axis of travel, or the origin if no
                // edge spans the position.
                var correction = FindCorrection();

                lock (Path)
                {
                    // The unit is snapped and stopped when it has left the region. It is also
                    // stopped when it is off every edge with no fixed path point and the snap
                    // point lies on more than one edge.
                    if (!onField
                        || !onEdge && (Path.All(x => x.ephemeral)
                                       && Field.ClippedEdges.Count(e => e.ContainsPoint(correction)) > 1))
                    {
                        SetTransform(correction, 0f);
                        LinearVelocity = Vector2.Zero;
                        DirectionRequest = Direction = Direction.Stop;
                    }
                }
            }

            if (!onField)
            {
                // Leaving the region ends a trail. When moving, the snap above has already put
                // Position on an edge, so the fixed points plus this last position form a path
                // with both ends on edges, as ClipAsync needs.
                List<Vector2> unusedRegion = null;

                lock (Path)
                {
                    // A trail of only ephemeral points, or one whose only fixed point is the
                    // current position, cuts nothing.
                    if (Path.Any(x => !x.ephemeral && x.point != Position))
                    {
                        unusedRegion = Path
                            .Where(x => !x.ephemeral && x.point != Position)
                            .Select(x => x.point)
                            .ToList();

                        unusedRegion.Add(Position);
                    }

                    Path.Clear();
                }

                ResetPathFixture();

                if (unusedRegion != null) await Field.ClipAsync(unusedRegion);
                return;
            }


            // A pending request is settled within one step; the code after this block only extends
            // the trail.
            if (Direction != DirectionRequest)
            {
                switch (DirectionRequest)
                {
                    case Direction.Left:
                        // A reversal back over the trail while off the edges is refused by
                        // restoring the request to the current direction.
                        if (!onEdge && Direction == Direction.Right)
                        {
                            DirectionRequest = Direction;
                            return;
                        }

                        // Moving left needs some region edge that spans this Y and begins to the
                        // left; without one the unit stops. The other three cases mirror this.
                        if (!Field.ClippedEdges.Any(e => e.ContainsYPoint(Position) && e.Begin.X < Position.X))
                        {
                            LinearVelocity = Vector2.Zero;
                            DirectionRequest = Direction = Direction.Stop;
                            return;
                        }

                        LinearVelocity = new Vector2(-AbsVelocity, 0);
                        break;
                    case Direction.Right:
                        if (!onEdge && Direction == Direction.Left)
                        {
                            DirectionRequest = Direction;
                            return;
                        }

                        if (!Field.ClippedEdges.Any(e => e.ContainsYPoint(Position) && e.Begin.X > Position.X))
                        {
                            LinearVelocity = Vector2.Zero;
                            DirectionRequest = Direction = Direction.Stop;
                            return;
                        }

                        LinearVelocity = new Vector2(AbsVelocity, 0);
                        break;
                    case Direction.Up:
                        if (!onEdge && Direction == Direction.Down)
                        {
                            DirectionRequest = Direction;
                            return;
                        }

                        if (!Field.ClippedEdges.Any(e => e.ContainsXPoint(Position) && e.Begin.Y < Position.Y))
                        {
                            LinearVelocity = Vector2.Zero;
                            DirectionRequest = Direction = Direction.Stop;
                            return;
                        }

                        LinearVelocity = new Vector2(0, -AbsVelocity);
                        break;
                    case Direction.Down:
                        if (!onEdge && Direction == Direction.Up)
                        {
                            DirectionRequest = Direction;
                            return;
                        }

                        if (!Field.ClippedEdges.Any(e => e.ContainsXPoint(Position) && e.Begin.Y > Position.Y))
                        {
                            LinearVelocity = Vector2.Zero;
                            DirectionRequest = Direction = Direction.Stop;
                            return;
                        }

                        LinearVelocity = new Vector2(0, AbsVelocity);
                        break;
                }

                // A turning point is fixed unless the unit slides along an edge. It is recorded
                // when no edge holds the unit, or when the new direction does not run along any
                // edge holding it. Example: at x=4 on a horizontal edge from x=0 to x=10, Left
                // gives false for that edge because 4 is not at most 0, so no point is recorded.
                if (possibleEdges.Length == 0 || possibleEdges.All(e =>
                    {
                        switch (DirectionRequest)
                        {
                            case Direction.Left:
                                return !e.IsHorizontal() || Position.X <= Math.Min(e.Begin.X, e.End.X);
                            case Direction.Right:
                                return !e.IsHorizontal() || Position.X >= Math.Max(e.Begin.X, e.End.X);
                            case Direction.Up:
                                return !e.IsVertical() || Position.Y <= Math.Min(e.Begin.Y, e.End.Y);
                            case Direction.Down:
                                return !e.IsVertical() || Position.Y >= Math.Max(e.Begin.Y, e.End.Y);
                            default:
                                return false;
                        }
                    }))
                    SetPathFixture();

                Direction = DirectionRequest;
                return;
            }

            // During steady travel off the edges, the ephemeral point is refreshed so that the
            // chain's last segment follows the unit.
            if (!onEdge) SetPathFixture(true);
        }

        /// <summary>
        /// Only records the request; PostStep decides whether it is taken.
        /// </summary>
        public void Move(Direction direction)
        {
            DirectionRequest = direction;
        }

        private Vector2 FindCorrection()
        {
            switch (Direction)
            {
                case Direction.Left:
                case Direction.Right:
                    // Each candidate keeps the current Y and takes the edge's Begin.X; the nearest
                    // one wins, and ties keep edge order.
                    return Field.ClippedEdges
                        .Where(e => e.ContainsYPoint(Position))
                        .OrderBy(e => Position.DistanceTo(new Vector2(e.Begin.X, Position.Y)))
                        .Select(e => new Vector2(e.Begin.X, Position.Y))
                        .FirstOrDefault();
                case Direction.Up:
                case Direction.Down:
                    return Field.ClippedEdges
                        .Where(e => e.ContainsXPoint(Position))
                        .OrderBy(e => Position.DistanceTo(new Vector2(Position.X, e.Begin.Y)))
                        .Select(e => new Vector2(Position.X, e.Begin.Y))
                        .FirstOrDefault();
                default:
                    return Position;
            }
        }

        private void SetPathFixture(bool ephemeral = false)
        {
            lock (Path)
            {
                // Dropping the old ephemeral point keeps at most one, and it is always the last.
                Path.RemoveAll(x => x.ephemeral);
                Path.Add((Position, ephemeral));
                ResetPathFixture();

                // With a single point no chain is built.
                if (Path.Count <= 1) return;

                Fixture NewFixture() => PathBody.CreateChainShape(
                    new Vertices(Path.Select(p => p.point)));
                void FillFixture(Fixture fixture)
                {
                    fixture.CollisionCategories = Categories.Hamster;
                    fixture.CollidesWith = Category.All;
                    // The contact is always disabled, and the handler only reacts. A touch by
                    // anything outside the Hamster category while the unit is off every edge calls
                    // DieAsync, then raises Collided once it completes.
                    fixture.OnCollision = (sender, other, contact) =>
                    {
                        if (other.CollisionCategories == Categories.Hamster
                            || Field.ClippedEdges.Any(x => x.ContainsPoint(Position))) return false;
                        DieAsync().ContinueWith(task => { Collided?.Invoke(this, other.Body as IBaseGameUnit); });
                        return false;
                    };
                }

                FillFixture(NewFixture());
            }
        }

        private void ResetPathFixture()
        {
            // SetPathFixture calls this inside lock(Path), so the lock order is Path, then
            // PathBody. Only the first fixture is removed, since SetPathFixture clears the old one
            // before adding another. Its handler is detached first.
            lock (PathBody)
            {
                var fixture = PathBody.FixtureList.FirstOrDefault();
                if (fixture == null) return;
                fixture.OnCollision = null;
                PathBody.Remove(fixture);
            }
        }

        private bool HamsterOnCollision(Fixture sender, Fixture other, Contact contact)
        {
            // Collided is raised directly when the unit is off every edge and meets a fixture in
            // the enemy categories. Otherwise only the trail counts, and a contact on its last
            // segment, the one ending at the newest point, is ignored. The contact itself is
            // always disabled.
            if (!Field.ClippedEdges.All(x => !x.ContainsPoint(Position))
                || !Categories.Enemies.HasFlag(other.CollisionCategories))
            {
                if (other.Body != PathBody) return false;

                var shape = other.Shape as ChainShape;
                if (shape == null) return false;

                var shared = CoreUtils.GetEdges(shape).Last();
                if (shared.ContainsPoint(contact.Manifold.LocalPoint)) return false;
            }

            Collided?.Invoke(this, other.Body as IBaseGameUnit);

            return false;
        }
    }
}
