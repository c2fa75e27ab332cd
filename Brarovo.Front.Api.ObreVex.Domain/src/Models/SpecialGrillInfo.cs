using System;

namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// A modifier that makes a base product a special grill item; Present is false for a
    /// "without" modifier.
    /// </summary>
    public class SpecialGrillInfo
    {
        public bool Present { get; set; }

        public string Name { get; set; }

        public Guid Id { get; set; }

        public SpecialGrillKind Kind { get; set; }
    }
}
