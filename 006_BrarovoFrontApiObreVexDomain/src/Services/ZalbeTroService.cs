using System;
using System.Collections.Generic;
using System.Linq;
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
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.MessageChannel.Tcp.Server;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// Serves the grill screens: listens as the message channel's server on the configured port,
    /// answers their messages and sends every screen the current BurgerMonitorView on each change.
    /// Starts in its constructor.
    /// </summary>
    public class ZalbeTroService : IZalbeTroService
    {
        private const string TerminalLoadingStatusMessage = "TerminalLoadingStatus";

        private readonly IStorageService storageService;
        private readonly IProductsService productsService;
        private readonly UhcDiffsService uhcDiffsService;
        private readonly IZalbeTroDataService dataService;
        private readonly ILog log;
        private readonly ZalbeTroServiceConfig config;
        private readonly IEventViewerHelper eventViewerHelper;
        private readonly IErrorParser errorParser;
        private readonly BrarovoTcpServer tcpServer;

        /// <summary>
        /// Guards the state the view is built from.
        /// </summary>
        private readonly object locker = new object();
        private readonly Dictionary<ComponentDefinitionStateId, ComponentStatus> componentStatuses = new Dictionary<ComponentDefinitionStateId, ComponentStatus>();
        private readonly List<PluginStatus> terminalLoadingStatuses = new List<PluginStatus>();
        private BraratroProductsResponse braratroProductsResponse;
        private ErrorAnswer lastError;
        private bool isStopped;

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
            this.storageService = storageService;
            this.productsService = productsService;
            this.uhcDiffsService = uhcDiffsService;
            this.dataService = dataService;
            this.log = log;
            this.config = config;
            this.eventViewerHelper = eventViewerHelper;
            this.errorParser = errorParser;

            SetComponentStatus(ComponentDefinitionStateId.PluginSettings, Status.Success);
            SetComponentStatus(ComponentDefinitionStateId.BraratroData, Status.Info);

            if (dataService is BraratroWebDataService braratroWebDataService)
            {
                braratroWebDataService.BraratroInfraUrl = config.PluginSettings.BraratroInfraUrl;
            }
            dataService.HasErrorEvent += OnDataServiceError;
            productsService.GetNewProductsInfo += GetNewBraratroProductsInfo;

            tcpServer = new BrarovoTcpServer(config.PluginSettings.TcpPortNumber, LogManager.GetLogger(nameof(ZalbeTroService)));
            tcpServer.MessageReceived += OnMessageReceived;
            tcpServer.Start();
            log.Info($"ZalbeTroService (module {moduleId}) is listening for screens on port {config.PluginSettings.TcpPortNumber}.");

            productsService.StartGetData();
        }

        /// <inheritdoc />
        public void UpdateViewModel()
        {
            tcpServer.SendToAll(CreateViewMessage());
        }

        /// <inheritdoc />
        public void UhcProductBalancing()
        {
            if (config.PluginSettings.UhcDataExchangeEnabled)
            {
                UpdateViewModel();
            }
        }

        /// <summary>
        /// A new answer replaces the meat types and clears the error; the stored copy is shown
        /// with a warning.
        /// </summary>
        public void GetNewBraratroProductsInfo(object sender, BraratroProductsResponse newBraratroProductsResponse)
        {
            lock (locker)
            {
                braratroProductsResponse = newBraratroProductsResponse;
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
            UpdateViewModel();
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
                tcpServer.SendMessage(e.ClientId, CreateViewMessage());
            }
            else if (command == TerminalLoadingStatusMessage)
            {
                AddTerminalLoadingStatusFromMessage(e.Message);
            }
            else
            {
                log.Warn($"ZalbeTroService: message {command} from screen {e.ClientId} is not handled.");
            }
        }

        private string CreateViewMessage()
        {
            return XmlSerializerHelper.Serialize(CreateView());
        }

        private BurgerMonitorView CreateView()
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

                view.BaseProducts = CreatePlainGrills();
                if (braratroProductsResponse.IsStoredCopy)
                {
                    view.ShowWarning = true;
                    view.WarningMessage = errorParser.GetInternalErrorText("BraratroStoredCopy");
                }
                return view;
            }
        }

        /// <summary>
        /// One tile per meat type, in the order braratro gives them.
        /// </summary>
        private List<BurgerMonitorProduct> CreatePlainGrills()
        {
            return braratroProductsResponse.MeatTypes.Select((meatType, index) => new BurgerMonitorProduct
            {
                Id = meatType.Id,
                Name = meatType.Name,
                SortIndex = index,
                Amount = 0
            }).ToList();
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
