using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// What is kept in the till's custom data for one order: its prepared base products and when
    /// they were written.
    /// </summary>
    public class BraratroOrderInfo
    {
        public List<BaseProduct> Products { get; set; } = new List<BaseProduct>();

        public DateTime Time { get; set; }
    }
}
