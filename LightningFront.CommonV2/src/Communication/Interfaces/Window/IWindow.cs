namespace LightningFront.CommonV2.Communication.Interfaces.Window
{
    /// <summary>
    /// Marker of a screen state raised by the agent.
    /// </summary>
    public interface IWindow
    {
    }
}
