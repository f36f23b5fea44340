/*
 * Exercises the CAP alert model from text and back. Alert XML is parsed into Info, Area, shape,
 * geocode and signature objects, then written out again, turned into JSON with Stringify and read
 * back with ParseJson. The tests also check equality, hashing, IsSimilar and GetDifferences.
 * Signature types are read on their own through XmlSerializableBase.DeserializeObject after
 * MoveToContent. Most tests parse a sample, serialise it again and compare the result with the
 * first object or with expected text. Two static helpers build that expected text and small
 * single-area alerts.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.XML;
using CommonLibrary.Protocol.XML.CAP;
using CommonLibrary.Protocol.XML.Security;
using Xunit;

namespace Tests.Library
{
    public class CapTests
    {
        // The sample without its declaration, written the way XmlWriter writes empty elements. Its
        // circle has a decimal radius ("0.0"), which Circle (an integer radius) does not read, so
        // the circle comes back empty.
        static string expectedWrittenSample()
        {
            var text = CapSamples.UsgsEarthquakeAlert;
            // Substring from just past "?>" drops the XML declaration, so only the body is
            // compared. The Replace adds the space XmlWriter puts before "/>" in self-closing
            // tags, so the expected text matches the writer's output character for character.
            text = text.Substring(text.IndexOf("?>") + 2).Replace("\"/>", "\" />");
            // The Replace needs the sample's circle text exactly; if that text differs, the circle
            // stays as it is and the comparison in the first test fails.
            return text.Replace("<circle>18.083,-66.907 0.0</circle>", "<circle></circle>");
        }

        /// <summary>
        /// Wraps one area holding one SAME geocode per value in a minimal alert, parses it and
        /// returns that area. Geocodes stay in argument order, and an empty argument list gives an
        /// area with no geocode elements.
        /// </summary>
        static Area areaWithGeocodes(params string[] values)
        {
            var geocodes = string.Empty;
            foreach (var value in values)
            {
                // Plain string concatenation is used because the values are short digit strings
                // that the tests pass in and never need escaping.
                geocodes += "<geocode><valueName>SAME</valueName><value>" + value + "</value></geocode>";
            }
            return new Alert("<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\"><identifier>id-5</identifier><info><event>Fire</event><area><areaDesc>Hills</areaDesc>" +
                geocodes + "</area></info></alert>").Info[0].Area[0];
        }

        [Fact]
        public void SignedCap12SampleParsesAndIsWrittenBack()
        {
            // The sample carries an enveloped signature inside the alert, so one parse fills both
            // the CAP parts and the Signature tree.
            var alert = new Alert(CapSamples.UsgsEarthquakeAlert);

            Assert.Equal("USGS-earthquakes-pr14130002.357347.0.20140510T072744.086Z.0", alert.Identifier);
            Assert.Equal(Alert.XML_NAMESPACE_CAP_1_2, alert.NameSpace);
            Assert.Equal("Earthquake", alert.Info[0].Event);
            // The eventCode value of the first info is mapped to the SameEventCodes enum, not kept
            // only as text.
            Assert.Equal(SameEventCodes.EQW, alert.Info[0].EventCode[0].SameEventCode);
            // All twelve parameter elements of the sample must be read into the array, none merged
            // or dropped.
            Assert.Equal(12, alert.Info[0].Parameter.Length);
            Assert.StartsWith("3 miles (5 km) NNW of Lluveras, PR;", alert.Info[0].Area[0].AreaDesc);
            // The digest and exponent checks show that the Signature's SignedInfo and KeyInfo
            // branches are both filled from the embedded element.
            Assert.Equal("xawTFEMnZGUK6sPMTWA1uWcXSeI=", alert.Signature.SignedInfo.Reference[0].DigestValue);
            Assert.Equal("AQAB", alert.Signature.KeyInfo.KeyValue.RSAKeyValue.Exponent);

            var written = alert.ToString();

            // ToString emits its own declaration, and it is cut off the same way as in
            // expectedWrittenSample. The rest must match byte for byte, which includes the circle
            // that the expected text leaves empty.
            Assert.Equal(expectedWrittenSample(), written.Substring(written.IndexOf("?>") + 2));
        }

        [Fact]
        public void AlertWithShapesAndGeocodesReadsBackItsOwnXml()
        {
            // A CAP 1.1 alert holding a closed four-point polygon (first pair equals last), a
            // circle with the whole-number radius that Circle accepts, and one SAME geocode, so
            // every shape type goes through a full round trip.
            var xml = "<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.1\"><identifier>id-1</identifier><sender>s@example.org</sender><sent>2014-05-10T07:27:44+00:00</sent><status>Test</status><msgType>Alert</msgType><scope>Public</scope>" +
                "<info><category>Met</category><event>Flood</event><urgency>Immediate</urgency><severity>Severe</severity><certainty>Observed</certainty>" +
                "<area><areaDesc>River</areaDesc><polygon>38.47,-120.14 38.34,-119.95 38.52,-119.74 38.47,-120.14</polygon><circle>38.5,-120.1 10</circle>" +
                "<geocode><valueName>SAME</valueName><value>006109</value></geocode></area></info></alert>";
            var alert = new Alert(xml);

            // The second Alert is built from the first one's written XML, so any field the writer
            // leaves out would show up as an inequality below.
            var again = new Alert(alert.ToString());

            Assert.Equal(alert, again);
            var area = again.Info[0].Area[0];
            Assert.Equal(4, area.Polygon.CoordinatePairs.Count);
            Assert.Equal(new PointD(38.5, -120.1), area.Circle.Center);
            Assert.Equal(10, area.Circle.Radius);
            // The asserted values show the six-digit value split into state CA and county 109, the
            // county being the last three digits of "006109".
            Assert.Equal(FipsStateCodes.CA, area.Geocode[0].StateCode);
            Assert.Equal(109, area.Geocode[0].CountyCode);
        }

        [Fact]
        public void EmptyPolygonLeavesTheGeocodeAfterItToTheArea()
        {
            // The empty polygon is followed directly by a geocode. Reading the empty element must
            // not consume the sibling that follows it, or the geocode would be lost.
            var alert = new Alert("<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\"><identifier>id-3</identifier><info><event>Fire</event><area><areaDesc>Hills</areaDesc>" +
                "<polygon/><geocode><valueName>SAME</valueName><value>006109</value></geocode></area></info></alert>");

            var area = alert.Info[0].Area[0];
            Assert.Empty(area.Polygon.CoordinatePairs);
            Assert.Equal("006109", area.Geocode[0].Value);
        }

        [Fact]
        public void MalformedAlertXmlThrowsInsteadOfGivingAPartAlert()
        {
            // The event element is closed by </info>. The XmlReader's XmlException must reach the
            // caller rather than leave a half-filled Alert behind.
            Assert.Throws<XmlException>(() => new Alert("<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\"><identifier>id-4</identifier><info><event>Fire</info></alert>"));
        }

        [Fact]
        public void EqualCapAndSignaturePartsHashAlike()
        {
            var first = new Alert(CapSamples.UsgsEarthquakeAlert);
            var second = new Alert(CapSamples.UsgsEarthquakeAlert);
            // The alert has no namespace and a three-pair polygon. Two separate parses of it give
            // the two Polygon objects compared below.
            var shapes = "<alert><info><area><areaDesc>River</areaDesc><polygon>38.47,-120.14 38.34,-119.95 38.47,-120.14</polygon></area></info></alert>";
            // Each row holds two objects built independently from equal input, covering every CAP
            // and signature type that overrides equality.
            var pairs = new List<object[]>
            {
                new object[] { first, second },
                new object[] { first.Info[0], second.Info[0] },
                new object[] { first.Info[0].Area[0], second.Info[0].Area[0] },
                new object[] { first.Info[0].Area[0].Circle, second.Info[0].Area[0].Circle },
                new object[] { new Alert(shapes).Info[0].Area[0].Polygon, new Alert(shapes).Info[0].Area[0].Polygon },
                new object[] { new Resource { Uri = "http://example.org/map" }, new Resource { Uri = "http://example.org/map" } },
                new object[] { first.Signature, second.Signature },
                new object[] { first.Signature.SignedInfo, second.Signature.SignedInfo },
                new object[] { first.Signature.SignedInfo.SignatureMethod, second.Signature.SignedInfo.SignatureMethod },
                new object[] { first.Signature.SignedInfo.Reference[0], second.Signature.SignedInfo.Reference[0] },
                new object[] { first.Signature.SignedInfo.Reference[0].Transforms[0], second.Signature.SignedInfo.Reference[0].Transforms[0] },
                new object[] { first.Signature.KeyInfo, second.Signature.KeyInfo },
                new object[] { first.Signature.KeyInfo.KeyValue, second.Signature.KeyInfo.KeyValue },
                new object[] { first.Signature.KeyInfo.KeyValue.RSAKeyValue, second.Signature.KeyInfo.KeyValue.RSAKeyValue },
                new object[] { new DSAKeyValue { P = "AQAB", Y = "AAAB" }, new DSAKeyValue { P = "AQAB", Y = "AAAB" } },
                new object[] { new X509Data { X509SubjectName = "CN=usgs" }, new X509Data { X509SubjectName = "CN=usgs" } },
            };

            foreach (var pair in pairs)
            {
                Assert.Equal(pair[0], pair[1]);
                // HashSet.Contains hashes first and only then calls Equals, so this line fails for
                // any pair that is equal but hashes differently.
                Assert.Contains(pair[1], new HashSet<object> { pair[0] });
            }
        }

        [Fact]
        public void SignedCap12SampleRoundTripsThroughJson()
        {
            var alert = new Alert(CapSamples.UsgsEarthquakeAlert);
            // The parameterless Alert starts empty and gets all of its content from ParseJson.
            var fromJson = new Alert();

            fromJson.ParseJson(alert.Stringify());
            // NameSpace is copied by hand before the comparison, so the equality check below does
            // not rely on the JSON carrying the namespace.
            fromJson.NameSpace = alert.NameSpace;

            Assert.Equal(alert, fromJson);
            Assert.Equal(alert.Info[0].Area[0].AreaDesc, fromJson.Info[0].Area[0].AreaDesc);
        }

        [Fact]
        public void AreaGeocodesComeBackFromJson()
        {
            // Two geocodes are used so the JSON path has to keep an array of them, in order, and
            // not only a single value.
            var alert = new Alert("<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\"><identifier>id-2</identifier><info><event>Fire</event><area><areaDesc>Hills</areaDesc>" +
                "<geocode><valueName>SAME</valueName><value>006109</value></geocode><geocode><valueName>SAME</valueName><value>006043</value></geocode></area></info></alert>");
            var fromJson = new Alert();

            fromJson.ParseJson(alert.Stringify());

            Assert.Equal(2, fromJson.Info[0].Area[0].Geocode.Length);
            Assert.Equal("006043", fromJson.Info[0].Area[0].Geocode[1].Value);
        }

        [Fact]
        public void AreaIsSimilarOnlyWhenEveryComparatorGeocodeIsInIt()
        {
            var hills = areaWithGeocodes("006109", "006043");

            // Order does not matter. The comparator's geocodes only have to appear somewhere in
            // hills, so the reversed order and a one-item subset both count as similar.
            Assert.True(hills.IsSimilar(areaWithGeocodes("006043", "006109")));
            Assert.True(hills.IsSimilar(areaWithGeocodes("006043")));
            // The comparator's 006003 is not in hills, so one missing code is enough to make the
            // areas not similar.
            Assert.False(hills.IsSimilar(areaWithGeocodes("006109", "006003")));
            // The difference text is "Geocode(" + this area's values joined by commas + ";" + the
            // comparator's values + ")". Here that gives 006109,006043 on the left and
            // 006109,006003 on the right.
            Assert.Equal("Geocode(006109,006043;006109,006003)", hills.GetDifferences(areaWithGeocodes("006109", "006003")));
        }

        [Fact]
        public void CircleAndPolygonParseRules()
        {
            PointD center;
            int radius;
            List<PointD> pairs;

            // The circle format is "lat,lon radius", with a comma inside the center and a space
            // before the radius.
            Assert.True(Circle.TryParse("38.5,-120.1 10", out center, out radius));
            Assert.Equal(new PointD(38.5, -120.1), center);
            Assert.Equal(10, radius);
            Assert.False(Circle.TryParse("", out center, out radius));
            // Without a comma there is no latitude/longitude pair, so parsing fails.
            Assert.False(Circle.TryParse("38.5 10", out center, out radius));
            // A fractional radius is rejected because the radius must be an integer. For the same
            // reason the sample's "0.0" circle comes back empty.
            Assert.False(Circle.TryParse("38.5,-120.1 0.5", out center, out radius));

            // Pairs are split on spaces and each pair on its comma, so the second pair "3,4"
            // becomes PointD(3, 4).
            Assert.True(Polygon.TryParse("1,2 3,4 5,6 1,2", out pairs));
            Assert.Equal(new PointD(3, 4), pairs[1]);
            // An unreadable pair is skipped, not failed: "x,4" is dropped and "1,2" is kept, so
            // TryParse still returns true with one point.
            Assert.True(Polygon.TryParse("1,2 x,4", out pairs));
            Assert.Single(pairs);
            // An empty string yields no pairs and counts as failure.
            Assert.False(Polygon.TryParse("", out pairs));
        }

        [Fact]
        public void SignatureReadsAndWritesItsXmlAndJson()
        {
            var xml = CapSamples.UsgsEarthquakeAlert;
            // The second Substring argument is a length, start to start of "</alert>". The result
            // is the whole Signature element as a standalone fragment.
            xml = xml.Substring(xml.IndexOf("<Signature"), xml.IndexOf("</alert>") - xml.IndexOf("<Signature"));
            Signature signature;
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                // MoveToContent puts the reader on the root element, where DeserializeObject
                // expects to start.
                reader.MoveToContent();
                signature = (Signature)XmlSerializableBase.DeserializeObject(reader, typeof(Signature));
            }
            var builder = new StringBuilder();
            // OmitXmlDeclaration keeps the builder's text comparable with the bare fragment cut
            // from the sample.
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                signature.WriteXml(writer);
            }
            var fromJson = new Signature();

            fromJson.ParseJson(signature.Stringify());

            Assert.Equal(xml.Replace("\"/>", "\" />"), builder.ToString());
            // The Algorithm attributes of SignatureMethod and Transform are held in a property
            // named Attribute.
            Assert.Equal("http://www.w3.org/2000/09/xmldsig#rsa-sha1", signature.SignedInfo.SignatureMethod.Attribute);
            Assert.Equal("http://www.w3.org/2000/09/xmldsig#enveloped-signature", signature.SignedInfo.Reference[0].Transforms[0].Transform[0].Attribute);
            Assert.Equal(signature, fromJson);
            // IsSimilar is also checked in the direction from the JSON copy to the original.
            Assert.True(fromJson.IsSimilar(signature));
        }

        [Fact]
        public void SignatureWithTwoObjectsGoesToJsonAndBack()
        {
            // Two Object elements check that repeated Object values stay a string array through
            // Stringify and ParseJson and are not collapsed to one.
            var xml = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignatureValue>c2ln</SignatureValue><Object>first</Object><Object>second</Object></Signature>";
            Signature signature;
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                signature = (Signature)XmlSerializableBase.DeserializeObject(reader, typeof(Signature));
            }
            var fromJson = new Signature();

            fromJson.ParseJson(signature.Stringify());

            Assert.Equal(new[] { "first", "second" }, signature.Object);
            Assert.Equal(new[] { "first", "second" }, fromJson.Object);
        }

        [Fact]
        public void SignedInfoWithTwoReferencesOfTwoTransformsGoesToJsonAndBack()
        {
            // The same text goes into both references, so each Reference gets two Transforms
            // elements, the second of which holds two Transform children.
            var transforms = "<Transforms><Transform Algorithm=\"a\"/></Transforms><Transforms><Transform Algorithm=\"b\"/><Transform Algorithm=\"c\"/></Transforms>";
            var xml = "<SignedInfo><Reference URI=\"#one\">" + transforms + "<DigestValue>MQ==</DigestValue></Reference>" +
                "<Reference URI=\"#two\">" + transforms + "<DigestValue>Mg==</DigestValue></Reference></SignedInfo>";
            SignedInfo signedInfo;
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                signedInfo = (SignedInfo)XmlSerializableBase.DeserializeObject(reader, typeof(SignedInfo));
            }
            var fromJson = new SignedInfo();

            fromJson.ParseJson(signedInfo.Stringify());

            Assert.Equal(2, fromJson.Reference.Length);
            Assert.Equal(2, fromJson.Reference[1].Transforms.Length);
            // "c" is the second Transform in the second Transforms of the second Reference, which
            // shows that nesting at all three levels survives JSON.
            Assert.Equal("c", fromJson.Reference[1].Transforms[1].Transform[1].Attribute);
            Assert.Equal(signedInfo, fromJson);
        }

        [Fact]
        public void RsaKeyValueReadsBackAndComparesByContent()
        {
            var xml = "<RSAKeyValue><Modulus>xpVvSZiG8a==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            RSAKeyValue key;
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                key = (RSAKeyValue)XmlSerializableBase.DeserializeObject(reader, typeof(RSAKeyValue));
            }
            // Only the Exponent differs at first, so the NotEqual and Equal below show that Equals
            // compares content, Exponent included.
            var other = new RSAKeyValue { Modulus = "xpVvSZiG8a==", Exponent = "AAAB" };

            Assert.Equal("xpVvSZiG8a==", key.Modulus);
            Assert.Equal("AQAB", key.Exponent);
            Assert.NotEqual(key, other);
            other.Exponent = "AQAB";
            Assert.Equal(key, other);
        }

        [Fact]
        public void KeyValuesListedInOneElementAllReadThroughXmlSerializer()
        {
            // The root is named the way XmlSerializer names an array of RSAKeyValue, so
            // XmlText.Read can read the type as an array.
            var xml = "<ArrayOfRSAKeyValue><RSAKeyValue><Modulus>xpVvSZiG8a==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>" +
                "<RSAKeyValue><Modulus>0nRsb2pQ9w==</Modulus><Exponent>AAAB</Exponent></RSAKeyValue></ArrayOfRSAKeyValue>";

            var keys = XmlText.Read<RSAKeyValue[]>(xml);

            Assert.Equal(2, keys.Length);
            Assert.Equal("0nRsb2pQ9w==", keys[1].Modulus);
            Assert.Equal("AAAB", keys[1].Exponent);
        }
    }
}
