/*
 * Builds an enemy unit whose drawing is an animated sprite of SVG frames grouped by enemy state.
 * CreateAsync loads all frames, waits for them, then scales the sprite so its width matches the
 * unit's on-screen width. After each physics step the sprite is moved to the unit's position. On
 * death the unit plays the Die frames once and waits until they finish.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using nkast.Aether.Physics2D.Common;
using ZalvoTec.Core.Abstractions;
using ZalvoTec.Core.Skia.Drawable;
using ZalvoTec.Core.Skia.Models.Enums;
using ZalvoTec.Core.Skia.Utils;
using ZalvoTec.Core.Utils;
using SkiaSharp;
using SvgExtensions.ffimageloading;
using System.Collections.Generic;

namespace ZalvoTec.Core.Skia.Units
{
    public class SkEnemy<T> : BaseEnemy<T>, Abstractions.Interfaces.ISkiaDrawable
        where T : ZalvoTec.Core.Abstractions.Interfaces.IBodyTypeProvider, new()
    {
        public Sprite<EnemyState> Sprite { get; private set; }

        /// <summary>
        /// Private, so units are made through CreateAsync, which is where the sprite is built and
        /// scaled.
        /// </summary>
        private SkEnemy(BaseGameField field, SizeF size) : base(field, size)
        {
            
        }
        
        public static async Task<SkEnemy<T>> CreateAsync(BaseGameField field, SizeF size, Vector2 position, Vector2 velocity, Dictionary<EnemyState, string[]> sprite)
        {
            // Every SVG load starts here, once; the tasks are awaited together below so that
            // reading Result later does not block.
            var svgLoading = sprite.ToDictionary(x => x.Key, x => x.Value.Select(s => Utils.Utils.FromStringAsync(new SKSvg(), s)).ToArray());
            await Task.WhenAll(svgLoading
                .Select(x => x.Value)
                .SelectMany(x => x));
            var unit = new SkEnemy<T>(field, size)
            {
                Position = position,
                LinearVelocity = velocity,
                Sprite = new Sprite<EnemyState>(svgLoading.ToDictionary(x => x.Key, x => svgLoading[x.Key].Select(task => task.Result)))
            };
            // Screen pixels per sprite unit: if the unit's width converts to 64 and the sprite is
            // 32 wide, both scale axes become 2.
            var pixelPerMeter = CoreUtils.ToScreenUnits(unit.Size.Width) / unit.Sprite.Size.Width;
            unit.Sprite.Scale = new Vector2(pixelPerMeter, pixelPerMeter);
            unit.Sprite.Position = unit.Position;
            unit.Sprite.FrameDuration = TimeSpan.FromMilliseconds(230);
            
            return unit;
        }

        public override void PostStep()
        {
            base.PostStep();
            // Runs after the base step so the sprite follows the position the physics step just
            // produced.
            Sprite.Position = Position;
        }

        public void Draw(SKCanvas canvas)
        {
            Sprite?.Draw(canvas);
        }

        public override async Task DieAsync()
        {
            await base.DieAsync();
            
            Sprite.Looping = false;
            Sprite.State = EnemyState.Die;
            // Waits one frame duration per Die frame, so 5 frames at 230 ms hold the task for 1150
            // ms.
            await Task.Delay(TimeSpan.FromMilliseconds(Sprite.FrameDuration.TotalMilliseconds * Sprite[Sprite.State].Count()));
        }

        public override void Dispose()
        {
            Sprite?.Dispose();
        }
    }
}
