using System;
using Avalonia;
using Avalonia.ReactiveUI;

namespace ZalbeTro;

internal static class Program
{
    /// <summary>
    /// Started as "ZalbeTro &lt;screen&gt;"; the screen names the settings folder under Par.
    /// </summary>
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UsePlatformDetect()
        .WithInterFont()
        .UseReactiveUI();
}
