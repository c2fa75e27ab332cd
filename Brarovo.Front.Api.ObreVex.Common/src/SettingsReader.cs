using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Brarovo.Front.Api.ObreVex.Common
{
    /// <summary>
    /// Fills an existing settings object from an XML file whose elements are named after its
    /// properties (the root element's name is not checked). Nested sections are filled in place,
    /// and the items of a list are the child elements of the list's element, whatever their
    /// names. Properties without an element keep the values the object already has.
    /// </summary>
    public static class SettingsReader
    {
        /// <summary>
        /// A missing or unreadable file, or a value of the wrong form, throws to the caller.
        /// </summary>
        public static void Read(string path, object target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            var document = XDocument.Load(path);
            Fill(document.Root, target);
        }

        private static void Fill(XElement element, object target)
        {
            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || !property.CanRead)
                {
                    continue;
                }

                var child = element.Elements().FirstOrDefault(e =>
                    string.Equals(e.Name.LocalName, property.Name, StringComparison.OrdinalIgnoreCase));
                if (child == null)
                {
                    continue;
                }

                var value = ReadValue(child, property.PropertyType, property.GetValue(target));
                if (property.SetMethod?.IsPublic == true)
                {
                    property.SetValue(target, value);
                }
            }
        }

        private static object ReadValue(XElement element, Type type, object current)
        {
            var simpleType = Nullable.GetUnderlyingType(type) ?? type;
            var text = element.Value.Trim();

            if (simpleType == typeof(string))
            {
                return element.Value;
            }
            if (simpleType.IsEnum)
            {
                return Enum.Parse(simpleType, text, true);
            }
            if (simpleType == typeof(bool))
            {
                return XmlConvert.ToBoolean(text.ToLowerInvariant());
            }
            if (simpleType == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            if (simpleType == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            if (simpleType.IsPrimitive || simpleType == typeof(decimal))
            {
                return Convert.ChangeType(text, simpleType, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                var itemType = type.GetElementType();
                var items = element.Elements().ToArray();
                var array = Array.CreateInstance(itemType, items.Length);
                for (var i = 0; i < items.Length; i++)
                {
                    array.SetValue(ReadValue(items[i], itemType, null), i);
                }
                return array;
            }
            if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
            {
                var itemType = type.GetGenericArguments()[0];
                var list = current as IList ?? (IList)Activator.CreateInstance(
                    type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type);
                list.Clear();
                foreach (var item in element.Elements())
                {
                    list.Add(ReadValue(item, itemType, null));
                }
                return list;
            }

            // A nested section: the object already there is filled, otherwise a new one.
            var section = current ?? Activator.CreateInstance(type);
            Fill(element, section);
            return section;
        }
    }
}
