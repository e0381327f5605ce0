using System.Collections.Generic;
using System.Drawing;
using ZalvoTec.Core.Models;

namespace ZalvoTec.Core.Abstractions.Interfaces
{
    /// <summary>
    /// The game's configuration: the field and unit sizes, the enemy types by name and the levels.
    /// </summary>
    public interface IGameConfig<TLevelsCollection, TLevelEnemiesCollection, TEnemyConfig>
        where TLevelsCollection : IEnumerable<Level<TLevelEnemiesCollection>>
        where TLevelEnemiesCollection : IEnumerable<TEnemyConfig>
        where TEnemyConfig : EnemyConfig
    {
        int Version { get; set; }
        SizeF FieldSize { get; set; }
        SizeF UnitSize { get; set; }
        IDictionary<string, TEnemyConfig> Enemies { get; set; }
        TLevelsCollection Levels { get; set; }
    }
}
