/*
 * Names the collision categories; Enemies combines Specter and Stone, the categories BaseEnemy
 * gives to dynamic and static enemies.
 */
using nkast.Aether.Physics2D.Dynamics;

namespace ZalvoTec.Core.Utils
{
    public static class Categories
    {
        public static Category Field => Category.Cat1;
        public static Category Hamster => Category.Cat2;
        public static Category Specter => Category.Cat3;
        public static Category Stone => Category.Cat4;
        public static Category Enemies => Specter | Stone;
    }
}
