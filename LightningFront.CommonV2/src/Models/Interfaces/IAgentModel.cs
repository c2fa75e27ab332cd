using LightningFront.CommonV2.Models.Interfaces.Infos.InputInfos;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;

namespace LightningFront.CommonV2.Models.Interfaces
{
    /// <summary>
    /// Sits between the agent and the view models: agent windows go out as window infos, input
    /// infos come in as agent inputs.
    /// </summary>
    public interface IAgentModel
    {
        delegate void AgentModelEventHandler(IWindowInfoBase window);

        event AgentModelEventHandler Event;

        void SendAction(IInputInfo action);

        void LetsGo(string argument);
    }
}
