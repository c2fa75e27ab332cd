/*
 * Tests the pieces under the order jobs directly, without a screen. It covers MeatTypeHelper's
 * ratio, modifier-kind and display rules, and ProductDistributor's updates, restore and clean-up.
 * It also covers how BraratroDataSynchronizer handles bad records and failing till calls, and how
 * FrontPluginDataService reads kitchen orders. The distributor and synchronizer keep prepared
 * units in the till's custom data through PluginContext, and Records reads the keys left there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.Front.Api.ObreVex.Domain.Services;
using Xunit;

namespace ObreVex.Tests.Plugin
{
    /// <summary>
    /// The rules the order jobs rest on: special grill kinds, the distributor's branches, the
    /// synchronizer's failures and the reading of kitchen orders.
    /// </summary>
    [Collection("Plugin")]
    public class OrderRuleTests
    {
        /// <summary>
        /// Bare infos with only a kind set, enough for the kind rules.
        /// </summary>
        private static readonly SpecialGrillInfo Onion = new SpecialGrillInfo { Kind = SpecialGrillKind.WithoutOnion };
        private static readonly SpecialGrillInfo Salt = new SpecialGrillInfo { Kind = SpecialGrillKind.WithoutSalt };
        private static readonly DateTime Now = DateTime.Now;

        /// <summary>
        /// One source of 10:1 base product units, where Amount is the number of units it counts.
        /// </summary>
        private static BaseProduct Unit(int amount, params SpecialGrillInfo[] infos) =>
            new BaseProduct { Id = OrderJobTests.Meat10, Amount = amount, SpecialGrillInfos = infos.ToList() };

        /// <summary>
        /// Each unit gets its own dish, so an order with n units has n dishes.
        /// </summary>
        private static Order NewOrder(DateTime created, params BaseProduct[] units) => new Order
        {
            Id = Guid.NewGuid(),
            TimeCreated = created,
            Dishes = units.Select(u => new Dish { Id = Guid.NewGuid(), BaseProducts = { u } }).ToList()
        };

        /// <summary>
        /// A unit's tile is its modifier kind here; records go to a fresh till.
        /// </summary>
        private static ProductDistributor Distributor()
        {
            // The third argument picks the tile a unit counts toward. Here that is the unit's
            // combined modifier kind, so units that differ only in modifiers land on different
            // tiles. The one-day span is the age past which ClearOldOrders drops orders and
            // records.
            return new ProductDistributor(new BraratroDataSynchronizer(), TestLog.Init(), p => MeatTypeHelper.GetFullKindForModifiers(p.SpecialGrillInfos), TimeSpan.FromDays(1));
        }

        /// <summary>
        /// The units still to prepare, summed over every tile.
        /// </summary>
        private static int NotPrepared(ProductDistributor distributor) => distributor.GetBaseProductsNotPreparedYet().Sum(p => p.Amount);

        private static IEnumerable<string> Records => PluginContext.Operations.GetAllCustomData().Keys;

        [Fact]
        public void MeatTypeHelper_ShowsOnlyTheKindsTheRatioAndTheSettingsAllow()
        {
            // Onion and Salt share the number "7" to show which kind wins when a number matches
            // both.
            var settings = new SpecialGrillSettings
            {
                Meat10x1 = { MeatTypeName = "Beef 10:1", DisplayMeatWithoutOnion = true, DisplayMeatWithoutSalt = true },
                Meat3x1 = { MeatTypeName = "Beef 3:1", DisplayMeatWithoutOnion = true },
                ProductNumbers = { Onion = "7", Salt = "7" }
            };

            // The ratio comes from the meat type's name compared with the configured names,
            // ignoring case. With no settings, any name gives None.
            Assert.Equal(MeatRatio.TenToOne, MeatTypeHelper.GetRatio(new MeatType { Name = "BEEF 10:1" }, settings));
            Assert.Equal(MeatRatio.None, MeatTypeHelper.GetRatio(new MeatType { Name = "Beef 10:1" }, null));
            // Onion is checked before salt, so the shared number parses as WithoutOnion, and a
            // blank number gives None.
            Assert.Equal(SpecialGrillKind.WithoutOnion, MeatTypeHelper.ParseSpecialGrillKind("7", settings));
            Assert.Equal(SpecialGrillKind.None, MeatTypeHelper.ParseSpecialGrillKind(" ", settings));
            // Kinds combine as a set: their order does not matter, a repeat adds nothing and an
            // info with no kind is ignored.
            Assert.Equal(SpecialGrillKind.WithoutOnionAndSalt, MeatTypeHelper.GetFullKindForModifiers(new List<SpecialGrillInfo> { Salt, Onion }));
            Assert.Equal(SpecialGrillKind.WithoutSalt, MeatTypeHelper.GetFullKindForModifiers(new List<SpecialGrillInfo> { Salt, Salt }));
            Assert.Equal(SpecialGrillKind.WithoutOnion, MeatTypeHelper.GetFullKindForModifiers(new List<SpecialGrillInfo> { new SpecialGrillInfo(), Onion }));
            // A combined kind needs both display flags of its ratio. With salt turned off for 10:1
            // the same pair is refused, and a missing modifier list is refused too.
            Assert.True(MeatTypeHelper.CanDisplay(MeatRatio.TenToOne, new List<SpecialGrillInfo> { Onion, Salt }, settings));
            Assert.False(MeatTypeHelper.CanDisplay(MeatRatio.ThreeToOne, new List<SpecialGrillInfo> { Onion }, settings));
            Assert.False(MeatTypeHelper.CanDisplay(MeatRatio.TenToOne, (List<SpecialGrillInfo>)null, settings));
            settings.Meat10x1.DisplayMeatWithoutSalt = false;
            Assert.False(MeatTypeHelper.CanDisplay(MeatRatio.TenToOne, new List<SpecialGrillInfo> { Onion, Salt }, settings));
        }

        [Fact]
        public void UpdateOrder_KeepsPreparedUnits_AndSkipsUnchangedDishes()
        {
            var distributor = Distributor();
            var order = NewOrder(Now, Unit(2));
            distributor.AddOrder(order, Now);
            // One of the two units is marked prepared before the update.
            distributor.IncrementPreparedProduct(Unit(1));

            // Unchanged dishes report no change. An added dish reports one, and the prepared unit
            // survives: 2 + 1 − 1 = 2.
            Assert.False(distributor.UpdateOrder(new Order { Id = order.Id, Dishes = order.Dishes.ToList() }));
            Assert.True(distributor.UpdateOrder(new Order { Id = order.Id, Dishes = order.Dishes.Append(new Dish { BaseProducts = { Unit(1) } }).ToList() }));
            Assert.Equal(2, NotPrepared(distributor));
        }

        [Fact]
        public void RestoreState_PutsStoredUnitsBack_AndDeletesTheRecordsOfRemovedOrders()
        {
            var distributor = Distributor();
            var kept = NewOrder(Now, Unit(3));
            var removed = NewOrder(Now, Unit(1));
            var synchronizer = new BraratroDataSynchronizer();
            // A second synchronizer writes records straight to the till: 2 prepared units for kept
            // and 1 for removed.
            synchronizer.AddOrUpdate(new List<Order>
            {
                new Order { Id = kept.Id, BaseProductsPrepared = { Unit(2) } },
                new Order { Id = removed.Id, BaseProductsPrepared = { Unit(1) } }
            });
            distributor.AddOrder(kept, Now);

            // Restoring leaves kept with 3 − 2 = 1 unit to prepare and deletes the record of the
            // order passed as removed.
            distributor.RestoreState(synchronizer.ReadProductsStatus(), new List<Order> { removed });

            Assert.Equal(1, NotPrepared(distributor));
            Assert.Equal(new[] { kept.Id.ToString() }, Records);
        }

        [Fact]
        public void ClearOldOrders_DropsOrdersAndRecordsPastTheObsoleteSpan()
        {
            var distributor = Distributor();
            var fresh = NewOrder(Now, Unit(1));
            // This order is two days old against the one-day span. Fresh gets a record through
            // UpdateOrdersInDataStorage, and a stray record timed three days back is added by
            // hand.
            distributor.AddOrder(NewOrder(Now.AddDays(-2), Unit(1)), Now);
            distributor.AddOrder(fresh, Now);
            distributor.UpdateOrdersInDataStorage(new List<Order> { fresh });
            PluginContext.Operations.AddOrUpdateCustomData(Guid.NewGuid().ToString(), JsonSerializerHelper.Serialize(new BraratroOrderInfo { Time = Now.AddDays(-3) }));

            distributor.ClearOldOrders(Now);

            // The stale order and the stray record both go, so only fresh remains in the
            // distributor and in the till.
            Assert.Equal(new[] { fresh.Id }, distributor.Orders.Select(o => o.Id));
            Assert.Equal(new[] { fresh.Id.ToString() }, Records);
        }

        [Fact]
        public void BraratroDataSynchronizer_SkipsAnUnreadableRecord_AndReportsFailuresThroughLastError()
        {
            TestLog.Init();
            var synchronizer = new BraratroDataSynchronizer();
            // A record whose value is not JSON is skipped, so the read gives an empty list.
            PluginContext.Operations.AddOrUpdateCustomData(Guid.NewGuid().ToString(), "not json");
            Assert.Empty(synchronizer.ReadProductsStatus());

            // A key that is not a guid fails the whole read: the result is null and LastError
            // holds the failure.
            PluginContext.Operations.AddOrUpdateCustomData("not a guid", JsonSerializerHelper.Serialize(new BraratroOrderInfo()));
            Assert.Null(synchronizer.ReadProductsStatus());
            Assert.NotNull(synchronizer.LastError);

            // The context is set up again with nulls after the log, so till calls fail and each
            // write reports false instead of throwing.
            PluginContext.Initialize(new TestLog(), null, null, null);
            Assert.False(synchronizer.AddOrUpdate(new List<Order> { new Order() }));
            Assert.False(synchronizer.DeleteRecords(new List<Order> { new Order() }));
            Assert.False(synchronizer.DeleteAll());
        }

        [Fact]
        public void FrontPluginDataService_ReadsItemsByTheBraratroProducts_AndJudgesAgeByTheLatestUnservedPrint()
        {
            // The onion and salt numbers match the shipped settings, and one hour is the age limit
            // for orders.
            var service = new FrontPluginDataService(new SpecialGrillSettings { ProductNumbers = { Onion = "00101", Salt = "00102" } }, TimeSpan.FromHours(1));
            // Products are fed first so that items can be matched to Braratro products.
            service.ProductsChanged(this, BraratroProductsResponse.FromJson(PluginTestBed.ProductsJson));
            var item = OrderJobTests.Item(OrderJobTests.Double, 2, "00101");
            // Salt with amount 1 is present, not removed, and cheese is neither onion nor salt, so
            // both are left out of the unit.
            item.Modifiers.Add(new KitchenOrderModifier { Amount = 1, Product = new Product { Name = "salt", Number = "00102" } });
            item.Modifiers.Add(new KitchenOrderModifier { Amount = 1, Product = new Product { Name = "cheese", Number = "500" } });
            var kitchenOrder = OrderJobTests.Order(1, item);

            var order = service.ToOrder(new EntityChangedEventArgs<IKitchenOrder>(EntityChangeType.Added, kitchenOrder));
            var removed = service.ToOrder(new EntityChangedEventArgs<IKitchenOrder>(EntityChangeType.Removed, kitchenOrder));

            var unit = order.Dishes.Single().BaseProducts.Single();
            // Amount 2 of Double, which holds two 10:1 units, gives 2 × 2 = 4.
            Assert.Equal(4, unit.Amount);
            Assert.Equal(new[] { "00101 False" }, unit.SpecialGrillInfos.Select(i => $"{i.Name} {i.Present}"));
            Assert.Equal(SpecialGrillKind.WithoutOnion, MeatTypeHelper.GetFullKindForModifiers(unit.SpecialGrillInfos));
            Assert.False(order.IsServed);
            // A removal is read as a served order.
            Assert.True(removed.IsServed);
            // Age runs from the latest print of an unserved item. 59 minutes is within the hour
            // and 61 is past it. Once the item is served it no longer counts.
            Assert.False(service.IsOrderOldByMaxPrintTimeForCurrentTime(kitchenOrder, item.PrintTime.Value.AddMinutes(59)));
            Assert.True(service.IsOrderOldByMaxPrintTimeForCurrentTime(kitchenOrder, item.PrintTime.Value.AddMinutes(61)));
            item.Status = KitchenOrderItemStatus.Served;
            Assert.False(service.IsOrderOldByMaxPrintTimeForCurrentTime(kitchenOrder, item.PrintTime.Value.AddMinutes(61)));
        }
    }
}
