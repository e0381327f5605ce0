/*
 * Contract for a type that plays a sound effect chosen from an enum.
 */
using System;

namespace ZalvoTec.Services.Interfaces
{
    public interface ISoundEffectOwner<in T>
        where T:Enum
    {
        void PerformSoundEffect(T effect);
    }
}
