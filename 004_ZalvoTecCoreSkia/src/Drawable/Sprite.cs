using nkast.Aether.Physics2D.Common;
using ZalvoTec.Core.Skia.Abstractions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using static ZalvoTec.Core.Utils.CoreUtils;

namespace ZalvoTec.Core.Skia.Drawable
{
    /// <summary>
    /// A <see cref="Sprite"/> for animated in-game objects such as enemies or player.
    /// </summary>
    public class Sprite<T> : BaseSprite<T> where T : Enum
    {
        /// <inheritdoc />
        public override Vector2 Position { get; set; }

        /// <inheritdoc />
        public override Vector2 DrawingPosition =>
            Position.ToScreenUnits() - new Vector2(ScaledSize.Width * .5f, ScaledSize.Height * .5f);


        /// <inheritdoc />
        public Sprite(IDictionary<T, IEnumerable<SKPicture>> dictionary) : base(dictionary)
        {
        }
    }
}
