/*
 * Round-trips one sample geocode through XmlSerializer for the Code type and logs, at Critical
 * level, the time each direction takes and the resulting XML. All of it runs in the constructor,
 * so creating an instance runs the test. Any exception is caught and logged as an error rather
 * than rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
    public class CodeTest
    {

        public CodeTest()
        {
            try
            {
                Type type = typeof(Code);

                string xml = "<geocode><valueName>SAME</valueName><value>006109</value></geocode>";

                Stopwatch stopwatch = new Stopwatch();

                XmlSerializer serializer = new XmlSerializer(type);

                StringReader sr = new StringReader(xml);

                stopwatch.Start();

                Code code = serializer.Deserialize(sr) as Code;

                long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;

                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceId.NationalWeatherService, "Code deserialize: " + elapsedMilliseconds.ToString());

                StringBuilder sb = new StringBuilder();

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // An empty prefix mapped to an empty namespace stops the serializer from adding
                // the xsi and xsd namespace declarations to the root.
                ns.Add("", "");

                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    // Restart sets the elapsed time back to zero, so the deserialize time is not
                    // counted again.
                    stopwatch.Restart();

                    serializer.Serialize(writer, code, ns);
                }

                // Read after the using block, so the timing includes the writer's flush when it is
                // disposed.
                elapsedMilliseconds = stopwatch.ElapsedMilliseconds;

                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceId.NationalWeatherService, "Code serialize: " + elapsedMilliseconds.ToString());

                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceId.CAP, sb.ToString());

            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceId.Error, ex.ToString());
            }
        }

    }
}
