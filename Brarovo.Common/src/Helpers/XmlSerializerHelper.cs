/*
 * String-based XML serialization extension methods built on XmlSerializer. Serialize produces
 * indented output whose declaration says UTF-8, Deserialize reverses it, and
 * SerializeWithoutFormatting writes the same data on one line through an XmlWriter with
 * indentation and newline handling turned off.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Brarovo.Common.Helpers
{
    public static class XmlSerializerHelper
    {
        public static string Serialize<T>(this T value) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));

            // The writer's Encoding value is what the serializer puts in the XML declaration, so
            // this yields encoding="utf-8" rather than a plain StringWriter's UTF-16.
            using (var stringWriter = new Utf8StringWriter())
            {
                serializer.Serialize(stringWriter, value);
                return stringWriter.ToString();
            }
        }

        public static T Deserialize<T>(this string xml) where T : class
        {
            // Null or empty input gives null, since T is constrained to a reference type.
            if (string.IsNullOrEmpty(xml)) return default(T);

            using (var reader = new StringReader(xml))
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var xmlReader = XmlReader.Create(reader))
                {
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
        }

        public static string SerializeWithoutFormatting<T>(this T value) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));
            
            var stringBuilder = new StringBuilder();
            // Create our own writer settings to control output  
            
            var settings = new XmlWriterSettings
            {
                Indent = false,
                NewLineHandling = NewLineHandling.None,
                Encoding = Encoding.UTF8                
            };

            // Create the writer and serialize our object  
            using (var writer = XmlWriter.Create(stringBuilder, settings))
            {
                serializer.Serialize(writer, value);
                // The XmlWriter buffers output, so flushing before reading the builder keeps the
                // returned string from being truncated.
                writer.Flush();
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// StringWriter that reports UTF-8 as its encoding while still collecting text in memory.
        /// </summary>
        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
