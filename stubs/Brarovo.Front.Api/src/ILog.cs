// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): the till's log a plug-in writes to.
using System;

namespace Brarovo.Front.Api;

public interface ILog
{
    void Info(string message);

    void Warn(string message);

    void Error(string message);

    void Error(string message, Exception exception);
}
