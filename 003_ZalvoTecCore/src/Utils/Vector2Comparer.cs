/*
 * Compares vectors by exact component equality with no tolerance, so values that differ only by
 * rounding count as different keys.
 */
using System.Collections.Generic;
using nkast.Aether.Physics2D.Common;

namespace ZalvoTec.Core.Utils
{
    public class Vector2Comparer : IEqualityComparer<Vector2>
    {
        public bool Equals(Vector2 x, Vector2 y)
        {
            return x == y;
        }

        public int GetHashCode(Vector2 obj)
        {
            return obj.GetHashCode();
        }
    }
}
