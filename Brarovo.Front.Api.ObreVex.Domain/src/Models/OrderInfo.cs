using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// The prepared base products of an order, kept in the plug-in's storage.
    /// </summary>
    public class OrderInfo
    {
        public Guid Id { get; set; }

        public DateTime TimeCreated { get; set; }

        public List<BaseProduct> PreparedBaseProducts { get; set; } = new List<BaseProduct>();
    }
}
