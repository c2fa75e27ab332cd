using System.Collections.Generic;

namespace Brarovo.Front.Api.ObreVex.Common.Models
{
    /// <summary>
    /// Loading steps of a program, sent inside BurgerMonitorView and as the screen's answer to a
    /// TerminalLoadingStatus query.
    /// </summary>
    public class PluginStatus
    {
        public List<ComponentStatus> ComponentStatuses { get; set; } = new List<ComponentStatus>();
    }
}
