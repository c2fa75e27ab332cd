/*
 * Runs the plug-in end to end with UHC exchange switched on and checks that diff datagrams sent to
 * its UDP port lower the plain tile's amount on the screen. A repeated message guid must change
 * nothing. Bed, Till, Order, Item, Cheese and Meat10 come from OrderJobTests through the static
 * import.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer.Common;
using Brarovo.Synchronizer.Enums;
using Brarovo.Synchronizer.Models;
using Xunit;
using static ObreVex.Tests.Plugin.OrderJobTests;

namespace ObreVex.Tests.Plugin
{
    [Collection("Plugin")]
    public class UhcJobTests
    {
        [Fact]
        public void AUhcDiffDatagram_MarksUnitsPreparedOnItsTile_OncePerMessageGuid()
        {
            using var bed = Bed();
            // The flag is set before Start so that the settings file written there includes it.
            bed.Set("PluginSettings/UhcDataExchangeEnabled", true);
            Till.AddOrUpdateKitchenOrder(Order(1, Item(Cheese, 5)));
            bed.Start();
            using var screen = bed.ConnectScreen();
            using var udp = new UdpClient();
            // Before any diff, the plain tile for Meat10 shows 5.
            screen.WaitFor(v => Count(v) == 5);

            var first = Guid.NewGuid();
            Send(udp, bed, first, 1);
            screen.WaitFor(v => Count(v) == 4);
            // The second send reuses the first guid and must be ignored; the next send brings a
            // new guid with a diff of 2.
            Send(udp, bed, first, 1);
            Send(udp, bed, Guid.NewGuid(), 2);

            // The expected values are 5, then 4 after the first diff, and 4 − 2 = 2 after the
            // last. Any view showing 0 to 2 is accepted, so views still at 4 are skipped, and then
            // the exact value 2 is checked.
            Assert.Equal(2, Count(screen.WaitFor(v => Count(v) is >= 0 and <= 2)));
        }

        /// <summary>
        /// Returns -1 when the view has no products or no plain tile for Meat10, so no WaitFor
        /// range matches such a view.
        /// </summary>
        private static int Count(BurgerMonitorView view) =>
            view.BaseProducts?.FirstOrDefault(p => p.Id == Meat10 && !p.HasSpecialGrill)?.Amount ?? -1;

        private static void Send(UdpClient udp, PluginTestBed bed, Guid guid, int diff)
        {
            var command = new Command<UhcProduct>
            {
                Type = CommandType.Add,
                Entity = "UhcToBbProductDiff",
                MessageGuid = guid,
                Data = new UhcProduct { ProductId = Meat10, ProductName = "10:1", PreviousIntervalAmountDiff = diff }
            };
            // The command is serialized to JSON and carried as the Data string of a Package, which
            // is itself serialized to JSON and sent as a UTF-8 datagram.
            var package = new Package { SenderName = "UhcPlugin:ZalbeTroMessagingService", DataType = DataType.JsonObject, Data = JsonSerializerHelper.Serialize(command) };
            var datagram = Encoding.UTF8.GetBytes(JsonSerializerHelper.Serialize(package));
            udp.Send(datagram, datagram.Length, "127.0.0.1", bed.UdpPort);
        }
    }
}
