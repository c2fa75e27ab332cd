namespace LightningFront.CommonV2.Communication.Interfaces.Inputs
{
    /// <summary>
    /// Marker of an input sent to the agent.
    /// </summary>
    public interface IInput
    {
    }
}
