// Stand-in for the outside message channel's TCP server (Brarovo.MessageChannel): accepts clients on
// every address of the port and exchanges framed messages with each of them.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using NLog;

namespace Brarovo.MessageChannel.Tcp.Server;

public class BrarovoTcpServer : IDisposable
{
    private readonly int port;
    private readonly ILogger logger;
    private readonly ConcurrentDictionary<Guid, TcpClient> clients = new();
    private TcpListener listener;

    public event EventHandler<ClientEventArgs> ClientDisconnected;
    public event EventHandler<ClientMessageReceivedEventArgs> MessageReceived;

    public BrarovoTcpServer(int port, ILogger logger)
    {
        this.port = port;
        this.logger = logger;
    }

    public void Start()
    {
        if (listener != null)
        {
            return;
        }

        listener = new TcpListener(IPAddress.Any, port);
        listener.Start();
        logger?.Info($"Listening on port {port}");
        var current = listener;
        Task.Run(() => Accept(current));
    }

    public void Stop()
    {
        listener?.Stop();
        listener = null;
        foreach (var id in clients.Keys)
        {
            if (clients.TryRemove(id, out var client))
            {
                client.Dispose();
            }
        }
    }

    public void SendMessage(Guid clientId, string message)
    {
        if (!clients.TryGetValue(clientId, out var client))
        {
            return;
        }

        try
        {
            lock (client)
            {
                Framing.Write(client.GetStream(), message);
            }
        }
        catch (Exception e)
        {
            logger?.Error($"Send to {clientId} failed: {e.Message}");
        }
    }

    public void SendToAll(string message)
    {
        foreach (var id in clients.Keys)
        {
            SendMessage(id, message);
        }
    }

    public void Dispose()
    {
        Stop();
    }

    private void Accept(TcpListener current)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = current.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }

            var id = Guid.NewGuid();
            clients[id] = client;
            logger?.Info($"Client {id} connected from {client.Client.RemoteEndPoint}");
            Task.Run(() => Receive(id, client));
        }
    }

    private void Receive(Guid id, TcpClient client)
    {
        try
        {
            var stream = client.GetStream();
            string message;
            while ((message = Framing.Read(stream)) != null)
            {
                MessageReceived?.Invoke(this, new ClientMessageReceivedEventArgs(id, message));
            }
        }
        catch (Exception e)
        {
            logger?.Info($"Client {id} connection ended: {e.Message}");
        }

        if (clients.TryRemove(id, out _))
        {
            client.Dispose();
        }

        ClientDisconnected?.Invoke(this, new ClientEventArgs(id));
    }
}

public class ClientEventArgs : EventArgs
{
    public ClientEventArgs(Guid clientId)
    {
        ClientId = clientId;
    }

    public Guid ClientId { get; }
}

public class ClientMessageReceivedEventArgs : ClientEventArgs
{
    public ClientMessageReceivedEventArgs(Guid clientId, string message) : base(clientId)
    {
        Message = message;
    }

    public string Message { get; }
}
