using System.Collections.Generic;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Contracts
{
    public interface IBraratroDataSynchronizer
    {
        /// <summary>
        /// Последняя ошибка при работе с синхронизатором
        /// </summary>
        string LastError { get; set; }

        /// <summary>
        /// Добавить или обновить информацию о заказе
        /// </summary>
        bool AddOrUpdate(List<Order> orders);

        /// <summary>
        /// Прочитать статус продуктов из хранилища
        /// </summary>
        List<Order> ReadProductsStatus();

        /// <summary>
        /// Удалить записи для указанных заказов
        /// </summary>
        bool DeleteRecords(List<Order> orders);

        /// <summary>
        /// Удалить все записи (очистить хранилище)
        /// </summary>
        bool DeleteAll();
    }
}
