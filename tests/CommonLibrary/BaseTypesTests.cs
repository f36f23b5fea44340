/*
 * Tests the value types of CommonLibrary.BaseTypes: 8-, 16- and 32-bit masks, numbers with bounds,
 * angles in degrees, minutes and seconds, and NMEA-style latitude and longitude. It also tests
 * distance conversions, the index rules of CircularBuffer, network and multicast end points, and
 * serial port settings. Most types must come back equal from Stringify and ParseJson and from XML
 * through XmlText or their own ReadXml and WriteXml.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using CommonLibrary.BaseTypes;
using Xunit;

namespace Tests.Library
{
    public class BaseTypesTests
    {
        [Fact]
        public void BitMask8IndexesBitsFromZeroAndRoundTrips()
        {
            // 0x05 is binary 101, so bits 0 and 2 are set. The indexer counts from zero while the
            // named flags count from one, so index 0 is Bit1 and index 2 is Bit3.
            BitMask8 mask = 0x05;

            Assert.True(mask[0]);
            Assert.False(mask[1]);
            Assert.True(mask.Bit3);
            Assert.Equal(BitFlag8.Bit1 | BitFlag8.Bit3, mask.Mask);
            Assert.Equal("Bit1, Bit3", mask.ToString());
            // 0x05 | 0x02 is 0x07, and 0x05 shifted left by one is 0x0A.
            Assert.Equal(7, (byte)(mask | 0x02));
            Assert.Equal(0x0A, (byte)(mask << 1));
            // ToArrayList gives eight entries with bit 0 first.
            Assert.Equal(new ArrayList { true, false, true, false, false, false, false, false }, mask.ToArrayList());

            var fromJson = new BitMask8();
            fromJson.ParseJson(mask.Stringify());
            Assert.Equal(mask, fromJson);
            Assert.Equal(mask, XmlText.Read<BitMask8>(XmlText.Write(mask)));
        }

        [Fact]
        public void BitMask16And32ReadBackTheirJsonAndXml()
        {
            // 0x8001 sets the lowest and highest of 16 bits, which are Bit1 and Bit16. 0x80000001
            // does the same for 32 bits.
            BitMask16 mask16 = 0x8001;
            BitMask32 mask32 = 0x80000001;
            var json16 = new BitMask16();
            var json32 = new BitMask32();

            json16.ParseJson(mask16.Stringify());
            json32.ParseJson(mask32.Stringify());

            Assert.Equal(BitFlag16.Bit1 | BitFlag16.Bit16, json16.Mask);
            Assert.Equal(mask32, json32);
            Assert.Equal(mask16, XmlText.Read<BitMask16>(XmlText.Write(mask16)));
            Assert.Equal(mask32, XmlText.Read<BitMask32>(XmlText.Write(mask32)));
        }

        [Fact]
        public void BitMaskRejectsBadIndexesAndLists()
        {
            BitMask8 mask = 0;

            // Valid indexes for an 8-bit mask are 0 to 7, so 8 and -1 throw when read and when
            // set. A list of nine entries is too long, and a null list throws
            // ArgumentNullException.
            Assert.Throws<ArgumentOutOfRangeException>(() => mask[8]);
            Assert.Throws<ArgumentOutOfRangeException>(() => mask[-1] = true);
            Assert.Throws<ArgumentOutOfRangeException>(() => mask.FromArrayList(new ArrayList(new bool[9])));
            Assert.Throws<ArgumentNullException>(() => mask.FromArrayList(null));
            // A shorter list is accepted: index 1 is true, so the byte becomes 0x02.
            mask.FromArrayList(new ArrayList { false, true });
            Assert.Equal(0x02, (byte)mask);
        }

        [Fact]
        public void ConstrainedNumbersKeepOutOfRangeValues()
        {
            var integer = new ConstrainedIntegerType(5, 0, 10);
            var real = new ConstrainedFloatType(3.14159f, 0, 10);

            // 11 is above the maximum of 10, yet the value is kept as set rather than clamped.
            integer.Value = 11;
            int i = integer;

            Assert.Equal(11, i);
            // 3.14159 prints with two decimals as "3.14".
            Assert.Equal("3.14", real.ToString());
            Assert.True(integer.Clone() == integer);
            // Both values are 11 but the bounds differ, and == reports them unequal.
            Assert.False(new ConstrainedIntegerType(11, 0, 12) == integer);
        }

        [Fact]
        public void SexagesimalSplitsAndJoinsDegrees()
        {
            // 12.5 degrees splits into 12 degrees, 30 minutes and 0 seconds.
            var angle = new SexagesimalDataType(12.5);
            // 10 + 30/60 + 36/3600 = 10 + 0.5 + 0.01 = 10.51 degrees.
            double joined = new SexagesimalDataType(10, 30, 36);

            Assert.Equal(12, angle.Degrees);
            Assert.Equal(30, angle.Minutes);
            Assert.Equal(0.0, angle.Seconds, 6);
            Assert.Equal(10.51, joined, 6);
            // With two arguments the minutes may be fractional: 10 + 30/60 = 10.5.
            Assert.Equal(10.5, (double)new SexagesimalDataType(10, 30.0), 6);
        }

        [Fact]
        public void SexagesimalMinutesMoveTheWholeAngle()
        {
            var angle = new SexagesimalDataType(-12.5);

            // On a negative angle the minutes take its sign: 12 degrees and 45/60 give -12.75, not
            // -11.25.
            angle.FractionalMinutes = 45.0;

            Assert.Equal(-12.75, (double)angle, 6);
        }

        [Fact]
        public void SexagesimalJustBelowZeroPrintsItsSign()
        {
            // The whole degrees of -0.5 are zero, so the minus sign must come from the angle
            // itself to print "-0° 30".
            var angle = new SexagesimalDataType(-0.5);

            Assert.StartsWith("-0° 30", angle.ToMediumString());
            Assert.StartsWith("-0° 30' ", angle.ToLongString());
        }

        [Fact]
        public void CoordinatesParseNmeaFieldsAndSignedDegrees()
        {
            // In NMEA ddmm.mmmmm, "4807.03800" is 48 degrees plus 7.038/60, which is 48.1173. "S"
            // makes it negative.
            var latitude = new LatitudeCoordinateAngleDataType("4807.03800", "S");
            // A negative longitude gets the direction West.
            var longitude = new LongitudeCoordinateAngleDataType(-122.25);

            Assert.Equal(-48.1173, (double)latitude, 4);
            Assert.Equal(DirectionDataType.South, latitude.CoordinateDirection);
            Assert.Equal(DirectionDataType.West, longitude.CoordinateDirection);
            Assert.Equal(-122.25, (double)longitude, 6);
            // The long form keeps the five minute decimals of the input and ends with the
            // hemisphere letter.
            Assert.Equal("48° 7.03800' S", latitude.ToReallyLongString());
        }

        [Fact]
        public void CoordinatesTakeTheTwoDigitsBeforeThePointAsWholeMinutes()
        {
            var latitude = new LatitudeCoordinateAngleDataType("4807.0380", "N");
            // The two digits before the point are always the whole minutes, so the longitude's
            // three degree digits work too: "01131.0000" is 11 + 31/60 = 11.516667.
            var longitude = new LongitudeCoordinateAngleDataType("01131.0000", "E");
            var angle = new CoordinateAngleDataType("4807.0380", "N");

            Assert.Equal(48.1173, (double)latitude, 4);
            Assert.Equal(11.516667, (double)longitude, 6);
            Assert.Equal(48.1173, angle.CoordinateAngleInFractionalDegrees, 4);
        }

        [Fact]
        public void CoordinatesReadNmeaMinutesUnderACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma while NMEA text uses a point, so parsing must not
            // follow the current culture. The finally block restores the culture for other tests
            // on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(-48.1173, (double)new LatitudeCoordinateAngleDataType("4807.03800", "S"), 4);
                Assert.Equal(-11.516667, (double)new LongitudeCoordinateAngleDataType("01131.00000", "W"), 6);
                Assert.Equal(48.1173, new CoordinateAngleDataType("4807.03800", "N").CoordinateAngleInFractionalDegrees, 4);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CoordinatesClampToTheirRange()
        {
            var latitude = new LatitudeCoordinateAngleDataType(10.0);
            var longitude = new LongitudeCoordinateAngleDataType(10.0);

            // 95 lies above the 90-degree latitude limit and -200 below the -180 longitude limit,
            // so both clamp, and the clamped longitude's direction follows its sign.
            latitude.CoordinateAngleInFractionalDegrees = 95.0;
            longitude.CoordinateAngleInFractionalDegrees = -200.0;

            Assert.Equal(90.0, (double)latitude, 6);
            Assert.Equal(-180.0, (double)longitude, 6);
            Assert.Equal(DirectionDataType.West, longitude.CoordinateDirection);
        }

        [Fact]
        public void DistanceConvertsUnits()
        {
            // 10 miles × 1.609344 = 16.09344 km, one knot's nautical mile is 1.852 km, and a mile
            // is 5280 feet.
            Assert.Equal(16.09344, Distance.ConvertMilesToKilometers(10), 6);
            Assert.Equal(1.852, Distance.ConvertKnotsToKilometers(1), 6);
            Assert.Equal(5280.0, Distance.ConvertMilesToFeet(1), 6);
        }

        [Fact]
        public void CircularBufferIndexesResetWhenTheyMeet()
        {
            var buffer = new CircularBuffer();

            buffer.StopIndex = 10;
            buffer.StartIndex = 4;
            Assert.Equal(4, buffer.StartIndex);
            // Moving StartIndex up to StopIndex (10) leaves no data between them, and both indexes
            // reset to 0.
            buffer.StartIndex = 10;

            Assert.Equal(0, buffer.StartIndex);
            Assert.Equal(0, buffer.StopIndex);
            Assert.Equal(CircularBuffer.DEFAULT_BUFFER_SIZE, buffer.Buffer.Length);
        }

        [Fact]
        public void CircularBufferRefusesAnIndexPastItsSize()
        {
            var buffer = new CircularBuffer();

            // DEFAULT_BUFFER_SIZE + 1 is past the buffer for either index and throws
            // IndexOutOfRangeException. An index within the size, such as 100, is kept.
            Assert.Throws<IndexOutOfRangeException>(() => buffer.StopIndex = CircularBuffer.DEFAULT_BUFFER_SIZE + 1);
            Assert.Throws<IndexOutOfRangeException>(() => buffer.StartIndex = CircularBuffer.DEFAULT_BUFFER_SIZE + 1);
            buffer.StopIndex = 100;
            Assert.Equal(100, buffer.StopIndex);
        }

        [Fact]
        public void EndPointParsesPrintsAndRoundTrips()
        {
            // Text in "address:port" form; ToString prints it back the same way.
            var endPoint = NetworkDeviceEndPoint.Parse("127.0.0.1:8080");
            var fromJson = new NetworkDeviceEndPoint();
            fromJson.ParseJson(endPoint.Stringify());

            Assert.Equal("127.0.0.1:8080", endPoint.ToString());
            Assert.Equal(endPoint, fromJson);
            Assert.Equal(endPoint, XmlText.Read<NetworkDeviceEndPoint>(XmlText.Write(endPoint)));
            Assert.Equal(endPoint, endPoint.Clone());
        }

        [Fact]
        public void EndPointParseHandlesIpv6AndMissingPortAndRejectsBadPorts()
        {
            // An unbracketed IPv6 text takes its last colon group as the port: "fe80::1:8080"
            // gives fe80::1 and port 8080.
            var ipv6 = NetworkDeviceEndPoint.Parse("fe80::1:8080");

            Assert.Equal(System.Net.IPAddress.Parse("fe80::1"), ipv6.Address);
            Assert.Equal(8080, ipv6.Port);
            // Text without a port prints as the address alone.
            Assert.Equal("127.0.0.1", NetworkDeviceEndPoint.Parse("127.0.0.1").ToString());
            // A negative port and an address that does not parse both throw FormatException.
            Assert.Throws<FormatException>(() => NetworkDeviceEndPoint.Parse("127.0.0.1:-1"));
            Assert.Throws<FormatException>(() => NetworkDeviceEndPoint.Parse("not an address:80"));
        }

        [Fact]
        public void Ipv6EndPointTextWithoutPortParsesAsTheWholeAddress()
        {
            // Each end point with port 0 must parse back from its own text as the whole address.
            // Parse must not split off "1" in "::1" or "2001:db8::1" as a port.
            foreach (var address in new[] { "::1", "2001:db8::1", "fe80::1:abcd" })
            {
                var endPoint = new NetworkDeviceEndPoint(address, 0);

                Assert.Equal(endPoint, NetworkDeviceEndPoint.Parse(endPoint.ToString()));
            }
        }

        [Fact]
        public void EndPointReadXmlStopsAtTheEndOfItsOwnElement()
        {
            var endPoint = new NetworkDeviceEndPoint();
            var empty = new NetworkDeviceEndPoint();
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(
                "<Device><Remote><Address>127.0.0.1</Address><Port>8080</Port></Remote><Local><Port>9</Port></Local></Device>")))
            {
                // ReadXml starts on the Remote element and must stop at its end tag, so the Port 9
                // under Local is not read.
                reader.ReadToDescendant("Remote");
                endPoint.ReadXml(reader);
            }
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(
                "<Device><Remote /><Port>9</Port></Device>")))
            {
                // An empty <Remote /> leaves the port at 0 and must not take the sibling
                // <Port>9</Port>.
                reader.ReadToDescendant("Remote");
                empty.ReadXml(reader);
            }

            Assert.Equal(8080, endPoint.Port);
            Assert.Equal(0, empty.Port);
        }

        [Fact]
        public void MulticastEndPointRoundTrips()
        {
            // Enabled, the group name, a multicast address and a port.
            var endPoint = new MulticastEndPoint(true, "group", "239.0.0.1", 5000);
            var fromJson = new MulticastEndPoint();
            fromJson.ParseJson(endPoint.Stringify());
            var fromXml = XmlText.Read<MulticastEndPoint>(XmlText.Write(endPoint));

            Assert.Equal(endPoint, fromJson);
            Assert.Equal("group", fromJson.GroupName);
            Assert.Equal(endPoint, fromXml);
            Assert.True(fromXml.Enabled);
        }

        [Fact]
        public void SerialPortPropertiesRoundTrip()
        {
            var port = new SerialPortProperties("COM3", 9600, 7, Handshake.XOnXOff, StopBits.Two, Parity.Even);
            var fromJson = new SerialPortProperties();
            fromJson.ParseJson(port.Stringify());

            var fromXml = new SerialPortProperties();
            var builder = new System.Text.StringBuilder();
            // WriteXml writes only the content, so the test wraps it in its own element.
            // MoveToContent places the reader on that element before ReadXml.
            using (var writer = System.Xml.XmlWriter.Create(builder))
            {
                writer.WriteStartElement("SerialPortProperties");
                port.WriteXml(writer);
                writer.WriteEndElement();
            }
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(builder.ToString())))
            {
                reader.MoveToContent();
                fromXml.ReadXml(reader);
            }

            Assert.Equal(port, fromJson);
            Assert.Equal(port, fromXml);
        }
    }
}
