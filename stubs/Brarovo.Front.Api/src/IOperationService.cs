// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): the calls a plug-in makes into the till.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api;

public interface IOperationService
{
    /// <summary>
    /// Text the till keeps for the plug-in under a key, across restarts of the plug-in.
    /// </summary>
    void AddOrUpdateCustomData(string key, string data);

    IReadOnlyDictionary<string, string> GetAllCustomData();

    bool TryRemoveCustomData(string key);

    void ClearCustomData();

    /// <summary>
    /// Messages another part of the till publishes under a name, for example CloudApiConnectionStatus.
    /// </summary>
    IObservable<string> GetExternalNotificationSubscription(string name);

    /// <summary>
    /// The kitchen orders the till holds now.
    /// </summary>
    IReadOnlyList<IKitchenOrder> GetKitchenOrders();
}
