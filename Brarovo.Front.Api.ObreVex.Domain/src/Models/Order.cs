using System;
using System.Collections.Generic;
using Brarovo.Common.Helpers;

namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// A kitchen order as the plug-in counts it: its dishes, the base products (patties) they
    /// need, and which of those the cooks have prepared.
    /// </summary>
    public class Order
    {
        public Guid Id { get; set; }

        public List<Dish> Dishes { get; set; } = new List<Dish>();

        public List<BaseProduct> BaseProducts { get; set; } = new List<BaseProduct>();

        public List<BaseProduct> BaseProductsPrepared { get; set; } = new List<BaseProduct>();

        public List<BaseProduct> BaseProductsNotPreparedYet { get; set; } = new List<BaseProduct>();

        public bool IsServed { get; set; }

        public string HashCode { get; set; }

        public DateTime TimeCreated { get; set; }

        public DateTime TimeUpdated { get; set; }

        /// <summary>
        /// A deep copy: changes to the copy do not reach this order.
        /// </summary>
        public Order Clone()
        {
            return XmlSerializerHelper.Serialize(this).Deserialize<Order>();
        }
    }
}
