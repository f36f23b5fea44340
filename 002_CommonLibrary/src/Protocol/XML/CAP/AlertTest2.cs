/*
 * Runs one CAP alert round trip when the object is constructed. An embedded alert document,
 * including an enveloped XML signature element, is encoded to bytes and parsed into Alert through
 * XmlSerializableBase.DeserializeObject. It is then written back with XmlSerializer, and timings
 * and the resulting text are traced. Unlike AlertTest, errors from the round trip are traced at
 * Error level and swallowed, so the constructor returns normally.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;
using System.Xml;
using CommonLibrary.Protocol.XML.CAP;

namespace CommonLibrary.Protocol.XML.CAP
{
    /// <summary>
    /// Holds no fields; all work happens in the constructor.
    /// </summary>
    public class AlertTest2
    {
        /// <summary>
        /// Each instantiation repeats the full parse and serialize, including building a new
        /// XmlSerializer.
        /// </summary>
        public AlertTest2()
        {
            // The declaration names ISO-8859-1 while the bytes come from a UTF-8 encoder. The two
            // agree only while the text stays ASCII, so non-ASCII characters added here would
            // decode differently.
            string payload = @"<?xml version=""1.0"" encoding=""ISO-8859-1""?><alert xmlns=""urn:oasis:names:tc:emergency:cap:1.2""><identifier>USGS-earthquakes-pr14130002.357347.0.20140510T072744.086Z.0</identifier><sender>http://earthquake.usgs.gov/research/monitoring/anss/regions/pr/</sender><sent>2014-05-10T07:27:44+00:00</sent><status>Actual</status><msgType>Alert</msgType><scope>Public</scope><addresses>0</addresses><code>IPAWSv1.0</code><info><category>Geo</category><event>Earthquake</event><urgency>Past</urgency><severity>Unknown</severity><certainty>Likely</certainty><eventCode><valueName>SAME</valueName><value>EQW</value></eventCode><onset>2014-05-10T04:44:31+00:00</onset><expires>2014-05-17T07:27:44+00:00</expires><senderName>Puerto Rico Seismic Network</senderName><headline>EQ 1.5 Lluveras, PR - PRELIMINARY REPORT</headline><description>An earthquake with magnitude 1.5 occurred near Lluveras, PR at 04:44:31.40 UTC on May 10, 2014. (This event has been reviewed by a seismologist.)</description><instruction>None</instruction><web>http://earthquake.usgs.gov/earthquakes/eventpage/pr14130002</web><contact>http://earthquake.usgs.gov/research/monitoring/anss/regions/pr/</contact><parameter><valueName>EventTime</valueName><value>20140510T044431.400Z</value></parameter><parameter><valueName>EventIDKey</valueName><value>pr14130002</value></parameter><parameter><valueName>Version</valueName><value>0</value></parameter><parameter><valueName>Magnitude</valueName><value>1.5</value></parameter><parameter><valueName>Depth</valueName><value>12.0 km (7.5 miles)</value></parameter><parameter><valueName>HorizontalError</valueName><value>3.2 km</value></parameter><parameter><valueName>VerticalError</valueName><value>5.9 km</value></parameter><parameter><valueName>NumStations</valueName><value>3</value></parameter><parameter><valueName>NumPhases</valueName><value>6</value></parameter><parameter><valueName>MinDistance</valueName><value>19.2 km</value></parameter><parameter><valueName>RMSTimeError</valueName><value>0.23 seconds</value></parameter><parameter><valueName>AzimuthalGap</valueName><value>202 degrees</value></parameter><area><areaDesc>3 miles (5 km) NNW of Lluveras, PR; 4 miles (6 km) NE of Liborio Negr?n Torres, PR; 4 miles (6 km) E of Sabana Grande, PR; 20 miles (32 km) WNW of Ponce, PR; 58 miles (93 km) WSW of SAN JUAN, Puerto Rico</areaDesc><circle>18.083,-66.907 0.0</circle></area></info><Signature xmlns=""http://www.w3.org/2000/09/xmldsig#""><SignedInfo><CanonicalizationMethod Algorithm=""http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments""/><SignatureMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#rsa-sha1""/><Reference URI=""""><Transforms><Transform Algorithm=""http://www.w3.org/2000/09/xmldsig#enveloped-signature""/></Transforms><DigestMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#sha1""/><DigestValue>xawTFEMnZGUK6sPMTWA1uWcXSeI=</DigestValue></Reference></SignedInfo><SignatureValue>ul8c5qEo1aXDMrg9LZId/oqnAdu27gAKqes47Oi/W6ZLxeKwsD40kcZ3Qfj2lwxxxLdZzkiHIRY2kdmECLeLbbWRVc4td8ogJFkr4uljPMq8bk1MALXe9dbcGe3iZ9kCQnpNBRXbmlJTXba9pnNS9SqNj6JML1JpcOf5O3uXuHI7xajemXxAd6TNQxzDNpmk9IUWz1Lx1mHQBiAKNImPYThVtGlRs0rA8YkWuYqhd9xBhhvPfSzXIvhYtJVOEixhkTVYfDhToNwZymm9UgJb5tFqw1gLFk0A9EZGbO7SK6gu0xBnb0yr8/RNPQBjJxNwWARacpGEhQx3u+LFTtFmoA==</SignatureValue><KeyInfo><KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo></Signature></alert>";
            try
            {
                Type type = typeof(Alert);
                // GetEncoding("UTF-8") returns a UTF-8 encoding that emits a byte-order mark,
                // which the Substring(1) below relies on.
                Encoding utf8 = UTF8Encoding.GetEncoding("UTF-8");
                MemoryStream mem1 = new MemoryStream(utf8.GetBytes(payload));

                Stopwatch timer = new Stopwatch();
                timer.Start();
                Alert value = null;
                using (XmlReader reader = XmlReader.Create(mem1))
                {
                    // Moves past the XML declaration onto the root alert element before the reader
                    // is passed to DeserializeObject.
                    reader.MoveToContent();
                    value = XmlSerializableBase.DeserializeObject(reader, type) as Alert;
                }

                // The timer started before the reader was created, so this figure includes reader
                // setup and MoveToContent as well as deserialization.
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "Alert deserialize: " + timer.ElapsedMilliseconds.ToString());

                MemoryStream mem2 = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = utf8;
                settings.ConformanceLevel = ConformanceLevel.Document;
                XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();
                // Makes the alert's namespace the default one, so output elements carry no prefix.
                xmlns.Add("", value.NameSpace);
                using (XmlWriter writer = XmlWriter.Create(mem2, settings))
                {
                    // The restart comes before XmlSerializer is constructed, so this timing
                    // includes building the serializer, unlike AlertTest.
                    timer.Restart();
                    XmlSerializer serializationManager = new XmlSerializer(type);
                    serializationManager.Serialize(writer, value, xmlns);
                }
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "Alert serialize: " + timer.ElapsedMilliseconds.ToString());

                // Drops the U+FEFF character that the byte-order mark decodes to.
                Debugging.TRACE_EVENT(TraceEventType.Critical, 16, UTF8Encoding.UTF8.GetString(mem2.ToArray()).Substring(1));

            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so a failed round trip leaves only
                // this trace.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, e.ToString());
            }
        }
    }
}
