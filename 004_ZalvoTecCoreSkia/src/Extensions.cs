/*
 * Adds a polygon to an SKPath through a native SkiaSharp function, looked up once by reflection
 * and invoked with the path handle and pinned points.
 */
using System;
using System.Linq;
using System.Reflection;
using SkiaSharp;

namespace ZalvoTec.Core.Skia
{
    internal static class Extensions
    {
        private static readonly MethodInfo AddPolyInternal;

        static Extensions()
        {
            AddPolyInternal =
                typeof(SKShader).Assembly
                    .GetType("SkiaSharp.SkiaApi")!
                    .GetRuntimeMethods()
                    .First(x => x.Name == "sk_path_add_poly");
        }

        internal static unsafe void AddPoly(this SKPath path, ReadOnlySpan<SKPoint> points, bool close)
        {
            // Pinning keeps the points from moving while native code reads them through the
            // pointer.
            fixed (SKPoint* p = &points.GetPinnableReference())
            {
                AddPolyInternal.Invoke(null, new object[] {path.Handle, (IntPtr) p, points.Length, close});
            }
        }
    }
}
