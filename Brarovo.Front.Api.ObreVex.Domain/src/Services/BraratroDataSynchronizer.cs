/*
 * Keeps each order's prepared-product list in the plugin's custom data store as JSON, keyed by the
 * order id's string form, and rebuilds Order objects from those entries. AddOrUpdate writes an
 * entry for each order. ReadProductsStatus reads all entries back. DeleteRecords and DeleteAll
 * remove entries by id or all at once. Each method catches any exception, stores its message in
 * LastError and returns false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Models;


namespace Brarovo.Front.Api.ObreVex.Domain.Services
{
    /// <summary>
    /// Синхронизатор записей состояния заказа и продуктов в braratro
    /// </summary>
    public class BraratroDataSynchronizer : IBraratroDataSynchronizer
    {
        /// <inheritdoc />
        public string LastError { get; set; }

        /// <inheritdoc />
        public bool AddOrUpdate(List<Order> orders)
        {
            try
            {
                foreach (var order in orders)
                {
                    // Time is stamped on every write, so updating an order replaces its earlier
                    // time, and that value is read back as TimeCreated.
                    var data = JsonSerializerHelper.Serialize(new BraratroOrderInfo
                                              {
                                                  Products = order.BaseProductsPrepared, 
                                                  Time = DateTime.Now
                                              });
                    // The key uses the same Guid string that ReadProductsStatus parses back with
                    // Guid.Parse.
                    PluginContext.Operations.AddOrUpdateCustomData(order.Id.ToString(), data);
                }
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }

        /// <inheritdoc />
        public List<Order> ReadProductsStatus()
        {
            try
            {
                var orders = new List<Order>();
                var data = PluginContext.Operations.GetAllCustomData();

                BraratroOrderInfo braratroOrderInfo = null;
                foreach (var pair in data)
                {
                    try
                    {
                        // An entry whose value fails to deserialize is set to null and skipped, so
                        // one bad value does not fail the whole read.
                        braratroOrderInfo = JsonSerializerHelper.Deserialize<BraratroOrderInfo>(pair.Value);
                    }
                    catch (Exception)
                    {
                        braratroOrderInfo = null;
                    }

                    if (braratroOrderInfo != null)
                    {
                        // A key that is not a valid Guid makes Guid.Parse throw, which the outer
                        // catch turns into a null result for the whole read.
                        orders.Add(new Order
                        {
                            Id = Guid.Parse(pair.Key), 
                            TimeCreated = braratroOrderInfo.Time, 
                            BaseProductsPrepared = braratroOrderInfo.Products
                        });
                    }
                }

                return orders;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                // Null marks failure, unlike an empty list, which means no readable entries were
                // found.
                return null;
            }
        }

        /// <inheritdoc />
        public bool DeleteRecords(List<Order> orders)
        {
            try
            {
                foreach (var order in orders)
                {
                    // Keys are built from the order id exactly as in AddOrUpdate.
                    PluginContext.Operations.TryRemoveCustomData(order.Id.ToString());
                }
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }

        /// <inheritdoc />
        public bool DeleteAll()
        { 
            try
            {
                PluginContext.Operations.ClearCustomData();
                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }
    }
}
