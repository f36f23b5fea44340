/*
 * Checks the serial port classes against the far end of a PtyPair: each test opens the pty's
 * PortName through the port under test and plays the device by reading and writing the peer side.
 * The control, listener and terminal tests also run a PtyPair.Pump on the port's inner SerialPort,
 * so that DataReceived is raised under Mono when the peer writes. The using blocks dispose in
 * reverse order: the pump stops first, then the port closes, then the pty pair goes.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using Xunit;

namespace Tests.Ports
{
	/// <summary>
	/// The serial ports against the far end of a pty pair made by socat.
	/// </summary>
	[Collection(PortsCollection.Name)]
	public class SerialPortTests
	{
		static byte[] Ascii(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		[Fact]
		public void SerialPortDeliversItsBytesToThePeer()
		{
			byte[] data = { 0x02, 0x10, 0x7F, 0x80, 0xFE, 0x03 };
			using (PtyPair pty = new PtyPair())
			using (InterfaceSerial port = new InterfaceSerial())
			{
				port.Connect(pty.PortName, 19200);
				Assert.True(port.Connected);
				Assert.Equal(data.Length, port.Write(data, 0, data.Length));
				// ReadPeer loops until exactly six bytes have come, so a write that the pty splits
				// into several reads is still compared whole.
				Assert.Equal(data, pty.ReadPeer(data.Length));

				port.Close("test done");
				Assert.False(port.Connected);
			}
		}

		[Fact]
		public void SerialPortReportsANewPortNameItCannotOpen()
		{
			using (PtyPair pty = new PtyPair())
			using (InterfaceSerial port = new InterfaceSerial())
			{
				port.Connect(pty.PortName, 9600);

				// The test expects setting PortName on an open port to try the new name at once;
				// nothing exists under that name in the pty's directory, so the open fails and the
				// port must not stay connected to the old pty.
				Assert.ThrowsAny<IOException>(() => port.PortName = pty.PortName + "-missing");
				Assert.False(port.Connected);
			}
		}

		[Fact]
		public void SerialControlPortMatchesTheReplyToItsCommand()
		{
			using (PtyPair pty = new PtyPair())
			using (InterfaceSerialControl port = new InterfaceSerialControl())
			using (new PtyPair.Pump(PtyPair.Pump.Of(port)))
			{
				var replies = new BlockingCollection<IDeviceMessage>();
				port.DeviceMessageReceived += (s, e) => replies.Add(e.Message);
				port.Connect(pty.PortName, 9600);
				// With true the command waits for a reply, which makes it subject to reply
				// matching and response timeouts in these tests.
				DeviceCommand command = new DeviceCommand("VER?\r", true);

				port.AddCommandToTransmitQueue(command);
				Assert.Equal("VER?\r", Encoding.ASCII.GetString(pty.ReadPeer(5)));
				// The reply ends in a NUL; the expected Response.Message of "V1.2" shows the NUL
				// ends the message and is not part of it.
				pty.WritePeer(Ascii("V1.2\0"));

				IDeviceMessage reply;
				Assert.True(replies.TryTake(out reply, 3000), "no reply matched");
				// Assert.Same checks that the event hands back the queued command object itself,
				// with its Response filled in.
				Assert.Same(command, reply);
				Assert.Equal("V1.2", command.Response.Message);
			}
		}

		[Fact]
		public void SerialControlPortRaisesNoTimeoutForDataWithNothingQueued()
		{
			using (PtyPair pty = new PtyPair())
			using (InterfaceSerialControl port = new InterfaceSerialControl())
			using (new PtyPair.Pump(PtyPair.Pump.Of(port)))
			{
				var timeouts = new BlockingCollection<InterfaceTimeoutEventArgs>();
				var unsolicited = new BlockingCollection<UnsolicitedDataReceivedEventArgs>();
				port.ResponseTimeout += (s, e) => timeouts.Add(e);
				port.UnsolicitedDataReceived += (s, e) => unsolicited.Add(e);
				port.Connect(pty.PortName, 9600);
				port.ResponseTimeoutTimerInterval = 200;

				pty.WritePeer(Ascii("ALARM 3\0"));
				UnsolicitedDataReceivedEventArgs data;
				Assert.True(unsolicited.TryTake(out data, 3000), "no unsolicited data");
				InterfaceTimeoutEventArgs timeout;
				Assert.False(timeouts.TryTake(out timeout, 1000), "a timeout with nothing queued");
			}
		}

		[Fact]
		public void SerialControlPortRetriesACommandAfterAnEarlierOneTimedOut()
		{
			using (PtyPair pty = new PtyPair())
			using (InterfaceSerialControl port = new InterfaceSerialControl())
			using (new PtyPair.Pump(PtyPair.Pump.Of(port)))
			{
				var timeouts = new BlockingCollection<InterfaceTimeoutEventArgs>();
				port.ResponseTimeout += (s, e) => timeouts.Add(e);
				port.Connect(pty.PortName, 9600);
				port.ResponseTimeoutTimerInterval = 200;
				// With one retry each command goes out twice: the first send, a resend 200 ms
				// later, then one ResponseTimeout after another 200 ms.
				port.ResponseTimeoutRetries = 1;
				InterfaceTimeoutEventArgs timeout;

				port.AddCommandToTransmitQueue(new DeviceCommand("A\r", true));
				Assert.Equal("A\rA\r", Encoding.ASCII.GetString(pty.ReadPeer(4)));
				Assert.True(timeouts.TryTake(out timeout, 3000), "no response timeout");

				// the later command gets its own retry before it too is reported
				port.AddCommandToTransmitQueue(new DeviceCommand("B\r", true));
				// B is also sent twice, so the retry count used up by A did not carry over to the
				// next command.
				Assert.Equal("B\rB\r", Encoding.ASCII.GetString(pty.ReadPeer(4)));
				Assert.True(timeouts.TryTake(out timeout, 3000), "no response timeout");
			}
		}

		[Fact]
		public void SerialListenerPassesDataOnAndSendsItsMessages()
		{
			using (PtyPair pty = new PtyPair())
			using (InterfaceSerialListener port = new InterfaceSerialListener())
			using (new PtyPair.Pump(PtyPair.Pump.Of(port)))
			{
				string latest = null;
				port.UnsolicitedDataReceived += (s, e) =>
					latest = Encoding.ASCII.GetString(e.DataBuffer, e.StartIndex, e.StopIndex - e.StartIndex);
				port.Connect(pty.PortName, 9600);

				pty.WritePeer(Ascii("$GPGGA,1*00\r\n"));
				// latest holds only the text of the last event, so the wait passes only if a
				// single event carried the whole sentence.
				Loopback.WaitUntil(() => latest == "$GPGGA,1*00\r\n", "the listener to pass the sentence on");

				port.AddMessageToTransmitQueue(new DeviceMessage("ACK\r\n"));
				Assert.Equal("ACK\r\n", Encoding.ASCII.GetString(pty.ReadPeer(5)));
			}
		}

		[Fact]
		public void SerialTerminalWritesLinesAndPassesTextOn()
		{
			using (PtyPair pty = new PtyPair())
			using (InterfaceSerialTerminal port = new InterfaceSerialTerminal())
			using (new PtyPair.Pump(PtyPair.Pump.Of(port)))
			{
				var text = new StringBuilder();
				string sent = null;
				port.TerminalDataReceived += (s, e) => { lock (text) text.Append(e.TerminalData); };
				port.TerminalDataSent += (s, e) => sent = e.TerminalData;
				port.Connect(pty.PortName, 115200);

				// the response timeout is off, and the written line is still reported as sent
				port.WriteLine("show version");
				// WriteLine ends the line with a lone LF: thirteen bytes are the twelve characters
				// of "show version" plus the LF.
				Assert.Equal("show version\n", Encoding.ASCII.GetString(pty.ReadPeer(13)));
				Assert.Equal("show version\n", sent);

				pty.WritePeer(Ascii("firmware 4.2\r\n> "));
				// The text may arrive over several events; the builder joins them under the same
				// lock the handler uses, and the wait passes once the prompt is included.
				Loopback.WaitUntil(() => { lock (text) return text.ToString() == "firmware 4.2\r\n> "; }, "the terminal text");
			}
		}
	}
}
