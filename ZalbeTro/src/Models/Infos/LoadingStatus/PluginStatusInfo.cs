/*
 * Data for the loading-status view, one entry per component step with its title, status text,
 * colour and messages, as InfoHelper.FillPluginStatus builds it.
 */
using ZalbeTro.Models.Interfaces.LoadingStatus;

namespace ZalbeTro.Models.Infos.LoadingStatus;

public class PluginStatusInfo : IPluginStatusInfo
{
    public IComponentStatusInfo[] ComponentStatuses { get; set; }
}

public class ComponentStatusInfo : IComponentStatusInfo
{
    public string Title { get; set; }

    public string Status { get; set; }

    public string Color { get; set; }

    public string[] Messages { get; set; }
}
