/*
 * Keeps orders, order infos and braratro's latest products answer in one LiteDB database, each in
 * its own collection. Order saves and deletes and DeleteAllProductsInfo catch exceptions, put the
 * message in LastError and return false; the order-info calls and the other products-answer calls
 * let exceptions through. The obsolete purge runs in the constructor and before every ReadOrders,
 * so callers need no cleanup call of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// The plug-in's local store in one LiteDB file: orders, order infos and the last product
    /// answer of braratro. Orders and order infos created longer ago than the obsolete span are
    /// dropped when the store opens and whenever orders are read.
    /// </summary>
    public class StorageService : IStorageService
    {
        /// <summary>
        /// Shared key of the single products document; StoreProductsResponse and
        /// GetProductsResponse must both use it.
        /// </summary>
        private const int ProductsResponseId = 1;

        private readonly LiteDatabase database;
        private readonly ILiteCollection<Order> orders;
        private readonly ILiteCollection<OrderInfo> orderInfos;
        /// <summary>
        /// Untyped: the answer is kept as JSON text in a "Json" field beside a "Time" field, not
        /// mapped as an object.
        /// </summary>
        private readonly ILiteCollection<BsonDocument> products;
        private readonly TimeSpan timespanWhenRecordObsolete;

        /// <inheritdoc />
        public string LastError { get; set; }

        public StorageService(string path, TimeSpan timespanWhenRecordObsolete)
        {
            // A relative path resolves against the current directory; a root path gives no
            // directory name, hence the empty check, and a missing folder is created before LiteDB
            // opens the file.
            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Set before the constructor's DeleteObsoleteRecords call, which reads it.
            this.timespanWhenRecordObsolete = timespanWhenRecordObsolete;
            database = new LiteDatabase(path);
            orders = database.GetCollection<Order>("orders");
            orderInfos = database.GetCollection<OrderInfo>("orderInfos");
            products = database.GetCollection("products");
            DeleteObsoleteRecords();
        }

        public bool AddOrUpdateOrders(List<Order> ordersToSave)
        {
            try
            {
                // Inserts orders with new ids and replaces stored ones, so saving the same order
                // twice keeps one document.
                orders.Upsert(ordersToSave);
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }

        public void InsertOrderInfo(OrderInfo orderInfo)
        {
            // Not wrapped in try, unlike the order methods; an id already stored makes Insert
            // throw to the caller.
            orderInfos.Insert(orderInfo);
        }

        public void UpdateOrderInfo(OrderInfo orderInfo)
        {
            orderInfos.Update(orderInfo);
        }

        public OrderInfo GetOrderInfo(Guid orderId)
        {
            return orderInfos.FindById(orderId);
        }

        public List<Order> ReadOrders()
        {
            DeleteObsoleteRecords();
            return orders.FindAll().ToList();
        }

        public bool DeleteRecordsOrders(List<Order> ordersToDelete)
        {
            try
            {
                foreach (var order in ordersToDelete)
                {
                    // An id that is not stored deletes nothing and is no error; a failure partway
                    // leaves the earlier deletes done and returns false.
                    orders.Delete(order.Id);
                }
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }

        public bool DeleteAllOrders()
        {
            try
            {
                orders.DeleteAll();
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Keeps only the last answer.
        /// </summary>
        public void StoreProductsResponse(BraratroProductsResponse productResponse)
        {
            products.Upsert(new BsonDocument
            {
                ["_id"] = ProductsResponseId,
                ["Json"] = productResponse.ToJson(),
                ["Time"] = DateTime.Now
            });
        }

        /// <summary>
        /// Null when no answer was stored yet.
        /// </summary>
        public BraratroProductsResponse GetProductsResponse()
        {
            var document = products.FindById(ProductsResponseId);
            // Rebuilt from the stored JSON text.
            return document == null ? null : BraratroProductsResponse.FromJson(document["Json"].AsString);
        }

        public bool DeleteAllProductsInfo()
        {
            try
            {
                products.DeleteAll();
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }

        private void DeleteObsoleteRecords()
        {
            // With a 24-hour span at 10:00, records created before 10:00 the day before go; one
            // created exactly at the limit stays, as the comparison is strict.
            var obsoleteBefore = DateTime.Now - timespanWhenRecordObsolete;
            orders.DeleteMany(o => o.TimeCreated < obsoleteBefore);
            orderInfos.DeleteMany(o => o.TimeCreated < obsoleteBefore);
        }

        public void Dispose()
        {
            // After this the collections can no longer be used.
            database.Dispose();
        }
    }
}
