/*
 * Downloads, parses and re-emits CAP alert XML to time how long XmlSerializer takes for the Alert
 * type. TestLink and TestLink_xmlReader fetch a syndication link's target with WebRequest and
 * buffer the whole body in memory. Each then deserializes the body into Alert, serializes it back
 * into a second memory buffer, and traces the elapsed milliseconds of each step along with the
 * re-serialized text. TestString runs the same deserialize-then-serialize round trip on XML text
 * the caller already holds. Parse and write failures are traced and then rethrown, after one retry
 * of the parse in TestLink.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Net;
using CommonLibrary.Protocol.XML.CAP;
using System.ServiceModel.Syndication;
using System.Diagnostics;

namespace CommonLibrary.Protocol.XML.CAP
{
    /// <summary>
    /// Static timing and round-trip helpers for Alert; the constructor holds no state, so callers
    /// use the static methods directly.
    /// </summary>
    public class AlertTest
    {
        public AlertTest()
        {
        }

        /// <summary>
        /// Times one deserialize and one serialize of the alert found at link.Uri. If the first
        /// parse fails, it tries once more from the start of the same buffered bytes.
        /// </summary>
        public static void TestLink(SyndicationLink link)
        {
            Debugging.TRACE_EVENT(TraceEventType.Start, 256, ": GetResponseStream: " + link.Uri);
            // Network and HTTP failures here and at GetResponse are not caught, so they reach the
            // caller without being traced.
            WebRequest request = WebRequest.Create(link.Uri);

            Stream stream = request.GetResponse().GetResponseStream();

            Debugging.TRACE_EVENT(TraceEventType.Stop, 512, ": GetResponseStream: " + link.Uri);

            // Copies the response in 256-byte chunks until Read returns 0 at end of stream, so the
            // bytes can be logged and parsed more than once.
            byte[] buffer = new byte[256];
            MemoryStream mem = new MemoryStream();

            int bc = stream.Read(buffer, 0, 256);
            while (bc > 0)
            {
                mem.Write(buffer, 0, bc);
                bc = stream.Read(buffer, 0, 256);
            }
            // Rewinds after the copy; without this the reader would start at the end of the buffer
            // and see no document.
            mem.Position = 0;
            stream.Close();
            stream = null;

            XmlReader mem_reader = XmlReader.Create(mem);

            Stopwatch timer = new Stopwatch();
            long t;

            XmlSerializer serializationManager = null;

            Alert value = null;
            Type type = null;
            string sdn = "CAP 1.1 Alert";

            type = typeof(Alert);

            // ToArray copies the whole buffer regardless of Position, so logging here does not
            // disturb the reader.
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, ": " + UTF8Encoding.UTF8.GetString(mem.ToArray()));
            try
            {
                // Kept in the outer variable so the serialize step below reuses whichever
                // serializer parsed the input.
                serializationManager = new XmlSerializer(type);

                timer.Start();
                value = (serializationManager.Deserialize(mem_reader)) as Alert;
                // The timer starts after the serializer is built, so t covers only the Deserialize
                // call.
                t = timer.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, sdn + " deserialize: " + t.ToString());
            }

            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ": failed to deserialize CAP 1.2 alert message. Try CAP 1.1 alert. Exception: " + e.ToString());
                try
                {
                    // The failed reader has already consumed part of mem, so it is closed and a
                    // fresh reader is opened at position 0. XmlReader.Create defaults CloseInput
                    // to false, so closing the reader leaves mem usable.
                    if (mem_reader != null)
                        mem_reader.Close();
                    mem.Position = 0;
                    mem_reader = XmlReader.Create(mem);
                    sdn = "CAP 1.2 Alert";
                    type = typeof(Alert);
                    serializationManager = new XmlSerializer(type);
                    timer.Restart();
                    value = (serializationManager.Deserialize(mem_reader)) as Alert;
                    t = timer.ElapsedMilliseconds;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, sdn + " deserialize: " + t.ToString());
                }
                catch (Exception e2)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ": failed to deserialize CAP alert message. Abort. Exception: " + e2.ToString());
                    // A second failure ends the method; the finally block further down is not
                    // reached from here.
                    throw e2;
                }
            }

            try
            {
                MemoryStream mem2 = new MemoryStream();

                XmlWriterSettings settings = new XmlWriterSettings();
                // UTF8Encoding.UTF8 writes a byte-order mark at the start of mem2, which the
                // Substring(1) below depends on.
                settings.Encoding = UTF8Encoding.UTF8;
                // "Specifies that the output conforms to 
                // XML document syntax."
                settings.ConformanceLevel = ConformanceLevel.Document;

                // Mapping the empty prefix to the alert's own namespace makes it the default
                // namespace, so elements are written without a prefix.
                XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();
                xmlns.Add("", value.NameSpace);

                using (XmlWriter writer = XmlWriter.Create(mem2, settings))
                {
                    timer.Restart();
                    serializationManager.Serialize(writer, value, xmlns);
                }
                // Read after the using block, so t also includes the flush done when the writer is
                // disposed.
                t = timer.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, sdn + " serialize: " + t.ToString());

                // The byte-order mark decodes to a single U+FEFF character, and Substring(1) drops
                // it before tracing.
                Debugging.TRACE_EVENT(TraceEventType.Critical, 16, UTF8Encoding.UTF8.GetString(mem2.ToArray()).Substring(1));
            }
            catch (Exception e2)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, ": failed to serialize CAP alert message. Exception: " + e2.ToString());
                throw e2;
            }
            finally
            {
                // Runs on success or failure and closes the input reader and buffer; mem2 stays
                // local to the try block.
                if (mem_reader != null)
                    mem_reader.Close();
                if (mem != null)
                    mem.Close();
            }

        }

        /// <summary>
        /// Same download and round trip as TestLink, but it first peeks at the root element and
        /// makes only one parse attempt.
        /// </summary>
        public static void TestLink_xmlReader(SyndicationLink link)
        {
            WebRequest request = WebRequest.Create(link.Uri);

            Stream stream = request.GetResponse().GetResponseStream();

            byte[] buffer = new byte[256];
            MemoryStream mem = new MemoryStream();

            int bc = stream.Read(buffer, 0, 256);
            while (bc > 0)
            {
                mem.Write(buffer, 0, bc);
                bc = stream.Read(buffer, 0, 256);
            }
            mem.Position = 0;
            stream.Close();
            stream = null;

            XmlReader mem_reader = XmlReader.Create(mem);

            Stopwatch timer = new Stopwatch();
            long t;

            XmlSerializer serializationManager = null;

            Alert value = null;
            Type type = typeof(Alert);
            string sdn = string.Empty;
            string ns = string.Empty;

            // Read moves to the first node, and IsStartElement then skips the XML declaration and
            // whitespace to the root element. ns is set only when that root's local name is alert.
            mem_reader.Read();
            if (mem_reader.IsStartElement())
            {
                if (mem_reader.LocalName == "alert")
                    ns = mem_reader.NamespaceURI;
            }
            // The peek has advanced the reader, so the buffer is rewound and a new reader replaces
            // it before deserializing.
            mem.Position = 0;
            mem_reader.Close();
            mem_reader = XmlReader.Create(mem);

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, ": " + UTF8Encoding.UTF8.GetString(mem.ToArray()));
            try
            {
                serializationManager = new XmlSerializer(type);

                timer.Start();
                value = (serializationManager.Deserialize(mem_reader)) as Alert;
                t = timer.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "CAP 1.2 Alert deserialize: " + t.ToString());
            }

            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ": failed to deserialize CAP 1.2 alert message. Try CAP 1.1 alert. Exception: " + e.ToString());
                // Unlike TestLink, there is no retry; the exception is rethrown at once.
                throw e;
            }

            try
            {
                MemoryStream mem2 = new MemoryStream();

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = UTF8Encoding.UTF8;
                // "Specifies that the output conforms to 
                // XML document syntax."
                settings.ConformanceLevel = ConformanceLevel.Document;

                XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();
                xmlns.Add("", value.NameSpace);

                using (XmlWriter writer = XmlWriter.Create(mem2, settings))
                {
                    timer.Restart();
                    serializationManager.Serialize(writer, value, xmlns);
                }
                t = timer.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "Alert serialize: " + t.ToString());

                // The serialized text is traced at Information level here, whereas TestLink uses
                // Critical.
                Debugging.TRACE_EVENT(TraceEventType.Information, 16, UTF8Encoding.UTF8.GetString(mem2.ToArray()).Substring(1));
            }
            catch (Exception e2)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, ": failed to serialize alert message. Exception: " + e2.ToString());
                throw e2;
            }
            finally
            {
                if (mem_reader != null)
                    mem_reader.Close();
                if (mem != null)
                    mem.Close();
            }

        }

        /// <summary>
        /// Round-trips XML text already in memory, with no download or buffering step.
        /// </summary>
        public static void TestString(string data)
        {
            Type type = typeof(Alert);

            // Serializer construction is inside the try, so a type-mapping error is traced too.
            try
            {
                XmlSerializer serializationManager = new XmlSerializer(type);

                StringReader reader = new StringReader(data);

                Stopwatch timer = new Stopwatch();
                timer.Start();

                Alert value = (serializationManager.Deserialize(reader)) as Alert;
                // Covers only Deserialize, since the timer starts after the serializer and reader
                // are built.
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "Alert deserialize: " + timer.ElapsedMilliseconds.ToString());

                MemoryStream mem = new MemoryStream();

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = UTF8Encoding.UTF8;
                // "Specifies that the output conforms to 
                // XML document syntax."
                settings.ConformanceLevel = ConformanceLevel.Document;

                XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();
                xmlns.Add("", value.NameSpace);

                using (XmlWriter writer = XmlWriter.Create(mem, settings))
                {
                    timer.Restart();
                    serializationManager.Serialize(writer, value, xmlns);
                }
                // Covers Serialize plus the flush on writer disposal.
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "Alert serialize: " + timer.ElapsedMilliseconds.ToString());

                Debugging.TRACE_EVENT(TraceEventType.Critical, 16, UTF8Encoding.UTF8.GetString(mem.ToArray()).Substring(1));
            }
            catch (Exception e)
            {
                // Any failure in parsing, writing or decoding is traced at Error level and then
                // rethrown.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, e.ToString());
                throw e;
            }
        }
    }
}
