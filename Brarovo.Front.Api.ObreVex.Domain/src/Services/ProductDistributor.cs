using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// Keeps the orders as base products (patties) and the units the cooks marked prepared, and keeps
    /// those marks in the till through the synchronizer. Units needed and prepared are matched by meat
    /// type and modifier kind; a bump names a tile, and tileKind tells which tile a unit shows on
    /// (None for the plain tile of its meat type). Not thread-safe: the caller serialises the calls.
    /// </summary>
    public class ProductDistributor : IProductDistributor
    {
        private readonly IBraratroDataSynchronizer synchronizer;
        private readonly ILog log;
        private readonly Func<BaseProduct, SpecialGrillKind> tileKind;
        private readonly TimeSpan obsoleteSpan;

        public ProductDistributor(IBraratroDataSynchronizer synchronizer, ILog log, Func<BaseProduct, SpecialGrillKind> tileKind, TimeSpan obsoleteSpan)
        {
            this.synchronizer = synchronizer;
            this.log = log;
            this.tileKind = tileKind;
            this.obsoleteSpan = obsoleteSpan;
        }

        /// <summary>
        /// The contract's value; this distributor keeps no list of creation times.
        /// </summary>
        public int OrderCreatedTimeListSize => 100;

        /// <inheritdoc />
        public List<Order> Orders { get; set; } = new List<Order>();

        /// <summary>
        /// The order's base products are those of its dishes that are not deleted; TimeCreated stays
        /// as given unless unset.
        /// </summary>
        public void AddOrder(Order order, DateTime currentTime)
        {
            if (order.TimeCreated == default)
            {
                order.TimeCreated = currentTime;
            }
            order.TimeUpdated = currentTime;
            order.BaseProducts = GetBaseProducts(order);
            order.HashCode = GetHash(order);
            Orders.Add(order);
            Recalculate(order);
        }

        /// <summary>
        /// A served order leaves the list and its record is deleted. Otherwise changed dishes replace
        /// the stored ones and the prepared units stay. True when something changed.
        /// </summary>
        public bool UpdateOrder(Order order)
        {
            var stored = Orders.FirstOrDefault(o => o.Id == order.Id);
            if (order.IsServed)
            {
                Orders.Remove(stored);
                if (!synchronizer.DeleteRecords(new List<Order> { order }))
                {
                    log.Error($"ProductDistributor: record of order {order.Id} not deleted: {synchronizer.LastError}");
                }
                return stored != null;
            }

            if (stored == null || !DishInOrderChanged(order))
            {
                return false;
            }

            stored.Dishes = order.Dishes;
            stored.BaseProducts = GetBaseProducts(order);
            stored.HashCode = GetHash(order);
            stored.TimeUpdated = DateTime.Now;
            Recalculate(stored);
            return true;
        }

        /// <inheritdoc />
        public List<BaseProduct> GetBaseProductsNotPreparedYet()
        {
            return Orders.SelectMany(o => o.BaseProductsNotPreparedYet).ToList();
        }

        /// <summary>
        /// Marks productToIncrement.Amount units of its meat type, shown on the same tile, prepared,
        /// oldest order first, and saves the orders that gave them. Returns how many were marked: fewer
        /// when fewer are needed.
        /// </summary>
        public int IncrementPreparedProduct(BaseProduct productToIncrement)
        {
            var kind = tileKind(productToIncrement);
            var left = productToIncrement.Amount;
            var changedOrders = new List<Order>();
            foreach (var order in Orders.OrderBy(o => o.TimeCreated))
            {
                foreach (var unit in order.BaseProductsNotPreparedYet.Where(p => p.Id == productToIncrement.Id && tileKind(p) == kind))
                {
                    if (left == 0)
                    {
                        break;
                    }
                    var amount = Math.Min(left, unit.Amount);
                    var prepared = order.BaseProductsPrepared.FirstOrDefault(p => Key(p) == Key(unit));
                    if (prepared == null)
                    {
                        order.BaseProductsPrepared.Add(new BaseProduct { Id = unit.Id, Amount = amount, SpecialGrillInfos = unit.SpecialGrillInfos, PrintTime = unit.PrintTime });
                    }
                    else
                    {
                        prepared.Amount += amount;
                    }
                    left -= amount;
                    log.Info($"ProductDistributor: order {order.Id} gave {amount} unit(s) of base product {unit.Id}{(kind == SpecialGrillKind.None ? string.Empty : $" ({kind})")}.");
                    changedOrders.Add(order);
                }

                if (changedOrders.Contains(order))
                {
                    Recalculate(order);
                }
                if (left == 0)
                {
                    break;
                }
            }

            if (changedOrders.Count > 0)
            {
                UpdateOrdersInDataStorage(changedOrders.Distinct().ToList());
            }
            return productToIncrement.Amount - left;
        }

        /// <summary>
        /// Compares the hash of the order's dishes with the stored order's; an unknown order counts as
        /// changed.
        /// </summary>
        public bool DishInOrderChanged(Order order)
        {
            var stored = Orders.FirstOrDefault(o => o.Id == order.Id);
            return stored == null || stored.HashCode != GetHash(order);
        }

        /// <summary>
        /// Stored prepared units go back to their orders; records of removed (served or deleted)
        /// orders are deleted.
        /// </summary>
        public void RestoreState(List<Order> storageInfos, List<Order> removedOrders)
        {
            if (storageInfos == null)
            {
                return;
            }

            var removedIds = new HashSet<Guid>(removedOrders.Select(o => o.Id));
            foreach (var info in storageInfos.Where(i => !removedIds.Contains(i.Id)))
            {
                var order = Orders.FirstOrDefault(o => o.Id == info.Id);
                if (order != null)
                {
                    order.BaseProductsPrepared = info.BaseProductsPrepared;
                    Recalculate(order);
                    log.Info($"ProductDistributor: prepared units of order {order.Id} restored.");
                }
            }

            var removedRecords = storageInfos.Where(i => removedIds.Contains(i.Id)).ToList();
            if (removedRecords.Count > 0 && !synchronizer.DeleteRecords(removedRecords))
            {
                log.Error($"ProductDistributor: records of removed orders not deleted: {synchronizer.LastError}");
            }
        }

        /// <summary>
        /// Orders created, and records written, longer ago than the obsolete span are dropped.
        /// </summary>
        public void ClearOldOrders(DateTime currentTime)
        {
            var limit = currentTime - obsoleteSpan;
            var oldOrders = Orders.Where(o => o.TimeCreated < limit).ToList();
            Orders.RemoveAll(oldOrders.Contains);
            var records = synchronizer.ReadProductsStatus() ?? new List<Order>();
            oldOrders.AddRange(records.Where(r => r.TimeCreated < limit && Orders.All(o => o.Id != r.Id)));
            if (oldOrders.Count > 0 && !synchronizer.DeleteRecords(oldOrders))
            {
                log.Error($"ProductDistributor: old records not deleted: {synchronizer.LastError}");
            }
        }

        /// <inheritdoc />
        public void UpdateOrdersInDataStorage(List<Order> changedOrders)
        {
            if (!synchronizer.AddOrUpdate(changedOrders))
            {
                log.Error($"ProductDistributor: prepared units not saved: {synchronizer.LastError}");
            }
        }

        /// <summary>
        /// Units still needed per meat type and modifier kind: those of the dishes less those prepared.
        /// </summary>
        private static void Recalculate(Order order)
        {
            order.BaseProductsNotPreparedYet = order.BaseProducts
                .GroupBy(Key)
                .Select(g => new BaseProduct
                {
                    Id = g.Key.Id,
                    Amount = g.Sum(p => p.Amount) - order.BaseProductsPrepared.Where(p => Key(p) == g.Key).Sum(p => p.Amount),
                    SpecialGrillInfos = g.First().SpecialGrillInfos,
                    PrintTime = g.Min(p => p.PrintTime)
                })
                .Where(p => p.Amount > 0)
                .ToList();
        }

        private static (Guid Id, SpecialGrillKind Kind) Key(BaseProduct product)
        {
            return (product.Id, MeatTypeHelper.GetFullKindForModifiers(product.SpecialGrillInfos));
        }

        private static List<BaseProduct> GetBaseProducts(Order order)
        {
            return order.Dishes.Where(d => !d.Deleted).SelectMany(d => d.BaseProducts).ToList();
        }

        private static string GetHash(Order order)
        {
            return Convert.ToBase64String(MD5.HashData(Encoding.UTF8.GetBytes(JsonSerializerHelper.Serialize(order.Dishes))));
        }
    }
}
