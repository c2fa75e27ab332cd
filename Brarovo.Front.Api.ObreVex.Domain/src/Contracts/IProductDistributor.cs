using System;
using System.Collections.Generic;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Contracts
{
    public interface IProductDistributor
    {
        /// <summary>
        /// Максимальный размер списка времени создания заказов
        /// </summary>
        int OrderCreatedTimeListSize { get; }

        /// <summary>
        /// Список всех заказов в системе (в работе и уже готовых)
        /// </summary>
        List<Order> Orders { get; set; }

        /// <summary>
        /// Добавить новый заказ
        /// </summary>
        void AddOrder(Order order, DateTime currentTime);

        /// <summary>
        /// Изменить имеющийся заказ
        /// </summary>
        bool UpdateOrder(Order order);

        /// <summary>
        /// Не приготовленные полуфабрикаты
        /// </summary>
        List<BaseProduct> GetBaseProductsNotPreparedYet();

        /// <summary>
        /// Увеличить количество приготовленных полуфабрикатов
        /// </summary>
        int IncrementPreparedProduct(BaseProduct productToIncrement);

        /// <summary>
        /// Проверка на то что в заказе появились новые блюда
        /// </summary>
        bool DishInOrderChanged(Order order);

        /// <summary>
        /// Восстановить состояние до перезагрузки плагина.
        /// </summary>
        void RestoreState(List<Order> storageInfos, List<Order> removedOrders);

        /// <summary>
        /// Очистить старые заказы
        /// </summary>
        void ClearOldOrders(DateTime currentTime);

        /// <summary>
        /// Обновить измененные заказы в хранилище
        /// </summary>
        void UpdateOrdersInDataStorage(List<Order> changedOrders);
    }
}
