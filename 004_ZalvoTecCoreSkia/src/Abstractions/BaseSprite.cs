using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using nkast.Aether.Physics2D.Common;
using ZalvoTec.Core.Skia.Abstractions.Interfaces;
using ZalvoTec.Core.Skia.Utils;
using SkiaSharp;

namespace ZalvoTec.Core.Skia.Abstractions
{
    /// <summary>
    /// The base class for <see cref="Drawable.Sprite{T}"/>.
    /// </summary>
    public abstract class BaseSprite<T> : Dictionary<T, IEnumerable<SKPicture>>, IDisposable, ISkiaDrawableUnit
        where T : Enum
    {
        /// <summary>
        /// Each state maps to its frames; all frames are assumed to share the size of the first
        /// frame of the first state.
        /// </summary>
        private readonly IDictionary<T, IEnumerable<SKPicture>> _frames;
        private readonly IDictionary<T, CircularQueue<SKShader>> _framesShaders;
        private readonly SKPaint _spritePaint;
        private Vector2 _scale;

        /// <inheritdoc />
        public abstract Vector2 Position { get; set; }

        /// <inheritdoc />
        public abstract Vector2 DrawingPosition { get; }

        /// <summary>
        /// The size of the current frame.
        /// </summary>
        public SizeF Size { get; }

        /// <summary>
        /// The <see cref="Size"/> in display units.
        /// </summary>
        public SizeF ScaledSize => new SizeF(Size.Width * Scale.X, Size.Height * Scale.Y);

        /// <summary>
        /// The scale in which the image should be drawn.
        /// </summary>
        public Vector2 Scale
        {
            get => _scale;
            set
            {
                _scale = value;
                UpdateShaders();
            }
        }

        /// <summary>
        /// The value from <see cref="BaseSprite{T}"/> which is going to be drawn.
        /// </summary>
        public T State { get; set; }

        /// <summary>
        /// This <see cref="Sprite"/> draws frames hence we need to have <see cref="TimeSpan"/> between to
        /// update the picture or change frames.
        /// </summary>
        public TimeSpan FrameDuration { get; set; }

        /// <summary>
        /// Gets the <see cref="DateTime"/> when the <see cref="Sprite"/> had been updated.
        /// </summary>
        protected DateTime LastInvalidation { get; private set; }

        /// <summary>
        /// A flag indicating whether <see cref="State"/> should be looping anymore or not.
        /// </summary>
        public bool Looping { get; set; } = true;

        /// <summary>
        /// See <see cref="Sprite"/>
        /// Sets all the <see cref="SKShader"/> for each frame and its animations.
        /// </summary>
        protected BaseSprite(IDictionary<T, IEnumerable<SKPicture>> dictionary) : base(dictionary)
        {
            _frames = dictionary;
            _spritePaint = new SKPaint {IsAntialias = true};
            _framesShaders = new ConcurrentDictionary<T, CircularQueue<SKShader>>();

            // Throws if the dictionary or its first frame list is empty.
            var size = _frames.First().Value.First().CullRect.Size;
            Size = new SizeF(size.Width, size.Height);
            // Runs before Scale is set, so the first shaders use a zero scale until Scale is
            // assigned.
            UpdateShaders();
        }

        /// <summary>
        /// Updates all shaders because of <see cref="Scale"/> changes.
        /// </summary>
        private void UpdateShaders()
        {
            FreeShaders();

            // Only scale, no translation: placement is done by translating the canvas in Draw.
            var transform = new SKMatrix();
            transform.SetScaleTranslate(Scale.X, Scale.Y, 0, 0);

            var tile = new SKRect(0, 0, Size.Width, Size.Height);
            foreach (var (key, value) in _frames)
            {
                // Select is lazy; the shaders are created when the queue consumes the sequence.
                var shaders = value.Select(p => p.ToShader(SKShaderTileMode.Clamp,
                        SKShaderTileMode.Clamp, transform, tile)
                );
                // Add throws on a duplicate key, so FreeShaders must clear the map first.
                _framesShaders.Add(key, new CircularQueue<SKShader>(shaders));
            }
        }

        /// <summary>
        /// Frees all shaders from memory.
        /// </summary>
        private void FreeShaders()
        {
            foreach (var (_, shaders) in _framesShaders)
            {
                foreach (var shader in shaders)
                    shader?.Dispose();
            }

            // Cleared so rebuilt shaders can be added for the same states.
            _framesShaders.Clear();
        }

        /// <inheritdoc />
        public void Draw(SKCanvas canvas)
        {
            // Advances at most one frame per draw, however much longer than FrameDuration has
            // passed.
            if (LastInvalidation == default || DateTime.Now - LastInvalidation >= FrameDuration)
            {
                // When not looping, the frame stays once the last shader of the state is reached;
                // otherwise it cycles through the queue.
                if (!(!Looping && _spritePaint.Shader == _framesShaders[State][_framesShaders[State].Count - 1]))
                    _spritePaint.Shader = _framesShaders[State].Dequeue();
                // Reset only when a frame step is due, so timing is measured from the last step
                // rather than the last draw.
                LastInvalidation = DateTime.Now;
            }

            canvas.Save();
            canvas.Translate(DrawingPosition.X, DrawingPosition.Y);
            // The shader fills a rectangle of the scaled size at the origin after translation to
            // DrawingPosition.
            canvas.DrawRect(0, 0, ScaledSize.Width, ScaledSize.Height, _spritePaint);
            canvas.Restore();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            FreeShaders();
            foreach (var (_, pictures) in _frames)
            {
                foreach (var picture in pictures)
                    picture?.Dispose();
            }

            _spritePaint?.Dispose();
        }
    }
}
