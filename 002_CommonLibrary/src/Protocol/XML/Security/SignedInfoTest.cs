/*
 * Runs a timed parse and rewrite of a fixed SignedInfo fragment in its constructor, then logs both
 * times and the produced XML. It writes through the object's own WriteXml into a StringBuilder
 * rather than using XmlSerializer, so the output is exactly what WriteXml emits. Any exception is
 * logged instead of escaping.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace CommonLibrary.Protocol.XML.Security
{
    public class SignedInfoTest
    {
        public SignedInfoTest()
        {
           try
            {
                Type type = typeof(SignedInfo); // {http://www.w3.org/2000/09/xmldsig#}SignedInfo
                // No namespace is declared, so the elements are parsed without one; the digest is
                // opaque sample data.
                string xml = "<SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/><Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>YbcJaKpYKM+lTOjaa6qzTlBaDTU=</DigestValue></Reference></SignedInfo>";

                Encoding encoding = System.Text.Encoding.GetEncoding("UTF-8");
                MemoryStream output = new MemoryStream(encoding.GetBytes(xml));

                Stopwatch sw = new Stopwatch();
                sw.Start();

                SignedInfo objClass = null;

                using (XmlReader objXmlReader = XmlReader.Create(output))
                {
                    objXmlReader.MoveToContent();
                    // A null from the as-cast makes the WriteXml call below throw, and the catch
                    // logs that.
                    objClass = XmlSerializableBase.DeserializeObject(objXmlReader, type) as SignedInfo;
                }
                long elapsedMilliseconds = sw.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, Colors.BlueViolet, "deserialize: " + elapsedMilliseconds);

                StringBuilder inputStream = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                // The declaration is left out, and a StringBuilder target carries no byte order
                // mark, so the text is logged unchanged.
                settings.OmitXmlDeclaration = true;
               
                using (XmlWriter objXmlWriter = XmlWriter.Create(inputStream, settings))
                {
                    // Restarted here so that only the write and the writer's flush on dispose are
                    // timed.
                    sw.Restart();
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
