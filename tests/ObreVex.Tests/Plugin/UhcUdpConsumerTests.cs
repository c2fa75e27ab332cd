/*
 * Tests UhcUdpConsumer directly on a UdpDataSyncManager bound to a free port, with UhcDiffsService
 * over a temporary StorageService. Datagrams go out through a local UdpClient. Each test waits
 * until the synchronizer has raised PackageReceived for every datagram, then reads the prepared
 * amount from the fake order and counts ConsumeProductAddedEvent calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer.Common;
using Brarovo.Front.Api.ObreVex.Domain.Services;
using Brarovo.Synchronizer;
using Brarovo.Synchronizer.Enums;
using Brarovo.Synchronizer.Models;
using Xunit;

namespace ObreVex.Tests.Plugin
{
    /// <summary>
    /// The consumer on the UDP synchronizer, as ZalbeTroService joins them; the test counts the
    /// packages after the consumer has handled them.
    /// </summary>
    [Collection("Plugin")]
    public class UhcUdpConsumerTests : IDisposable
    {
        private const string Sender = "UhcPlugin:ZalbeTroMessagingService";
        /// <summary>
        /// Static, so every test in the class uses the same product id within one test run.
        /// </summary>
        private static readonly Guid ProductId = Guid.NewGuid();

        private readonly string path = Path.Combine(Path.GetTempPath(), $"obrevex-{Guid.NewGuid()}.db");
        /// <summary>
        /// A single config instance is given to the consumer, and the tests switch
        /// UhcDataExchangeEnabled on it in the middle of a run.
        /// </summary>
        private readonly ZalbeTroServiceConfig config = new ZalbeTroServiceConfig();
        private readonly int port = PluginTestBed.FreePort();
        private readonly UdpDataSyncManager synchronizer;
        private readonly UdpClient udp = new UdpClient();
        private readonly StorageService storage;
        private readonly UhcDiffsService diffs;
        private readonly UhcUdpConsumer consumer;
        /// <summary>
        /// Only diffs that were applied raise the event counted here. The received counter below
        /// counts every package, valid or not.
        /// </summary>
        private int consumed;
        private int received;

        public UhcUdpConsumerTests()
        {
            // Init replaces the static PluginContext, which is one reason the class is in the
            // "Plugin" collection.
            var log = TestLog.Init();
            config.PluginSettings.UhcDataExchangeEnabled = true;
            storage = new StorageService(path, TimeSpan.FromDays(1));
            diffs = new UhcDiffsService(storage, log);
            synchronizer = new UdpDataSyncManager(port, null);
            consumer = new UhcUdpConsumer(synchronizer, diffs, config, log);
            consumer.ConsumeProductAddedEvent += () => consumed++;
            synchronizer.PackageReceived += (s, e) => received++;
            synchronizer.Start();
        }

        /// <summary>
        /// The default arguments build a valid add diff from the UHC sender. Each parameter lets a
        /// test spoil one field, and data replaces the serialized command with raw text.
        /// </summary>
        private void Send(Guid? guid, int diff = 1, string sender = Sender, CommandType type = CommandType.Add,
            string entity = "UhcToBbProductDiff", DataType dataType = DataType.JsonObject, string data = null)
        {
            var command = new Command<UhcProduct>
            {
                Type = type,
                Entity = entity,
                MessageGuid = guid,
                Data = new UhcProduct { ProductId = ProductId, ProductName = "10:1", PreviousIntervalAmountDiff = diff }
            };
            var package = new Package { SenderName = sender, DataType = dataType, Data = data ?? JsonSerializerHelper.Serialize(command) };
            var datagram = Encoding.UTF8.GetBytes(JsonSerializerHelper.Serialize(package));
            udp.Send(datagram, datagram.Length, "127.0.0.1", port);
        }

        /// <summary>
        /// Waits up to 10 seconds for the exact count, so asserts run only after every datagram
        /// sent has been handled.
        /// </summary>
        private void WaitReceived(int count) => Assert.True(SpinWait.SpinUntil(() => received == count, 10000));

        /// <summary>
        /// Returns 0 while there is no fake order. Single throws if the product is missing from the
        /// order or appears in it twice.
        /// </summary>
        private int Amount() => diffs.GetFakeOrder()?.PreparedBaseProducts.Single(bp => bp.Id == ProductId).Amount ?? 0;

        [Fact]
        public void OnlyAddDiffsOfTheUhcSenderAreApplied_AndOnlyWithUhcOn()
        {
            // Five packages, each wrong in one way: the sender, the entity, the command type, the
            // data type, and finally data that is not JSON at all, with no guid.
            Send(Guid.NewGuid(), sender: "OtherPlugin:Service");
            Send(Guid.NewGuid(), entity: "UhcToBbOrder");
            Send(Guid.NewGuid(), type: CommandType.Update);
            Send(Guid.NewGuid(), dataType: DataType.Text);
            Send(null, data: "not json");
            WaitReceived(5);
            config.PluginSettings.UhcDataExchangeEnabled = false;
            // This diff is valid but is sent while UHC exchange is off, so the asserts after the
            // sixth package expect no fake order and no consumed event.
            Send(Guid.NewGuid());
            WaitReceived(6);
            Assert.Null(diffs.GetFakeOrder());
            Assert.Equal(0, consumed);

            config.PluginSettings.UhcDataExchangeEnabled = true;
            // With the flag back on, two new guids bring 3 and −1, so the amount is 3 − 1 = 2 and
            // the event has fired twice.
            Send(Guid.NewGuid(), 3);
            Send(Guid.NewGuid(), -1);
            WaitReceived(8);

            Assert.Equal(2, Amount());
            Assert.Equal(2, consumed);
        }

        [Fact]
        public void PastOneHundredGuids_OnlyTheTenNewestAreKept()
        {
            // 101 distinct guids, each with a diff of 1, bring the amount to 101.
            var guids = Enumerable.Range(0, 101).Select(_ => Guid.NewGuid()).ToList();
            guids.ForEach(g => Send(g));
            WaitReceived(101);

            // The test expects that once past 100 guids only the ten newest are kept, which here
            // means indices 91 to 100. guids[91] is therefore a duplicate and is ignored, while
            // guids[90] has been forgotten and is applied again: 101 + 1 = 102.
            Send(guids[91]);
            Send(guids[90]);
            WaitReceived(103);

            Assert.Equal(102, Amount());
        }

        /// <summary>
        /// The sending socket is disposed first, then the consumer, the synchronizer and the
        /// storage. The file is deleted last, once the storage has released it.
        /// </summary>
        public void Dispose()
        {
            udp.Dispose();
            consumer.Dispose();
            synchronizer.Dispose();
            storage.Dispose();
            File.Delete(path);
        }
    }
}
