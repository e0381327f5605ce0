using System.Collections.Generic;
using ZalvoTec.Core.Abstractions.Interfaces;
using ZalvoTec.Core.Models;

namespace ZalvoTec.Core.Skia.Models
{
    /// <summary>
    /// Holds enemy configuration for use with the SkiaSharp library.
    /// </summary>
    public class SkEnemyConfig : EnemyConfig
    {
        /// <summary>
        /// The sprite's byte data bind to each enemy's state.
        /// </summary>
        public Dictionary<Enums.EnemyState, string[]> Sprite { get; set; }
    }

    /// <inheritdoc />
    public class SkGameConfig<TLevelsCollection, TLevelEnemiesCollection> :
        IGameConfig<TLevelsCollection, TLevelEnemiesCollection, SkEnemyConfig>
        where TLevelsCollection : IEnumerable<Level<TLevelEnemiesCollection>>
        where TLevelEnemiesCollection : IEnumerable<SkEnemyConfig>
    {
        /// <inheritdoc />
        public int Version { get; set; }

        /// <inheritdoc />
        public System.Drawing.SizeF FieldSize { get; set; }

        /// <inheritdoc />
        public System.Drawing.SizeF UnitSize { get; set; }

        /// <inheritdoc />
        public IDictionary<string, SkEnemyConfig> Enemies { get; set; }

        /// <inheritdoc />
        public TLevelsCollection Levels { get; set; }
    }
}
