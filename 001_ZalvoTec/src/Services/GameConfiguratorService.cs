/*
 * Holds the game configuration. The constructor parses the embedded JSON and swaps in the copy
 * stored in Settings.Config only when that copy has a higher version. ToEngineUnits builds a new,
 * scaled configuration for a field drawn at a given canvas rectangle and leaves Config unchanged.
 * Parse is static so the update service can reuse it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using nkast.Aether.Physics2D.Common;
using ZalvoTec.Core.Skia.Models;
using ZalvoTec.Core.Utils;
using ZalvoTec.Helpers;
using ZalvoTec.Services.Interfaces;

namespace ZalvoTec.Services
{
    /// <summary>
    /// The game configuration shipped in the app (Resources/Config/config.json), or a newer one
    /// stored in Settings.Config by the configuration update.
    /// </summary>
    public class GameConfiguratorService : IGameConfiguratorService
    {
        public SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>> Config { get; set; }

        public GameConfiguratorService()
        {
            Config = Parse(ResourceHelper.ReadEmbeddedContent("ZalvoTec.Resources.Config.config.json"));
            if (!string.IsNullOrEmpty(Settings.Config))
            {
                var stored = Parse(Settings.Config);
                // An equal version keeps the embedded configuration, so a stored copy must be
                // strictly newer to win.
                if (stored.Version > Config.Version)
                    Config = stored;
            }
        }

        public static SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>> Parse(string json) =>
            JsonConvert.DeserializeObject<SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>>>(json);

        /// <summary>
        /// Example: a field 400 wide drawn 800 wide gives scaleX 2, so an enemy at field X 50 with
        /// x 10 lands at 10 + 50 * 2 = 110 pixels before ToEngineUnits. Velocities are scaled the
        /// same way but get no offset, because they are rates, not positions.
        /// </summary>
        public SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>> ToEngineUnits(float x, float y, float width, float height)
        {
            // Field units to canvas pixels on each axis, then pixels to engine units.
            var scaleX = width / Config.FieldSize.Width;
            var scaleY = height / Config.FieldSize.Height;

            // ToList and ToArray materialize the projections, so enumerating the result later does
            // not rerun the Select lambdas.
            return new SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>>
            {
                Version = Config.Version,
                FieldSize = new SizeF(width.ToEngineUnits(), height.ToEngineUnits()),
                UnitSize = new SizeF((Config.UnitSize.Width * scaleX).ToEngineUnits(), (Config.UnitSize.Height * scaleX).ToEngineUnits()),
                Enemies = Config.Enemies,
                Levels = Config.Levels.Select(level => new SkLevel<IEnumerable<SkEnemyConfig>>
                {
                    Number = level.Number,
                    Background = level.Background,
                    Enemies = level.Enemies.Select(enemy => new SkEnemyConfig
                    {
                        Type = enemy.Type,
                        Sprite = enemy.Sprite,
                        Position = new Vector2((x + enemy.Position.X * scaleX).ToEngineUnits(), (y + enemy.Position.Y * scaleY).ToEngineUnits()),
                        Velocity = new Vector2((enemy.Velocity.X * scaleX).ToEngineUnits(), (enemy.Velocity.Y * scaleY).ToEngineUnits())
                    }).ToArray()
                }).ToList()
            };
        }
    }
}
