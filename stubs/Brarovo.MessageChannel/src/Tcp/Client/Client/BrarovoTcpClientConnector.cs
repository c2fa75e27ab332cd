// Stand-in for the outside message channel's TCP client (Brarovo.MessageChannel): connects to the
// servers in priority order, retries, reconnects after a disconnect, and exchanges framed messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.MessageChannel.Tcp.Client.Contracts;
using Brarovo.MessageChannel.Tcp.Client.EventArguments;
using NLog;

namespace Brarovo.MessageChannel.Tcp.Client.Client;

public class BrarovoTcpClientConnector : ITcpClient
{
    private readonly List<ServerInfo> servers;
    private readonly int port;
    private readonly int connectionTimeout;
    private readonly int reconnectAttempts;
    private readonly ILogger logger;
    private readonly object sendLock = new();
    private CancellationTokenSource cancel;
    private TcpClient client;

    public event EventHandler<ServerMessageReceivedEventArgs> MessageReceivedEvent;
    public event EventHandler<ServerConnectedEventArgs> ServerConnectedEvent;
    public event EventHandler<ServerDisconnectedEventArgs> ServerDisconnectedEvent;
    public event EventHandler<ServerConnectionFailedEventArgs> ServerConnectionFailedEvent;

    /// <summary>
    /// connectionTimeout is in milliseconds: the limit of one connect and the pause after a failed
    /// attempt. One attempt plus reconnectAttempts retries are made; a negative value makes no
    /// retries.
    /// </summary>
    public BrarovoTcpClientConnector(List<ServerInfo> servers, int port, int connectionTimeout, int reconnectAttempts, ILogger logger)
    {
        this.servers = servers.OrderBy(s => s.Priority).ToList();
        this.port = port;
        this.connectionTimeout = connectionTimeout;
        this.reconnectAttempts = reconnectAttempts;
        this.logger = logger;
    }

    public void Start()
    {
        if (cancel != null)
        {
            return;
        }

        cancel = new CancellationTokenSource();
        var token = cancel.Token;
        Task.Run(() => Run(token));
    }

    public void Stop()
    {
        cancel?.Cancel();
        lock (sendLock)
        {
            client?.Dispose();
            client = null;
        }
    }

    public void SendMessage(string message)
    {
        lock (sendLock)
        {
            if (client == null)
            {
                logger?.Warn($"Not connected, message dropped: {message}");
                return;
            }

            try
            {
                Framing.Write(client.GetStream(), message);
            }
            catch (Exception e)
            {
                logger?.Error($"Send failed: {e.Message}");
            }
        }
    }

    public void Dispose()
    {
        Stop();
    }

    private void Run(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            var (connected, address) = Connect(token);
            if (connected == null)
            {
                return;
            }

            lock (sendLock)
            {
                client = connected;
            }

            logger?.Info($"Connected to {address}:{port}");
            ServerConnectedEvent?.Invoke(this, new ServerConnectedEventArgs());
            try
            {
                var stream = connected.GetStream();
                string message;
                while ((message = Framing.Read(stream)) != null)
                {
                    MessageReceivedEvent?.Invoke(this, new ServerMessageReceivedEventArgs(message));
                }
            }
            catch (Exception e)
            {
                logger?.Info($"Connection to {address} ended: {e.Message}");
            }

            lock (sendLock)
            {
                connected.Dispose();
                client = null;
            }

            if (!token.IsCancellationRequested)
            {
                ServerDisconnectedEvent?.Invoke(this, new ServerDisconnectedEventArgs());
            }
        }
    }

    /// <summary>
    /// Tries each server in turn for every attempt; returns null once the attempts are used up or
    /// Stop is called.
    /// </summary>
    private (TcpClient, string) Connect(CancellationToken token)
    {
        for (var attempt = 1; attempt <= Math.Max(reconnectAttempts, 0) + 1; attempt++)
        {
            Exception failure = null;
            foreach (var server in servers)
            {
                var tcp = new TcpClient();
                try
                {
                    using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
                    timeout.CancelAfter(connectionTimeout);
                    tcp.ConnectAsync(server.Address, port, timeout.Token).AsTask().Wait();
                    return (tcp, server.Address);
                }
                catch (Exception e)
                {
                    failure = e.GetBaseException();
                    tcp.Dispose();
                }

                if (token.IsCancellationRequested)
                {
                    return (null, null);
                }
            }

            logger?.Info($"Connection attempt {attempt} failed: {failure?.Message}");
            ServerConnectionFailedEvent?.Invoke(this, new ServerConnectionFailedEventArgs(attempt, failure));
            if (token.WaitHandle.WaitOne(connectionTimeout))
            {
                return (null, null);
            }
        }

        return (null, null);
    }
}
