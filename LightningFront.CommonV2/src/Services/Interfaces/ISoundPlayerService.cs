/*
 * Sound playback that can be started, stopped and later disposed.
 */
using System;

namespace LightningFront.CommonV2.Services.Interfaces
{
    public interface ISoundPlayerService : IDisposable
    {
        void PlaySound();

        void StopSound();
    }
}
