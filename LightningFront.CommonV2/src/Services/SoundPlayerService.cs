/*
 * Wraps a WAV-file player that can be played, stopped and disposed, and rebuilds the player on
 * demand. Init creates and synchronously loads a SoundPlayer only when the file exists. The
 * player's Disposed event sets isDisposed, so later calls also notice a player disposed from
 * outside.
 */
using System;
using System.IO;
using System.Media;
using LightningFront.CommonV2.Services.Interfaces;
using Brarovo.Common.Logging.Interfaces;

namespace LightningFront.CommonV2.Services
{
    public class SoundPlayerService : ISoundPlayerService
    {
        private SoundPlayer soundPlayer;
        private readonly string soundPath;
        private readonly ILog logger;
        private bool isDisposed;

        public SoundPlayerService(string soundPath, ILog logger)
        {
            this.soundPath = soundPath;
            this.logger = logger;
            Init();
        }

        ~SoundPlayerService()
        {
            Dispose(false);
        }

        private void Init()
        {
            logger.Info($"Init SoundPlayerService, soundPath = \"{soundPath}\"");
            // With no file the player stays null, and PlaySound retries Init on each call, so a
            // file added later is picked up.
            if (!File.Exists(soundPath))
            {
                return;
            }

            isDisposed = false;
            soundPlayer = new SoundPlayer(soundPath);
            soundPlayer.Disposed += SoundPlayerOnDisposed;
            soundPlayer?.Load();
        }

        public void PlaySound()
        {
            // Stopping first makes a repeated call restart the sound from the beginning.
            StopSound();
            logger.Info($"Play sound, soundPath = \"{soundPath}\"");
            if (soundPlayer == null || isDisposed)
            {
                // This also runs after Dispose, creating a fresh player and clearing isDisposed.
                Init();
            }

            if (soundPlayer != null && !isDisposed && soundPlayer.IsLoadCompleted)
            {
                soundPlayer.Play();
            }
        }

        public void StopSound()
        {
            logger.Info($"Stop sound, soundPath = \"{soundPath}\"");
            if (soundPlayer == null || isDisposed)
            {
                return;
            }

            if (soundPlayer != null && !isDisposed && soundPlayer.IsLoadCompleted)
            {
                soundPlayer?.Stop();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both paths behave the same, so the finalizer also disposes the player.
        /// </summary>
        public void Dispose(bool disposing)
        {
            logger.Info("Dispose sound player");
            if (isDisposed)
            {
                return;
            }

            soundPlayer?.Dispose();
            isDisposed = true;
        }

        private void SoundPlayerOnDisposed(object sender, EventArgs e)
        {
            isDisposed = true;
        }
    }
}
