/*
 * Transform is an Algorithm element that differs only in its element name. The constructor sets
 * ReadXmlEndElementName to Transform. WriteXml writes the start tag and lets Algorithm.WriteXml
 * add the attribute and the end tag.
 */
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.Security
{
    [XmlRoot(XML_Transform)]
    public class Transform : Algorithm
    {
        public const string XML_Transform = "Transform";
        private const string className = "Transform";

        public Transform()
        {
            string methodName = "::Transform";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Overwrites the "Algorithm" value left by the base constructor, which runs first.
            ReadXmlEndElementName = XML_Transform;
        }

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Algorithm.WriteXml needs an open element to hold its attribute and closes it, giving
            // <Transform Algorithm="..." />.
            writer.WriteStartElement(XML_Transform);
            base.WriteXml(writer);
        }
    }
}
