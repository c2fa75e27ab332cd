// Stand-in for the till's side of the plug-in SDK (Brarovo.Front.Api): keeps a plug-in's custom data
// (in memory, and in a JSON file when one is named, so that it outlives a restart as the till's does)
// and the kitchen orders while the host runs, and publishes external notifications by name (each one a
// status: a new subscriber gets the last message at once).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api;

public sealed class FrontOperations : IOperationService, INotificationService
{
    private readonly ConcurrentDictionary<string, string> customData = new();
    private readonly ConcurrentDictionary<string, ReplaySubject<string>> externalNotifications = new();
    private readonly ConcurrentDictionary<Guid, IKitchenOrder> kitchenOrders = new();
    private readonly Subject<EntityChangedEventArgs<IKitchenOrder>> kitchenOrderChanged = new();
    private readonly string customDataPath;

    /// <summary>
    /// With a path, custom data is read from that file and written back on every change.
    /// </summary>
    public FrontOperations(string customDataPath = null)
    {
        this.customDataPath = customDataPath;
        if (customDataPath != null && File.Exists(customDataPath))
        {
            customData = new ConcurrentDictionary<string, string>(JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(customDataPath)));
        }
    }

    public IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged => kitchenOrderChanged;

    public void AddOrUpdateCustomData(string key, string data)
    {
        customData[key] = data;
        SaveCustomData();
    }

    public IReadOnlyDictionary<string, string> GetAllCustomData()
    {
        return new Dictionary<string, string>(customData);
    }

    public bool TryRemoveCustomData(string key)
    {
        var removed = customData.TryRemove(key, out _);
        SaveCustomData();
        return removed;
    }

    public void ClearCustomData()
    {
        customData.Clear();
        SaveCustomData();
    }

    private void SaveCustomData()
    {
        if (customDataPath == null)
        {
            return;
        }

        lock (customData)
        {
            File.WriteAllText(customDataPath, JsonSerializer.Serialize(customData));
        }
    }

    public IObservable<string> GetExternalNotificationSubscription(string name)
    {
        return externalNotifications.GetOrAdd(name, _ => new ReplaySubject<string>(1));
    }

    /// <summary>
    /// Another part of the till publishes a message under a name.
    /// </summary>
    public void PublishExternalNotification(string name, string message)
    {
        externalNotifications.GetOrAdd(name, _ => new ReplaySubject<string>(1)).OnNext(message);
    }

    public IReadOnlyList<IKitchenOrder> GetKitchenOrders()
    {
        return kitchenOrders.Values.ToList();
    }

    /// <summary>
    /// The till takes a new or changed kitchen order and tells the plug-ins.
    /// </summary>
    public void AddOrUpdateKitchenOrder(IKitchenOrder order)
    {
        var changeType = kitchenOrders.ContainsKey(order.Id) ? EntityChangeType.Changed : EntityChangeType.Added;
        kitchenOrders[order.Id] = order;
        kitchenOrderChanged.OnNext(new EntityChangedEventArgs<IKitchenOrder>(changeType, order));
    }

    public void RemoveKitchenOrder(Guid orderId)
    {
        if (kitchenOrders.TryRemove(orderId, out var order))
        {
            kitchenOrderChanged.OnNext(new EntityChangedEventArgs<IKitchenOrder>(EntityChangeType.Removed, order));
        }
    }
}
