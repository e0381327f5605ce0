/*
 * Plays a sound from a stream, optionally looping, with pause, resume and mute controls.
 */
using System.IO;

namespace ZalvoTec.Services.Interfaces
{
    public interface ISoundService
    {
        void Play(Stream soundStream , bool loop = false);
        void Resume();
        void Pause();
        void Mute();
        void UnMute();
    }
}
