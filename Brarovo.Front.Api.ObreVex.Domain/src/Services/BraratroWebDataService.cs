using System;
using System.Net.Http;
using System.Threading;
using NLog;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// Asks the braratro infrastructure on this machine for the terminal's products over HTTP and
    /// keeps every good answer in storage, so the stored copy can stand in while braratro is down.
    /// </summary>
    public class BraratroWebDataService : IZalbeTroDataService
    {
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

        private readonly IStorageService storageService;
        private readonly IErrorParser errorParser;
        private readonly string terminalCode;
        private readonly int maxRetry;
        private readonly int timeSleepWithException;
        private readonly IEventViewerHelper eventViewerHelper;
        private readonly HttpClient httpClient = new HttpClient { Timeout = RequestTimeout };
        private readonly CancellationTokenSource stopTokenSource = new CancellationTokenSource();
        private readonly Logger logger = LogManager.GetLogger(nameof(BraratroWebDataService));

        public event Action<ErrorAnswer> HasErrorEvent;

        /// <summary>
        /// Base address of the braratro infrastructure, for example http://127.0.0.1:5051/; set
        /// from the plug-in settings before the first request.
        /// </summary>
        public string BraratroInfraUrl { get; set; }

        public BraratroWebDataService(IStorageService storageService, IErrorParser errorParser, string terminalCode,
            int maxRetry, int timeSleepWithException, IEventViewerHelper eventViewerHelper)
        {
            this.storageService = storageService;
            this.errorParser = errorParser;
            this.terminalCode = terminalCode;
            this.maxRetry = maxRetry;
            this.timeSleepWithException = timeSleepWithException;
            this.eventViewerHelper = eventViewerHelper;
        }

        /// <summary>
        /// In init mode the request is tried maxRetry times, timeSleepWithException ms apart,
        /// otherwise once. Each failed try raises HasErrorEvent when needSendError is set. When
        /// every try failed, the stored copy (marked IsStoredCopy) is answered if
        /// needGetDataFromStorage is set, otherwise null; after StopService nothing is answered.
        /// </summary>
        public BraratroProductsResponse GetMeatTypes(out bool braratroUnavailable, bool needGetDataFromStorage,
            bool needSendError = true, bool initMode = false)
        {
            braratroUnavailable = true;
            var attempts = initMode ? Math.Max(1, maxRetry) : 1;
            for (var tryCount = 1; tryCount <= attempts && !stopTokenSource.IsCancellationRequested; tryCount++)
            {
                try
                {
                    var response = RequestProducts();
                    storageService.StoreProductsResponse(response);
                    braratroUnavailable = false;
                    return response;
                }
                catch (Exception e)
                {
                    logger.Warn($"Products request {tryCount} of {attempts} failed: {e.Message}");
                    if (needSendError)
                    {
                        HasErrorEvent?.Invoke(new ErrorAnswer
                        {
                            ErrorMessage = errorParser.GetInternalErrorText("BraratroUnavailable"),
                            TryCount = tryCount,
                            MaxAttempts = attempts
                        });
                    }
                }

                if (tryCount < attempts)
                {
                    stopTokenSource.Token.WaitHandle.WaitOne(timeSleepWithException);
                }
            }

            if (stopTokenSource.IsCancellationRequested)
            {
                return null;
            }

            if (needSendError)
            {
                eventViewerHelper?.WriteError(errorParser.GetInternalErrorText("BraratroUnavailable"));
            }

            if (!needGetDataFromStorage)
            {
                return null;
            }

            var storedResponse = storageService.GetProductsResponse();
            if (storedResponse != null)
            {
                storedResponse.IsStoredCopy = true;
            }
            return storedResponse;
        }

        private BraratroProductsResponse RequestProducts()
        {
            var uri = new Uri(new Uri(BraratroInfraUrl), "api/products?terminalCode=" + Uri.EscapeDataString(terminalCode ?? string.Empty));
            using (var response = httpClient.GetAsync(uri, stopTokenSource.Token).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                var json = response.Content.ReadAsStringAsync(stopTokenSource.Token).GetAwaiter().GetResult();
                return BraratroProductsResponse.FromJson(json) ?? throw new InvalidOperationException("Empty products answer");
            }
        }

        /// <summary>
        /// Ends the request and the pause under way; later calls answer nothing.
        /// </summary>
        public void StopService()
        {
            stopTokenSource.Cancel();
        }
    }
}
