using System.Collections.Generic;
using System.Threading.Tasks;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using ZalvoTec.Core.Abstractions;
using ZalvoTec.Core.Skia.Abstractions.Interfaces;
using SkiaSharp;
using Xamarin.Essentials;
using static ZalvoTec.Core.Utils.CoreUtils;

namespace ZalvoTec.Core.Skia.Units
{
    /// <summary>
    /// Represents a <see cref="BaseGameField"/> drawable on <see cref="SKCanvas"/>.
    /// The main class which draws how the cutted game field looks like.
    /// </summary>
    public partial class SkGameField : BaseGameField, ISkiaDrawableUnit
    {
        /// <summary>
        /// Stroke width scales with display density, so the border keeps the same physical
        /// thickness on every screen.
        /// </summary>
        private readonly SKPaint _fieldPaint = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            Color = new SKColor(255, 255, 255),
            StrokeWidth = 3 * (float) DeviceDisplay.MainDisplayInfo.Density
        };

        private readonly SKPaint _levelBackgroundPaint = new SKPaint
        {
            IsAntialias = true
        };

        private readonly SKPaint _backgroundPaint = new SKPaint
        {
            IsAntialias = true
        };

        private SKPicture _fieldBackground;
        private SKImage _levelBackground;
        private readonly SKRect _fieldRect;
        private readonly float _fieldRadius;

        /// <summary>
        /// The game field's background.
        /// </summary>
        public SKPicture FieldBackground
        {
            get => _fieldBackground;
            set
            {
                // The setter owns the old picture and disposes it, so a value assigned here must
                // not be disposed or reused elsewhere.
                _fieldBackground?.Dispose();
                _fieldBackground = value;
                UpdateFieldBackgroundShader();
            }
        }

        /// <summary>
        /// The game field's background of a level.
        /// </summary>
        public SKImage LevelBackground
        {
            get => _levelBackground;
            set
            {
                // Same ownership rule as FieldBackground: replacing the image disposes the
                // previous one.
                _levelBackground?.Dispose();
                _levelBackground = value;
                UpdateLevelBackgroundShader();
            }
        }

        /// <summary>
        /// Tells if the field is completed; a completed field no longer shows its <see cref="FieldBackground"/>.
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <inheritdoc />
        public Vector2 DrawingPosition { get; } = Vector2.Zero;

        /// <inheritdoc />
        Vector2 ISkiaDrawableUnit.Position => base.Position;

        /// <summary>
        /// See <see cref="BaseGameField"/>
        /// </summary>
        /// 
        /// <param name="x">The X position of the field.</param>
        /// 
        /// <param name="y">The Y position of the field.</param>
        /// 
        /// <param name="width">The width of the field.</param>
        /// 
        /// <param name="height">The height of the field.</param>
        public SkGameField(float x, float y, float width, float height) : base(x, y, width, height)
        {
            // Field bounds are computed once in screen units; later changes to the field position
            // do not move the drawn rectangle.
            _fieldRect = new SKRect(x.ToScreenUnits(), y.ToScreenUnits(),
                (x + width).ToScreenUnits(), (y + height).ToScreenUnits());
            _fieldRadius = 5 * (float) DeviceDisplay.MainDisplayInfo.Density;
        }

        /// <inheritdoc />
        protected override void OnReset()
        {
            // Clipping may have changed the field shape, so the shader is rebuilt when the field
            // is reset.
            UpdateFieldBackgroundShader();
            // A reset field shows its FieldBackground again.
            IsCompleted = false;
        }

        /// <inheritdoc />
        public override async Task ClipAsync(List<Vector2> path)
        {
            await base.ClipAsync(path);
            // Rebuilt after the base clip completes so the shader matches the cut shape.
            UpdateFieldBackgroundShader();
        }

        /// <inheritdoc />
        public void Draw(SKCanvas canvas)
        {
            // Layer order matters: level background first, field background over it, border stroke
            // last on top.
            if (_levelBackgroundPaint.Shader != null)
                canvas.DrawRoundRect(_fieldRect, _fieldRadius, _fieldRadius, _levelBackgroundPaint);
            // Once completed, only the level background and border are drawn, revealing the level
            // image.
            if (_backgroundPaint.Shader != null && !IsCompleted)
                canvas.DrawRoundRect(_fieldRect, _fieldRadius, _fieldRadius, _backgroundPaint);
            canvas.DrawRoundRect(_fieldRect, _fieldRadius, _fieldRadius, _fieldPaint);
        }

        /// <inheritdoc />
        public override Task CompleteAsync()
        {
            IsCompleted = true;
            return base.CompleteAsync();
        }

        /// <summary>
        /// The field background covers what remains of the field: it is drawn clipped to the
        /// clipped loop, so a cut reveals the level background under it.
        /// </summary>
        private void UpdateFieldBackgroundShader()
        {
            var old = _backgroundPaint.Shader;
            _backgroundPaint.Shader = null;
            if (_fieldBackground != null && ClippedFixture != null)
            {
                using var loop = new SKPath();
                var vertices = ((ChainShape) ClippedFixture.Shape).Vertices;
                for (var i = 0; i < vertices.Count; i++)
                {
                    var point = vertices[i].ToScreenUnits();
                    if (i == 0) loop.MoveTo(point.X, point.Y);
                    else loop.LineTo(point.X, point.Y);
                }
                loop.Close();

                var bounds = new SKRect(0, 0, _fieldRect.Right, _fieldRect.Bottom);
                using var recorder = new SKPictureRecorder();
                var canvas = recorder.BeginRecording(bounds);
                canvas.ClipPath(loop, antialias: true);
                var cull = _fieldBackground.CullRect;
                canvas.Translate(_fieldRect.Left, _fieldRect.Top);
                canvas.Scale(_fieldRect.Width / cull.Width, _fieldRect.Height / cull.Height);
                canvas.DrawPicture(_fieldBackground);
                using var picture = recorder.EndRecording();
                _backgroundPaint.Shader = picture.ToShader(SKShaderTileMode.Decal, SKShaderTileMode.Decal, bounds);
            }

            old?.Dispose();
        }

        /// <summary>
        /// The level background is stretched over the whole field.
        /// </summary>
        private void UpdateLevelBackgroundShader()
        {
            var old = _levelBackgroundPaint.Shader;
            _levelBackgroundPaint.Shader = _levelBackground == null
                ? null
                : _levelBackground.ToShader(SKShaderTileMode.Clamp, SKShaderTileMode.Clamp,
                    SKMatrix.CreateScaleTranslation(_fieldRect.Width / _levelBackground.Width,
                        _fieldRect.Height / _levelBackground.Height, _fieldRect.Left, _fieldRect.Top));
            old?.Dispose();
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // Disposes the pictures through the getters; the setters are bypassed, so the fields
            // still hold the disposed objects.
            FieldBackground?.Dispose();
            LevelBackground?.Dispose();
            _levelBackgroundPaint.Shader?.Dispose();
            _backgroundPaint.Shader?.Dispose();
            _levelBackgroundPaint.Dispose();
            _backgroundPaint.Dispose();
            _fieldPaint.Dispose();
        }
    }
}
