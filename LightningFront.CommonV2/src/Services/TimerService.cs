/*
 * Raises TickHandler once a second from an Avalonia DispatcherTimer, so handlers run on the UI
 * dispatcher thread. StartTimer does nothing while a timer exists. Dispose stops the timer,
 * unhooks the handler and clears it, after which StartTimer can create a new one.
 */
using System;
using Avalonia.Threading;
using LightningFront.CommonV2.Services.Interfaces;

namespace LightningFront.CommonV2.Services
{
    public class TimerService : ITimerService
    {
        public event EventHandler TickHandler;
        private DispatcherTimer liveTime { get; set; }

        public void StartTimer()
        {
            if (liveTime != null)
            {
                return;
            }

            liveTime = new DispatcherTimer();
            liveTime.Interval = TimeSpan.FromSeconds(1);
            liveTime.Tick += LiveTimeOnTick;
            liveTime.Start();
        }

        private void LiveTimeOnTick(object sender, EventArgs e)
        {
            TickHandler?.Invoke(this, e);
        }

        ~TimerService()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // The finalizer path returns here and leaves the dispatcher timer untouched.
            if (!disposing)
            {
                return;
            }

            if (liveTime == null)
            {
                return;
            }

            liveTime.Stop();
            liveTime.Tick -= LiveTimeOnTick;
            liveTime = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
