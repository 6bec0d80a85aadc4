/*
 * Converts objects of type T to XML text and back with XmlSerializer, creating a new serializer on
 * each call.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace App.Resources
{
    internal static class XmlConverter<T>
    {
        public static string Serialize(T obj)
        {
            // A null object yields an empty string, which Deserialize maps back to default(T), so
            // null survives a round trip.
            if (obj == null)
            {
                return "";
            }

            var serializer = new XmlSerializer(typeof(T));
            var builder = new StringBuilder();
            var xmlWriterSetting = new XmlWriterSettings();

            // The output has no XML declaration and is indented.
            xmlWriterSetting.OmitXmlDeclaration = true;
            xmlWriterSetting.Indent = true;

            using (var xmlWriter = XmlWriter.Create(builder, xmlWriterSetting))
            {
                serializer.Serialize(xmlWriter, obj);
            }

            return builder.ToString();
        }

        public static T Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            var serializer = new XmlSerializer(typeof(T));

            using (StringReader reader = new StringReader(xml))
            {
                // Malformed XML, or a root element that does not match T, makes Deserialize throw
                // an InvalidOperationException.
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
