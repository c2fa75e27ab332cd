/*
 * Builds and starts the Avalonia desktop application for one screen, named by the first
 * command-line argument. Start creates the log and the settings, moves the settings to the
 * screen's folder, and registers the log, error parser, timer and sound player in Splat's locator
 * so that code without constructor access can resolve them. It then builds a component checker,
 * hands it to the business logic behind the agent, and wires the view models into the main window.
 * The window's Opened handler moves it to the configured screen, applies full screen and reports
 * the Graphic component as succeeded.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Brarovo.Common.Config;
using Brarovo.Common.Logging.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;
using LightningFront.CommonV2.Services;
using LightningFront.CommonV2.Services.Interfaces;
using LoadingStatus.Checker;
using Splat;
using ZalbeTro.Domain.BussinesLogic;
using ZalbeTro.Domain.Configs;
using ZalbeTro.Domain.Logging;
using ZalbeTro.Models;
using ZalbeTro.Models.LoadingStatus;
using ZalbeTro.ViewModels;
using ZalbeTro.ViewModels.Controls.Zones;
using ZalbeTro.ViewModels.Factories;
using ZalbeTro.ViewModels.LoadingStatus;
using ZalbeTro.ViewModels.Style;
using ZalbeTro.Views;

namespace ZalbeTro;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // With no arguments, or a null Args, the screen passed on is the empty string.
            desktop.MainWindow = Start(desktop.Args?.FirstOrDefault() ?? string.Empty);
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Joins the program's parts for one screen and starts the agent. The TCP client starts once
    /// the window is shown, and closing the window stops the agent.
    /// </summary>
    public static MainWindow Start(string screen)
    {
        var log = new BussinesZalbeTroLog("ZalbeTro");
        var configs = new Configs();
        try
        {
            // This runs before FrontConfig is read further down, so the screen's folder is chosen
            // first.
            configs.ChangeDirectoryForSettings(screen);
        }
        catch (Exception e)
        {
            // The defaults stay in force; the settings check shows what is wrong.
            log.Error(e.ToString());
        }

        var frontConfig = configs.FrontConfig;
        var errorParser = new ErrorParser(frontConfig.ExceptionSettings);
        // These are registered before any view exists; the main window looks up
        // ISoundPlayerService here each time a sound is due.
        Locator.CurrentMutable.RegisterConstant<ILog>(log);
        Locator.CurrentMutable.RegisterConstant<IErrorParser>(errorParser);
        Locator.CurrentMutable.RegisterConstant<ITimerService>(new TimerService());
        // With SoundName null the path is the assets folder itself, since Path.Combine with an
        // empty second part returns the first.
        Locator.CurrentMutable.RegisterConstant<ISoundPlayerService>(
            new SoundPlayerService(Path.Combine(Config.PathToAssets, frontConfig.Sound.SoundName ?? string.Empty), log));

        var checker = new ComponentChecker<IComponentDefinitionState>();
        checker.BuildDefinitions(screen, configs, log.CurrentLogger);
        // Graphic and TCPClient are added on top of the definitions built from the settings; the
        // same checker object then goes into the business logic, so both work on one set of
        // definitions.
        checker.AddComponentDefinition(new ComponentDefinition<IComponentDefinitionState>(
            new ComponentDefinitionState { Id = ComponentDefinitionStateId.Graphic }));
        checker.AddComponentDefinition(new ComponentDefinition<IComponentDefinitionState>(
            new ComponentDefinitionState { Id = ComponentDefinitionStateId.TCPClient }));

        var agent = new AgentModel(new LightningBusinessLogic(checker, log, frontConfig, errorParser), configs);
        var style = new StyleViewModel();
        var viewModel = new ZalbeTroViewModel(agent, style,
            new GrillsViewModel(agent, new GrillFactory(style), new SpecialGrillFactory(style)),
            new FooterViewModel(), new PluginStatusViewModel());

        var window = new MainWindow { ViewModel = viewModel };
        window.Opened += (_, _) =>
        {
            var screens = window.Screens.All;
            // An index past the end, for example 2 with two screens, leaves the window where the
            // platform put it.
            if (frontConfig.FrontSettings.DesiredScreenIndex < screens.Count)
            {
                window.Position = screens[frontConfig.FrontSettings.DesiredScreenIndex].Bounds.Position;
            }

            if (frontConfig.FrontSettings.FullScreenEnabled)
            {
                window.WindowState = WindowState.FullScreen;
            }

            // Graphic is reported as succeeded only once the window is actually open, not when it
            // is built.
            checker.GetComponentDefinitionByStateId(ComponentDefinitionStateId.Graphic).Success();
        };
        viewModel.LetsGo(screen);
        return window;
    }
}
