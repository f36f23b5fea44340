/*
 * Performs a timed round trip of a Transforms fragment in its constructor. It parses the fragment
 * with DeserializeObject, writes it back with Transforms.WriteXml into a string, and logs both
 * durations and the result. Any failure is logged in the catch instead of escaping the
 * constructor.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace CommonLibrary.Protocol.XML.Security
{
    public class TransformsTest
    {
        public TransformsTest()
        {
          try
            {
                Type type = typeof(Transforms); // {http://www.w3.org/2000/09/xmldsig#}Transforms
                // Holds a single Transform child, which ParseXml turns into a one-element
                // Transform array.
                string xml =  "<Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/></Transforms>";

                Encoding encoding = System.Text.Encoding.GetEncoding("UTF-8");
                MemoryStream output = new MemoryStream(encoding.GetBytes(xml));

                Stopwatch sw = new Stopwatch();
                sw.Start();

                Transforms objClass = null;

                using (XmlReader objXmlReader = XmlReader.Create(output))
                {
                    objXmlReader.MoveToContent();
                    objClass = XmlSerializableBase.DeserializeObject(objXmlReader, type) as Transforms;
                }
                long elapsedMilliseconds = sw.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, Colors.BlueViolet, "deserialize: " + elapsedMilliseconds);

                StringBuilder inputStream = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
               
                using (XmlWriter objXmlWriter = XmlWriter.Create(inputStream, settings))
                {
                    sw.Restart();
                    // WriteXml is called directly rather than through XmlSerializer, so the logged
                    // text is the hand-written form.
                    objClass.WriteXml(objXmlWriter);
                }

                elapsedMilliseconds = sw.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, Colors.BlueViolet, "serialize: " + elapsedMilliseconds);

                Debugging.TRACE_EVENT(TraceEventType.Critical, Colors.DarkGreen, inputStream.ToString());
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Colors.Red, ex.ToString());
            }
        }
    }
}
