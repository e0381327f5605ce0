/*
 * Adapts the generic game to SkiaSharp: the Create overrides build the Skia field, hamster and
 * enemies from sprite data given to the constructor, and backgrounds are loaded as images.
 * ResetAsync and LoadLevelAsync each rebuild Drawables from the physics world's current body list,
 * and Draw renders only those still in a world that implement ISkiaDrawable.
 */
using nkast.Aether.Physics2D.Dynamics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.Abstractions;
using ZalvoTec.Core.Skia.Abstractions.Interfaces;
using ZalvoTec.Core.Skia.Models;
using ZalvoTec.Core.Skia.Units;
using ZalvoTec.Core.Skia.Utils;
using SkiaSharp;

namespace ZalvoTec.Core.Skia
{
    public partial class SkGame : Game<SkGameField, SkHamster, SkLevel<IEnumerable<SkEnemyConfig>>, SkEnemyConfig>,
                          ISkiaDrawable
    {
        /// <summary>
        /// Looked up by each enemy config's Type to get its Sprite; an unknown Type makes the
        /// indexer throw during enemy creation.
        /// </summary>
        private readonly IDictionary<string, SkEnemyConfig> _enemies;
        private readonly string _fieldBackground;
        /// <summary>
        /// Sprite strings per facing direction, passed unchanged to SkHamster.CreateAsync.
        /// </summary>
        private readonly IDictionary<Direction, IEnumerable<string>> _hamster;

        /// <summary>
        /// The bodies that Draw walks, in drawing order.
        /// </summary>
        protected List<Body> Drawables { get; }

        public FpsMonitor FpsMonitor { get; }

        /// <summary>
        /// Antialiasing and blur of the hamster's trail; read when the hamster is created.
        /// </summary>
        public bool UseGraphicEffects { get; set; }

        public SkGame(IDictionary<string, SkEnemyConfig> enemies, 
                      string fieldBackground, 
                      IDictionary<Direction, IEnumerable<string>> hamster)
        {
            _enemies = enemies;
            _fieldBackground = fieldBackground;
            _hamster = hamster;

            Drawables = new List<Body>();
            FpsMonitor = new FpsMonitor();
        }

        public override void Dispose()
        {
            base.Dispose();
            Field.Dispose();
            Hamster.Dispose();
        }

        protected override Task<SkGameField> CreateFieldAsync(GameParameters @params) => 
            Task.FromResult(new SkGameField(@params.X, @params.Y, @params.Width, @params.Height));

        protected override async Task<SkHamster> CreateHamsterAsync(GameParameters @params)
        {
            var hamster = await SkHamster.CreateAsync(Field, _hamster, @params.UnitSize, new nkast.Aether.Physics2D.Common.Vector2(@params.X, @params.Y));
            // Both flags take the current UseGraphicEffects value, so changing it later affects
            // only hamsters created after that.
            hamster.AntialiasPath = hamster.UsePathEffects = UseGraphicEffects;
            return hamster;
        }

        protected override async Task<IEnumerable<BaseEnemy<T>>> CreateEnemiesAsync<T>(IEnumerable<SkEnemyConfig> configs)
        {
            // Materializes the configs once so Any and Select do not enumerate a lazy sequence
            // twice; an array is reused as is.
            var sources = configs as SkEnemyConfig[] ?? configs.ToArray();
            // With no configs nothing is created; otherwise all enemies are built concurrently,
            // Task.WhenAll keeps input order, and Hamster must already exist because its Size is
            // passed to each enemy.
            return !sources.Any() ? Enumerable.Empty<SkEnemy<T>>() : 
                await Task.WhenAll(sources.Select(e => SkEnemy<T>.CreateAsync(Field, Hamster.Size, e.Position, e.Velocity, _enemies[e.Type].Sprite)).ToList());

        }

        public override async Task ResetAsync(GameParameters @params)
        {
            await base.ResetAsync(@params);
            // The SVG background is parsed only on the first reset and kept for later ones.
            if (Field.FieldBackground is null) 
            {
                Field.FieldBackground = await Utils.Utils.FromStringAsync(new SvgExtensions.ffimageloading.SKSvg(), _fieldBackground);
            }

            Drawables.Clear();
            Drawables.AddRange(World.BodyList);
        }

        public override async Task LoadLevelAsync(SkLevel<IEnumerable<SkEnemyConfig>> level)
        {
            await base.LoadLevelAsync(level);
            // The list is refilled, so bodies already in it from the reset are drawn once.
            Drawables.Clear();
            Drawables.AddRange(World.BodyList);
            // level.Background is Base64 text of an encoded image; bad Base64 throws before
            // LevelBackground is replaced.
            using var data = SKData.CreateCopy(Convert.FromBase64String(level.Background));
            Field.LevelBackground = SKImage.FromEncodedData(data);
        }

        public void Draw(SKCanvas canvas)
        {
            // Bodies whose World is null are skipped without rebuilding the list.
            foreach (var drawable in Drawables.Where(x => x.World != null).OfType<ISkiaDrawable>())
            {
                drawable.Draw(canvas);
            }
        }
    }
}
