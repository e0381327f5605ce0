/*
 * Extension helpers that convert between engine and screen units and do polygon geometry on chain
 * shapes.
 */
using System;
using System.Linq;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using ZalvoTec.Core.Models;

namespace ZalvoTec.Core.Utils
{
    public static class CoreUtils
    {
        public static float Density { get; set; } = 1.0f;
        /// <summary>
        /// Screen units per engine unit; with Density 1, 64 screen units become 2 engine units.
        /// </summary>
        public static float WorldCoef => 32.0f * Density;

        public static float ToEngineUnits(this float dimen)
        {
            return dimen / WorldCoef;
        }

        public static float ToScreenUnits(this float dimen)
        {
            return dimen * WorldCoef;
        }

        public static Vector2 ToScreenUnits(this Vector2 dimen)
        {
            return dimen * WorldCoef;
        }

        public static Edge[] GetEdges(this ChainShape chainShape)
        {
            return GetEdges(chainShape.Vertices);
        }

        public static Edge[] GetEdges(this Vertices vertices)
        {
            // Pairs each vertex with the next one, so n vertices give n - 1 edges and no closing
            // edge from the last vertex back to the first.
            return
                vertices.Zip(vertices.Skip(1), (begin, end) => new Edge(begin, end)).ToArray();
        }

        public static float DistanceTo(this Vector2 p1, Vector2 p2)
        {
            var dxs = p2.X - p1.X;
            var dys = p2.Y - p1.Y;
            return (float) Math.Sqrt(dxs * dxs + dys * dys);
        }

        public static bool PointInPoly(this ChainShape shape, Vector2 p)
        {
            // first check if p is on an edge
            if (shape.GetEdges().Any(x => x.ContainsPoint(p)))
                return true;

            // Even-odd ray test: j trails i and starts at the last vertex, so the closing edge is
            // tested too. Each edge that a rightward ray from p crosses flips the result. The
            // division only runs when the edge straddles p.Y, so the divisor is never zero.
            var result = false;
            var j = shape.Vertices.Count - 1;
            for (var i = 0; i < shape.Vertices.Count; i++)
            {
                Vector2 p1 = shape.Vertices[i];
                Vector2 p2 = shape.Vertices[j];
                if ((p1.Y > p.Y) != (p2.Y > p.Y)
                    && p.X < (p2.X - p1.X) * (p.Y - p1.Y) / (p2.Y - p1.Y) + p1.X)
                    result = !result;
                j = i;
            }

            return result;
        }
    }
}
