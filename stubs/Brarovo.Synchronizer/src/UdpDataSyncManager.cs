// Stand-in for the outside synchronizer library (Brarovo.Synchronizer): receives the packages other
// plug-ins send as UDP datagrams on loopback. One datagram holds one package as a JSON object of its
// fields, for example {"SenderName":"...","SenderIp":"...","DataType":"JsonObject","Data":"<JSON text>"}.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Brarovo.Synchronizer.Contracts;
using Brarovo.Synchronizer.EventArguments;
using Brarovo.Synchronizer.Models;
using Newtonsoft.Json;
using NLog;

namespace Brarovo.Synchronizer;

public class UdpDataSyncManager : IDataSyncManager, IDisposable
{
    private readonly int port;
    private readonly ILogger logger;
    private UdpClient udpClient;

    public event EventHandler<PackageReceivedEventArgs> PackageReceived;

    public UdpDataSyncManager(int port, ILogger logger)
    {
        this.port = port;
        this.logger = logger;
    }

    public void Start()
    {
        if (udpClient != null)
        {
            return;
        }

        udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        logger?.Info($"Listening for packages on udp port {port}");
        var current = udpClient;
        Task.Run(() => Receive(current));
    }

    public void Stop()
    {
        udpClient?.Dispose();
        udpClient = null;
    }

    public void Dispose()
    {
        Stop();
    }

    private void Receive(UdpClient current)
    {
        while (true)
        {
            var remote = new IPEndPoint(IPAddress.Any, 0);
            byte[] datagram;
            try
            {
                datagram = current.Receive(ref remote);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException e)
            {
                if (udpClient != current)
                {
                    return;
                }
                logger?.Warn($"Receive failed: {e.Message}");
                continue;
            }

            Package package;
            try
            {
                package = JsonConvert.DeserializeObject<Package>(Encoding.UTF8.GetString(datagram));
            }
            catch (Exception e)
            {
                logger?.Warn($"Datagram from {remote} dropped, not a package: {e.Message}");
                continue;
            }

            if (package == null)
            {
                logger?.Warn($"Datagram from {remote} dropped, not a package");
                continue;
            }

            package.SenderIp ??= remote.Address.ToString();
            try
            {
                PackageReceived?.Invoke(this, new PackageReceivedEventArgs(package));
            }
            catch (Exception e)
            {
                logger?.Error($"Package from {package.SenderName} not handled: {e}");
            }
        }
    }
}
