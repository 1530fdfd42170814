// Stand-in for Xamarin.Forms' UI thread: one dispatcher thread with its SynchronizationContext, and the idle test of the text platform.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.Forms.Platform.Text
{
    public sealed class Dispatcher : SynchronizationContext
    {
        readonly object _lock = new object();
        readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly Thread _thread;
        int _outstanding;   // async void methods started and not finished
        int _waiting;       // of which waiting for the user (alerts, action sheets, dialogs)
        bool _running, _stopped;

        public Dispatcher()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
            Current = this;
        }

        // the dispatcher of the running platform (null without one: UI work then runs inline)
        public static new Dispatcher Current { get; private set; }

        // an exception that escaped onto the UI thread (printed by the text platform)
        public event Action<Exception> UnhandledException;

        public bool CheckAccess() => Thread.CurrentThread == _thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_lock)
            {
                _queue.Enqueue((d, state));
                Monitor.PulseAll(_lock);
            }
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void OperationStarted() => Count(ref _outstanding, 1);
        public override void OperationCompleted() => Count(ref _outstanding, -1);

        void Count(ref int counter, int delta)
        {
            lock (_lock)
            {
                counter += delta;
                Monitor.PulseAll(_lock);
            }
        }

        // While a dialog waits for the user, the app counts as idle (the Prism stand-in wraps its dialogs in this).
        public static IDisposable BeginUserWait()
        {
            var dispatcher = Current;
            dispatcher?.Count(ref dispatcher._waiting, 1);
            return new Once(() => dispatcher?.Count(ref dispatcher._waiting, -1));
        }

        sealed class Once : IDisposable
        {
            Action _action;
            public Once(Action action) => _action = action;
            public void Dispose() => Interlocked.Exchange(ref _action, null)?.Invoke();
        }

        // runs on the dispatcher and waits; an exception is thrown again here
        public void Invoke(Action action)
        {
            if (CheckAccess()) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        // Idle: nothing queued or running, and every outstanding async operation waits for the user.
        public bool WaitIdle(TimeSpan timeout)
        {
            if (CheckAccess()) throw new InvalidOperationException("WaitIdle cannot run on the UI thread");
            var end = DateTime.UtcNow + timeout;
            lock (_lock)
            {
                while (_queue.Count > 0 || _running || _outstanding > _waiting)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(_lock, left);
                }
                return true;
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _stopped = true;
                Monitor.PulseAll(_lock);
            }
            if (Current == this) Current = null;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback Callback, object State) work;
                lock (_lock)
                {
                    while (_queue.Count == 0 && !_stopped) Monitor.Wait(_lock);
                    if (_stopped) return;
                    work = _queue.Dequeue();
                    _running = true;
                }
                try
                {
                    work.Callback(work.State);
                }
                catch (Exception ex)
                {
                    Report(ex);
                }
                finally
                {
                    lock (_lock)
                    {
                        _running = false;
                        Monitor.PulseAll(_lock);
                    }
                }
            }
        }

        // reports an error without stopping the app (to the platform, else to stderr)
        internal static void Report(Exception ex)
        {
            var handler = Current?.UnhandledException;
            if (handler != null) handler(ex);
            else Console.Error.WriteLine($"{ex.GetType().Name}: {ex.Message}");
        }

        public static void BeginInvoke(Action action)
        {
            var dispatcher = Current;
            if (dispatcher == null) action();
            else dispatcher.Post(_ => action(), null);
        }

        // UI work coming from any thread: inline on the dispatcher (or without one), else posted to it
        internal static void RunOnUi(Action action)
        {
            var dispatcher = Current;
            if (dispatcher == null || dispatcher.CheckAccess()) action();
            else dispatcher.Post(_ => action(), null);
        }
    }
}
