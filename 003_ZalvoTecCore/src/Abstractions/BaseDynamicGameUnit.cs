/*
 * Base for game units whose body type comes from the Dynamic provider and which are built from a
 * size alone.
 */
using System.Drawing;
using ZalvoTec.Core.Utils;
using BodyType = nkast.Aether.Physics2D.Dynamics.BodyType;

namespace ZalvoTec.Core.Abstractions
{
    public abstract class BaseDynamicGameUnit : BaseGameUnit<Utils.BodyTypeProviders.Dynamic>
    {
        protected BaseDynamicGameUnit(SizeF size) 
            : base(size) { }
    }
}
