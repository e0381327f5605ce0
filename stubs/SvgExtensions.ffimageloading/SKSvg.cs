// Stand-in for SvgExtensions.ffimageloading, which no registry here serves: its SKSvg loads an
// SVG into an SKPicture, handing on to Svg.Skia. Only the members the app calls.
using System.IO;
using System.Threading;
using SkiaSharp;

namespace SvgExtensions.ffimageloading
{
    public class SKSvg
    {
        private readonly Svg.Skia.SKSvg _svg = new Svg.Skia.SKSvg();

        /// <summary>The picture of the last SVG loaded.</summary>
        public SKPicture Picture => _svg.Picture;

        public SKPicture Load(Stream stream, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return _svg.Load(stream);
        }
    }
}
