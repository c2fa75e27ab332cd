// Stand-in for the outside synchronizer library (Brarovo.Synchronizer): one message of another plug-in.
using Brarovo.Synchronizer.Enums;

namespace Brarovo.Synchronizer.Models;

public class Package
{
    public string SenderName { get; set; }

    public string SenderIp { get; set; }

    public DataType DataType { get; set; }

    /// <summary>
    /// The payload as text, for example JSON when DataType is JsonObject.
    /// </summary>
    public string Data { get; set; }
}
