/*
 * Plain data holder for a product's Guid id, its name and one integer, PreviousIntervalAmountDiff.
 */
using System;

namespace Brarovo.Front.Api.ObreVex.Domain.Models.UhcUdpConsumer {
    public class UhcProduct {
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
        public int PreviousIntervalAmountDiff { get; set; }
    }
}
