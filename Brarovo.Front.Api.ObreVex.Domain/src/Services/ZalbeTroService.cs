using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using LoadingStatus.Helpers.Enums;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Enums;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.MessageChannel.Tcp.Server;
using Brarovo.Synchronizer;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// Serves the grill screens: listens as the message channel's server on the configured port,
    /// answers their messages and sends every screen the current BurgerMonitorView on each change.
    /// The till's kitchen orders (and the debug orders when that setting is on) go to the product
    /// distributor once braratro's products are known; a tile's count is the units of its meat type
    /// (and special grill kind) not prepared yet. Starts in its constructor.
    /// </summary>
    public class ZalbeTroService : IZalbeTroService
    {
        private const string TerminalLoadingStatusMessage = "TerminalLoadingStatus";
        private const int RefreshOrdersIntervalSeconds = 30;
        private const int ClearOldOrdersIntervalSeconds = 3600;

        private readonly IProductsService productsService;
        private readonly UhcDiffsService uhcDiffsService;
        private readonly IZalbeTroDataService dataService;
        private readonly ILog log;
        private readonly ZalbeTroServiceConfig config;
        private readonly IErrorParser errorParser;
        private readonly BrarovoTcpServer tcpServer;
        private readonly IiikoPluginDataService pluginDataService;
        private readonly IBraratroDataSynchronizer dataSynchronizer = new BraratroDataSynchronizer();
        private readonly IProductDistributor productDistributor;
        private readonly IScheduler scheduler = new Scheduler();
        private readonly CancellationTokenSource schedulerCancellation = new CancellationTokenSource();
        private readonly IDisposable kitchenOrdersSubscription;
        private readonly DebugSpecialGrillHelper debugSpecialGrillHelper;
        private readonly UdpDataSyncManager pluginsSynchronizer;
        private readonly UhcUdpConsumer uhcUdpConsumer;

        /// <summary>
        /// Guards the state the view is built from.
        /// </summary>
        private readonly object locker = new object();
        private readonly Dictionary<ComponentDefinitionStateId, ComponentStatus> componentStatuses = new Dictionary<ComponentDefinitionStateId, ComponentStatus>();
        private readonly List<PluginStatus> terminalLoadingStatuses = new List<PluginStatus>();
        private BraratroProductsResponse braratroProductsResponse;
        private ErrorAnswer lastError;
        private bool isStopped;

        /// <summary>
        /// Orders past the maximum print time, left out of the counts; newOldOrder is set when one
        /// appears and cleared once a view has gone to every screen.
        /// </summary>
        private readonly HashSet<Guid> oldOrderIds = new HashSet<Guid>();
        private bool newOldOrder;

        /// <summary>
        /// Orders a screen dropped; the till's changes to them are ignored until it removes them.
        /// </summary>
        private readonly HashSet<Guid> droppedOrderIds = new HashSet<Guid>();
        private bool ordersLoaded;
        private string kitchenOrdersError;

        public ZalbeTroService(IStorageService storageService,
            IProductsService productsService,
            UhcDiffsService uhcDiffsService,
            IZalbeTroDataService dataService,
            ILog log,
            ZalbeTroServiceConfig config,
            IEventViewerHelper eventViewerHelper,
            IErrorParser errorParser,
            int moduleId)
        {
            this.productsService = productsService;
            this.uhcDiffsService = uhcDiffsService;
            this.dataService = dataService;
            this.log = log;
            this.config = config;
            this.errorParser = errorParser;

            SetComponentStatus(ComponentDefinitionStateId.PluginSettings, Status.Success);
            SetComponentStatus(ComponentDefinitionStateId.BraratroData, Status.Info);

            if (dataService is BraratroWebDataService braratroWebDataService)
            {
                braratroWebDataService.BraratroInfraUrl = config.PluginSettings.BraratroInfraUrl;
            }
            dataService.HasErrorEvent += OnDataServiceError;
            productsService.GetNewProductsInfo += GetNewBraratroProductsInfo;
            pluginDataService = new FrontPluginDataService(config.SpecialGrillSettings, config.PluginSettings.MaxPrintTime);
            pluginDataService.KitchenOrdersErrorEvent += OnKitchenOrdersError;
            productDistributor = new ProductDistributor(dataSynchronizer, log, GetTileKind, config.GarbageCollector.TimespanWhenRecordObsolete);

            tcpServer = new BrarovoTcpServer(config.PluginSettings.TcpPortNumber, LogManager.GetLogger(nameof(ZalbeTroService)));
            tcpServer.MessageReceived += OnMessageReceived;
            tcpServer.Start();
            log.Info($"ZalbeTroService (module {moduleId}) is listening for screens on port {config.PluginSettings.TcpPortNumber}.");

            pluginsSynchronizer = new UdpDataSyncManager(config.PluginSettings.UhcUdpPortNumber, LogManager.GetLogger(nameof(UdpDataSyncManager)));
            uhcUdpConsumer = new UhcUdpConsumer(pluginsSynchronizer, uhcDiffsService, config, log);
            uhcUdpConsumer.ConsumeProductAddedEvent += UhcProductBalancing;
            pluginsSynchronizer.Start();

            kitchenOrdersSubscription = PluginContext.Notifications.KitchenOrderChanged.Subscribe(OnKitchenOrderChanged);
            scheduler.AddTasks(ClearOldOrders, ClearOldOrdersIntervalSeconds, true);
            scheduler.AddTasks(SyncOrders, RefreshOrdersIntervalSeconds);
            scheduler.Start(schedulerCancellation);
            if (config.PluginSettings.DebugSpecialGrillEnabled)
            {
                debugSpecialGrillHelper = new DebugSpecialGrillHelper(OnDebugOrder, log);
            }

            productsService.StartGetData();
        }

        /// <inheritdoc />
        public void UpdateViewModel()
        {
            tcpServer.SendToAll(CreateViewMessage(true));
        }

        /// <summary>
        /// The fake order's amounts (units the UHC plug-in reports made) are marked prepared on the
        /// plain tiles of their meat types, oldest order first, then zeroed so that later diffs add
        /// from zero; what no order needs, and an amount below zero, is not kept.
        /// </summary>
        public void UhcProductBalancing()
        {
            if (config.PluginSettings.UhcDataExchangeEnabled)
            {
                lock (locker)
                {
                    var fakeOrder = uhcDiffsService.GetFakeOrder();
                    if (fakeOrder == null)
                    {
                        return;
                    }

                    foreach (var product in fakeOrder.PreparedBaseProducts.Where(p => p.Amount > 0))
                    {
                        var marked = productDistributor.IncrementPreparedProduct(new BaseProduct { Id = product.Id, Amount = product.Amount });
                        log.Info($"ZalbeTroService: UHC gave {product.Amount} unit(s) of base product {product.Id}, {marked} marked prepared.");
                    }
                    uhcDiffsService.ResetFakeOrder();
                }

                UpdateViewModel();
            }
        }

        /// <summary>
        /// A new answer replaces the meat types and clears the error; the stored copy is shown
        /// with a warning. The orders are read again by the new answer.
        /// </summary>
        public void GetNewBraratroProductsInfo(object sender, BraratroProductsResponse newBraratroProductsResponse)
        {
            lock (locker)
            {
                braratroProductsResponse = newBraratroProductsResponse;
                pluginDataService.ProductsChanged(sender, newBraratroProductsResponse);
                lastError = null;
                if (newBraratroProductsResponse.IsStoredCopy)
                {
                    SetComponentStatus(ComponentDefinitionStateId.BraratroData, Status.PartiallySuccess, errorParser.GetInternalErrorText("BraratroStoredCopy"));
                }
                else
                {
                    SetComponentStatus(ComponentDefinitionStateId.BraratroData, Status.Success);
                }
            }

            log.Info($"ZalbeTroService: {newBraratroProductsResponse.MeatTypes.Count} meat types{(newBraratroProductsResponse.IsStoredCopy ? " from the stored copy" : string.Empty)}.");
            SyncOrders();
        }

        /// <summary>
        /// Reads the till's orders: old ones are set apart, the others added or updated. The first
        /// time, the prepared units kept in the till come back and records of served orders go.
        /// </summary>
        private void SyncOrders()
        {
            lock (locker)
            {
                if (braratroProductsResponse == null || isStopped)
                {
                    return;
                }

                var now = DateTime.Now;
                foreach (var kitchenOrder in PluginContext.Operations.GetKitchenOrders())
                {
                    if (!droppedOrderIds.Contains(kitchenOrder.Id) && pluginDataService.IsOrderOldByMaxPrintTimeForCurrentTime(kitchenOrder, now))
                    {
                        AddOldOrder(kitchenOrder.Id);
                    }
                }

                var orders = pluginDataService.GetActualOrders(out var parsedWithoutErrors);
                if (parsedWithoutErrors)
                {
                    kitchenOrdersError = null;
                }
                foreach (var order in orders.Where(o => !oldOrderIds.Contains(o.Id) && !droppedOrderIds.Contains(o.Id)))
                {
                    AddOrUpdateOrder(order);
                }

                if (!ordersLoaded)
                {
                    ordersLoaded = true;
                    var stored = dataSynchronizer.ReadProductsStatus();
                    if (stored == null)
                    {
                        log.Error($"ZalbeTroService: prepared units not read: {dataSynchronizer.LastError}");
                    }
                    productDistributor.RestoreState(stored, pluginDataService.GetDeletedOrServedOrders());
                }
            }

            UpdateViewModel();
        }

        /// <summary>
        /// A change from the till: served or removed orders leave, old ones are set apart, others
        /// are added or updated. Before the first read of the orders there is nothing to change.
        /// </summary>
        private void OnKitchenOrderChanged(EntityChangedEventArgs<IKitchenOrder> e)
        {
            lock (locker)
            {
                if (!ordersLoaded || isStopped)
                {
                    return;
                }

                var order = pluginDataService.ToOrder(e);
                if (order == null)
                {
                    // reported through KitchenOrdersErrorEvent
                }
                else if (order.IsServed)
                {
                    oldOrderIds.Remove(order.Id);
                    droppedOrderIds.Remove(order.Id);
                    productDistributor.UpdateOrder(order);
                }
                else if (droppedOrderIds.Contains(order.Id))
                {
                    return;
                }
                else if (pluginDataService.IsOrderOldByMaxPrintTimeForCurrentTime(e.Entity, DateTime.Now))
                {
                    AddOldOrder(order.Id);
                }
                else
                {
                    AddOrUpdateOrder(order);
                }
            }

            UpdateViewModel();
        }

        /// <summary>
        /// The debug generator's orders take the till's path: new ones are added, the others updated.
        /// </summary>
        private void OnDebugOrder(Order order, bool isNew)
        {
            lock (locker)
            {
                if (isNew)
                {
                    productDistributor.AddOrder(order, DateTime.Now);
                }
                else
                {
                    productDistributor.UpdateOrder(order);
                }
            }

            log.Info($"ZalbeTroService: debug order {order.Id} {(isNew ? "added" : "updated")}.");
            UpdateViewModel();
        }

        private void AddOrUpdateOrder(Order order)
        {
            if (productDistributor.Orders.Any(o => o.Id == order.Id))
            {
                productDistributor.UpdateOrder(order);
            }
            else
            {
                productDistributor.AddOrder(order, DateTime.Now);
            }
        }

        private void AddOldOrder(Guid orderId)
        {
            if (oldOrderIds.Add(orderId))
            {
                newOldOrder = true;
                productDistributor.Orders.RemoveAll(o => o.Id == orderId);
                log.Warn($"ZalbeTroService: order {orderId} was printed more than {config.PluginSettings.MaxPrintTime} ago and is left out of the counts.");
            }
        }

        private void OnKitchenOrdersError(object sender, string message)
        {
            lock (locker)
            {
                kitchenOrdersError = message;
            }
            log.Warn($"ZalbeTroService: {message}");
        }

        private void ClearOldOrders()
        {
            lock (locker)
            {
                productDistributor.ClearOldOrders(DateTime.Now);
            }
        }

        /// <summary>
        /// "Bump &lt;id&gt; &lt;true|false&gt;" and "BumpByNumber &lt;id&gt; &lt;true|false&gt;": one unit of
        /// the tile with that id marked prepared; true names a special grill item. An empty or unknown
        /// id marks nothing.
        /// </summary>
        private void Bump(string message)
        {
            var parts = message.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || !Guid.TryParse(parts[1], out var id))
            {
                log.Warn($"ZalbeTroService: bump without a product id: \"{message}\".");
                return;
            }

            var isSpecialGrill = parts.Length > 2 && bool.TryParse(parts[2], out var special) && special;
            int marked;
            lock (locker)
            {
                var target = isSpecialGrill
                    ? productDistributor.GetBaseProductsNotPreparedYet().FirstOrDefault(p => GetTileKind(p) != SpecialGrillKind.None && GetSpecialGrillId(p.Id, GetTileKind(p)) == id)
                    : new BaseProduct { Id = id };
                marked = target == null ? 0 : productDistributor.IncrementPreparedProduct(new BaseProduct { Id = target.Id, Amount = 1, SpecialGrillInfos = target.SpecialGrillInfos });
            }

            if (marked == 0)
            {
                log.Info($"ZalbeTroService: nothing to mark prepared for {id} ({(isSpecialGrill ? "special grill" : "plain")}).");
                return;
            }
            UpdateViewModel();
        }

        /// <summary>
        /// Every order is dropped with its records; the till's later changes to those orders are
        /// ignored until it removes them.
        /// </summary>
        private void DropOrders()
        {
            int dropped;
            lock (locker)
            {
                dropped = productDistributor.Orders.Count;
                droppedOrderIds.UnionWith(productDistributor.Orders.Select(o => o.Id));
                productDistributor.Orders = new List<Order>();
                if (!dataSynchronizer.DeleteAll())
                {
                    log.Error($"ZalbeTroService: records not deleted: {dataSynchronizer.LastError}");
                }
            }

            log.Info($"ZalbeTroService: {dropped} orders dropped by a screen.");
            UpdateViewModel();
        }

        /// <summary>
        /// Every unit on the grills' tiles is marked prepared, as if each tile were bumped down to 0;
        /// the orders stay, so what they get later shows again.
        /// </summary>
        private void DropGrills()
        {
            lock (locker)
            {
                foreach (var product in productDistributor.GetBaseProductsNotPreparedYet())
                {
                    productDistributor.IncrementPreparedProduct(product);
                }
            }

            log.Info("ZalbeTroService: grills dropped by a screen.");
            UpdateViewModel();
        }

        /// <summary>
        /// The special grill kind whose tile shows this unit (MeatTypeHelper's rules for its meat
        /// type and modifiers), or None for the plain tile of its meat type.
        /// </summary>
        private SpecialGrillKind GetTileKind(BaseProduct product)
        {
            var meatType = braratroProductsResponse?.MeatTypes.FirstOrDefault(m => m.Id == product.Id);
            if (meatType == null)
            {
                return SpecialGrillKind.None;
            }

            var ratio = MeatTypeHelper.GetRatio(meatType, config.SpecialGrillSettings);
            return MeatTypeHelper.CanDisplay(ratio, product.SpecialGrillInfos, config.SpecialGrillSettings)
                ? MeatTypeHelper.GetFullKindForModifiers(product.SpecialGrillInfos)
                : SpecialGrillKind.None;
        }

        /// <summary>
        /// The same id for the same meat type and kind every time, so that a bump finds its tile.
        /// </summary>
        private static Guid GetSpecialGrillId(Guid meatTypeId, SpecialGrillKind kind)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes($"{meatTypeId}:{kind}")));
        }

        /// <summary>
        /// The error is shown while there are no meat types to show.
        /// </summary>
        private void OnDataServiceError(ErrorAnswer errorAnswer)
        {
            lock (locker)
            {
                lastError = errorAnswer;
                if (braratroProductsResponse == null)
                {
                    SetComponentStatus(ComponentDefinitionStateId.BraratroData, Status.Error, errorAnswer.ErrorMessage);
                }
            }

            log.Warn($"ZalbeTroService: {errorAnswer.ErrorMessage} ({errorAnswer.TryCount}/{errorAnswer.MaxAttempts})");
            UpdateViewModel();
        }

        private void OnMessageReceived(object sender, ClientMessageReceivedEventArgs e)
        {
            var command = e.Message.Split(' ', 2)[0];
            if (command == ActionType.RenewLightningView.ToString())
            {
                tcpServer.SendMessage(e.ClientId, CreateViewMessage(false));
            }
            else if (command == TerminalLoadingStatusMessage)
            {
                AddTerminalLoadingStatusFromMessage(e.Message);
            }
            else if (command == ActionType.BumpByNumber.ToString() || command == Constants.IdOperations.Bump.ToString())
            {
                Bump(e.Message);
            }
            else if (command == Constants.IdOperations.DropOrders.ToString())
            {
                DropOrders();
            }
            else if (command == ActionType.LightningViewDropGrils.ToString())
            {
                DropGrills();
            }
            else
            {
                log.Warn($"ZalbeTroService: message {command} from screen {e.ClientId} is not handled.");
            }
        }

        private string CreateViewMessage(bool toEveryScreen)
        {
            return XmlSerializerHelper.Serialize(CreateView(toEveryScreen));
        }

        /// <summary>
        /// The old-orders error goes to every screen once when a new old order appears, and to a
        /// screen that asks for the view while there are old orders.
        /// </summary>
        private BurgerMonitorView CreateView(bool toEveryScreen)
        {
            lock (locker)
            {
                var view = new BurgerMonitorView
                {
                    UhcDataExchangeEnabled = config.PluginSettings.UhcDataExchangeEnabled,
                    PluginStatus = new PluginStatus { ComponentStatuses = componentStatuses.Values.ToList() }
                };

                if (braratroProductsResponse == null)
                {
                    if (lastError != null)
                    {
                        view.ExceptionMessage = lastError.ErrorMessage;
                        view.TryCount = lastError.TryCount;
                        view.MaxAttempts = lastError.MaxAttempts;
                    }
                    return view;
                }

                var notPreparedYet = productDistributor.GetBaseProductsNotPreparedYet();
                view.BaseProducts = CreatePlainGrills(notPreparedYet);
                view.BaseProducts.AddRange(CreateSpecialGrills(notPreparedYet));
                var warnings = new[] { braratroProductsResponse.IsStoredCopy ? errorParser.GetInternalErrorText("BraratroStoredCopy") : null, kitchenOrdersError }
                    .Where(w => w != null)
                    .ToList();
                if (warnings.Count > 0)
                {
                    view.ShowWarning = true;
                    view.WarningMessage = string.Join(" ", warnings);
                }

                if (toEveryScreen ? newOldOrder : oldOrderIds.Count > 0)
                {
                    view.ErrorThatCanBeClose = new ErrorThatCanBeClose { IsErrorExists = true, IsOldOrdersError = true };
                }
                if (toEveryScreen)
                {
                    newOldOrder = false;
                }
                return view;
            }
        }

        /// <summary>
        /// One tile per meat type, in the order braratro gives them, with the units not prepared yet
        /// that no special grill tile shows.
        /// </summary>
        private List<BurgerMonitorProduct> CreatePlainGrills(List<BaseProduct> notPreparedYet)
        {
            return braratroProductsResponse.MeatTypes.Select((meatType, index) => new BurgerMonitorProduct
            {
                Id = meatType.Id,
                Name = meatType.Name,
                SortIndex = index,
                Amount = notPreparedYet.Where(p => p.Id == meatType.Id && GetTileKind(p) == SpecialGrillKind.None).Sum(p => p.Amount)
            }).ToList();
        }

        /// <summary>
        /// One tile per meat type and special grill kind with units not prepared yet, in the meat
        /// types' order, with the modifiers of its first unit.
        /// </summary>
        private List<BurgerMonitorProduct> CreateSpecialGrills(List<BaseProduct> notPreparedYet)
        {
            var meatTypes = braratroProductsResponse.MeatTypes;
            return notPreparedYet
                .GroupBy(p => (p.Id, Kind: GetTileKind(p)))
                .Where(g => g.Key.Kind != SpecialGrillKind.None)
                .OrderBy(g => meatTypes.FindIndex(m => m.Id == g.Key.Id))
                .ThenBy(g => g.Key.Kind)
                .Select((g, index) => new BurgerMonitorProduct
                {
                    Id = GetSpecialGrillId(g.Key.Id, g.Key.Kind),
                    Name = meatTypes.First(m => m.Id == g.Key.Id).Name,
                    Amount = g.Sum(p => p.Amount),
                    SortIndex = index,
                    HasSpecialGrill = true,
                    SpecialGrillInfos = g.First().SpecialGrillInfos.Select(i => new BurgerMonitorModifier { Name = i.Name, Present = i.Present }).ToList()
                })
                .ToList();
        }

        private void SetComponentStatus(ComponentDefinitionStateId id, Status status, params string[] messages)
        {
            componentStatuses[id] = new ComponentStatus { Id = id, Status = status, Messages = messages };
        }

        /// <summary>
        /// Takes a screen's answer "TerminalLoadingStatus &lt;PluginStatus xml&gt;".
        /// </summary>
        public void AddTerminalLoadingStatusFromMessage(string message)
        {
            try
            {
                var status = XmlSerializerHelper.Deserialize<PluginStatus>(message.Substring(TerminalLoadingStatusMessage.Length).Trim());
                lock (terminalLoadingStatuses)
                {
                    terminalLoadingStatuses.Add(status);
                }
            }
            catch (Exception e)
            {
                log.Error($"ZalbeTroService: terminal loading status not read: {e.Message}");
            }
        }

        /// <summary>
        /// Asks every connected screen for its loading steps and returns, as JSON, the rows of each
        /// screen that answered within timeout milliseconds.
        /// </summary>
        public async Task<string> GetTerminalLoadingStatusAsync(int timeout)
        {
            lock (terminalLoadingStatuses)
            {
                terminalLoadingStatuses.Clear();
            }

            tcpServer.SendToAll(TerminalLoadingStatusMessage);
            await Task.Delay(timeout);

            lock (terminalLoadingStatuses)
            {
                return JsonSerializerHelper.Serialize(terminalLoadingStatuses.Select(s => s.GetTerminalLoadingStatus()).ToList());
            }
        }

        /// <inheritdoc />
        public void StopService()
        {
            lock (locker)
            {
                if (isStopped)
                {
                    return;
                }
                isStopped = true;
            }

            uhcUdpConsumer.ConsumeProductAddedEvent -= UhcProductBalancing;
            uhcUdpConsumer.Dispose();
            pluginsSynchronizer.Dispose();
            schedulerCancellation.Cancel();
            kitchenOrdersSubscription.Dispose();
            debugSpecialGrillHelper?.Dispose();
            pluginDataService.KitchenOrdersErrorEvent -= OnKitchenOrdersError;
            pluginDataService.Dispose();
            productsService.GetNewProductsInfo -= GetNewBraratroProductsInfo;
            dataService.HasErrorEvent -= OnDataServiceError;
            dataService.StopService();
            tcpServer.MessageReceived -= OnMessageReceived;
            tcpServer.Stop();
            log.Info("ZalbeTroService is stopped.");
        }

        public void Dispose()
        {
            StopService();
            tcpServer.Dispose();
        }
    }
}
