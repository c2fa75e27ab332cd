using System;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Xunit;

namespace ObreVex.Tests.Plugin
{
    /// <summary>
    /// Kitchen orders from the till stand-in reach a screen connected to the plug-in as counts.
    /// </summary>
    [Collection("Plugin")]
    public class OrderJobTests
    {
        /// <summary>
        /// Meat10 is the 10:1 base product id that BumpByNumber and the log lines use. The counts
        /// below show Cheese giving one 10:1 unit, Double two 10:1 units, Big one 4:1 unit and
        /// Grand one 3:1 unit.
        /// </summary>
        internal static readonly Guid Meat10 = new Guid("0aea9e06-5fe5-4d87-a3de-e0bd24a99316");
        internal static readonly Guid Cheese = new Guid("00000000-0000-0000-0000-000000000001");
        internal static readonly Guid Double = new Guid("00000000-0000-0000-0000-000000000002");
        internal static readonly Guid Big = new Guid("00000000-0000-0000-0000-000000000003");
        internal static readonly Guid Grand = new Guid("00000000-0000-0000-0000-000000000004");

        internal static FrontOperations Till => (FrontOperations)PluginContext.Operations;

        /// <summary>
        /// The shipped settings: 10:1 shows without onion and without salt, 3:1 and 4:1 without salt;
        /// "00101" is onion, "00102" salt.
        /// </summary>
        internal static PluginTestBed Bed() => new PluginTestBed(braratroUp: true);

        /// <summary>
        /// Each call makes a new order id, so updating an order means passing the same object
        /// again, as the tests do with first and order.
        /// </summary>
        internal static KitchenOrder Order(int number, params KitchenOrderItem[] items) =>
            new KitchenOrder { Id = Guid.NewGuid(), Number = number, Items = items.ToList() };

        /// <summary>
        /// An item printed now, each named modifier removed (amount 0).
        /// </summary>
        internal static KitchenOrderItem Item(Guid product, decimal amount = 1, params string[] without) => new KitchenOrderItem
        {
            Id = Guid.NewGuid(),
            Product = new Product { Id = product },
            Amount = amount,
            PrintTime = DateTime.Now,
            Modifiers = without.Select(n => new KitchenOrderModifier { Product = new Product { Id = Guid.NewGuid(), Name = n, Number = n } }).ToList()
        };

        /// <summary>
        /// Ordinary tiles as their amounts, joined by spaces in SortIndex order. With the bed's
        /// meat types "2 1 0" reads 10:1 = 2, 4:1 = 1, 3:1 = 0.
        /// </summary>
        private static string Plain(BurgerMonitorView view) =>
            string.Join(" ", view.BaseProducts.Where(p => !p.HasSpecialGrill).OrderBy(p => p.SortIndex).Select(p => p.Amount));

        /// <summary>
        /// Special-grill tiles, in their own SortIndex order, counted apart from Plain.
        /// </summary>
        private static BurgerMonitorProduct[] Special(BurgerMonitorView view) =>
            view.BaseProducts.Where(p => p.HasSpecialGrill).OrderBy(p => p.SortIndex).ToArray();

        [Fact]
        public void KitchenOrders_BecomeCountsPerMeatType_AndFollowChangesAndRemovals()
        {
            using var bed = Bed();
            var first = Order(1, Item(Cheese, 2), Item(Big));
            Till.AddOrUpdateKitchenOrder(first);
            bed.Start();
            using var screen = bed.ConnectScreen();
            // Cheese with amount 2 and one Big give 10:1 = 2 and 4:1 = 1.
            screen.WaitFor(v => Plain(v) == "2 1 0");

            Till.AddOrUpdateKitchenOrder(Order(2, Item(Double), Item(Grand)));
            // Double adds two 10:1 units and Grand one 3:1 unit: 2 + 2 = 4, so the view reads "4 1
            // 1".
            screen.WaitFor(v => Plain(v) == "4 1 1");
            first.Items[0].Amount = 1;
            Till.AddOrUpdateKitchenOrder(first);
            // Lowering the first order's Cheese to 1 and passing the same order again replaces its
            // counts: 4 − 1 = 3.
            screen.WaitFor(v => Plain(v) == "3 1 1");
            Till.RemoveKitchenOrder(first.Id);
            // Removing the first order takes away its Cheese and Big: 3 − 1 = 2 and 1 − 1 = 0.
            screen.WaitFor(v => Plain(v) == "2 0 1");
        }

        [Fact]
        public void Bump_MarksOneUnitOfTheOldestOrderPrepared_KeepsItInTheTill_AndSaysWhichOrderGaveIt()
        {
            using var bed = Bed();
            var older = Order(1, Item(Cheese));
            // The older order is added after the newer one, so the bump must choose by print time,
            // not by the order of adding.
            older.Items[0].PrintTime = DateTime.Now.AddMinutes(-5);
            Till.AddOrUpdateKitchenOrder(Order(2, Item(Cheese)));
            Till.AddOrUpdateKitchenOrder(older);
            bed.Start();
            using var screen = bed.ConnectScreen();
            screen.WaitFor(v => Plain(v) == "2 0 0");

            // A Bump with no product id is only logged. The count falls by one, from the
            // BumpByNumber alone.
            screen.Send("Bump ");
            screen.Send($"BumpByNumber {Meat10} false");

            screen.WaitFor(v => Plain(v) == "1 0 0");
            Assert.Contains(bed.Log.Lines, l => l.Contains("bump without a product id"));
            Assert.Contains(bed.Log.Lines, l => l.Contains($"order {older.Id} gave 1 unit(s) of base product {Meat10}"));
            // Only the order that gave the unit gets a record in the till's custom data, and the
            // order itself stays.
            Assert.Equal(new[] { older.Id.ToString() }, Till.GetAllCustomData().Keys);
        }

        [Fact]
        public void PreparedUnits_ComeBackAfterARestart_AndARemovedOrderLeavesItsRecord()
        {
            using var bed = Bed();
            var order = Order(1, Item(Cheese, 2));
            Till.AddOrUpdateKitchenOrder(order);
            bed.Start();
            using (var screen = bed.ConnectScreen())
            {
                screen.WaitFor(v => Plain(v) == "2 0 0");
                screen.Send($"BumpByNumber {Meat10} false");
                screen.WaitFor(v => Plain(v) == "1 0 0");
            }

            // Starting again with the same bed restores the prepared unit from the till's record,
            // so the screen shows 1 and not 2.
            bed.Start();
            using var again = bed.ConnectScreen();

            again.WaitFor(v => Plain(v) == "1 0 0");
            Till.RemoveKitchenOrder(order.Id);
            again.WaitFor(v => Plain(v) == "0 0 0");
            // Removing the order deletes its record as well as its units.
            Assert.Empty(Till.GetAllCustomData());
        }

        [Fact]
        public void OldOrders_AreLeftOut_AndRaiseTheClosableErrorOnlyWhenANewOneAppears()
        {
            using var bed = Bed();
            var old = Order(1, Item(Cheese));
            // Printed two hours ago, this order is old for the shipped settings and is not
            // counted.
            old.Items[0].PrintTime = DateTime.Now.AddHours(-2);
            Till.AddOrUpdateKitchenOrder(old);
            Till.AddOrUpdateKitchenOrder(Order(2, Item(Big)));
            bed.Start();
            using var screen = bed.ConnectScreen();

            // The first view already flags the old order with a closable error, while counting
            // only Big.
            var first = screen.WaitFor(v => Plain(v) == "0 1 0");
            Till.AddOrUpdateKitchenOrder(Order(3, Item(Big)));
            // A fresh order does not bring the error back, so this view has none.
            var next = screen.WaitFor(v => Plain(v) == "0 2 0");
            var newOld = Order(4, Item(Grand));
            newOld.Items[0].PrintTime = DateTime.Now.AddHours(-3);
            Till.AddOrUpdateKitchenOrder(newOld);
            // An old order arriving later raises the closable error again and adds nothing to the
            // counts.
            var last = screen.WaitFor(v => v.ErrorThatCanBeClose != null);

            Assert.True(first.ErrorThatCanBeClose.IsErrorExists && first.ErrorThatCanBeClose.IsOldOrdersError);
            Assert.Null(next.ErrorThatCanBeClose);
            Assert.True(last.ErrorThatCanBeClose.IsOldOrdersError);
            Assert.Equal("0 2 0", Plain(last));
        }

        [Fact]
        public void SpecialGrills_ShowTheKindsTheSettingsAllow_WithTheirModifiers_AndBumpApart()
        {
            using var bed = Bed();
            // The shipped settings decide each item's tile. Double without onion gives a 10:1
            // special tile of 2, Cheese without onion and salt a second 10:1 special tile, and
            // Grand without salt a 3:1 special tile. Grand without onion is a kind 3:1 does not
            // show, so it falls back to the plain 3:1 tile.
            Till.AddOrUpdateKitchenOrder(Order(1, Item(Double, 1, "00101"), Item(Cheese, 1, "00101", "00102"),
                Item(Grand, 1, "00101"), Item(Grand, 1, "00102")));
            bed.Start();
            using var screen = bed.ConnectScreen();

            var view = screen.WaitFor(v => Special(v).Length == 3);
            var special = Special(view);
            // The trailing true bumps a special-grill tile, so the plain counts stay "0 0 1".
            screen.Send($"Bump {special[0].Id} true");
            var bumped = screen.WaitFor(v => Special(v)[0].Amount == 1);

            Assert.Equal("0 0 1", Plain(view));
            Assert.Equal(new[] { "Говядина 10:1 2", "Говядина 10:1 1", "Говядина 3:1 1" }, special.Select(p => $"{p.Name} {p.Amount}"));
            Assert.Equal(new[] { 0, 1, 2 }, special.Select(p => p.SortIndex));
            // Each special tile carries its removed modifiers by number, and none of them is
            // marked present.
            Assert.Equal(new[] { "00101", "00102" }, special[1].SpecialGrillInfos.Select(m => m.Name));
            Assert.All(special.SelectMany(p => p.SpecialGrillInfos), m => Assert.False(m.Present));
            Assert.Equal("0 0 1", Plain(bumped));
        }

        [Fact]
        public void DropOrders_DropsEveryOrderAndItsRecords_AndTheTillsChangesDoNotBringThemBack()
        {
            using var bed = Bed();
            var order = Order(1, Item(Cheese, 2));
            Till.AddOrUpdateKitchenOrder(order);
            bed.Start();
            using var screen = bed.ConnectScreen();
            screen.WaitFor(v => Plain(v) == "2 0 0");
            screen.Send($"BumpByNumber {Meat10} false");
            screen.WaitFor(v => Plain(v) == "1 0 0");

            // DropOrders empties the counts and the till's records.
            screen.Send("DropOrders");
            screen.WaitFor(v => Plain(v) == "0 0 0");
            // The dropped order, sent again with an extra item, stays out. Only the new order 2
            // shows, as 4:1 = 1.
            order.Items.Add(Item(Cheese));
            Till.AddOrUpdateKitchenOrder(order);
            Till.AddOrUpdateKitchenOrder(Order(2, Item(Big)));

            Assert.Equal("0 1 0", Plain(screen.WaitFor(v => v.BaseProducts.Any(p => p.Amount > 0))));
            Assert.Empty(Till.GetAllCustomData());
        }

        [Fact]
        public void DropGrills_MarksEveryTileDownToZero_AndTheOrdersStay()
        {
            using var bed = Bed();
            var order = Order(1, Item(Cheese, 2), Item(Grand, 1, "00102"));
            Till.AddOrUpdateKitchenOrder(order);
            bed.Start();
            using var screen = bed.ConnectScreen();
            screen.WaitFor(v => Plain(v) == "2 0 0" && Special(v).Length == 1);

            // Marks every tile prepared, special ones included, without dropping the orders.
            screen.Send("LightningViewDropGrils");
            screen.WaitFor(v => Plain(v) == "0 0 0" && Special(v).Length == 0);
            // The order stays with its two units marked prepared, so adding one more Cheese shows
            // just 1.
            order.Items.Add(Item(Cheese));
            Till.AddOrUpdateKitchenOrder(order);

            screen.WaitFor(v => Plain(v) == "1 0 0");
        }

        [Fact]
        public void DebugOrders_TakeTheTillsPath_WhenTheSettingIsOn()
        {
            using var bed = Bed();
            // With this setting the plug-in adds its own debug order through the till. It shows as
            // 10:1 = 1, three special tiles of 1 and a log line.
            bed.Set("PluginSettings/DebugSpecialGrillEnabled", true);
            bed.Start();
            using var screen = bed.ConnectScreen();

            var view = screen.WaitFor(v => Plain(v) == "1 0 0");

            Assert.Equal(new[] { 1, 1, 1 }, Special(view).Select(p => p.Amount));
            Assert.Contains(bed.Log.Lines, l => l.Contains("debug order") && l.Contains("added"));
        }

        [Fact]
        public void AnUnreadableOrder_IsShownAsTheScreensWarning()
        {
            using var bed = Bed();
            var broken = Order(7, Item(Cheese));
            // An item with no product cannot be read, and the screen shows a warning that names
            // the order's number.
            broken.Items[0].Product = null;
            Till.AddOrUpdateKitchenOrder(broken);
            bed.Start();
            using var screen = bed.ConnectScreen();

            var view = screen.WaitFor(v => v.ShowWarning);

            Assert.Contains("Заказ 7 не прочитан", view.WarningMessage);
        }
    }
}
