// Stand-in for System.Media.SoundPlayer (Windows only; there is no sound device here): reads the
// sound file and records each play instead of sending it to a device.
using System.IO;

namespace System.Media;

public class SoundPlayer : IDisposable
{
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

    public void Load()
    {
        File.ReadAllBytes(SoundLocation);
        IsLoadCompleted = true;
    }

    public void Play()
    {
        if (!IsLoadCompleted)
        {
            Load();
        }

        PlayCount++;
    }

    public void Stop()
    {
        // nothing plays on a device to stop
    }

    public void Dispose()
    {
        IsLoadCompleted = false;
        Disposed?.Invoke(this, EventArgs.Empty);
    }
}
