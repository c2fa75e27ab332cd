// Stand-in for the outside synchronizer library (Brarovo.Synchronizer): hands on the packages other
// plug-ins send. Receiving them is not written yet.
using System;
using Brarovo.Synchronizer.EventArguments;

namespace Brarovo.Synchronizer.Contracts;

public interface IDataSyncManager
{
    event EventHandler<PackageReceivedEventArgs> PackageReceived;
}
