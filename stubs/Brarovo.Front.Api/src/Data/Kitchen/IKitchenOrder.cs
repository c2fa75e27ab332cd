// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): a kitchen order as the till hands it to
// plug-ins: its items (a product and amount each, with modifiers) and their kitchen state.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.Data.Kitchen;

public interface IKitchenOrder
{
    Guid Id { get; }

    int Number { get; }

    IReadOnlyList<IKitchenOrderItem> Items { get; }
}

public interface IKitchenOrderItem
{
    Guid Id { get; }

    IProduct Product { get; }

    decimal Amount { get; }

    /// <summary>
    /// When the item was printed to the kitchen; null while it is not printed yet.
    /// </summary>
    DateTime? PrintTime { get; }

    KitchenOrderItemStatus Status { get; }

    bool Deleted { get; }

    IReadOnlyList<IKitchenOrderModifier> Modifiers { get; }
}

public interface IKitchenOrderModifier
{
    IProduct Product { get; }

    decimal Amount { get; }

    bool Deleted { get; }
}

public interface IProduct
{
    Guid Id { get; }

    string Name { get; }

    /// <summary>
    /// The article number.
    /// </summary>
    string Number { get; }
}

public enum KitchenOrderItemStatus
{
    Idle,
    Processing,
    Processed,
    Served
}
