/*
 * Runs the callback on a thread-pool timer that fires once and is re-armed after each run. The
 * running flag, set by Start and cleared by Stop and Dispose, decides in Tick both whether the
 * callback runs and whether the timer is armed again.
 */
using System;
using System.Threading;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// Calls its callback every interval (in ms) between Start and Stop. The next interval starts
    /// when the callback returns, so two calls never overlap.
    /// </summary>
    public class ServiceTimer : IDisposable
    {
        private readonly TimerCallback callback;
        private readonly int interval;
        private readonly Timer timer;
        /// <summary>
        /// Volatile because Tick reads it on a pool thread while Start, Stop and Dispose write it
        /// on the caller's thread.
        /// </summary>
        private volatile bool running;

        public ServiceTimer(TimerCallback callback, int interval)
        {
            this.callback = callback;
            this.interval = interval;
            // Created disarmed; nothing fires until Start.
            timer = new Timer(Tick, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void Start()
        {
            running = true;
            // The period is Infinite, so the timer fires once and each firing must be re-armed by
            // Tick.
            timer.Change(interval, Timeout.Infinite);
        }

        public void Stop()
        {
            running = false;
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            // Cleared before disposing so that a callback finishing after this sees running false
            // and does not re-arm the timer.
            running = false;
            timer.Dispose();
        }

        private void Tick(object state)
        {
            if (!running)
                return;
            try
            {
                callback(state);
            }
            finally
            {
                // The timer is re-armed even when the callback throws. Checking running again
                // keeps a Stop made during the callback from being undone.
                if (running)
                    timer.Change(interval, Timeout.Infinite);
            }
        }
    }
}
