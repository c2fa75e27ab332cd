/*
 * Maps the agent's domain Window and the screen's FrontConfig onto the pieces of a WindowInfo:
 * style, tile lists with their colours, error and warning texts, loading steps, the timed error
 * and the sound flag. The Fill methods that return a value build a new part, while the others
 * write into a WindowInfo passed in. SetIsNeedPlaySound compares the new totals against totals the
 * caller keeps from the previous window, so the caller must pass the counts it last saw.
 */
using System;
using System.ComponentModel;
using System.Linq;
using LightningFront.CommonV2.Communication.Interfaces.Window;
using LoadingStatus.Helpers.Enums.Attributes;
using LoadingStatus.Helpers.Enums.Helpers;
using ZalbeTro.Domain.Configs.Interfaces;
using ZalbeTro.Models.Infos.ControlInfos;
using ZalbeTro.Models.Infos.LoadingStatus;
using ZalbeTro.Models.Infos.WindowInfos;
using ZalbeTro.Models.Interfaces.ControlInfos;
using ZalbeTro.Models.Interfaces.LoadingStatus;
using Window = ZalbeTro.Domain.BussinesLogic.Entities.Window;

namespace ZalbeTro.Models.Helpers;

/// <summary>
/// Builds the parts of a WindowInfo from the agent's window and the screen's settings. A window
/// that is not the domain's Window fills nothing.
/// </summary>
public static class InfoHelper
{
    public static IStyleConfigInfo FillStyle(IConfigs configs)
    {
        // FrontConfig and FrontSettings are dereferenced without a check, so both must be set;
        // only Images may be absent, which gives a null ImageNoFileName.
        var settings = configs.FrontConfig.FrontSettings;
        // The special grill font size comes from the FontSizeRemovedModifiers setting.
        return new StyleConfigInfo
        {
            EmptyCellsColor = settings.EmptyCellsColor,
            FullCellsColor = settings.FullCellsColor,
            Font = settings.Font,
            FontColor = settings.FontColor,
            FontSizeForGrill = settings.FontSizeForGrill,
            FontSizeForSpecGrill = settings.FontSizeRemovedModifiers,
            FontWeight = settings.FontWeight,
            IsActiveTouchscreen = settings.TouchscreenEnabled,
            IsFullScreen = settings.FullScreenEnabled,
            ImageNoFileName = configs.FrontConfig.Images?.ImageNoFileName,
            DesiredScreenIndex = settings.DesiredScreenIndex
        };
    }

    /// <summary>
    /// A tile with something to cook gets FullCellsColor, an empty one EmptyCellsColor. A list the
    /// window does not carry stays null.
    /// </summary>
    public static IGrillContainerInfo FillGrillContainer(IWindow window, IConfigs configs)
    {
        if (window is not Window w)
        {
            return null;
        }

        var settings = configs.FrontConfig.FrontSettings;
        return new GrillContainerInfo
        {
            Grills = w.Grils?.Select(g => (IGrillInfo)new GrillInfo
            {
                // Index becomes SortIndex, the slot the layout puts the tile in; a Count of 3
                // gives FullCellsColor, while 0 or a negative count gives EmptyCellsColor.
                SortIndex = g.Index,
                Title = g.Title,
                Count = g.Count,
                Background = g.Count > 0 ? settings.FullCellsColor : settings.EmptyCellsColor
            }).ToArray(),
            SpecialGrills = w.SpecGrils?.Select(g => (ISpecialGrillInfo)new SpecialGrillInfo
            {
                // A null ModificatorList leaves ModificatorInfos null; otherwise the modifiers
                // keep their order.
                SortIndex = g.Index,
                Title = g.Title,
                Count = g.Count,
                Background = g.Count > 0 ? settings.FullCellsColor : settings.EmptyCellsColor,
                ModificatorInfos = g.ModificatorList?.Select(m => (IModificatorInfo)new ModificatorInfo
                {
                    Name = m.Name,
                    IsWithout = m.IsWithout
                }).ToList()
            }).ToArray()
        };
    }

    public static bool FillUhcDataExchangeEnabled(IWindow window)
    {
        // Anything that is not the domain Window reads as false.
        return window is Window w && w.UhcDataExchangeEnabled;
    }

    /// <summary>
    /// The screen's display name from the settings, else the machine's name.
    /// </summary>
    public static string GetMachineName(IConfigs configs)
    {
        var name = configs.FrontConfig.TerminalName?.DisplayName;
        // A blank display name, such as two spaces, counts as missing too.
        return string.IsNullOrWhiteSpace(name) ? Environment.MachineName : name;
    }

    public static void SetErrorMessage(IWindow window, WindowInfo windowInfo)
    {
        if (window is Window w)
        {
            windowInfo.ExceptionMessage = w.ExceptionMessage;
            windowInfo.TryCount = w.TryCount;
            windowInfo.MaxAttempts = w.MaxAttempts;
        }
    }

    public static void SetWarningMessage(IWindow window, WindowInfo windowInfo)
    {
        if (window is Window w)
        {
            windowInfo.ShowWarning = w.ShowWarning;
            windowInfo.WarningMessage = w.WarningMessage;
        }
    }

    /// <summary>
    /// With SoundAllEnabled a sound plays whenever the plain or the special total rises; with
    /// SoundFirstEnabled when something to cook appears on an empty screen. A list the window does
    /// not carry counts as unchanged.
    /// </summary>
    public static void SetIsNeedPlaySound(WindowInfo windowInfo, IConfigs configs, int recentGrill, int recentSpecialGrill)
    {
        var sound = configs.FrontConfig.Sound;
        // A missing list falls back to the previous total. Example: previous totals of 2 plain and
        // 0 special, with new lists summing to 3 and 0, give rose true; previous 0 and 0 with new
        // 1 and 0 give first true.
        var grill = windowInfo.GrillContainer?.Grills?.Sum(g => g.Count) ?? recentGrill;
        var specialGrill = windowInfo.GrillContainer?.SpecialGrills?.Sum(g => g.Count) ?? recentSpecialGrill;
        // A drop in either total never counts as a rise.
        var rose = grill > recentGrill || specialGrill > recentSpecialGrill;
        var first = recentGrill + recentSpecialGrill == 0 && grill + specialGrill > 0;
        // && binds tighter than ||, so each switch pairs with its own condition; a null Sound
        // section always gives false.
        windowInfo.IsNeedPlaySound = sound != null && (sound.SoundAllEnabled && rose || sound.SoundFirstEnabled && first);
    }

    /// <summary>
    /// Each step is shown by its description, with its status's text and colour.
    /// </summary>
    public static void FillPluginStatus(IWindow window, WindowInfo windowInfo)
    {
        // Without a domain Window carrying a PluginStatus, windowInfo.PluginStatus keeps whatever
        // it held before.
        if (window is not Window { PluginStatus: not null } w)
        {
            return;
        }

        windowInfo.PluginStatus = new PluginStatusInfo
        {
            ComponentStatuses = w.PluginStatus.ComponentStatuses.Select(c =>
            {
                // A status with no StatusValueAttribute gives null text and colour; an Id with no
                // Description falls back to its ToString text.
                var status = EnumHelper.GetAttributeOfType<StatusValueAttribute>(c.Status);
                return (IComponentStatusInfo)new ComponentStatusInfo
                {
                    Title = EnumHelper.GetAttributeOfType<DescriptionAttribute>(c.Id)?.Description ?? c.Id.ToString(),
                    Status = status?.Text,
                    Color = status?.Color,
                    Messages = c.Messages
                };
            }).ToArray()
        };
    }

    public static void FillErrorThatCanBeClosed(IWindow window, WindowInfo windowInfo, IConfigs configs)
    {
        if (window is Window w)
        {
            // The four flags and the message come from the window; only the timeout comes from the
            // settings.
            windowInfo.ErrorWithTimer = new ErrorWithTimerInfo
            {
                ShowingOldOrdersError = w.ShowingOldOrdersError,
                ShowingErrorWithTimer = w.ShowingErrorWithTimer,
                HidingErrorWithTimer = w.HidingErrorWithTimer,
                MessageErrorWithTimer = w.MessageErrorWithTimer,
                OldOrdersMessageTimeout = configs.FrontConfig.FrontSettings.OldOrdersMessageTimeout
            };
        }
    }
}
