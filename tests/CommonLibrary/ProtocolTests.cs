/*
 * Tests the device protocol types: hex-built binary commands with a Modbus RTU CRC, text commands
 * that collect a response up to an end byte, byte-wise message equality, constructor input checks,
 * and how a discovery response prints and compares. ModbusCommand reserves two zero bytes for the
 * CRC, fills them in after construction, and takes canned responses through CreateFixedResponse.
 */
using System;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using Xunit;

namespace Tests.Library
{
    public class ProtocolTests
    {
        /// <summary>
        /// A Modbus RTU command the way a device class builds one: payload, then the CRC low byte
        /// first.
        /// </summary>
        class ModbusCommand : DeviceCommand
        {
            /// <summary>
            /// "0000" adds two placeholder bytes so that DataLength already counts the CRC slot
            /// when the base class parses the hex.
            /// </summary>
            public ModbusCommand(string hexText) : base(hexText + "0000", false)
            {
                // The CRC covers every byte except the last two, and is then written into those
                // two.
                SetUInt16Data(DataLength - 2, ModbusRtuCrc(Data, 0, DataLength - 2));
                // The debug text is rebuilt because the data changed after the base constructor
                // ran.
                UpdateDebugMessage();
            }

            public bool ResponseCrcIsValid()
            {
                var response = Response.Data;
                // BitConverter reads the last two bytes in machine order, which on little-endian
                // hardware matches the low-byte-first CRC order.
                return ModbusRtuCrc(response, 0, response.Length - 2) == BitConverter.ToUInt16(response, response.Length - 2);
            }

            public override bool IsEndOfResponseIndex(byte responseByte)
            {
                // No byte ever ends a response, so responses for this command come only from
                // CreateFixedResponse.
                return false;
            }

            public int CreateFixedResponse(byte[] buffer, int start, int length)
            {
                Response = new DeviceMessage(buffer, start, length);
                // Returns the index just past the consumed bytes, the same convention
                // CreateResponse uses.
                return start + length;
            }
        }

        class TestDiscoveryResponse : DiscoveryResponse
        {
            public TestDiscoveryResponse(string name, string ip, int controlPort, string mac)
            {
                DeviceName = name;
                IpAddress = ip;
                ControlPort = controlPort;
                MacAddress = mac;
                DeviceDescription = "camera";
            }
        }

        [Fact]
        public void ModbusCommandCarriesItsCrc()
        {
            var command = new ModbusCommand("0103 0000 000A");

            // 01 03 00 00 00 0A is followed by its CRC C5 CD, written low byte first.
            Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0xC5, 0xCD }, command.Data);
            Assert.False(command.IsString);

            // Start 1 skips the leading 0xFF, so the response is the seven bytes 01 03 02 00 2A 39
            // 9B.
            command.CreateFixedResponse(new byte[] { 0xFF, 0x01, 0x03, 0x02, 0x00, 0x2A, 0x39, 0x9B }, 1, 7);
            Assert.True(command.ResponseCrcIsValid());
            // Only the data byte changes from 2A to 2B while the CRC bytes stay the same, so the
            // check must fail.
            command.CreateFixedResponse(new byte[] { 0x01, 0x03, 0x02, 0x00, 0x2B, 0x39, 0x9B }, 0, 7);
            Assert.False(command.ResponseCrcIsValid());
        }

        [Fact]
        public void TextCommandCollectsItsResponseUpToTheEndByte()
        {
            var command = new DeviceCommand("AT\r", true);
            var buffer = new byte[] { 0x20, 0x4F, 0x4B, 0x00, 0x41 };

            // Reading from index 1 sees 4F 4B 00 41; the response stops at the 00 end byte and the
            // call returns 4, the index after it.
            int next = command.CreateResponse(buffer, 1, 4);

            Assert.Equal(new byte[] { 0x41, 0x54, 0x0D }, command.Data);
            Assert.Equal(4, next);
            Assert.Equal(new byte[] { 0x4F, 0x4B, 0x00 }, command.Response.Data);
            // The Message text leaves out the end byte, so 4F 4B 00 reads as "OK".
            Assert.Equal("OK", command.Response.Message);
            // From index 4 only 0x41 remains and no end byte is found, so the call returns 0.
            Assert.Equal(0, command.CreateResponse(buffer, 4, 1));
        }

        [Fact]
        public void MessagesCompareByTheirBytes()
        {
            // Offset 1 and length 2 take the bytes 0x41 0x42, which is the same as the message
            // "AB".
            var message = new DeviceMessage(new byte[] { 9, 0x41, 0x42, 9 }, 1, 2);

            Assert.Equal(new DeviceMessage("AB"), message);
            Assert.NotEqual(new DeviceMessage("AC"), message);
            Assert.Equal("AB", new DeviceMessageEventArgs(message).Message.Message);
        }

        [Fact]
        public void MessageAndCommandRejectBadInput()
        {
            // A zero length throws ArgumentOutOfRangeException, while a length past the array end
            // throws IndexOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new DeviceMessage(new byte[] { 1 }, 0, 0));
            Assert.Throws<IndexOutOfRangeException>(() => new DeviceMessage(new byte[] { 1 }, 0, 2));
            Assert.Throws<ArgumentException>(() => new DeviceCommand("", true));
            // A non-hex digit and an odd count of hex digits are both format errors for a binary
            // command.
            Assert.Throws<FormatException>(() => new DeviceCommand("0G", false));
            Assert.Throws<FormatException>(() => new DeviceCommand("010", false));
        }

        [Fact]
        public void DiscoveryResponsePrintsAndComparesItsFields()
        {
            var response = new TestDiscoveryResponse("cam1", "127.0.0.1", 8000, "00:11:22:33:44:55");
            var same = new TestDiscoveryResponse("cam1", "127.0.0.1", 8000, "00:11:22:33:44:55") { ConnectionState = ConnectionStateType.Connected };

            // The fields print in the order name, IP address, control port, stream port (-1 when
            // unset), connection state, MAC address and description.
            Assert.Equal("cam1,127.0.0.1,8000,-1,Not Connected,00:11:22:33:44:55,camera", response.ToString());
            Assert.Equal("8000", response.Params[2]);
            // The two responses differ only in ConnectionState and still count as equal, while a
            // different control port makes them unequal.
            Assert.True(response.Equals((IDiscoveryResponse)same));
            Assert.False(response.Equals((IDiscoveryResponse)new TestDiscoveryResponse("cam1", "127.0.0.1", 8001, "00:11:22:33:44:55")));
            // A stream port of 0 shows as "N/A" in the parameter list.
            response.StreamPort = 0;
            Assert.Equal("N/A", response.Params[3]);
        }
    }
}
