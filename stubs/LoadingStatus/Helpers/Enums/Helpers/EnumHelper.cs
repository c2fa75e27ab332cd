// Stand-in for the outside LoadingStatus library: reads an attribute set on an enum member.
using System;
using System.Reflection;

namespace LoadingStatus.Helpers.Enums.Helpers
{
    public static class EnumHelper
    {
        /// <summary>
        /// Null when the member has no attribute of that type or the value names no member.
        /// </summary>
        public static T GetAttributeOfType<T>(Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<T>(false);
        }
    }
}
