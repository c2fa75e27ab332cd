// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): a stream of notifications a plug-in
// subscribes to; the till side publishes into it. A status stream hands its last value to every new
// subscriber.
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
    private readonly bool replayLast;
    private bool hasLast;
    private T last;

    public NotificationSubject(bool replayLast = false)
    {
        this.replayLast = replayLast;
    }

    public IDisposable Subscribe(Action<T> handler)
    {
        bool replay;
        T value;
        lock (handlers)
        {
            handlers.Add(handler);
            replay = replayLast && hasLast;
            value = last;
        }

        if (replay)
        {
            handler(value);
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
            hasLast = true;
            last = value;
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
