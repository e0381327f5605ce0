/*
 * Draws a hamster unit with SkiaSharp as a trail line plus an animated sprite whose frames are
 * keyed by Direction. CreateAsync loads every SVG frame at once, builds the unit and scales the
 * sprite so its width matches the unit's width in screen units. After each step, PostStep copies
 * the direction and position onto the sprite and rebuilds the trail from the non-ephemeral path
 * points plus the current position. Draw then strokes that trail twice and draws the sprite on
 * top, and Dispose releases the paints, their effects, the path and the sprite.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using nkast.Aether.Physics2D.Common;
using ZalvoTec.Core.Abstractions;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.Skia.Abstractions.Interfaces;
using ZalvoTec.Core.Skia.Drawable;
using ZalvoTec.Core.Skia.Utils;
using ZalvoTec.Core.Utils;
using SkiaSharp;
using SvgExtensions.ffimageloading;
using Xamarin.Essentials;

namespace ZalvoTec.Core.Skia.Units
{
    public partial class SkHamster : BaseHamster, ISkiaDrawable
    {
        /// <summary>
        /// Hides the base member with a Skia sprite whose state is switched to the current
        /// Direction in PostStep.
        /// </summary>
        public new Sprite<Direction> Sprite;

        private readonly SKPaint _blurryPathPaint;
        private readonly SKPaint _pathPaint;
        private readonly SKPath _drawingPath;
        /// <summary>
        /// Not readonly because PostStep may swap in a larger array through Array.Resize.
        /// </summary>
        private SKPoint[] _drawingPathPoints;

        public bool AntialiasPath
        {
            get => _blurryPathPaint.IsAntialias && _pathPaint.IsAntialias;
            set
            {
                _blurryPathPaint.IsAntialias = _pathPaint.IsAntialias = value;
            }
        }

        public bool UsePathEffects
        {
            get => _blurryPathPaint.ImageFilter is not null;
            set
            {
                // Turning the effect on when it is already on keeps the existing blur instead of
                // rebuilding it.
                if (value && UsePathEffects)
                    return;
                _blurryPathPaint.ImageFilter?.Dispose();
                _blurryPathPaint.ImageFilter = null;

                if (value)
                    _blurryPathPaint.ImageFilter =
                        SKImageFilter.CreateBlur(10, 10);
            }
        }

        private SkHamster(BaseGameField field, SizeF size) : base(field, size)
        {
            // A wide, half-transparent underlay whose sizes scale with display density: at density
            // 2 the stroke is 10 pixels and the corner radius 10.
            _blurryPathPaint = new()
            {
                PathEffect = SKPathEffect.CreateCorner(5 * (float)DeviceDisplay.MainDisplayInfo.Density),
                Style = SKPaintStyle.Stroke,
                Color = SKColors.White.WithAlpha(127),
                StrokeWidth = 5 * (float)DeviceDisplay.MainDisplayInfo.Density,
                StrokeCap = SKStrokeCap.Round
            };

            // Same corner rounding as the underlay, but opaque and half as wide.
            _pathPaint = new()
            {
                PathEffect = SKPathEffect.CreateCorner(5 * (float)DeviceDisplay.MainDisplayInfo.Density),
                Style = SKPaintStyle.Stroke,
                Color = SKColors.White,
                StrokeWidth = 2.5f * (float)DeviceDisplay.MainDisplayInfo.Density,
                StrokeCap = SKStrokeCap.Round
            };

            _drawingPath = new SKPath();
            _drawingPathPoints = new SKPoint[1000];
        }

        public static async Task<SkHamster> CreateAsync(BaseGameField field, IDictionary<Direction, IEnumerable<string>> sprite, SizeF size, Vector2 position)
        {
            // Each direction maps to one task per SVG string, so all frames load concurrently.
            var svgLoading = sprite.ToDictionary(x => x.Key,
                x => x.Value.Select(s => new SKSvg().FromStringAsync(s)).ToArray());

            await Task.WhenAll(
                 svgLoading.Select(x => x.Value).SelectMany(x => x)
            );

            var res = new SkHamster(field, size)
            {
                Position = position,
                Sprite = new(svgLoading.ToDictionary(x => x.Key, x => svgLoading[x.Key].Select(task => task.Result)))
            };

            // A unit 40 screen units wide with an 80-wide sprite gives 0.5, applied on both axes
            // to keep the aspect ratio.
            var scaleFactor = res.Size.Width.ToScreenUnits() / res.Sprite.Size.Width;

            res.Sprite.Scale = new Vector2(scaleFactor, scaleFactor);

            res.Sprite.Position = position;
            res.Sprite.FrameDuration = TimeSpan.FromMilliseconds(230);
            return res;
        }

        public override void PostStep()
        {
            base.PostStep();

            Sprite.State = Direction;
            Sprite.Position = Position;

            // Only path points whose ephemeral flag is false are copied, and the loop reads
            // Path[0..count), so it assumes those points sit at the start of Path.
            var validPathPointsCount = Path.Count(x => !x.ephemeral);

            if (validPathPointsCount > 0)
            {
                // The buffer grows when the recorded points and the live position outgrow it.
                if (validPathPointsCount >= _drawingPathPoints.Length)
                    Array.Resize(ref _drawingPathPoints, validPathPointsCount * 2);
                for (var i = 0; i < validPathPointsCount; i++)
                {
                    var point = Path[i];
                    _drawingPathPoints[i] = new(point.point.X.ToScreenUnits(), point.point.Y.ToScreenUnits());
                }
                // One slot past the recorded points holds the hamster's current position, so the
                // trail always reaches the sprite.
                _drawingPathPoints[validPathPointsCount] = new(Position.X.ToScreenUnits(), Position.Y.ToScreenUnits());
                // Reset stops earlier frames from piling up; the false argument leaves the
                // polyline open.
                _drawingPath.Reset();
                _drawingPath.AddPoly(_drawingPathPoints.AsSpan(0..(validPathPointsCount + 1)), false);
            }
            else
                _drawingPath.Reset();
        }

        public void Draw(SKCanvas canvas)
        {
            // The blurred stroke goes first so the crisp line and then the sprite sit above it.
            canvas.DrawPath(_drawingPath, _blurryPathPaint);
            canvas.DrawPath(_drawingPath, _pathPaint);

            Sprite?.Draw(canvas);
        }

        public override void Dispose()
        {
            // The blur filter and corner effects were created by this class, so they are released
            // along with the paints.
            _blurryPathPaint.ImageFilter?.Dispose();
            _blurryPathPaint.PathEffect?.Dispose();
            _blurryPathPaint.Dispose();

            _pathPaint.PathEffect?.Dispose();
            _pathPaint.Dispose();

            _drawingPath.Dispose();

            Sprite?.Dispose();
        }
    }
}
