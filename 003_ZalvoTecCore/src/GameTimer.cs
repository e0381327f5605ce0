/*
 * Measures accumulated running time with a 10 ms System.Timers.Timer. Start records the current
 * time and subscribes the tick handler, and each tick adds the gap since the previous signal.
 * Pause unsubscribes and stops, so the total freezes, and Reset pauses and zeroes it. Changes are
 * announced through PropertyChanged, from the timer's thread on ticks.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Timers;

namespace ZalvoTec.Core
{
    public class GameTimer: INotifyPropertyChanged, IDisposable
    {
        private TimeSpan _elapsedTime;
        private DateTime _lastTick;
        private readonly object _lock = new object();

        private readonly Timer _timer;

        public TimeSpan ElapsedTime => _elapsedTime;

        internal GameTimer()
        {
            // AutoReset keeps the 10 ms interval firing until Stop; the constructor is internal,
            // so instances come only from this assembly.
            _timer = new Timer(10) {AutoReset = true};
        }

        public void Start()
        {
            if (_timer.Enabled)
            {
                throw new Exception("Timer is already running");
            }

            // A fresh baseline here means time spent paused is not added by the first tick after
            // resuming.
            _lastTick = DateTime.Now;
            _timer.Elapsed += TimerOnElapsed;
            _timer.Start();
        }

        public void Pause()
        {
            if (_timer.Enabled)
            {
                _timer.Elapsed -= TimerOnElapsed;
                _timer.Stop();
            }
        }

        public void Reset()
        {
            // Reset always leaves the timer stopped; counting resumes only after another Start.
            Pause();
            lock (_lock)
                _elapsedTime = TimeSpan.Zero;
            OnPropertyChanged(nameof(ElapsedTime));
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // Adds the real gap between signals rather than the nominal 10 ms, so late ticks lose
            // no time. This runs on a thread-pool thread, so overlapping ticks and Reset take the
            // lock.
            lock (_lock)
            {
                _elapsedTime += e.SignalTime - _lastTick;
                _lastTick = e.SignalTime;
            }
            OnPropertyChanged(nameof(ElapsedTime));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
