using System.Collections.Generic;
using ZalvoTec.Core.Models;

namespace ZalvoTec.Core.Skia.Models
{
    /// <inheritdoc />
    public class SkLevel<TEnemiesCollection> : Level<TEnemiesCollection>
        where TEnemiesCollection : IEnumerable<EnemyConfig>
    {
        /// <summary>
        /// The level's background for the <see cref="Units.SkGameField"/>.
        /// </summary>
        public string Background { get; set; }
    }
}
