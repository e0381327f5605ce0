/*
 * Holds the sizes and start point for a game; X and Y are where ResetAsync puts an existing
 * hamster.
 */
using System.Drawing;

namespace ZalvoTec.Core
{
    public class GameParameters
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public SizeF UnitSize { get; set; }
    }
}
