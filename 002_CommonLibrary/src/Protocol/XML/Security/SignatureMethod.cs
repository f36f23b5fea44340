/*
 * SignatureMethod is an Algorithm element that differs only in its element name. Its constructor
 * sets ReadXmlEndElementName to SignatureMethod. WriteXml opens the start tag and relies on
 * Algorithm.WriteXml for the Algorithm attribute and the closing tag.
 */
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.Security
{
    [XmlRoot(XML_SignatureMethod)]
    public class SignatureMethod : Algorithm
    {
        public const string XML_SignatureMethod = "SignatureMethod";
        private const string className = "SignatureMethod";

        public SignatureMethod()
        {
            string methodName = "::SignatureMethod";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Algorithm's constructor has already set "Algorithm" here, so this overwrites it with
            // the element's own name.
            ReadXmlEndElementName = XML_SignatureMethod;
        }

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // The base method writes an attribute and then an end tag, which would fail without
            // this open start element.
            writer.WriteStartElement(XML_SignatureMethod);
            base.WriteXml(writer);
        }
    }
}
