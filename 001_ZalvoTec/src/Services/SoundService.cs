/*
 * Plays sound streams through one shared instance that keeps a lock-guarded list of active
 * players. A non-looping request always gets a new player, while a looping request reuses an
 * existing looping player and restarts it only if it has stopped. Finished one-shot players remove
 * themselves asynchronously, and Pause, Resume, Mute and UnMute act on every player still listed.
 */
using System.Linq;
using System.IO;
using System.Threading.Tasks;

using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZalvoTec.Services
{
    public class SoundService : Interfaces.ISoundService
    {
        private SoundService()
        {
            
        }

        public static SoundService Instance { get; } = new SoundService();

        /// <summary>
        /// Factory called for each new player; it can be replaced, and by default creates a player
        /// from the audio plugin.
        /// </summary>
        public Func<ISimpleAudioPlayer> ImplementationProvider { get; set; } = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer;

        private readonly List<ISimpleAudioPlayer> _players = new List<ISimpleAudioPlayer>();

        public void Play(Stream soundStream, bool loop = false)
        {
            lock (_players)
            {
                // A new player is created when loop is false, or when no listed player loops;
                // otherwise the looping one is reused.
                if(_players.All(p => !p.Loop) || !loop)
                {
                    var player = ImplementationProvider();
                    UsePlayer(player, soundStream);
                    _players.Add(player);
                    player.Loop = loop;
                    player.Volume = Settings.IsMute ? 0 : 1;
                }
                else
                {
                    // The reused player keeps its original sound; the new soundStream is ignored.
                    var player = _players.FirstOrDefault(p => p.Loop);
                    if (player != null && !player.IsPlaying)
                    {
                        player.Play();
                    }
                }
            }
        }

        public void Resume()
        {
            lock (_players)
            {
                _players.ForEach(p => p.Play());
            }
        }

        public void Pause()
        {
            lock (_players)
            {
                _players.ForEach(p => p.Pause());
            }
        }

        public void Mute()
        {
            lock (_players)
            {
                _players.ForEach(p => p.Volume = 0);
            }
        }

        public void UnMute()
        {
            lock (_players)
            {
                _players.ForEach(p => p.Volume = 1);
            }
        }

        private async void UsePlayer(ISimpleAudioPlayer player, Stream soundStream)
        {
            player.Load(soundStream);
            // Looping players never complete this task because the end handler replays them, so
            // they stay in the list.
            await PlayAsync(player);

            lock (_players)
            {
                _players.Remove(player);
                if (Device.RuntimePlatform == Device.Android)
                {
                    player.Dispose();
                }
            }
        }
        
        private Task PlayAsync(ISimpleAudioPlayer player)
        {
            var tcs = new TaskCompletionSource<bool>();

            player.PlaybackEnded += (s, e) => 
            {
                if (!player.Loop)
                {
                    // Guards against a second end event, since SetResult throws on an already
                    // completed task.
                    if (!tcs.Task.IsCompleted)
                    {
                        tcs.SetResult(true);
                    }
                }
                else
                {
                    player.Play();
                }
            };

            player.Play();
            return tcs.Task;
        }
    }
}
