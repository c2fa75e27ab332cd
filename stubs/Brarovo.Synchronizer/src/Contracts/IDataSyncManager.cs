// Stand-in for the outside synchronizer library (Brarovo.Synchronizer): hands on the packages other
// plug-ins send (UdpDataSyncManager receives them over UDP).
using System;
using Brarovo.Synchronizer.EventArguments;

namespace Brarovo.Synchronizer.Contracts;

public interface IDataSyncManager
{
    event EventHandler<PackageReceivedEventArgs> PackageReceived;
}
