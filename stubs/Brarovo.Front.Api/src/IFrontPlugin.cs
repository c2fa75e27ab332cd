// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): a plug-in is created by the till and
// disposed when the till unloads it.
using System;

namespace Brarovo.Front.Api;

public interface IFrontPlugin : IDisposable
{
}
