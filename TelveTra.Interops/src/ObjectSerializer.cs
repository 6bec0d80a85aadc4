/*
 * Converts objects of type T to and from indented XML text with XmlSerializer. A null value
 * serializes to an empty string, and a null or empty string deserializes to default(T), so both
 * directions treat absence the same way.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace TelveTra.Interops
{
    public static class ObjectSerializer<T>
    {
        public static string SerializeObject(T value)
        {
            if (value == null)
            {
                return "";
            }
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Omitting the declaration keeps out the utf-16 encoding header that a writer backed
            // by a StringBuilder would otherwise emit.
            settings.OmitXmlDeclaration = true;
            using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
            {
                xmlSerializer.Serialize(xmlWriter, value);
            }
            return sb.ToString();
        }

        public static T DeserializeObject(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (var r = new StringReader(xml))
            {
                return (T)xmlSerializer.Deserialize(r);
            }
        }
    }
}
