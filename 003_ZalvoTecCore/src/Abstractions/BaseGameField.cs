/*
 * Keeps a rectangular playing field as a static body with two loop fixtures: a fixed border and a
 * playable region that shrinks as paths cut it. Reset rebuilds the region from the border.
 * ClipAsync splits the current region along a path whose ends lie on its edges, keeps the larger
 * piece, and raises Clipped with the share of the original area now gone. Reset and ClipAsync each
 * replace both ClippedFixture and ClippedEdges, so the two describe the same shape.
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
using ZalvoTec.Core.Models;
using ZalvoTec.Core.Utils;
using ZalvoTec.GameCore.EventArgs;
using ChainShape = nkast.Aether.Physics2D.Collision.Shapes.ChainShape;
using Vector2Comparer = ZalvoTec.Core.Utils.Vector2Comparer;

namespace ZalvoTec.Core.Abstractions
{
    public abstract class BaseGameField : BaseGameUnit
    {
        public event EventHandler<FieldCutEventArgs> Clipped;
        public ChainShape Border { get; }

        public Fixture ClippedFixture { get; private set; }
        public Edge[] ClippedEdges { get; private set; }

        protected BaseGameField(float x, float y, float width, float height)
            : base(new SizeF(width, height))
        {
            // Border is the shape of the first fixture, the full rectangle. Afterwards it is only
            // read, as the source for Reset and as the denominator of the cut fraction.
            Border = (ChainShape) CreateLoopShape(new Vertices(new[]
            {
                new Vector2(x, y),
                new Vector2(x + width, y),
                new Vector2(x + width, y + height),
                new Vector2(x, y + height)
            })).Shape;

            // Only the border fixture exists at this point, so only it is set to collide with
            // nothing; the fixture made by Reset sets its own filters.
            SetCollidesWith(Category.None);

            Reset();
        }

        public void Reset()
        {
            // ClippedFixture is null only on the first call, made from the constructor.
            if (ClippedFixture != null) Remove(ClippedFixture);

            ClippedFixture = CreateLoopShape(Border.Vertices);
            ClippedEdges = CoreUtils.GetEdges((ChainShape) ClippedFixture.Shape);
            ClippedFixture.Friction = 0;
            ClippedFixture.CollisionCategories = Categories.Field;
            ClippedFixture.CollidesWith = Category.All;
            ClippedFixture.OnCollision = FieldOnCollision;

            OnReset();
        }

        protected virtual void OnReset()
        {
        }

        public virtual Task ClipAsync(List<Vector2> path)
        {
            // Orients the path so that path[0] lies on the first edge, in edge order, that either
            // end touches. When both ends share that edge, path[0] becomes the end nearer the
            // edge's Begin, and ties keep the order. The caller's list is reversed in place.
            for (var i = 0; i < ClippedEdges.Length; i++)
                if (ClippedEdges[i].ContainsPoint(path[path.Count - 1]))
                {
                    if (ClippedEdges[i].ContainsPoint(path[0]) && !(path[0].DistanceTo(ClippedEdges[i].Begin) > path[path.Count - 1].DistanceTo(ClippedEdges[i].Begin))) break;
                    path.Reverse();
                    break;
                }
                else if (ClippedEdges[i].ContainsPoint(path[0])) break;

            var positiveHalf = new List<Vector2>(path);
            var half1 = new List<Vector2>();
            var half2 = new List<Vector2>();
            var firstEdgeOfPositive = 0;

            // half1 walks the loop from edge 0, taking each Begin up to the edge that holds the
            // path start, then the whole path.
            for (var i = 0; i < ClippedEdges.Length; i++)
            {
                half1.Add(ClippedEdges[i].Begin);
                if (ClippedEdges[i].ContainsPoint(positiveHalf[0]))
                {
                    firstEdgeOfPositive = i;
                    half1.AddRange(positiveHalf);
                    break;
                }
            }

            // half2 takes the End of each edge from the start edge up to the edge holding the path
            // end, then the path backwards. If both ends lie on one edge, half2 is just the
            // reversed path. firstEdgeOfPositive is reused here to hold the end edge.
            for (var firstEdgeOfNegative = firstEdgeOfPositive; firstEdgeOfNegative < ClippedEdges.Length; firstEdgeOfNegative++)
            {
                if (ClippedEdges[firstEdgeOfNegative].ContainsPoint(positiveHalf[positiveHalf.Count - 1]))
                {
                    firstEdgeOfPositive = firstEdgeOfNegative;
                    positiveHalf.Reverse();
                    half2.AddRange(positiveHalf);
                    break;
                }

                half2.Add(ClippedEdges[firstEdgeOfNegative].End);
            }

            // half1 resumes at the end edge and finishes the loop. Example: a square with edges 0
            // to 3 and a path from edge 0 to edge 2 gives half1 = Begin0, path, End2, End3 and
            // half2 = End0, End1, reversed path.
            for (var i = firstEdgeOfPositive; i < ClippedEdges.Length; i++) half1.Add(ClippedEdges[i].End);

            // Distinct drops repeated points, such as a path end that equals an edge vertex.
            var item1 = new Vertices(half1.Distinct(new Vector2Comparer()).ToArray());
            item1.ForceCounterClockWise();
            var item2 = new Vertices(half2.Distinct(new Vector2Comparer()).ToArray());
            item2.ForceCounterClockWise();
            // Both halves are forced to the same winding, so ordering by signed area keeps the
            // larger piece; on equal areas the stable sort keeps half1.
            var newField = new[] {item1, item2}.OrderByDescending(x => x.GetSignedArea()).ToArray().First();

            Remove(ClippedFixture);
            ClippedFixture = CreateLoopShape(newField);
            ClippedFixture.Friction = 0;
            ClippedFixture.CollisionCategories = Categories.Field;
            ClippedFixture.OnCollision = FieldOnCollision;
            ClippedEdges = CoreUtils.GetEdges((ChainShape) ClippedFixture.Shape);
            // Border is never clipped, so the ratio is cumulative. Example: a 10 by 10 border
            // (area 100) with 60 left gives amount 0.6 and an event value of 0.4.
            var amount = ((ChainShape) ClippedFixture.Shape).Vertices.GetSignedArea() / Border.Vertices.GetSignedArea();
            Clipped?.Invoke(this, new FieldCutEventArgs(1f - amount));
            
            return Task.CompletedTask;
        }

        public virtual Task CompleteAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Enables a contact only when the field fixture meets a fixture whose categories all lie
        /// within Categories.Enemies. HasFlag of an empty category is also true. Every other
        /// contact with the region is disabled.
        /// </summary>
        private bool FieldOnCollision(Fixture sender, Fixture other, Contact contact)
        {
            return sender.CollisionCategories == Categories.Field &&
                   Categories.Enemies.HasFlag(other.CollisionCategories);
        }
    }
}
