/*
 * Contract for turning kitchen order data into domain orders, listing current and
 * deleted-or-served orders, and taking product updates.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Contracts
{
    public interface IiikoPluginDataService : IDisposable
    {
        event EventHandler<string> KitchenOrdersErrorEvent;
        Models.Order ToOrder(Data.Common.EntityChangedEventArgs<IKitchenOrder> kitchenOrder);
        List<Models.Order> GetDeletedOrServedOrders();
        /// <summary>
        /// The out flag tells callers whether the orders were parsed without errors.
        /// </summary>
        List<Models.Order> GetActualOrders(out bool parsedWithoutErrors);
        /// <summary>
        /// The (sender, response) signature matches EventHandler&lt;BraratroProductsResponse&gt;,
        /// so this method can be subscribed to such an event directly.
        /// </summary>
        void ProductsChanged(object sender, BraratroProductsResponse braratroProductsResponse);
        bool IsOrderOldByMaxPrintTimeForCurrentTime(IKitchenOrder order, DateTime currentDateTime);
    }
}
