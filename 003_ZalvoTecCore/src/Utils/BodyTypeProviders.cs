/*
 * Marker types that carry a physics body type, so the body type can be chosen through a generic
 * argument, as in BaseEnemy<Static> and BaseEnemy<Dynamic>.
 */
using nkast.Aether.Physics2D.Dynamics;
using ZalvoTec.Core.Abstractions.Interfaces;

namespace ZalvoTec.Core.Utils
{
    public static class BodyTypeProviders
    {
        public class Static : IBodyTypeProvider
        {
            public BodyType Value => BodyType.Static;
        }

        public class Dynamic : IBodyTypeProvider
        {
            public BodyType Value => BodyType.Dynamic;
        }
    }
}
