/*
 * Pairs a level number with its enemy configs, which LoadLevelAsync splits into static and dynamic
 * enemies.
 */
using System.Collections.Generic;

namespace ZalvoTec.Core.Models
{
    public class Level<TEnemiesCollection> where TEnemiesCollection : IEnumerable<EnemyConfig>
    {
        public int Number { get; set; }
        public TEnemiesCollection Enemies { get; set; }
    }
}
