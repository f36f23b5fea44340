/*
 * Round-trips one self-closing DigestMethod element and writes the timings and the resulting XML
 * to the trace. It reads the element into a DigestMethod through
 * XmlSerializableBase.DeserializeObject, then writes it back with DigestMethod.WriteXml, timing
 * each step. Everything runs in the constructor, and any exception inside the try block is traced
 * instead of thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace CommonLibrary.Protocol.XML.Security
{
    public class AlgorithmTest
    {
        public AlgorithmTest()
        {
            try
            {
                Type type = typeof(DigestMethod);
                string dm = "<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\" />";
                Encoding encoding = Encoding.GetEncoding("UTF-8");
                MemoryStream xs = new MemoryStream(encoding.GetBytes(dm));

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                DigestMethod dmObj = null;
                using (XmlReader xmlReader = XmlReader.Create(xs))
                {
                    // DeserializeObject takes its root name and namespace from the reader's
                    // current node, so the reader must sit on the DigestMethod start element
                    // before the call.
                    xmlReader.MoveToContent();
                    dmObj = CommonLibrary.Protocol.XML.XmlSerializableBase.DeserializeObject(xmlReader, type) as DigestMethod;
                }
                long elapsedTimeToDeserialize = stopwatch.ElapsedMilliseconds;

                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, "deserialize: " + elapsedTimeToDeserialize);

                // Second, write the object back out to a new string.
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                // Keeps the XML declaration off the front of the string, so sb holds only the
                // element.
                xmlWriterSettings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(sb, xmlWriterSettings))
                {
                    // The elapsed time is read after the using block, so it includes disposing the
                    // writer, which flushes the output into sb.
                    stopwatch.Restart();
                    dmObj.WriteXml(writer);
                }
                long elapsedTimeToSerialize = stopwatch.ElapsedMilliseconds;

                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, "serialize: " + elapsedTimeToSerialize);
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Verbose, sb.ToString());
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, ex.ToString());
            }
        }
    }
}
