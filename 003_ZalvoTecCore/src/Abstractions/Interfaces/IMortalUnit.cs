/*
 * Contract for units that can die: DieAsync carries out the death, and Die announces it.
 */
using System;
using System.Threading.Tasks;

namespace ZalvoTec.Core.Abstractions.Interfaces
{
    public interface IMortalUnit<out TBodyType> : IBaseGameUnit<TBodyType> where TBodyType : IBodyTypeProvider
    {
        Task DieAsync();
        event EventHandler Die;
    }
}
