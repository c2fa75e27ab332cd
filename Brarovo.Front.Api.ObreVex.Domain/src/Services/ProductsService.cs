using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// Fetches the meat types at once and then again and again on a background task, and
    /// publishes an answer whenever it differs from the last one published (other meat types or
    /// products, or a switch between braratro's answer and the stored copy).
    /// </summary>
    public class ProductsService : IProductsService
    {
        /// <summary>
        /// Pause between fetches while braratro answers; without its answer the pause is
        /// timeSleepWithException.
        /// </summary>
        private static readonly TimeSpan RefreshPeriod = TimeSpan.FromMinutes(1);

        private readonly IZalbeTroDataService dataService;
        private readonly int timeSleepWithException;
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private readonly Logger logger = LogManager.GetLogger(nameof(ProductsService));
        private Task task;

        public event EventHandler<BraratroProductsResponse> GetNewProductsInfo;

        /// <summary>
        /// The retries within one fetch are the data service's (maxRetry tries in init mode).
        /// </summary>
        public ProductsService(IZalbeTroDataService dataService, int maxRetry, int timeSleepWithException)
        {
            this.dataService = dataService;
            this.timeSleepWithException = timeSleepWithException;
        }

        public void StartGetData()
        {
            task ??= Task.Run(GetDataLoop);
        }

        /// <summary>
        /// Until some data is had, every fetch is in init mode and reports its errors.
        /// </summary>
        private void GetDataLoop()
        {
            BraratroProductsResponse published = null;
            while (!cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    var hasData = published != null;
                    var response = dataService.GetMeatTypes(out _, true, !hasData, !hasData);
                    if (response != null && !cancellationTokenSource.IsCancellationRequested
                        && (published == null || published.IsStoredCopy != response.IsStoredCopy || published.ToJson() != response.ToJson()))
                    {
                        published = response;
                        GetNewProductsInfo?.Invoke(this, response);
                    }
                }
                catch (Exception e)
                {
                    logger.Error($"Getting products failed: {e}");
                }

                var pause = published == null || published.IsStoredCopy ? TimeSpan.FromMilliseconds(timeSleepWithException) : RefreshPeriod;
                cancellationTokenSource.Token.WaitHandle.WaitOne(pause);
            }
        }

        public void Dispose()
        {
            cancellationTokenSource.Cancel();
            task?.Wait(TimeSpan.FromSeconds(5));
        }
    }
}
