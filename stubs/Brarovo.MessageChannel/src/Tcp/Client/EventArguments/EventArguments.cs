// Stand-in for the event arguments of the outside message channel's TCP client (Brarovo.MessageChannel).
using System;

namespace Brarovo.MessageChannel.Tcp.Client.EventArguments;

public class ServerMessageReceivedEventArgs : EventArgs
{
    public ServerMessageReceivedEventArgs(string message)
    {
        Message = message;
    }

    public string Message { get; }
}

public class ServerConnectedEventArgs : EventArgs
{
}

public class ServerDisconnectedEventArgs : EventArgs
{
}

public class ServerConnectionFailedEventArgs : EventArgs
{
    public ServerConnectionFailedEventArgs(int attemptNumber, Exception exception)
    {
        AttemptNumber = attemptNumber;
        Exception = exception;
    }

    /// <summary>
    /// Counts from 1; one attempt tries every server once.
    /// </summary>
    public int AttemptNumber { get; }

    public Exception Exception { get; }
}
