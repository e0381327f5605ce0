using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using SvgExtensions.ffimageloading;

namespace ZalvoTec.Core.Skia.Utils
{
    /// <summary>
    /// Contains some useful extension methods that doesn't belong to any specific class.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Loads an <see cref="SKPicture"/> asynchronously from some SVG <see cref="string"/>
        /// containing the whole image definition.
        /// </summary>
        /// <param name="sksvg">A <see cref="SKSvg"/> instance.</param>
        /// 
        /// <param name="svg">The SVG image definition.</param>
        /// 
        /// <returns>A new <see cref="SKPicture"/> containing all the <paramref name="svg"/> recorded
        /// draw commands.</returns>
        public static Task<SKPicture> FromStringAsync(this SKSvg sksvg, string svg)
        {
            // Runs the parse on the thread pool so callers awaiting it do not block the UI thread.
            return Task.Run(() =>
            {
                // Encodes as UTF-16, so the loader receives two bytes per character.
                var svgStream = new MemoryStream(Encoding.Unicode.GetBytes(svg));
                // The picture comes from the given SKSvg instance, so concurrent calls on the same
                // instance share it.
                return sksvg.Load(svgStream, default(CancellationToken));
            });
        }
    }
}
