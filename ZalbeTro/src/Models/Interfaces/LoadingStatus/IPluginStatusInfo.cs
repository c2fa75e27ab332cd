/*
 * Wraps an array of component statuses for the loading status display.
 */
namespace ZalbeTro.Models.Interfaces.LoadingStatus;

public interface IPluginStatusInfo
{
    IComponentStatusInfo[] ComponentStatuses { get; set; }
}
