/*
 * Checks screen rules with no server. It tests the settings check against a missing folder and a
 * thinned copy of the shipped file. It maps keypad actions to the commands built from a
 * LightningView fed the ScreenRun fixture. It shows the grills control without a view model, and
 * decides sound with only the first sound enabled.
 */
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Brarovo.Common.Config;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Enums;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.Models;
using LoadingStatus.Checker;
using Xunit;
using ZalbeTro.Domain.BussinesLogic.Logics;
using ZalbeTro.Domain.Configs;
using ZalbeTro.Models.Helpers;
using ZalbeTro.Models.Infos.ControlInfos;
using ZalbeTro.Models.Infos.WindowInfos;
using ZalbeTro.Services;
using ZalbeTro.Views.Controls.Zones;
using static ObreVex.Tests.Screen.ScreenRun;

namespace ObreVex.Tests.Screen;

public class ScreenRuleTests
{
    [Fact]
    public void SettingsCheck_NeedsTheFileAndEveryValueOfTheSectionsItHolds()
    {
        // A screen folder that does not exist fails the check with one shown message naming the
        // file and one logged message with the full path.
        Assert.False(SettingsServices.Check("NoSuchScreen", out var shown, out var logged));
        Assert.Contains("SettingsFrontBB.xml", shown.Single());
        Assert.Contains(Path.Combine(Config.PathToPar, "NoSuchScreen"), logged.Single());

        // [IgnoreCheck] may be missing, [IgnoreValue] blank, and a whole section may be left out.
        Assert.True(SettingsServices.Check(WriteSettings(root =>
        {
            root.Element("FrontSettings").Element("DesiredScreenIndex").Remove();
            root.Element("Server").Element("SecondServerLastIpOctet").Value = "";
            root.Element("TerminalName").Remove();
        }), out shown, out _));
        // Nothing is shown, so the removed and blanked values count as optional.
        Assert.Empty(shown);
    }

    [Fact]
    public void KeypadKeys_BumpPlainThenSpecialTilesByKeyNumber()
    {
        // The view is built directly and fed the serialized fixture, so UserActions sees four
        // plain tiles and two special tiles.
        var view = new LightningView(new ComponentChecker<IComponentDefinitionState>(), _ => { }, null, new ExceptionSettings(), new ErrorParser(null));
        view.Update(View().Serialize());
        var actions = new UserActions(view);

        // With four plain tiles keys 1-4 are plain and 5-8 special.
        Assert.Equal($"Bump {Ids[3]} false", actions.ProcessInputs(ActionType.BumpOrderFour));
        // Key six is past the four plain keys, so it picks the second special tile (6 − 4 = 2).
        // That tile has SortIndex 1, so it holds Ids[5].
        Assert.Equal($"Bump {Ids[5]} true", actions.ProcessInputs(ActionType.BumpOrderSix));
        Assert.Equal("DropOrders", actions.ProcessInputs(ActionType.LightningViewDropOrders));
        // The drop-grills action returns its own name as the command text.
        Assert.Equal("LightningViewDropGrils", actions.ProcessInputs(ActionType.LightningViewDropGrils));
    }

    [AvaloniaFact]
    public void GrillsControl_ShownWithoutAViewModel_LeavesTheLayoutsAlone()
    {
        var window = new Window { Content = new GrillsControl() };
        window.Show();
        // The test passes if the layout pass runs without throwing.
        Dispatcher.UIThread.RunJobs();
        window.Close();
    }

    [Fact]
    public void Sound_WithOnlyTheFirstSoundOn_PlaysOnlyWhenTheFirstItemAppears()
    {
        var configs = new Configs();
        configs.ChangeDirectoryForSettings("Screen1");
        // A single grill whose Count is 2.
        var window = new WindowInfo { GrillContainer = new GrillContainerInfo { Grills = new[] { new GrillInfo { Count = 2 } } } };

        configs.FrontConfig.Sound.SoundAllEnabled = false;
        // With all sounds off, the arguments 1, 0 leave the flag false, while 0, 0 set it. By the
        // test's name, only the first item appearing plays a sound.
        InfoHelper.SetIsNeedPlaySound(window, configs, 1, 0);
        Assert.False(window.IsNeedPlaySound);
        InfoHelper.SetIsNeedPlaySound(window, configs, 0, 0);
        Assert.True(window.IsNeedPlaySound);
    }
}
