/*
 * Listens to the plugin synchronizer for product diff messages and passes each accepted one to
 * UhcDiffsService. The constructor subscribes to PackageReceived, and Dispose unsubscribes. A
 * package is dropped unless it passes checks on sender name, the UhcDataExchangeEnabled setting,
 * JSON data type, successful deserialization, command type Add and entity name. Messages that
 * carry a GUID are checked against a bounded set of recently seen GUIDs, so a repeated delivery is
 * not counted twice. ConsumeProductAddedEvent is raised after the diff is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer;
using Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer.Common;
using Brarovo.Synchronizer.Contracts;
using Brarovo.Synchronizer.EventArguments;
using Brarovo.Synchronizer.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    public class UhcUdpConsumer : IDisposable
    {
        private const string ConsumableSenderName = "UhcPlugin:ZalbeTroMessagingService";
        private const string ProductDiffEntityName = "UhcToBbProductDiff";

        private readonly IDataSyncManager pluginsSynchronizer;
        private readonly UhcDiffsService uhcDiffs;
        private readonly ZalbeTroServiceConfig config;
        private readonly ILog logger;

        private readonly object lockObject = new object();

        private readonly HashSet<Guid> processedGuids = new HashSet<Guid>();
        /// <summary>
        /// Records the order in which GUIDs entered processedGuids, so TrimOldest can remove the
        /// oldest first. Both collections gain each GUID in the same step.
        /// </summary>
        private readonly LinkedList<Guid> insertionOrder = new LinkedList<Guid>();
        /// <summary>
        /// Once the set grows past 100 GUIDs it is cut down to the 10 newest, so duplicates are
        /// only caught among recent messages.
        /// </summary>
        private const int MaxStoredGuids = 100;
        private const int TrimToCount = 10;

        public UhcUdpConsumer(IDataSyncManager pluginsSynchronizer, UhcDiffsService uhcDiffs,
            ZalbeTroServiceConfig config, ILog logger)
        {
            this.pluginsSynchronizer = pluginsSynchronizer ?? throw new ArgumentNullException(nameof(pluginsSynchronizer));
            this.uhcDiffs = uhcDiffs ?? throw new ArgumentNullException(nameof(uhcDiffs));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            this.pluginsSynchronizer.PackageReceived += OnMessageReceived;
        }

        /// <summary>
        /// The event carries no data, so a subscriber learns only that a diff was applied.
        /// </summary>
        public delegate void ConsumeProductAddedEventHandler();

        public event ConsumeProductAddedEventHandler ConsumeProductAddedEvent;

        private void OnMessageReceived(object sender, PackageReceivedEventArgs e)
        {
            // Every synchronizer package arrives here, so anything from another sender is ignored
            // before any logging.
            if (e.Package.SenderName != ConsumableSenderName)
                return;

            if (!config.PluginSettings.UhcDataExchangeEnabled)
                return;

            logger.Info(
                $"UhcUdpConsumer: {nameof(OnMessageReceived)}" +
                $" received a package from sender {e.Package.SenderName} with id {e.Package.SenderIp}");

            ConsumeProductAdded(e.Package);
        }

        private void ConsumeProductAdded(Package package)
        {
            if (package.DataType != Synchronizer.Enums.DataType.JsonObject)
                return;

            var receivedProduct = TryGetProduct(package);

            if (receivedProduct is null)
                return;

            // Only Add commands for the product diff entity are applied. All other commands are
            // dropped.
            if (receivedProduct.Type != CommandType.Add)
                return;

            if (receivedProduct.Entity != ProductDiffEntityName)
                return;

            // The diff handling below takes the lock again, so two messages never reach the
            // placeholder order at the same time.
            lock (lockObject)
            {
                if (receivedProduct.MessageGuid != null)
                {
                    var guid = receivedProduct.MessageGuid.Value;
                    // HashSet.Add returns false when the GUID is already present, which means this
                    // message was seen before.
                    if (!processedGuids.Add(guid))
                    {
                        // Already processed — skip delta calculation
                        logger.Info($"Skipping duplicate message with GUID = {guid}");
                        return;
                    }

                    // track inserted message guid
                    insertionOrder.AddLast(guid);

                    if (processedGuids.Count > MaxStoredGuids)
                    {
                        TrimOldest();
                    }

                    logger.Info(
                        $"{nameof(UhcUdpConsumer)}: {nameof(ConsumeProductAdded)}" +
                        $" received product diff from bb with {nameof(receivedProduct.MessageGuid)} = {guid}");
                }
                else
                {
                    // Messages without a GUID are never recorded, so a repeated one is applied
                    // again.
                    logger.Info($"UhcUdpConsumer: {nameof(ConsumeProductAdded)} received product diff from bb");
                }
            }

            lock (lockObject)
            {
                uhcDiffs.HandleReceivedProduct(receivedProduct.Data);
                // Raised after the stored order has been updated and while the lock is still held,
                // so handlers run inside it.
                ConsumeProductAddedEvent?.Invoke();
            }
        }

        private Command<UhcProduct> TryGetProduct(Package package)
        {
            Command<UhcProduct> product;

            try
            {
                product = JsonSerializerHelper.Deserialize<Command<UhcProduct>>(package.Data);
            }
            catch
            {
                logger.Warn($"UhcUdpConsumer: {nameof(TryGetProduct)} could not deserialize to {nameof(UhcProduct)}");
                // Any deserialization exception becomes null, and the caller treats that as a
                // message to skip.
                return null;
            }

            logger.Info(
                $"{nameof(UhcUdpConsumer)}: {nameof(TryGetProduct)}" +
                $" deserialized product:" +
                $" {product?.Data?.ProductName} ({product?.Data?.ProductId})," +
                $" amount diff: {product?.Data?.PreviousIntervalAmountDiff}");

            return product;
        }

        private void TrimOldest()
        {
            // Removes enough of the oldest GUIDs to leave TrimToCount. For example, at 101 entries
            // it removes 91 and leaves 10. The loop also stops early if insertionOrder runs out
            // first.
            for (int removeCount = processedGuids.Count - TrimToCount;
                 removeCount > 0 && insertionOrder.Count > 0;
                 removeCount--)
            {
                var oldest = insertionOrder.First.Value;
                insertionOrder.RemoveFirst();
                processedGuids.Remove(oldest);
            }
        }

        public void Dispose()
        {
            // Detaches the handler, so the synchronizer no longer calls this instance.
            pluginsSynchronizer.PackageReceived -= OnMessageReceived;
        }
    }
}
