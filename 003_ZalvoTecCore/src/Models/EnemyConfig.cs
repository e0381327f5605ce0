/*
 * Describes one enemy of a level; a zero Velocity makes LoadLevelAsync create it as a static body.
 */
using System;
using nkast.Aether.Physics2D.Common;

namespace ZalvoTec.Core.Models
{
    public class EnemyConfig
    {
        public string Type { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
    }
}
