using System;

namespace Brarovo.Front.Api.ObreVex.Common.Attributes
{
    /// <summary>
    /// The settings check leaves this property out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreCheckAttribute : Attribute
    {
    }
}
