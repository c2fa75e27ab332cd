using System;
using System.Collections.Generic;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Contracts
{
    /// <summary>
    /// Local store for kitchen orders, order details and product lists; it is disposable, so
    /// callers must dispose it to release the underlying database.
    /// </summary>
    public interface IStorageService : IDisposable
    {
        /// <summary>
        /// Settable text that a caller can read after a method returns false.
        /// </summary>
        string LastError { get; set; }

        /// <summary>
        /// Returns false on failure instead of throwing.
        /// </summary>
        bool AddOrUpdateOrders(List<Models.Order> orders);

        /// <summary>
        ///     Пишет инфу о заказе в БД
        /// </summary>
        void InsertOrderInfo(OrderInfo orderInfo);

        /// <summary>
        ///     Обновляет инфу о заказе в БД
        /// </summary>
        void UpdateOrderInfo(OrderInfo orderInfo);

        /// <summary>
        ///     Достает информацию о заказе из лит дата базы
        /// </summary>
        OrderInfo GetOrderInfo(Guid orderId);

        /// <summary>
        /// Reads the orders saved by AddOrUpdateOrders.
        /// </summary>
        List<Models.Order> ReadOrders();

        /// <summary>
        ///     Удаляет заказы из БД
        /// </summary>
        bool DeleteRecordsOrders(List<Models.Order> orders);

        /// <summary>
        ///     Удаляет все заказы из БД
        /// </summary>
        bool DeleteAllOrders();

        /// <summary>
        ///     Сохраняет продукты в БД
        /// </summary>
        void StoreProductsResponse(BraratroProductsResponse productResponse);

        /// <summary>
        ///     Получает продукты из БД
        /// </summary>
        BraratroProductsResponse GetProductsResponse();

        /// <summary>
        /// Returns false on failure, like the other bool-returning deletes.
        /// </summary>
        bool DeleteAllProductsInfo();
    }
}
