// Stand-in for System.Media.SoundPlayer (Windows only; there is no sound device here): loads the
// sound file into memory and records each play instead of sending it to a device.
using System.IO;

namespace System.Media;

public class SoundPlayer : IDisposable
{
    private byte[] sound;

    public SoundPlayer(string soundLocation)
    {
        SoundLocation = soundLocation;
    }

    public event EventHandler Disposed;

    public string SoundLocation { get; }

    public bool IsLoadCompleted { get; private set; }

    /// <summary>
    /// Times Play has run since the player was made.
    /// </summary>
    public int PlayCount { get; private set; }

    public bool IsPlaying { get; private set; }

    public void Load()
    {
        sound = File.ReadAllBytes(SoundLocation);
        IsLoadCompleted = true;
    }

    public void Play()
    {
        if (!IsLoadCompleted)
        {
            Load();
        }

        PlayCount++;
        IsPlaying = sound.Length > 0;
    }

    public void Stop()
    {
        IsPlaying = false;
    }

    public void Dispose()
    {
        sound = null;
        IsLoadCompleted = false;
        Disposed?.Invoke(this, EventArgs.Empty);
    }
}
