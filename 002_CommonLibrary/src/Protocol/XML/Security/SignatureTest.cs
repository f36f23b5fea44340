/*
 * Runs a timed round trip of a fixed XML signature document when an instance is constructed. The
 * embedded text is parsed into a Signature through the library's DeserializeObject and then
 * written back with the framework XmlSerializer. Both durations and the regenerated XML are sent
 * to the trace log. Any exception is logged rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Text;


namespace CommonLibrary.Protocol.XML.Security
{
    public class SignatureTest
    {
        public SignatureTest()
        {
            // The type drives both halves: DeserializeObject is given it to pick the class to
            // build, and the XmlSerializer below is constructed for it.
            Type type = typeof(Signature); // {http://www.w3.org/2000/09/xmldsig#}Signature
            // Fixed sample with one SignedInfo, a SignatureValue and an RSA KeyInfo; its values
            // are opaque test data, and nothing here checks them cryptographically.
            string xml = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>"
                         + "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/><Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>xawTFEMnZGUK6sPMTWA1uWcXSeI=</DigestValue></Reference></SignedInfo><SignatureValue>ul8c5qEo1aXDMrg9LZId/oqnAdu27gAKqes47Oi/W6ZLxeKwsD40kcZ3Qfj2lwxxxLdZzkiHIRY2kdmECLeLbbWRVc4td8ogJFkr4uljPMq8bk1MALXe9dbcGe3iZ9kCQnpNBRXbmlJTXba9pnNS9SqNj6JML1JpcOf5O3uXuHI7xajemXxAd6TNQxzDNpmk9IUWz1Lx1mHQBiAKNImPYThVtGlRs0rA8YkWuYqhd9xBhhvPfSzXIvhYtJVOEixhkTVYfDhToNwZymm9UgJb5tFqw1gLFk0A9EZGbO7SK6gu0xBnb0yr8/RNPQBjJxNwWARacpGEhQx3u+LFTtFmoA==</SignatureValue>"
                         + "<KeyInfo><KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo></Signature>";

            try
            {
                Encoding encoding = System.Text.Encoding.GetEncoding("UTF-8");
                MemoryStream output = new MemoryStream(encoding.GetBytes(xml));

                Stopwatch sw = new Stopwatch();
                sw.Start();

                Signature objClass = null;

                using (XmlReader objXmlReader = XmlReader.Create(output))
                {
                    // MoveToContent skips the XML declaration, so the reader sits on the Signature
                    // start element when DeserializeObject receives it.
                    objXmlReader.MoveToContent();
                    // The as-cast yields null instead of throwing if an object of another type
                    // comes back.
                    objClass = XmlSerializableBase.DeserializeObject(objXmlReader, type) as Signature;
                }
                long elapsedMilliseconds = sw.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, Colors.BlueViolet, "deserialize: " + elapsedMilliseconds);

                MemoryStream inputStream = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = encoding;
                settings.ConformanceLevel = ConformanceLevel.Document;

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Maps the empty prefix to the signature namespace so the output declares it as
                // the default namespace instead of a generated prefix.
                ns.Add("", "http://www.w3.org/2000/09/xmldsig#");

                using (XmlWriter objXmlWriter = XmlWriter.Create(inputStream, settings))
                {
                    // Restarted inside the using so writer creation is not timed; the flush on
                    // dispose is timed, because the time is read after the block.
                    sw.Restart();

                    XmlSerializer objSerializer = new XmlSerializer(type);
                    objSerializer.Serialize(objXmlWriter, objClass, ns);
                }

                elapsedMilliseconds = sw.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, Colors.BlueViolet, "serialize: " + elapsedMilliseconds);

                // A UTF-8 writer on a stream emits a byte order mark, which decodes to one leading
                // character; Substring(1) drops it before logging.
                Debugging.TRACE_EVENT(TraceEventType.Critical, Colors.DarkGreen, System.Text.Encoding.UTF8.GetString(inputStream.ToArray()).Substring(1));
            }
            catch (Exception ex)
            {
                // Failures while parsing or writing are logged here instead of propagating out of
                // the constructor.
                Debugging.TRACE_EVENT(TraceEventType.Error, Colors.Red, ex.ToString());
            }
        }
    }
}
