/*
 * Serializes a value to an XML string and reads one back with XmlSerializer, so that tests use the
 * same path a caller would.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Tests.Library
{
    /// <summary>
    /// Writes and reads an IXmlSerializable object through XmlSerializer, as a caller would.
    /// </summary>
    internal static class XmlText
    {
        internal static string Write<T>(T value)
        {
            var builder = new StringBuilder();
            // Leaving out the XML declaration keeps the text limited to the object's own element.
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            // The writer must be disposed before builder.ToString, because it may still buffer
            // output until it is flushed.
            using (var writer = XmlWriter.Create(builder, settings))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
            }
            return builder.ToString();
        }

        internal static T Read<T>(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                // The cast throws InvalidCastException if the XML deserializes to a type other
                // than T.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
