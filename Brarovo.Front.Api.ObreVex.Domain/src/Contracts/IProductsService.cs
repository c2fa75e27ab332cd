using System;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;

namespace Brarovo.Front.Api.ObreVex.Domain.Contracts
{
    // Позволяет манипулировать жизненным циклом службы получения данных продуктов
    public interface IProductsService : IDisposable
    {
        // Публикует информацию о продуктах
        event EventHandler<BraratroProductsResponse> GetNewProductsInfo;

        // Запускает получение данных
        void StartGetData();
    }
}
