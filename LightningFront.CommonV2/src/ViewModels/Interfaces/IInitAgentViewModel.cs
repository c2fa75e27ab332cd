namespace LightningFront.CommonV2.ViewModels.Interfaces
{
    public interface IInitAgentViewModel
    {
        /// <summary>
        /// Starts the agent for the screen named by the argument.
        /// </summary>
        void LetsGo(string argument);
    }
}
