using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// A number of units of one base product (patty); Id is the meat type's id.
    /// </summary>
    public class BaseProduct
    {
        public Guid Id { get; set; }

        public int Amount { get; set; }

        public List<SpecialGrillInfo> SpecialGrillInfos { get; set; } = new List<SpecialGrillInfo>();

        public bool IsProductForFullServe { get; set; }

        public DateTime PrintTime { get; set; }
    }
}
