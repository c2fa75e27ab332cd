using System;
using System.IO;
using System.Linq;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer.Common;
using Brarovo.Front.Api.ObreVex.Domain.Services;
using Brarovo.Synchronizer.Contracts;
using Brarovo.Synchronizer.Enums;
using Brarovo.Synchronizer.EventArguments;
using Brarovo.Synchronizer.Models;
using Xunit;

namespace ObreVex.Tests.Plugin
{
    [Collection("Plugin")]
    public class UhcUdpConsumerTests : IDataSyncManager, IDisposable
    {
        private const string Sender = "UhcPlugin:ZalbeTroMessagingService";
        private static readonly Guid ProductId = Guid.NewGuid();

        private readonly string path = Path.Combine(Path.GetTempPath(), $"obrevex-{Guid.NewGuid()}.db");
        private readonly ZalbeTroServiceConfig config = new ZalbeTroServiceConfig();
        private readonly StorageService storage;
        private readonly UhcDiffsService diffs;
        private readonly UhcUdpConsumer consumer;
        private int consumed;

        public event EventHandler<PackageReceivedEventArgs> PackageReceived;

        public UhcUdpConsumerTests()
        {
            var log = TestLog.Init();
            config.PluginSettings.UhcDataExchangeEnabled = true;
            storage = new StorageService(path, TimeSpan.FromDays(1));
            diffs = new UhcDiffsService(storage, log);
            consumer = new UhcUdpConsumer(this, diffs, config, log);
            consumer.ConsumeProductAddedEvent += () => consumed++;
        }

        private void Send(Guid? guid, int diff = 1, string sender = Sender, CommandType type = CommandType.Add,
            string entity = "UhcToBbProductDiff", DataType dataType = DataType.JsonObject)
        {
            var command = new Command<UhcProduct>
            {
                Type = type,
                Entity = entity,
                MessageGuid = guid,
                Data = new UhcProduct { ProductId = ProductId, ProductName = "10:1", PreviousIntervalAmountDiff = diff }
            };
            PackageReceived?.Invoke(this, new PackageReceivedEventArgs(new Package
            {
                SenderName = sender, SenderIp = "127.0.0.1", DataType = dataType, Data = JsonSerializerHelper.Serialize(command)
            }));
        }

        private int Amount() => diffs.GetFakeOrder()?.PreparedBaseProducts.Single(bp => bp.Id == ProductId).Amount ?? 0;

        [Fact]
        public void OnlyAddDiffsOfTheUhcSenderAreApplied_AndOnlyWithUhcOn()
        {
            Send(Guid.NewGuid(), sender: "OtherPlugin:Service");
            Send(Guid.NewGuid(), entity: "UhcToBbOrder");
            Send(Guid.NewGuid(), type: CommandType.Update);
            Send(Guid.NewGuid(), dataType: DataType.Text);
            PackageReceived?.Invoke(this, new PackageReceivedEventArgs(new Package { SenderName = Sender, DataType = DataType.JsonObject, Data = "not json" }));
            config.PluginSettings.UhcDataExchangeEnabled = false;
            Send(Guid.NewGuid());
            Assert.Null(diffs.GetFakeOrder());
            Assert.Equal(0, consumed);

            config.PluginSettings.UhcDataExchangeEnabled = true;
            Send(Guid.NewGuid(), 3);
            Send(Guid.NewGuid(), -1);

            Assert.Equal(2, Amount());
            Assert.Equal(2, consumed);
        }

        [Fact]
        public void ARepeatedGuidIsSkipped_AMissingGuidNever()
        {
            var guid = Guid.NewGuid();
            Send(guid);
            Send(guid);
            Send(null);
            Send(null);

            Assert.Equal(3, Amount());
            Assert.Equal(3, consumed);
        }

        [Fact]
        public void PastOneHundredGuids_OnlyTheTenNewestAreKept()
        {
            var guids = Enumerable.Range(0, 101).Select(_ => Guid.NewGuid()).ToList();
            guids.ForEach(g => Send(g));

            Send(guids[91]);
            Assert.Equal(101, Amount());
            Send(guids[90]);
            Assert.Equal(102, Amount());
        }

        public void Dispose()
        {
            consumer.Dispose();
            storage.Dispose();
            File.Delete(path);
        }
    }
}
