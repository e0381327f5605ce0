/*
 * Represents a directed segment between two Vector2 points, with equality and point-on-edge tests.
 * Begin and End order matters, so an edge and its reverse are unequal. The axis tests decide
 * horizontal or vertical with a fixed 1e-5 tolerance, while ContainsPoint checks general
 * collinearity.
 */
using System;
using nkast.Aether.Physics2D.Common;

namespace ZalvoTec.Core.Models
{
    public struct Edge
    {
        public Vector2 Begin { get; }

        public Vector2 End { get; }

        public Edge(Vector2 begin, Vector2 end)
        {
            Begin = begin;
            End = end;
        }

        public static bool operator ==(Edge e1, Edge e2)
        {
            return e1.Begin == e2.Begin && e1.End == e2.End;
        }

        public static bool operator !=(Edge e1, Edge e2)
        {
            return !(e1 == e2);
        }

        public bool Equals(Edge other)
        {
            return Begin.Equals(other.Begin) && End.Equals(other.End);
        }

        public override bool Equals(object obj)
        {
            return obj is Edge edge && Equals(edge);
        }

        public override int GetHashCode()
        {
            unchecked {
                return (Begin.GetHashCode() * 397) ^ End.GetHashCode();
            }
        }

        public bool ContainsXPoint(Vector2 p)
        {
            var max = Math.Max(Begin.X, End.X);
            var min = Math.Min(Begin.X, End.X);

            // Only p.X is compared, so a point at any height counts when its X lies within a
            // horizontal edge's span.
            return IsHorizontal() && min <= p.X && p.X <= max;
        }

        public bool ContainsYPoint(Vector2 p)
        {
            var max = Math.Max(Begin.Y, End.Y);
            var min = Math.Min(Begin.Y, End.Y);

            return IsVertical() && min <= p.Y && p.Y <= max;
        }

        public bool IsHorizontal()
        {
            return Math.Abs(End.Y - Begin.Y) < 1e-5f;
        }

        public bool IsVertical()
        {
            return Math.Abs(End.X - Begin.X) < 1e-5f;
        }

        public bool ContainsPoint(Vector2 p)
        {
            // (x2 - x1, y2 - y1)
            Vector2 diff2 = End - Begin;
            // (x - x1, y - y1)
            Vector2 diff = p - Begin;

            var cross = diff2.X * diff.Y - diff.X * diff2.Y;
            // Rejects a point lying opposite End from Begin on either axis; the length test then
            // bounds the far side. Example: Begin (0,0), End (4,0), p (5,0) passes here but fails
            // below because 4 < 5.
            if (diff2.X * diff.X < 0 || diff2.Y * diff.Y < 0)
                return false;

            if (diff2.Length() < diff.Length())
                return false;

            return p == Begin || p == End || Math.Abs(cross) < 1e-5f;
        }
    }
}
