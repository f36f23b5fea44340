/*
 * DigestMethod is an Algorithm element whose own code only sets its element name. The constructor
 * points ReadXmlEndElementName at DigestMethod. WriteXml opens that element, and
 * Algorithm.WriteXml adds the attribute and closes it.
 */
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.Security
{
    [XmlRoot(XML_DigestMethod)]
    public class DigestMethod : Algorithm
    {
        public const string XML_DigestMethod = "DigestMethod";
        private const string className = "DigestMethod";

        public DigestMethod()
        {
            string methodName = "::DigestMethod";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Replaces the "Algorithm" value set by Algorithm's constructor, which runs before
            // this one.
            ReadXmlEndElementName = XML_DigestMethod;
        }

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Algorithm.WriteXml ends with WriteEndElement, so it closes this start tag; an
            // example output is <DigestMethod Algorithm="..." />.
            writer.WriteStartElement(XML_DigestMethod);
            base.WriteXml(writer);
        }
    }
}
