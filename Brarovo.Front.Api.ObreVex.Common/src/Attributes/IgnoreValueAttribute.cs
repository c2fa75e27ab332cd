using System;

namespace Brarovo.Front.Api.ObreVex.Common.Attributes
{
    /// <summary>
    /// The settings check requires this property to be present but does not judge its value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreValueAttribute : Attribute
    {
    }
}
