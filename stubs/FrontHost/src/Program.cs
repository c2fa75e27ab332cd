// Stand-in for the till program that loads the plug-in (the Front host): it does the till's part and no
// more. It sets PluginContext up (log to the console, custom data kept in FrontHost.customdata.json beside
// it, kitchen orders from the JSON file named on its command line, the braratro connection status
// CloudApiConnectionStatus answered "Alive"), creates ObreVexPlugin, waits until a line is entered,
// standard input closes or the plug-in asks for Shutdown, and disposes the plug-in.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api;
using Brarovo.Front.Api.ObreVex;

namespace FrontHost;

internal static class Program
{
    private static void Main(string[] args)
    {
        var shutdown = new ManualResetEventSlim();
        var operations = new FrontOperations(Path.Combine(AppContext.BaseDirectory, "FrontHost.customdata.json"));
        PluginContext.Initialize(new ConsoleLog(), operations, operations, reason =>
        {
            Console.WriteLine($"Shutdown requested by the plug-in: {reason}");
            shutdown.Set();
        });
        operations.PublishExternalNotification("CloudApiConnectionStatus", "Alive");
        var kitchenOrders = args.Length > 0 ? new KitchenOrdersFile(args[0], operations) : null;

        var plugin = new ObreVexPlugin();
        if (!shutdown.IsSet)
        {
            Console.WriteLine("Plug-in running. Enter a line or close standard input to stop.");
        }

        var input = Task.Run(Console.In.ReadLine);
        WaitHandle.WaitAny(new[] { shutdown.WaitHandle, ((IAsyncResult)input).AsyncWaitHandle });

        kitchenOrders?.Dispose();
        plugin.Dispose();
        Console.WriteLine("Plug-in disposed.");
    }

    private sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Write("INFO", message);

        public void Warn(string message) => Write("WARN", message);

        public void Error(string message) => Write("ERROR", message);

        public void Error(string message, Exception exception) => Write("ERROR", $"{message} {exception}");

        private static void Write(string level, string message)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} {message}");
        }
    }
}
