using Aether.Physics2D.Dynamics;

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

    public interface IBodyTypeProvider
    {
        BodyType Value { get; }
    }
}
