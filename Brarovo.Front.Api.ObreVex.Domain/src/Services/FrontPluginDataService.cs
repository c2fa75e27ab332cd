using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// Reads the till's kitchen orders (PluginContext.Operations) and turns them into orders of base
    /// products (patties) by the braratro answer: which till products hold which base products, and
    /// how many.
    /// </summary>
    public class FrontPluginDataService : IiikoPluginDataService
    {
        private readonly SpecialGrillSettings specialGrillSettings;
        private readonly TimeSpan maxPrintTime;
        private BraratroProductsResponse braratroProductsResponse;

        public event EventHandler<string> KitchenOrdersErrorEvent;

        public FrontPluginDataService(SpecialGrillSettings specialGrillSettings, TimeSpan maxPrintTime)
        {
            this.specialGrillSettings = specialGrillSettings;
            this.maxPrintTime = maxPrintTime;
        }

        /// <summary>
        /// A dish per item; an item whose product holds no base product gets a dish without them.
        /// Each base product carries the item's modifiers whose article number is a special grill's
        /// and that were taken off (Present false: deleted or at amount 0). A removed order, or one
        /// whose items are all served or deleted, comes back with IsServed. Null when the order
        /// cannot be read; the reason goes to KitchenOrdersErrorEvent.
        /// </summary>
        public Order ToOrder(EntityChangedEventArgs<IKitchenOrder> kitchenOrder)
        {
            try
            {
                var order = new Order
                {
                    Id = kitchenOrder.Entity.Id,
                    IsServed = kitchenOrder.EventType == EntityChangeType.Removed || IsServedOrDeleted(kitchenOrder.Entity)
                };
                foreach (var item in kitchenOrder.Entity.Items)
                {
                    var product = braratroProductsResponse?.Products.FirstOrDefault(p => p.Id == item.Product.Id);
                    var specialGrillInfos = item.Modifiers
                        .Select(m => new SpecialGrillInfo
                        {
                            Id = m.Product.Id,
                            Name = m.Product.Name,
                            Present = !m.Deleted && m.Amount > 0,
                            Kind = MeatTypeHelper.ParseSpecialGrillKind(m.Product.Number, specialGrillSettings)
                        })
                        .Where(i => i.Kind != SpecialGrillKind.None && !i.Present)
                        .ToList();
                    order.Dishes.Add(new Dish
                    {
                        Id = item.Id,
                        Status = item.Status,
                        Deleted = item.Deleted,
                        BaseProducts = product?.BaseProducts.Select(bp => new BaseProduct
                        {
                            Id = bp.Id,
                            Amount = (int)Math.Round(bp.Amount * item.Amount),
                            SpecialGrillInfos = specialGrillInfos.ToList(),
                            PrintTime = item.PrintTime ?? DateTime.Now
                        }).ToList() ?? new List<BaseProduct>()
                    });
                }

                order.TimeCreated = order.Dishes.SelectMany(d => d.BaseProducts).Select(bp => bp.PrintTime).DefaultIfEmpty(DateTime.Now).Min();
                return order;
            }
            catch (Exception e)
            {
                KitchenOrdersErrorEvent?.Invoke(this, $"Заказ {kitchenOrder.Entity?.Number} не прочитан: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// The till's orders whose items are all served or deleted, as orders with IsServed.
        /// </summary>
        public List<Order> GetDeletedOrServedOrders()
        {
            return PluginContext.Operations.GetKitchenOrders()
                .Where(IsServedOrDeleted)
                .Select(o => new Order { Id = o.Id, IsServed = true })
                .ToList();
        }

        /// <summary>
        /// The till's orders still to be served; those that cannot be read are left out.
        /// </summary>
        public List<Order> GetActualOrders(out bool parsedWithoutErrors)
        {
            parsedWithoutErrors = true;
            var orders = new List<Order>();
            foreach (var kitchenOrder in PluginContext.Operations.GetKitchenOrders())
            {
                var order = ToOrder(new EntityChangedEventArgs<IKitchenOrder>(EntityChangeType.Added, kitchenOrder));
                if (order == null)
                {
                    parsedWithoutErrors = false;
                }
                else if (!order.IsServed)
                {
                    orders.Add(order);
                }
            }
            return orders;
        }

        public void ProductsChanged(object sender, BraratroProductsResponse braratroProductsResponse)
        {
            this.braratroProductsResponse = braratroProductsResponse;
        }

        /// <summary>
        /// Old when the latest print time among the items still to be served lies more than the
        /// maximum print time before currentDateTime; an order with no such printed item is not old.
        /// </summary>
        public bool IsOrderOldByMaxPrintTimeForCurrentTime(IKitchenOrder order, DateTime currentDateTime)
        {
            var printTimes = order.Items
                .Where(i => !i.Deleted && i.Status != KitchenOrderItemStatus.Served && i.PrintTime.HasValue)
                .Select(i => i.PrintTime.Value)
                .ToList();
            return printTimes.Count > 0 && currentDateTime - printTimes.Max() > maxPrintTime;
        }

        private static bool IsServedOrDeleted(IKitchenOrder order)
        {
            return order.Items.All(i => i.Deleted || i.Status == KitchenOrderItemStatus.Served);
        }

        /// <summary>
        /// Holds nothing to release: the subscriptions to the till are the caller's.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
