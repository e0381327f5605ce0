using nkast.Aether.Physics2D.Dynamics;

namespace ZalvoTec.Core.Abstractions.Interfaces
{
    /// <summary>
    /// Unit whose body type is fixed by a provider type and which runs deferred work after each
    /// step.
    /// </summary>
    public interface IBaseGameUnit<out TBodyType> : IBaseGameUnit where TBodyType : IBodyTypeProvider
    {
        void PostStep();
    }

    /// <summary>
    /// Any game unit, whatever its body type; a body found in a contact is cast to it.
    /// </summary>
    public interface IBaseGameUnit
    {
    }

    public interface IBodyTypeProvider
    {
        BodyType Value { get; }
    }
}
