using System;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Contracts
{
    public interface IZalbeTroDataService
    {
        /// <summary>
        /// The braratroUnavailable output reports whether the upstream data could not be obtained.
        /// </summary>
        BraratroProductsResponse GetMeatTypes(out bool braratroUnavailable, bool needGetDataFromStorage, bool needSendError = true, bool initMode = false);

        event Action<ErrorAnswer> HasErrorEvent;

        // Остановить запросы
        void StopService();
    }
}
