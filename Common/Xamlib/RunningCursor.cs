/*
 * Marks an IRunningAware as running from construction until Dispose, which is meant for a using
 * block. If it is still running after 500 ms, it is also marked long-running. Dispose stops the
 * timer and clears both flags.
 */
using System;
using System.Timers;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib
{
    public class RunningCursor : IDisposable
    {
        private readonly IRunningAware _runningAware;
        private readonly object _lock = new object();
        private Timer _timer;

        public RunningCursor(IRunningAware runningAware)
        {
            _runningAware = runningAware;
            _runningAware.IsRunning = true;
            // Si le chargement dure (plus de 500ms) on met en fond //
            _timer = new Timer(500);
            // The timer fires on a pool thread. The lock and null check keep a late tick from
            // setting IsLongRunning again after Dispose has cleared it.
            _timer.Elapsed += (o, i) => { lock (_lock) { if (_timer != null) _runningAware.IsLongRunning = true; } };
            _timer.Start();
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _timer?.Stop();
                _timer?.Dispose();
                _timer = null;
                _runningAware.IsRunning = false;
                _runningAware.IsLongRunning = false;
            }
        }
    }
}
