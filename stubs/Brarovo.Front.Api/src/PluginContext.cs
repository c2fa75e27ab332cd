// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): the static context a plug-in reaches the
// till through. The till sets it up before it creates the plug-in; here FrontHost and the tests do.
using System;

namespace Brarovo.Front.Api;

public static class PluginContext
{
    private static Action<string> shutdown;

    public static ILog Log { get; private set; }

    public static IOperationService Operations { get; private set; }

    public static INotificationService Notifications { get; private set; }

    public static void Initialize(ILog log, IOperationService operations, INotificationService notifications, Action<string> onShutdown)
    {
        Log = log;
        Operations = operations;
        Notifications = notifications;
        shutdown = onShutdown;
    }

    /// <summary>
    /// The plug-in asks the till to unload it, giving the reason.
    /// </summary>
    public static void Shutdown(string reason)
    {
        shutdown?.Invoke(reason);
    }
}
