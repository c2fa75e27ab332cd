using LightningFront.CommonV2.Communication.Interfaces.Inputs;
using LightningFront.CommonV2.Communication.Interfaces.Window;

namespace LightningFront.CommonV2.Communication.Interfaces
{
    /// <summary>
    /// Business side of a screen: started with the screen name, takes inputs and raises each new
    /// window state through Event.
    /// </summary>
    public interface IAgent
    {
        delegate void AgentEventHandler(IWindow window);

        event AgentEventHandler Event;

        void Start(string argument);

        void Stop();

        void Send(IInput input);
    }
}
