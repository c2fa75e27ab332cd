/*
 * Builds the till's side of the plug-in for tests. TestLog installs the static PluginContext.
 * PluginTestBed copies the shipped SettingsBB.xml, points it at fresh ports, a temporary storage
 * file and an optional local HttpListener that serves a fixed catalog, and builds ObreVexPlugin
 * when Start runs. Screen is the grill screen's TCP client: it queues the views it receives and
 * answers loading-status queries. The expected order is: construct the bed, Set any extra values,
 * Start, then ConnectScreen. Dispose writes the shipped settings back, so the next bed starts from
 * the same file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api;
using Brarovo.Front.Api.ObreVex;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Brarovo.MessageChannel.Tcp.Client.Client;
using Brarovo.MessageChannel.Tcp.Client.Contracts;
using Xunit;

namespace ObreVex.Tests.Plugin
{
    /// <summary>
    /// Sets PluginContext up as the till does, with a log the tests can read (shutdowns too).
    /// </summary>
    internal sealed class TestLog : ILog
    {
        /// <summary>
        /// A concurrent queue, because the plug-in logs from its own threads while tests scan the
        /// lines.
        /// </summary>
        public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

        public static TestLog Init()
        {
            var log = new TestLog();
            var operations = new FrontOperations();
            // PluginContext is static, so each Init replaces the context for every user in the
            // process. The shutdown callback turns a shutdown into an ordinary log line starting
            // "Shutdown: ".
            PluginContext.Initialize(log, operations, operations, reason => log.Info("Shutdown: " + reason));
            return log;
        }

        /// <summary>
        /// All levels go to the same queue and the level is not kept, so tests match on text alone.
        /// </summary>
        public void Info(string message) => Lines.Enqueue(message);
        public void Warn(string message) => Lines.Enqueue(message);
        public void Error(string message) => Lines.Enqueue(message);
        /// <summary>
        /// The exception is appended through its ToString after a space.
        /// </summary>
        public void Error(string message, Exception exception) => Lines.Enqueue(message + " " + exception);
    }

    /// <summary>
    /// The till's part, as FrontHost does it: PluginContext, braratro's status Alive, and
    /// Par/SettingsBB.xml beside the plug-in with free ports, its own storage file and a braratro
    /// that answers ProductsJson (or none at all); then ObreVexPlugin.
    /// </summary>
    internal sealed class PluginTestBed : IDisposable
    {
        /// <summary>
        /// The catalog served to every request: three meat types and four products. Each product
        /// names one meat type and an amount; the first two products both use the first meat type,
        /// with amounts 1 and 2.
        /// </summary>
        public const string ProductsJson = "{\"MeatTypes\":[" +
            "{\"Id\":\"0aea9e06-5fe5-4d87-a3de-e0bd24a99316\",\"Name\":\"Говядина 10:1\"}," +
            "{\"Id\":\"203e42e6-7a9c-4d7b-8a73-9a3bab2feb8d\",\"Name\":\"Говядина 4:1\"}," +
            "{\"Id\":\"9ca8c430-b18f-46e6-a942-7894e14cb778\",\"Name\":\"Говядина 3:1\"}],\"Products\":[" +
            "{\"Id\":\"00000000-0000-0000-0000-000000000001\",\"BaseProducts\":[{\"Id\":\"0aea9e06-5fe5-4d87-a3de-e0bd24a99316\",\"Amount\":1}]}," +
            "{\"Id\":\"00000000-0000-0000-0000-000000000002\",\"BaseProducts\":[{\"Id\":\"0aea9e06-5fe5-4d87-a3de-e0bd24a99316\",\"Amount\":2}]}," +
            "{\"Id\":\"00000000-0000-0000-0000-000000000003\",\"BaseProducts\":[{\"Id\":\"203e42e6-7a9c-4d7b-8a73-9a3bab2feb8d\",\"Amount\":1}]}," +
            "{\"Id\":\"00000000-0000-0000-0000-000000000004\",\"BaseProducts\":[{\"Id\":\"9ca8c430-b18f-46e6-a942-7894e14cb778\",\"Amount\":1}]}]}";

        private static readonly string SettingsPath = Path.Combine(AppContext.BaseDirectory, "Par", "SettingsBB.xml");
        /// <summary>
        /// Read once, when the type is first used, so every bed starts from the shipped content and
        /// Dispose can put it back.
        /// </summary>
        private static readonly string ShippedSettings = File.ReadAllText(SettingsPath);

        /// <summary>
        /// Field initializers run before the constructor body, so PluginContext is already set when
        /// the constructor casts PluginContext.Operations.
        /// </summary>
        public readonly TestLog Log = TestLog.Init();
        public readonly XDocument Settings = XDocument.Parse(ShippedSettings);
        public readonly string StoragePath = Path.Combine(Path.GetTempPath(), $"obrevex-{Guid.NewGuid()}.db");
        /// <summary>
        /// This URL gets its own port even when no listener is started, so with braratroUp false
        /// every request to it fails to connect.
        /// </summary>
        public readonly string BraratroUrl = $"http://127.0.0.1:{FreePort()}/";
        /// <summary>
        /// Each FreePort call asks the OS for a new port, so the TCP and UDP ports are picked
        /// separately.
        /// </summary>
        public readonly int Port = FreePort();
        public readonly int UdpPort = FreePort();
        public ObreVexPlugin Plugin;
        private readonly HttpListener braratro;

        public PluginTestBed(bool braratroUp, int timeSleepWithException = 100)
        {
            Set("PluginSettings/TcpPortNumber", Port);
            Set("PluginSettings/UhcUdpPortNumber", UdpPort);
            Set("PluginSettings/BraratroInfraUrl", BraratroUrl);
            Set("StorageDbAbsolutePath", StoragePath);
            // Only two retries, with a sleep the caller can shorten, so tests that meet failures
            // finish quickly.
            Set("ExceptionSettings/MaxRetryGetDataFromBraratro", 2);
            Set("ExceptionSettings/TimeSleepWithException", timeSleepWithException);
            ((FrontOperations)PluginContext.Operations).PublishExternalNotification("CloudApiConnectionStatus", "Alive");
            // Without braratroUp the listener field stays null, and Dispose skips it through the
            // null-conditional call.
            if (braratroUp)
            {
                braratro = new HttpListener();
                braratro.Prefixes.Add(BraratroUrl);
                braratro.Start();
                Task.Run(AnswerProducts);
            }
        }

        /// <summary>
        /// Walks the path one element per segment from the root. For example,
        /// "PluginSettings/TcpPortNumber" means
        /// Root.Element("PluginSettings").Element("TcpPortNumber"). Every segment must exist: a
        /// missing one yields null and the assignment throws. The value is stored through ToString,
        /// so the bool true is written as "True".
        /// </summary>
        public void Set(string path, object value) =>
            path.Split('/').Aggregate(Settings.Root, (element, name) => element.Element(name)).Value = value.ToString();

        /// <summary>
        /// Writes the settings and starts the plug-in anew.
        /// </summary>
        public void Start()
        {
            // Any previous instance is disposed first, so Start can be called again after more Set
            // calls.
            Plugin?.Dispose();
            // The edited settings are written before the new plug-in is constructed.
            File.WriteAllText(SettingsPath, Settings.ToString());
            Plugin = new ObreVexPlugin();
        }

        public Screen ConnectScreen() => new Screen(Port);

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the listener is then stopped and only
        /// the number is returned.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Answers every request the same way, whatever its path or method, with the catalog
        /// encoded as UTF-8.
        /// </summary>
        private void AnswerProducts()
        {
            try
            {
                while (true)
                {
                    // GetContext blocks until a request arrives. When Dispose closes the listener,
                    // this call throws, which ends the loop.
                    var context = braratro.GetContext();
                    var body = Encoding.UTF8.GetBytes(ProductsJson);
                    context.Response.OutputStream.Write(body);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        /// <summary>
        /// The plug-in is disposed first, then the listener; then the shipped settings are restored
        /// and the storage file is deleted after the plug-in that used it has gone.
        /// </summary>
        public void Dispose()
        {
            Plugin?.Dispose();
            braratro?.Close();
            File.WriteAllText(SettingsPath, ShippedSettings);
            File.Delete(StoragePath);
        }
    }

    /// <summary>
    /// A grill screen's side of the channel: asks for the view once connected and answers the
    /// loading status query with its graphic step, as LightningBusinessLogic does.
    /// </summary>
    internal sealed class Screen : IDisposable
    {
        private readonly ITcpClient client;
        /// <summary>
        /// Filled from the client's event thread and drained by WaitFor.
        /// </summary>
        private readonly BlockingCollection<BurgerMonitorView> views = new BlockingCollection<BurgerMonitorView>();
        public readonly ManualResetEventSlim Disconnected = new ManualResetEventSlim();

        public Screen(int port)
        {
            client = new BrarovoTcpClientConnector(new List<ServerInfo> { new ServerInfo("127.0.0", "1", 0) }, port, 1000, 4, null);
            // The view is requested on every connect, including reconnects.
            client.ServerConnectedEvent += (s, e) => client.SendMessage("RenewLightningView");
            client.ServerDisconnectedEvent += (s, e) => Disconnected.Set();
            client.MessageReceivedEvent += (s, e) =>
            {
                // A loading-status query is answered with a single Graphic step set to Success.
                // The return keeps the query from being parsed as a view below.
                if (e.Message.StartsWith("TerminalLoadingStatus"))
                {
                    var status = new PluginStatus();
                    status.ComponentStatuses.Add(new ComponentStatus { Id = Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums.ComponentDefinitionStateId.Graphic, Status = LoadingStatus.Helpers.Enums.Status.Success });
                    client.SendMessage("TerminalLoadingStatus " + XmlSerializerHelper.Serialize(status));
                    return;
                }
                // Any other message is taken to be a serialized BurgerMonitorView and queued.
                views.Add(XmlSerializerHelper.Deserialize<BurgerMonitorView>(e.Message));
            };
            // The client starts only after all handlers are attached, so the first connect and the
            // first message are not missed.
            client.Start();
        }

        /// <summary>
        /// The first view received from now on that matches.
        /// </summary>
        public BurgerMonitorView WaitFor(Func<BurgerMonitorView, bool> match)
        {
            // A single 15-second deadline covers the whole wait. Each TryTake gets the time still
            // left, clamped at zero.
            var deadline = DateTime.Now.AddSeconds(15);
            while (views.TryTake(out var view, deadline - DateTime.Now > TimeSpan.Zero ? deadline - DateTime.Now : TimeSpan.Zero))
            {
                // Views are taken in arrival order, and each one that does not match is dropped,
                // so a later WaitFor can no longer see it.
                if (match(view))
                {
                    return view;
                }
            }
            // Assert.Fail throws, so the return below is never reached.
            Assert.Fail("No such view reached the screen");
            return null;
        }

        public void Send(string message) => client.SendMessage(message);

        public void Dispose()
        {
            client.Stop();
            client.Dispose();
        }
    }
}
