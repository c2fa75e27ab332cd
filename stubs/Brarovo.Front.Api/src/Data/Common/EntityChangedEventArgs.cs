// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): tells which entity changed and how.
using System;

namespace Brarovo.Front.Api.Data.Common;

public enum EntityChangeType
{
    Added,
    Changed,
    Removed
}

public class EntityChangedEventArgs<T> : EventArgs
{
    public EntityChangedEventArgs(EntityChangeType eventType, T entity)
    {
        EventType = eventType;
        Entity = entity;
    }

    public EntityChangeType EventType { get; }

    public T Entity { get; }
}
