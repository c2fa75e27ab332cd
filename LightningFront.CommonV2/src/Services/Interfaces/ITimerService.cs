/*
 * A disposable timer: StartTimer starts it, and subscribers listen on TickHandler.
 */
using System;

namespace LightningFront.CommonV2.Services.Interfaces
{
    public interface ITimerService : IDisposable
    {
        event EventHandler TickHandler;

        void StartTimer();
    }
}
