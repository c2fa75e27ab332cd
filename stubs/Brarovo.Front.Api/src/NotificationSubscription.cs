// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): a stream of notifications a plug-in
// subscribes to; the till side publishes into it.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api;

public interface INotificationSubscription<T>
{
    /// <summary>
    /// Disposing the result ends the subscription.
    /// </summary>
    IDisposable Subscribe(Action<T> handler);
}

public sealed class NotificationSubject<T> : INotificationSubscription<T>
{
    private readonly List<Action<T>> handlers = new();

    public IDisposable Subscribe(Action<T> handler)
    {
        lock (handlers)
        {
            handlers.Add(handler);
        }

        return new Unsubscriber(() =>
        {
            lock (handlers)
            {
                handlers.Remove(handler);
            }
        });
    }

    /// <summary>
    /// Calls every handler in turn; an exception of a handler goes back to the publisher.
    /// </summary>
    public void Publish(T value)
    {
        Action<T>[] current;
        lock (handlers)
        {
            current = handlers.ToArray();
        }

        foreach (var handler in current)
        {
            handler(value);
        }
    }

    private sealed class Unsubscriber : IDisposable
    {
        private Action unsubscribe;

        public Unsubscriber(Action unsubscribe)
        {
            this.unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            unsubscribe?.Invoke();
            unsubscribe = null;
        }
    }
}
