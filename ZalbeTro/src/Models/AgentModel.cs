/*
 * Turns each window raised by the agent into a WindowInfo built through InfoHelper and re-raises
 * it as Event. In the other direction, it converts input infos from the UI into agent inputs and
 * sends them. The grill totals of the previous window are kept between calls for the sound step.
 * The constructor subscribes to the agent, and Stop unsubscribes before stopping it.
 */
using System.Linq;
using ZalbeTro.Domain.BussinesLogic.Inputs;
using ZalbeTro.Domain.Configs.Interfaces;
using ZalbeTro.Models.Helpers;
using ZalbeTro.Models.Infos.InputInfos;
using ZalbeTro.Models.Infos.WindowInfos;
using LightningFront.CommonV2.Communication.Interfaces;
using LightningFront.CommonV2.Communication.Interfaces.Inputs;
using LightningFront.CommonV2.Communication.Interfaces.Window;
using LightningFront.CommonV2.Enums;
using LightningFront.CommonV2.Models.Interfaces;
using LightningFront.CommonV2.Models.Interfaces.Infos.InputInfos;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;

namespace ZalbeTro.Models
{
    public class AgentModel : IAgentModel
    {
        #region Grill

        /// <summary>
        /// Sum of Count over the grills of the most recent window that carried a grill list; zero
        /// until the first such window, and passed only to the sound step.
        /// </summary>
        private int recentGrill;
        private int recentSpecialGrill;

        #endregion

        private readonly IConfigs configs;

        public IAgent Agent { get; private set; }

        public event IAgentModel.AgentModelEventHandler Event;

        public AgentModel(IAgent agent, IConfigs configs)
        {
            this.configs = configs;
            this.Agent = agent;

            // An empty handler lets Event(windowInfo) be raised without a null check when no view
            // has subscribed.
            Event = window => { };
            Agent.Event += DataReceiver;
        }

        public void DataReceiver(IWindow window)
        {
            var windowInfo = new WindowInfo
            {
                StyleConfig = InfoHelper.FillStyle(configs),
                GrillContainer = InfoHelper.FillGrillContainer(window, configs),
                UhcDataExchangeEnabled = InfoHelper.FillUhcDataExchangeEnabled(window),
                Window = InfoHelper.GetMachineName(configs)
            };

            InfoHelper.SetErrorMessage(        window, windowInfo);
            InfoHelper.SetWarningMessage(      window, windowInfo);

            // Runs before the totals below are refreshed, so it receives the previous window's
            // counts. For example, if the old counts were 2 and 3 and the new ones are 1, 2 and 3,
            // it gets 5, and 6 is stored afterwards.
            InfoHelper.SetIsNeedPlaySound(     windowInfo, configs, recentGrill, recentSpecialGrill);
            
            // A missing container or list keeps the old total instead of resetting it to zero.
            if (windowInfo.GrillContainer is not null)
            {
                if (windowInfo.GrillContainer.SpecialGrills is not null)
                {
                    recentSpecialGrill = windowInfo.GrillContainer.SpecialGrills.Sum(special => special.Count);
                }

                if (windowInfo.GrillContainer.Grills is not null)
                {
                    recentGrill = windowInfo.GrillContainer.Grills.Sum(grill => grill.Count);
                }
            }

            InfoHelper.FillPluginStatus(        window, windowInfo);
            InfoHelper.FillErrorThatCanBeClosed(window, windowInfo, configs);
            
            Event(windowInfo);
        }

        /// <summary>
        /// A null action, an unlisted type, or a Bump type whose object is not a BumpInfo leaves
        /// input null, and then nothing is sent.
        /// </summary>
        public void SendAction(IInputInfo action)
        {
            IInput input = null;

            switch (action?.Type)
            {
                case InputType.GraphicClosing:
                    input = new GraphicClosing();
                    break;
                case InputType.Bump:
                    if (action is BumpInfo bump)
                    {
                        input = new BumpInput
                        {
                            command = action.Id,
                            SortIndex = bump.SortIndex,
                            isSpecGrill = bump.IsSpecGrill
                        };
                    }

                    break;
                case InputType.OpCommand:
                case InputType.Key:
                    // The runtime class of the info decides between key and command input,
                    // whichever of the two Types it carries.
                    switch (action)
                    {
                        case KeyInfo:
                            input = new KeyInput
                            {
                                command = action.Id
                            };
                            break;
                        case CommandInfo:

                            input = new CommandInput
                            {
                                command = action.Id
                            };
                            break;
                    }

                    break;
            }

            if (input is not null)
            {
                Agent.Send(input);
            }
        }

        public void LetsGo(string argument)
        {
            Agent.Start(argument);
        }

        public void Stop()
        {
            // Unsubscribing first stops windows raised during shutdown from reaching DataReceiver.
            Agent.Event -= DataReceiver;
            Agent.Stop();
        }
    }
}
