// Stand-in for the outside message channel's server address (Brarovo.MessageChannel).
namespace Brarovo.MessageChannel.Tcp.Client.Contracts;

/// <summary>
/// A server the client may connect to; a lower priority is tried first.
/// </summary>
public class ServerInfo
{
    public ServerInfo(string firstIpOctet, string lastIpOctet, int priority)
    {
        Address = firstIpOctet + "." + lastIpOctet;
        Priority = priority;
    }

    public string Address { get; }

    public int Priority { get; }
}
