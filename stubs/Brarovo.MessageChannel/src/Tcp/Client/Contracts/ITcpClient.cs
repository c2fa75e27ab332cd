// Stand-in for the outside message channel's TCP client contract (Brarovo.MessageChannel).
using System;
using Brarovo.MessageChannel.Tcp.Client.EventArguments;

namespace Brarovo.MessageChannel.Tcp.Client.Contracts;

public interface ITcpClient : IDisposable
{
    event EventHandler<ServerMessageReceivedEventArgs> MessageReceivedEvent;

    event EventHandler<ServerConnectedEventArgs> ServerConnectedEvent;

    event EventHandler<ServerDisconnectedEventArgs> ServerDisconnectedEvent;

    event EventHandler<ServerConnectionFailedEventArgs> ServerConnectionFailedEvent;

    void Start();

    void Stop();

    void SendMessage(string message);
}
