using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Kitchen;

namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// One item of a kitchen order and the base products it is made of.
    /// </summary>
    public class Dish
    {
        public Guid Id { get; set; }

        public KitchenOrderItemStatus Status { get; set; }

        public bool Deleted { get; set; }

        public List<BaseProduct> BaseProducts { get; set; } = new List<BaseProduct>();
    }
}
