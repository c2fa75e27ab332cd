// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): the changes the till tells plug-ins about.
using System;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api;

public interface INotificationService
{
    /// <summary>
    /// A kitchen order was added, changed or removed.
    /// </summary>
    IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged { get; }
}
