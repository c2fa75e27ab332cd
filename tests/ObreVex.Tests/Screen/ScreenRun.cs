/*
 * Hosts the grill screen for tests. The assembly attributes make ScreenRun the headless Avalonia
 * application. Each ScreenRun writes a new screen folder from the shipped Screen1 settings. When
 * listening, it starts a BrarovoTcpServer on the folder's port that records every message and
 * answers RenewLightningView with the View() fixture, then starts App on that folder. Until is the
 * way to wait, because the UI advances only while it pumps the dispatcher. Dispose closes the
 * window, stops the server and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Brarovo.Common.Config;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Brarovo.MessageChannel.Tcp.Server;
using LoadingStatus.Helpers.Enums;
using ZalbeTro;
using ZalbeTro.ViewModels.Interfaces;
using ZalbeTro.Views;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(ObreVex.Tests.Screen.ScreenRun))]
// One application for every test, as the program has one: the footer keeps the first timer service.
[assembly: Avalonia.Headless.AvaloniaTestIsolation(Avalonia.Headless.AvaloniaTestIsolationLevel.PerAssembly)]

namespace ObreVex.Tests.Screen;

/// <summary>
/// One grill screen started as its App starts it, for a screen folder written from the shipped
/// Screen1 settings, with the message-channel server standing in for the plug-in on a free port.
/// </summary>
public sealed class ScreenRun : IDisposable
{
    /// <summary>
    /// Six ids whose first field holds 1 to 6 and whose other parts are zero. For example, Ids[0]
    /// is 00000001-0000-0000-0000-000000000000.
    /// </summary>
    public static readonly Guid[] Ids = Enumerable.Range(1, 6).Select(i => new Guid(i, 0, 0, new byte[8])).ToArray();

    /// <summary>
    /// Every message the screen sends, in arrival order.
    /// </summary>
    public readonly ConcurrentQueue<string> Received = new();
    public readonly BrarovoTcpServer Server;
    public readonly MainWindow Window;
    /// <summary>
    /// Incremented with Interlocked from the server's thread and read by tests through Until.
    /// </summary>
    public int Disconnected;
    private readonly string screen;

    /// <summary>
    /// The headless application that the assembly attribute builds once for the whole test
    /// assembly.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseReactiveUI().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    public ScreenRun(Action<XElement> edit = null, bool listen = true)
    {
        var port = FreePort();
        screen = WriteSettings(root =>
        {
            root.Element("Server").Element("TcpPortNumber").Value = port.ToString();
            // Short timeouts keep the tests quick. The caller's edit runs last, so it can replace
            // any of these values.
            root.Element("Server").Element("ConnectionTimeout").Value = "1000";
            root.Element("FrontSettings").Element("OldOrdersMessageTimeout").Value = "2";
            edit?.Invoke(root);
        });
        // With listen false, Server stays null and nothing accepts connections on the port.
        if (listen)
        {
            Server = new BrarovoTcpServer(port, null);
            Server.MessageReceived += (_, e) =>
            {
                Received.Enqueue(e.Message);
                if (e.Message == "RenewLightningView")
                    Server.SendMessage(e.ClientId, View().Serialize());
            };
            Server.ClientDisconnected += (_, _) => Interlocked.Increment(ref Disconnected);
            Server.Start();
        }

        // The server is already started here, so the screen's first connection attempt can
        // succeed.
        Window = App.Start(screen);
    }

    public IZalbeTroViewModel ViewModel => Window.ViewModel;

    /// <summary>
    /// Writes Par/&lt;new screen&gt;/SettingsFrontBB.xml from the shipped Screen1 file after edit.
    /// </summary>
    public static string WriteSettings(Action<XElement> edit)
    {
        var settings = XDocument.Load(Path.Combine(Config.PathToPar, "Screen1", "SettingsFrontBB.xml"));
        edit(settings.Root);
        // "Test" followed by 32 hex digits gives each run its own folder.
        var screen = "Test" + Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(Path.Combine(Config.PathToPar, screen));
        settings.Save(Path.Combine(Config.PathToPar, screen, "SettingsFrontBB.xml"));
        return screen;
    }

    /// <summary>
    /// Four plain items (SortIndex 0..3) and two special ones (0..1), as the plug-in sends them.
    /// </summary>
    public static BurgerMonitorView View(ErrorThatCanBeClose error = null) => new()
    {
        BaseProducts = new List<BurgerMonitorProduct>
        {
            new() { Id = Ids[0], Name = "Говядина", Amount = 2, SortIndex = 0 },
            new() { Id = Ids[1], Name = "Курица", Amount = 0, SortIndex = 1 },
            new() { Id = Ids[2], Name = "Свинина", Amount = 5, SortIndex = 2 },
            new() { Id = Ids[3], Name = "Рыба", Amount = 1, SortIndex = 3 },
            new() { Id = Ids[4], Name = "Говядина", Amount = 3, SortIndex = 0, HasSpecialGrill = true,
                SpecialGrillInfos = new() { new() { Name = "Лук", Present = false } } },
            new() { Id = Ids[5], Name = "Курица", Amount = 1, SortIndex = 1, HasSpecialGrill = true },
        },
        PluginStatus = new PluginStatus { ComponentStatuses = new() { new() { Id = ComponentDefinitionStateId.Settings, Status = Status.Success } } },
        ErrorThatCanBeClose = error
    };

    /// <summary>
    /// Runs the UI thread's jobs until the condition holds; false after the timeout.
    /// </summary>
    public static bool Until(Func<bool> condition, int milliseconds = 10000)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > milliseconds)
                return false;
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(10);
        }

        return true;
    }

    public void Dispose()
    {
        // The window is closed before the server is disposed, and the folder is deleted
        // recursively last.
        Window.Close();
        Server?.Dispose();
        Directory.Delete(Path.Combine(Config.PathToPar, screen), true);
    }

    private static int FreePort()
    {
        // Binding to port 0 lets the OS choose; the listener is then stopped and only the number
        // is kept.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
