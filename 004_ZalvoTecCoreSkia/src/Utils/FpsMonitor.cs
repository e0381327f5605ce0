/*
 * Draws a frames-per-second reading on a canvas, counting Draw calls and recomputing the rate from
 * that count and the elapsed time once each time window passes.
 */
using System;
using ZalvoTec.Core.Skia.Abstractions.Interfaces;
using SkiaSharp;

namespace ZalvoTec.Core.Skia.Utils
{
    public class FpsMonitor : ISkiaDrawable
    {
        private readonly SKPaint _paint;
        int _frames;
        int _fps;
        DateTime? _last;

        public FpsMonitor()
        {
            _paint = new SKPaint
            {
                TextSize = 64,
                IsAntialias = true,
                Color = new SKColor(255, 0, 0),
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 3,
                TextEncoding = SKTextEncoding.Utf8
            };
        }

        public void Draw(SKCanvas canvas)
        {
            if (_last == null)
                _last = DateTime.Now;
            // Seconds is the whole-second part, so the rate refreshes once at least two seconds
            // have passed; for example, 120 frames over 2000 ms gives 60 fps.
            if ((DateTime.Now - _last).Value.Seconds > 1)
            {
                var milliseconds = (DateTime.Now - _last).Value.TotalMilliseconds;
                _fps = (int) (_frames * 1000d / milliseconds);
                _frames = 0;
                _last = DateTime.Now;
            }

            canvas.DrawText($"{_fps} fps", 100, 100, _paint);
            _frames++;
        }
    }
}
