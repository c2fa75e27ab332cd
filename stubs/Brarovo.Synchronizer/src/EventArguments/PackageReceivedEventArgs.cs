// Stand-in for the outside synchronizer library (Brarovo.Synchronizer): the package that arrived.
using System;
using Brarovo.Synchronizer.Models;

namespace Brarovo.Synchronizer.EventArguments;

public class PackageReceivedEventArgs : EventArgs
{
    public PackageReceivedEventArgs(Package package)
    {
        Package = package;
    }

    public Package Package { get; }
}
