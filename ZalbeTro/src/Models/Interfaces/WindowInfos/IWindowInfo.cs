using ZalbeTro.Models.Interfaces.ControlInfos;
using ZalbeTro.Models.Interfaces.LoadingStatus;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;

namespace ZalbeTro.Models.Interfaces.WindowInfos;

/// <summary>
/// Whole screen state. Its parts match the Style, Grills, PluginStatus, sound and error members of
/// IZalbeTroViewModel.
/// </summary>
public interface IWindowInfo : IWindowInfoBase
{
    IStyleConfigInfo StyleConfig { get; set; }

    IGrillContainerInfo GrillContainer { get; set; }

    bool IsNeedPlaySound { get; set; }

    IPluginStatusInfo PluginStatus { get; set; }
    
    IErrorWithTimerInfo ErrorWithTimer { get; set; }

}
