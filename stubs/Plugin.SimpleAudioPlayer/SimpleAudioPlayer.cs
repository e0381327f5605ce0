// Stand-in for Plugin.SimpleAudioPlayer (the audio device): no sound is made; each action is written out
// as one line, e.g. "audio: play main_theme loop".
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer : IDisposable
    {
        event EventHandler PlaybackEnded;

        bool Loop { get; set; }

        double Volume { get; set; }

        bool IsPlaying { get; }

        bool Load(Stream audioStream);

        void Play();

        void Pause();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer() => new SilentAudioPlayer();
    }

    /// <summary>
    /// A player without sound: what is not looped ends shortly after Play; a loop plays until paused.
    /// </summary>
    public class SilentAudioPlayer : ISimpleAudioPlayer
    {
        /// <summary>
        /// Any sound that is not looped ends this long after Play, whatever the length of its
        /// audio, while the library ends it when the audio runs out.
        /// </summary>
        private static readonly TimeSpan Length = TimeSpan.FromMilliseconds(100);

        private readonly object _lock = new object();
        private string _name = "nothing";
        private bool _loop;
        private double _volume = 1;
        private bool _isPlaying;
        private int _playing;

        public event EventHandler PlaybackEnded;

        public bool Loop
        {
            get { lock (_lock) return _loop; }
            set
            {
                lock (_lock)
                {
                    if (_loop != value)
                    {
                        _loop = value;
                        Write(value ? "loop" : "no loop");
                    }
                }
            }
        }

        public double Volume
        {
            get { lock (_lock) return _volume; }
            set
            {
                lock (_lock)
                {
                    if (_volume != value)
                    {
                        _volume = value;
                        Write("volume", $" {value}{Muted}");
                    }
                }
            }
        }

        public bool IsPlaying
        {
            get { lock (_lock) return _isPlaying; }
        }

        /// <summary>Reads the whole stream; the sound is named by its ID3 title, else by its size.</summary>
        public bool Load(Stream audioStream)
        {
            var memory = new MemoryStream();
            audioStream.CopyTo(memory);
            var bytes = memory.ToArray();
            lock (_lock)
            {
                _name = Id3Title(bytes) ?? $"{bytes.Length} bytes";
                _isPlaying = false;
                _playing++;
            }
            // Any non-empty stream counts as loaded here, with no decoding, while the library
            // gives false when the platform cannot load the audio.
            return bytes.Length > 0;
        }

        public void Play()
        {
            int playing;
            lock (_lock)
            {
                if (_isPlaying)
                {
                    return;
                }
                _isPlaying = true;
                playing = ++_playing;
                Write("play", (_loop ? " loop" : string.Empty) + Muted);
            }
            Task.Delay(Length).ContinueWith(_ => End(playing));
        }

        public void Pause()
        {
            lock (_lock)
            {
                if (!_isPlaying)
                {
                    return;
                }
                _isPlaying = false;
                // A later Play starts a fresh timer from the beginning, because no position is
                // kept, while the library resumes from where it paused.
                _playing++;
                Write("pause");
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _isPlaying = false;
                _playing++;
            }
        }

        /// <summary>Ends the playback started as number <paramref name="playing"/> unless it was paused, reloaded or is looped.</summary>
        private void End(int playing)
        {
            lock (_lock)
            {
                // Only the timer started by Play ends playback, so if Loop is still set when it
                // fires, turning Loop off later never ends the sound, unlike the library, which
                // stops after the current pass.
                if (playing != _playing || _loop)
                {
                    return;
                }
                _isPlaying = false;
                Write("end");
            }
            PlaybackEnded?.Invoke(this, EventArgs.Empty);
        }

        private string Muted => _volume == 0 ? " muted" : string.Empty;

        private void Write(string action, string details = "") => Console.WriteLine($"audio: {action} {_name}{details}");

        /// <summary>The text of the TIT2 frame of an ID3v2.3/2.4 tag at the start, or null.</summary>
        private static string Id3Title(byte[] bytes)
        {
            if (bytes.Length < 10 || bytes[0] != 'I' || bytes[1] != 'D' || bytes[2] != '3')
            {
                return null;
            }
            var version = bytes[3];
            var end = Math.Min(bytes.Length, 10 + SyncSafe(bytes, 6));
            for (var at = 10; at + 10 <= end && bytes[at] != 0;)
            {
                var id = Encoding.ASCII.GetString(bytes, at, 4);
                var size = version >= 4
                    ? SyncSafe(bytes, at + 4)
                    : (bytes[at + 4] << 24) | (bytes[at + 5] << 16) | (bytes[at + 6] << 8) | bytes[at + 7];
                at += 10;
                if (size < 1 || at + size > end)
                {
                    return null;
                }
                if (id == "TIT2")
                {
                    return Text(bytes, at, size);
                }
                at += size;
            }
            return null;
        }

        private static int SyncSafe(byte[] bytes, int at) =>
            (bytes[at] << 21) | (bytes[at + 1] << 14) | (bytes[at + 2] << 7) | bytes[at + 3];

        /// <summary>A text frame's content: an encoding byte, then the text.</summary>
        private static string Text(byte[] bytes, int at, int size)
        {
            var encoding = bytes[at] switch
            {
                0 => Encoding.GetEncoding("iso-8859-1"),
                1 => Encoding.Unicode,
                2 => Encoding.BigEndianUnicode,
                _ => Encoding.UTF8
            };
            var text = bytes[at] == 1 && size >= 3 && bytes[at + 1] == 0xFE && bytes[at + 2] == 0xFF
                ? Encoding.BigEndianUnicode.GetString(bytes, at + 1, size - 1)
                : encoding.GetString(bytes, at + 1, size - 1);
            return text.Trim('\uFEFF', '\0');
        }
    }
}
