using nkast.Aether.Physics2D.Common;
using SkiaSharp;

namespace ZalvoTec.Core.Skia.Abstractions.Interfaces
{
    /// <summary>
    /// Represents an object drawable on <see cref="SKCanvas"/>.
    /// </summary>
    public interface ISkiaDrawable
    {
        /// <summary>
        /// Draws the current frame of the object.
        /// </summary>
        /// 
        /// <param name="canvas">The object to draw the frame on.</param>
        void Draw(SKCanvas canvas);
    }

    /// <inheritdoc />
    /// <summary>
    /// Represents a game object drawable on <see cref="SKCanvas"/> such as player, enemies or
    /// projectiles.
    /// </summary>
    public interface ISkiaDrawableUnit : ISkiaDrawable
    {
        /// <summary>
        /// The game coordinates of the drawable object. See
        /// <see cref="Models.SkGameConfig{TLevelsCollection, TLevelEnemiesCollection}.UnitSize"/> or
        /// <see cref="Models.SkGameConfig{TLevelsCollection, TLevelEnemiesCollection}.FieldSize"/>.
        /// </summary>
        Vector2 Position { get; }

        /// <summary>
        /// The physical point where to the draw the object on <see cref="SKCanvas"/>.
        /// </summary>
        Vector2 DrawingPosition { get; }
    }
}
