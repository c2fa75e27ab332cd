/*
 * Drives the real grill screen on Avalonia's headless platform. Each test builds a ScreenRun,
 * which starts App on a freshly written settings folder and runs a TCP server that answers
 * RenewLightningView with the View() fixture. Tests push further views through Server.SendToAll
 * and then check the visible TextBlocks, view-model properties, and the messages the screen sends
 * back in Received. Until pumps the UI dispatcher while waiting, since the headless UI advances
 * only when its jobs run.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.Models;
using LightningFront.CommonV2.Services;
using LightningFront.CommonV2.Services.Interfaces;
using LoadingStatus.Helpers.Enums;
using Splat;
using Xunit;
using ZalbeTro.ViewModels.Controls.Zones;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ZalbeTro.Views.Controls.Simple.Grill;
using ZalbeTro.Views.Controls.Simple.Grills;
using static ObreVex.Tests.Screen.ScreenRun;

namespace ObreVex.Tests.Screen;

/// <summary>
/// The grill screen's jobs, each from App.Start with the message-channel server as the plug-in.
/// </summary>
public class ScreenJobTests
{
    [AvaloniaFact]
    public void SettingsCheck_ValueRemoved_SettingsAndConnectionStepsShowError()
    {
        // Removing one required value must fail the settings step, and the step's message must
        // name the value as Section.Name.
        using var run = new ScreenRun(root => root.Element("FrontSettings").Element("FontColor").Remove());

        var steps = run.ViewModel.PluginStatus.ComponentStatuses;
        Assert.True(run.ViewModel.PluginStatus.IsShow);
        var settings = steps.Single(s => s.Messages?.Any(m => m.Contains("FrontSettings.FontColor")) == true);
        Assert.Equal("Ошибка", settings.Status);
        // Exactly two steps are in error: the one for settings, and one more that the test name
        // gives as the connection step.
        Assert.Equal(2, steps.Count(s => s.Status == "Ошибка"));
    }

    [AvaloniaFact]
    public void Connection_NothingListening_CountsAttemptsToTheFinalError()
    {
        // With listen false nothing answers on the port, and two connection attempts are allowed.
        using var run = new ScreenRun(root => root.Element("Server").Element("ConnectionAttempts").Value = "2", listen: false);
        var retries = new ConcurrentQueue<string>();
        var viewModel = run.ViewModel;
        ((INotifyPropertyChanged)viewModel).PropertyChanged += (_, e) =>
        {
            // Records each retry text the view model announces, in order.
            if (e.PropertyName == "TryCountMessage") retries.Enqueue(viewModel.TryCountMessage);
        };
        run.Window.Show();

        // The expected texts come from an ErrorParser built on default ExceptionSettings.
        var texts = new ErrorParser(new ExceptionSettings());
        Assert.True(Until(() => run.ViewModel.ErrorMessage == texts.GetRetryText()));
        // With two attempts allowed, exactly one retry text appears before the final error.
        Assert.Equal(new[] { texts.GetRetryText(1, 2, false) }, retries);
        Assert.True(run.ViewModel.HasError);
        Assert.False(run.ViewModel.TryCountMessageVisible);
    }

    [AvaloniaFact]
    public void ViewOverTheChannel_BecomesTilesOfThe3x2_4x2Or5x2LayoutByItsPlainCount()
    {
        using var run = new ScreenRun();
        run.Window.Show();

        // "Рыба" is the fourth plain item in the fixture, so seeing it means the first view has
        // been rendered.
        Assert.True(Until(() => VisibleTexts(run).Contains("Рыба")));
        Assert.True(Shown<Grills4x2Control>(run));
        Assert.False(Shown<Grills3x2Control>(run));
        Assert.False(run.ViewModel.PluginStatus.IsShow);
        var texts = VisibleTexts(run);
        // "Говядина" appears once as a plain item and once as a special item. "5" is a plain
        // amount, and "Лук" is the special item's grill info.
        Assert.Equal(2, texts.Count(t => t == "Говядина"));
        Assert.Contains("5", texts);
        Assert.Contains("Лук", texts);

        // View() builds a new object on each call, so the edits here do not carry over into later
        // views.
        var view = View();
        // Removing index 3 leaves three plain items, so the 3x2 layout must be shown. Adding a
        // plain item with SortIndex 4 below gives five plain items, so the 5x2 layout must be
        // shown.
        view.BaseProducts.RemoveAt(3);
        run.Server.SendToAll(view.Serialize());
        Assert.True(Until(() => Shown<Grills3x2Control>(run) && !Shown<Grills4x2Control>(run)));
        view = View();
        view.BaseProducts.Add(new BurgerMonitorProduct { Id = Guid.NewGuid(), Name = "Индейка", SortIndex = 4 });
        run.Server.SendToAll(view.Serialize());
        Assert.True(Until(() => Shown<Grills5x2Control>(run) && VisibleTexts(run).Contains("Индейка")));
    }

    [AvaloniaFact]
    public async Task Footer_ShowsTheClockScreenNameTouchscreenAndUhcFlagsAndThePluginsWarning()
    {
        using var run = new ScreenRun();
        run.Window.Show();
        // Waiting for the screen's request means a client is connected before SendToAll runs.
        Assert.True(Until(() => run.Received.Contains("RenewLightningView")));
        var view = View();
        view.UhcDataExchangeEnabled = true;
        view.ShowWarning = true;
        view.WarningMessage = "Нет связи с braratro";

        run.Server.SendToAll(view.Serialize());

        Assert.True(Until(() => VisibleTexts(run).Contains("Нет связи с braratro")));
        var texts = VisibleTexts(run);
        Assert.Contains("Гриль 1", texts);
        // Two "ВКЛ" flags and no "ВЫКЛ", which by the test's name are the touchscreen flag and the
        // UHC flag, both shown as on.
        Assert.Equal(2, texts.Count(t => t == "ВКЛ"));
        Assert.DoesNotContain("ВЫКЛ", texts);
        // After 1.5 seconds the clock has ticked at least once, so some visible text must parse as
        // HH:mm:ss and differ from "00:00:00".
        await Task.Delay(1500);
        Assert.Contains(VisibleTexts(run), t => t != "00:00:00" && DateTime.TryParseExact(t, "HH:mm:ss", null, DateTimeStyles.None, out _));
    }

    [AvaloniaFact]
    public void Sound_PlaysWhenTheCountsRise_AndNotWhenTheyFall()
    {
        using var run = new ScreenRun();
        run.Window.Show();
        Assert.True(Until(() => VisibleTexts(run).Contains("Рыба")));
        // Reads the player held by the screen's registered sound service through its private
        // soundPlayer field, so its plays can be counted.
        var player = (SoundPlayer)typeof(SoundPlayerService).GetField("soundPlayer", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Locator.Current.GetService<ISoundPlayerService>());
        var played = player.PlayCount;
        var view = View();

        // The third plain item drops from 5 to 4, which must not play a sound; the rise to 7 below
        // must play exactly once.
        view.BaseProducts[2].Amount = 4;
        run.Server.SendToAll(view.Serialize());
        Assert.True(Until(() => VisibleTexts(run).Contains("4")));
        Assert.Equal(played, player.PlayCount);

        view.BaseProducts[2].Amount = 7;
        run.Server.SendToAll(view.Serialize());
        Assert.True(Until(() => VisibleTexts(run).Contains("7")));
        Assert.Equal(played + 1, player.PlayCount);
    }

    [AvaloniaFact]
    public void TouchTaps_SendBumpByNumberOfTheTile()
    {
        using var run = new ScreenRun();
        // A tap before the window is up finds no TCP client yet and sends nothing.
        Assert.True(Until(() => ((GrillsViewModel)run.ViewModel.Grills).IsTouchScreenEnabled));
        // If this early tap were sent, it would show up in Received between the screen's request
        // and the two taps below.
        run.ViewModel.Grills.BumpGrill(0, false);
        run.Window.Show();
        Assert.True(Until(() => VisibleTexts(run).Contains("Рыба")));

        // The plain tile with SortIndex 2 holds Ids[2], and the special tile with SortIndex 1
        // holds Ids[5]. The flag sent with each message tells special from plain.
        Tap(run, run.Window.GetVisualDescendants().OfType<GrillControl>().Single(g => g.IsEffectivelyVisible && (g.DataContext as IBaseGrillViewModel)?.SortIndex == 2));
        Tap(run, run.Window.GetVisualDescendants().OfType<SpecialGrillControl>().Single(g => g.IsEffectivelyVisible && (g.DataContext as IBaseGrillViewModel)?.SortIndex == 1));

        Assert.True(Until(() => run.Received.Count >= 3));
        // Exactly three messages, in order, so nothing was sent by the tap made before the window
        // was shown.
        Assert.Equal(new[] { "RenewLightningView", $"BumpByNumber {Ids[2]} false", $"BumpByNumber {Ids[5]} true" }, run.Received);
    }

    [AvaloniaFact]
    public void TerminalLoadingStatusQuery_IsAnsweredWithTheScreensSteps()
    {
        using var run = new ScreenRun();
        run.Window.Show();
        Assert.True(Until(() => run.Received.Contains("RenewLightningView")));

        run.Server.SendToAll("TerminalLoadingStatus");

        Assert.True(Until(() => run.Received.Any(m => m.StartsWith("TerminalLoadingStatus "))));
        // Removes the keyword and the space, then deserializes the rest as XML.
        var answer = run.Received.Single(m => m.StartsWith("TerminalLoadingStatus "))["TerminalLoadingStatus ".Length..].Deserialize<PluginStatus>();
        Assert.Contains(answer.ComponentStatuses, s => s.Id == ComponentDefinitionStateId.Graphic && s.Status == Status.Success);
        Assert.Contains(answer.ComponentStatuses, s => s.Id == ComponentDefinitionStateId.TCPClient && s.Status == Status.Success);
    }

    [AvaloniaFact]
    public void OldOrdersPopup_ClosesOnItsTimerAndOnATap()
    {
        // An error flagged as an old-orders error. ScreenRun sets OldOrdersMessageTimeout to 2, so
        // in the first run the popup closes on its own within Until's 10 seconds.
        var error = View(new ErrorThatCanBeClose { IsErrorExists = true, IsOldOrdersError = true, ErrorMessage = "Старые заказы" }).Serialize();
        using (var run = new ScreenRun())
        {
            run.Window.Show();
            Assert.True(Until(() => run.Received.Contains("RenewLightningView")));
            run.Server.SendToAll(error);
            Assert.True(Until(() => run.ViewModel.ShowingErrorWithTimer));
            Assert.True(Until(() => !run.ViewModel.ShowingErrorWithTimer));
        }

        // Only the tap can close it within the hour its timer runs.
        using var tapped = new ScreenRun(root => root.Element("FrontSettings").Element("OldOrdersMessageTimeout").Value = "3600");
        tapped.Window.Show();
        Assert.True(Until(() => tapped.Received.Contains("RenewLightningView")));
        tapped.Server.SendToAll(error);
        Assert.True(Until(() => tapped.ViewModel.ShowingErrorWithTimer && VisibleTexts(tapped).Contains("Старые заказы")));
        Tap(tapped, tapped.Window.GetVisualDescendants().OfType<TextBlock>().Single(t => t.Text == "Старые заказы"));
        // Checked without Until, so the tap must close the popup during the input call itself.
        Assert.False(tapped.ViewModel.ShowingErrorWithTimer);
    }

    [AvaloniaFact]
    public void ClosingTheWindow_StopsTheAgentsClient()
    {
        using var run = new ScreenRun();
        run.Window.Show();
        Assert.True(Until(() => run.Received.Contains("RenewLightningView")));

        run.Window.Close();

        // The server counts the disconnect of the client as closing the window stops it.
        Assert.True(Until(() => run.Disconnected == 1));
    }

    /// <summary>
    /// Single throws unless exactly one such control exists. IsVisible is the control's own flag,
    /// whatever its ancestors' state.
    /// </summary>
    private static bool Shown<T>(ScreenRun run) where T : Visual => run.Window.GetVisualDescendants().OfType<T>().Single().IsVisible;

    /// <summary>
    /// IsEffectivelyVisible leaves out text hidden through any of its ancestors.
    /// </summary>
    private static string[] VisibleTexts(ScreenRun run) =>
        run.Window.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text).ToArray();

    private static void Tap(ScreenRun run, Visual target)
    {
        // Aims at the horizontal centre, 10 pixels below the target's top, converted into window
        // coordinates. Value throws if the target and the window share no visual root.
        var point = target.TranslatePoint(new Point(target.Bounds.Width / 2, 10), run.Window).Value;
        run.Window.MouseDown(point, MouseButton.Left);
        run.Window.MouseUp(point, MouseButton.Left);
    }
}
