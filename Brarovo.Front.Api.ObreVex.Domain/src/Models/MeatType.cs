using System;

namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// A kind of base product (patty) cooked on the grill; one plain tile per meat type.
    /// </summary>
    public class MeatType
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
