// Stand-in for the till's plug-in SDK (Brarovo.Front.Api): the till's own kitchen order objects behind
// IKitchenOrder and its parts, with settable members so that a host can build them (FrontHost reads them
// from a JSON file).
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.Data.Kitchen;

public class KitchenOrder : IKitchenOrder
{
    public Guid Id { get; set; }

    public int Number { get; set; }

    public List<KitchenOrderItem> Items { get; set; } = new();

    IReadOnlyList<IKitchenOrderItem> IKitchenOrder.Items => Items;
}

public class KitchenOrderItem : IKitchenOrderItem
{
    public Guid Id { get; set; }

    public Product Product { get; set; }

    IProduct IKitchenOrderItem.Product => Product;

    public decimal Amount { get; set; }

    public DateTime? PrintTime { get; set; }

    public KitchenOrderItemStatus Status { get; set; }

    public bool Deleted { get; set; }

    public List<KitchenOrderModifier> Modifiers { get; set; } = new();

    IReadOnlyList<IKitchenOrderModifier> IKitchenOrderItem.Modifiers => Modifiers;
}

public class KitchenOrderModifier : IKitchenOrderModifier
{
    public Product Product { get; set; }

    IProduct IKitchenOrderModifier.Product => Product;

    public decimal Amount { get; set; }

    public bool Deleted { get; set; }
}

public class Product : IProduct
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string Number { get; set; }
}
