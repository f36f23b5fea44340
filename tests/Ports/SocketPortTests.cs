/*
 * Checks the socket port classes against peers on the loopback address: TCP listeners the port
 * connects to, UDP clients it sends to, and TCP clients that connect to a listening port. Each
 * test acts as the device, reading what the port writes and either answering or staying silent,
 * while the port's events go into BlockingCollections so the test thread can wait on them with a
 * timeout. The first tests cover plain delivery, reply matching and telnet handling; the
 * Underlying rules region pins down resend counts, duplicate discarding and a listener that loses
 * or swaps clients. Ports bound with port 0 are reached through the number read back from
 * LocalEndPoint.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using Xunit;

namespace Tests.Ports
{
	/// <summary>
	/// The socket ports against peers on 127.0.0.1.
	/// </summary>
	[Collection(PortsCollection.Name)]
	public class SocketPortTests
	{
		static byte[] Ascii(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		/// <summary>
		/// Cuts the received bytes out of the event's buffer; StopIndex is exclusive, so StartIndex
		/// 0 and StopIndex 2 give two characters.
		/// </summary>
		static string Text(UnsolicitedDataReceivedEventArgs e)
		{
			return Encoding.ASCII.GetString(e.DataBuffer, e.StartIndex, e.StopIndex - e.StartIndex);
		}

		[Theory]
		[InlineData(NetworkProtocolType.TCP)]
		[InlineData(NetworkProtocolType.UDP)]
		public void SocketClientDeliversItsBytesToThePeer(NetworkProtocolType protocol)
		{
			// 0x00 and 0xFF are included so that a port stopping at a NUL or changing high bytes
			// fails the comparison.
			byte[] data = { 0x01, 0x7F, 0x80, 0xFF, 0x00, 0x41 };
			using (InterfaceSocket port = new InterfaceSocket())
			{
				port.NetworkProtocol = protocol;
				// Mono never completes an asynchronous connect of a datagram socket, so the port
				// waits out SocketTimeOut before it sees the socket connected.
				port.SocketTimeOut = 200;
				if (protocol == NetworkProtocolType.TCP)
				{
					TcpListener listener = Loopback.Listen();
					try
					{
						// Connect is called before Accept: Accept blocks the test thread until a
						// client arrives, so in the other order nothing would ever connect.
						port.Connect(Loopback.Address, Loopback.PortOf(listener));
						using (TcpClient peer = Loopback.Accept(listener))
						{
							Assert.Equal(data.Length, port.Write(data, 0, data.Length));
							Assert.Equal(data, Loopback.Read(peer.GetStream(), data.Length));
						}
					}
					finally
					{
						// Stopping the listener in finally frees its port even when an assertion
						// fails.
						listener.Stop();
					}
				}
				else
				{
					using (UdpClient peer = Loopback.Udp())
					{
						port.Connect(Loopback.Address, Loopback.PortOf(peer));
						Assert.Equal(data.Length, port.Write(data, 0, data.Length));
						IPEndPoint from = null;
						// Receive returns one whole datagram, so all six bytes must have gone out
						// in a single send.
						Assert.Equal(data, peer.Receive(ref from));
					}
				}
				Assert.True(port.Connected);
				// Checked after the exchange for both protocols: one Write counts as exactly one
				// transmitted packet in DataStats.
				Assert.Equal(1, port.DataStats.TxData.TotalPackets);
			}
		}

		[Theory]
		[InlineData(NetworkProtocolType.TCP)]
		[InlineData(NetworkProtocolType.UDP)]
		public void ControlPortMatchesTheReplyToItsCommand(NetworkProtocolType protocol)
		{
			using (InterfaceSocketControl port = new InterfaceSocketControl())
			{
				var replies = new BlockingCollection<IDeviceCommand>();
				// The cast shows the message raised for a matched reply is the command that was
				// sent.
				port.DeviceMessageReceived += (s, e) => replies.Add((IDeviceCommand)e.Message);
				port.NetworkProtocol = protocol;
				port.SocketTimeOut = 200;
				DeviceCommand command = new DeviceCommand("PING\r", true);

				if (protocol == NetworkProtocolType.TCP)
				{
					TcpListener listener = Loopback.Listen();
					try
					{
						port.Connect(Loopback.Address, Loopback.PortOf(listener));
						using (TcpClient peer = Loopback.Accept(listener))
						{
							port.AddCommandToTransmitQueue(command);
							// The command is read before the peer answers, so the reply cannot
							// reach the port before the command is waiting for it.
							Assert.Equal("PING\r", Loopback.ReadText(peer.GetStream(), 5));
							Loopback.Write(peer.GetStream(), "PONG\0");
							IDeviceCommand reply;
							Assert.True(replies.TryTake(out reply, 3000), "no reply matched");
							Assert.Same(command, reply);
						}
					}
					finally
					{
						listener.Stop();
					}
				}
				else
				{
					using (UdpClient peer = Loopback.Udp())
					{
						port.Connect(Loopback.Address, Loopback.PortOf(peer));
						port.AddCommandToTransmitQueue(command);
						IPEndPoint from = null;
						Assert.Equal("PING\r", Encoding.ASCII.GetString(peer.Receive(ref from)));
						// The answer goes back to the endpoint the command came from, which is
						// where the port receives.
						peer.Send(Ascii("PONG\0"), 5, from);
						IDeviceCommand reply;
						Assert.True(replies.TryTake(out reply, 3000), "no reply matched");
						Assert.Same(command, reply);
					}
				}
				// After matching, the reply PONG\0 has become the Response.Message "PONG" and the
				// command no longer waits.
				Assert.Equal("PONG", command.Response.Message);
				Assert.False(command.WaitingForResponse);
				// The port raises DeviceMessageReceived before it takes the command off its queue.
				Assert.True(SpinWait.SpinUntil(() => port.TransmitQueueCount == 0, 1000));
			}
		}

		[Fact]
		public void LoopbackControlPortPassesEachDatagramOnWhole()
		{
			using (InterfaceSocketControl port = new InterfaceSocketControl())
			using (UdpClient peer = Loopback.Udp())
			{
				var received = new BlockingCollection<string>();
				port.UnsolicitedDataReceived += (s, e) => received.Add(Text(e));
				// The test sends to the port's LocalEndPoint, so with Loopback set the port binds
				// to the given address and the system picks the port for 0.
				port.Loopback = true;
				port.NetworkProtocol = NetworkProtocolType.UDP;
				port.Connect(Loopback.Address, 0);
				IPEndPoint to = new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)port.LocalEndPoint).Port);
				string text;

				peer.Send(Ascii("AB"), 2, to);
				Assert.True(received.TryTake(out text, 3000), "first datagram not passed on");
				Assert.Equal("AB", text);
				// The embedded NUL must neither split nor end the datagram: all three bytes arrive
				// in one event, whereas a NUL ended the control replies above.
				peer.Send(Ascii("C\0D"), 3, to);
				Assert.True(received.TryTake(out text, 3000), "second datagram not passed on");
				Assert.Equal("C\0D", text);
			}
		}

		[Fact]
		public void ListenerReceivesFromItsClientAndAnswersIt()
		{
			using (InterfaceSocketListener port = new InterfaceSocketListener())
			{
				var received = new BlockingCollection<string>();
				var timeouts = new BlockingCollection<InterfaceTimeoutEventArgs>();
				port.UnsolicitedDataReceived += (s, e) => received.Add(Text(e));
				port.ResponseTimeout += (s, e) => timeouts.Add(e);
				// 200 ms lets the 400 ms check below span two intervals.
				port.ResponseTimeoutTimerInterval = 200;
				port.Loopback = true;
				port.NetworkProtocol = NetworkProtocolType.TCP;
				port.Connect(Loopback.Address, 0);
				int listenPort = ((IPEndPoint)port.LocalEndPoint).Port;

				using (TcpClient client = new TcpClient(Loopback.Address, listenPort))
				{
					// Makes a blocking read on this stream fail after three seconds rather than
					// hang when the port sends nothing.
					client.GetStream().ReadTimeout = 3000;
					Loopback.Write(client.GetStream(), "hello");
					string text;
					Assert.True(received.TryTake(out text, 3000), "listener received nothing");
					Assert.Equal("hello", text);

					port.AddMessageToTransmitQueue(new DeviceMessage("welcome"));
					// Sending a message starts the response timeout, which the client's "ok" below
					// must stop.
					Assert.Equal("welcome", Loopback.ReadText(client.GetStream(), 7));

					// a reply in time stops the response timeout
					Loopback.Write(client.GetStream(), "ok");
					Assert.True(received.TryTake(out text, 3000), "reply not passed on");
					Assert.Equal("ok", text);
					InterfaceTimeoutEventArgs timeout;
					// No timeout within 400 ms, two intervals, shows the reply cleared it.
					Assert.False(timeouts.TryTake(out timeout, 400), "response timeout raised after a reply");

					// no reply raises it
					port.AddMessageToTransmitQueue(new DeviceMessage("again"));
					Assert.Equal("again", Loopback.ReadText(client.GetStream(), 5));
					Assert.True(timeouts.TryTake(out timeout, 3000), "no response timeout without a reply");
				}
			}
		}

		[Fact]
		public void TelnetTerminalAnswersNegotiationAndPassesTextOn()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (InterfaceSocketTerminal port = new InterfaceSocketTerminal())
				{
					var received = new BlockingCollection<string>();
					// Both handlers feed BlockingCollections, so the test can wait for events the
					// port may raise off the test thread.
					port.TerminalDataReceived += (s, e) => received.Add(e.TerminalData);
					var sent = new BlockingCollection<string>();
					port.TerminalDataSent += (s, e) => sent.Add(e.TerminalData);
					port.NetworkProtocol = NetworkProtocolType.TCP;
					port.Connect(Loopback.Address, Loopback.PortOf(listener));
					using (TcpClient server = Loopback.Accept(listener))
					{
						NetworkStream stream = server.GetStream();
						// IAC DO SUPPRESS-GO-AHEAD, IAC DO ECHO, then the prompt
						byte[] greeting = { 255, 253, 3, 255, 253, 1, (byte)'l', (byte)'o', (byte)'g', (byte)'i', (byte)'n', (byte)':', (byte)' ' };
						stream.Write(greeting, 0, greeting.Length);

						// DO SUPPRESS-GO-AHEAD is answered with WILL (251) and DO ECHO with WON'T
						// (252), six bytes in the order the requests came.
						Assert.Equal(new byte[] { 255, 251, 3, 255, 252, 1 }, Loopback.Read(stream, 6));
						string text;
						Assert.True(received.TryTake(out text, 3000), "terminal passed no text on");
						// The negotiation bytes are removed and only the prompt reaches
						// TerminalDataReceived.
						Assert.Equal("login: ", text);

						port.WriteLine("guest");
						// WriteLine sends "guest" with a lone LF, six bytes.
						Assert.Equal("guest\n", Loopback.ReadText(stream, 6));
						// the response timeout is off, and the written line is still reported as sent
						Assert.Contains("guest\n", sent);
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void LoopbackTelnetTerminalPassesTextAfterAZeroByteOn()
		{
			using (InterfaceSocketTerminal port = new InterfaceSocketTerminal())
			using (UdpClient peer = Loopback.Udp())
			{
				var received = new BlockingCollection<string>();
				port.TerminalDataReceived += (s, e) => received.Add(e.TerminalData);
				port.Loopback = true;
				port.NetworkProtocol = NetworkProtocolType.UDP;
				port.Connect(Loopback.Address, 0);
				IPEndPoint to = new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)port.LocalEndPoint).Port);

				// a telnet CR is followed by a NUL
				peer.Send(Ascii("ok\r\0go"), 6, to);
				string text;
				Assert.True(received.TryTake(out text, 3000), "terminal passed no text on");
				// The NUL after the CR is dropped and the CR kept, leaving five characters.
				Assert.Equal("ok\rgo", text);
			}
		}

		[Fact]
		public void TelnetTerminalResendsItsCommandNotItsNegotiationReply()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (InterfaceSocketTerminal port = new InterfaceSocketTerminal())
				{
					port.NetworkProtocol = NetworkProtocolType.TCP;
					port.Connect(Loopback.Address, Loopback.PortOf(listener));
					port.ResponseTimeoutTimerInterval = 300;
					// One retry at 300 ms: the command must be resent once after the negotiation
					// answer has gone out.
					port.ResponseTimeoutRetries = 1;
					using (TcpClient server = Loopback.Accept(listener))
					{
						NetworkStream stream = server.GetStream();
						port.WriteLine("show");
						Assert.Equal("show\n", Loopback.ReadText(stream, 5));

						// IAC DO SUPPRESS-GO-AHEAD is answered, then no reply comes
						stream.Write(new byte[] { 255, 253, 3 }, 0, 3);
						// The negotiation answer goes out between the command and its resend.
						Assert.Equal(new byte[] { 255, 251, 3 }, Loopback.Read(stream, 3));
						// The resend repeats the command text, not the bytes written last, which
						// were the negotiation answer.
						Assert.Equal("show\n", Loopback.ReadText(stream, 5));
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		#region Underlying rules

		[Fact]
		public void ControlPortResendsAnUnansweredCommandThenReportsTheTimeout()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (InterfaceSocketControl port = new InterfaceSocketControl())
				{
					var timeouts = new BlockingCollection<InterfaceTimeoutEventArgs>();
					port.ResponseTimeout += (s, e) => timeouts.Add(e);
					port.NetworkProtocol = NetworkProtocolType.TCP;
					port.Connect(Loopback.Address, Loopback.PortOf(listener));
					port.ResponseTimeoutTimerInterval = 200;
					// Two retries mean three sends in all before one ResponseTimeout; both are set
					// before the command is queued.
					port.ResponseTimeoutRetries = 2;
					using (TcpClient peer = Loopback.Accept(listener))
					{
						port.AddCommandToTransmitQueue(new DeviceCommand("STATUS\r", true));

						// the first send and two resends, then the port gives up
						Assert.Equal("STATUS\rSTATUS\rSTATUS\r", Loopback.ReadText(peer.GetStream(), 21));
						InterfaceTimeoutEventArgs timeout;
						Assert.True(timeouts.TryTake(out timeout, 3000), "no response timeout");
						Assert.IsType<TimeoutException>(timeout.Exception);
						// The command that timed out has left the queue.
						Assert.Equal(0, port.TransmitQueueCount);
						// 500 ms, more than two intervals, passes with no second report for the
						// same command.
						Assert.False(timeouts.TryTake(out timeout, 500), "more than one timeout reported");

						// the later command gets its own resends before it too is reported
						port.AddCommandToTransmitQueue(new DeviceCommand("B\r", true));
						// Three sends of B, six bytes, show the new command started with its retry
						// count fresh.
						Assert.Equal("B\rB\rB\r", Loopback.ReadText(peer.GetStream(), 6));
						Assert.True(timeouts.TryTake(out timeout, 3000), "no response timeout");
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void ControlPortDiscardsAQueuedDuplicateButNotTheCommandInFlight()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (InterfaceSocketControl port = new InterfaceSocketControl())
				{
					var replies = new BlockingCollection<IDeviceMessage>();
					port.DeviceMessageReceived += (s, e) => replies.Add(e.Message);
					port.NetworkProtocol = NetworkProtocolType.TCP;
					port.Connect(Loopback.Address, Loopback.PortOf(listener));
					using (TcpClient peer = Loopback.Accept(listener))
					{
						NetworkStream stream = peer.GetStream();
						port.AddCommandToTransmitQueue(new DeviceCommand("A\r", true) { IsUserCommand = false });
						port.AddCommandToTransmitQueue(new DeviceCommand("A\r", true) { IsUserCommand = false });
						port.AddCommandToTransmitQueue(new DeviceCommand("B\r", true) { IsUserCommand = false });
						port.AddCommandToTransmitQueue(new DeviceCommand("B\r", true) { IsUserCommand = false });
						// Four commands with two duplicate pairs leave three in the queue: the
						// first A is already out when the second is added, so both A's stay, while
						// the second B matches one still waiting and is dropped.
						Assert.Equal(3, port.TransmitQueueCount);

						IDeviceMessage reply;
						// The peer answers each command before reading the next: A arrives twice
						// and B once.
						foreach (string sent in new[] { "A\r", "A\r", "B\r" })
						{
							Assert.Equal(sent, Loopback.ReadText(stream, 2));
							// Each reply ends in a NUL, so the port sees a whole message, matches
							// it and moves on to the next command.
							Loopback.Write(stream, "ok\0");
							Assert.True(replies.TryTake(out reply, 3000), "no reply to " + sent);
						}
						Loopback.WaitUntil(() => port.TransmitQueueCount == 0, "an empty queue");
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void ListenerServesTheNextClientAfterTheFirstHangsUp()
		{
			using (InterfaceSocketListener port = new InterfaceSocketListener())
			{
				var received = new BlockingCollection<string>();
				port.UnsolicitedDataReceived += (s, e) => received.Add(Text(e));
				port.Loopback = true;
				port.NetworkProtocol = NetworkProtocolType.TCP;
				port.Connect(Loopback.Address, 0);
				int listenPort = ((IPEndPoint)port.LocalEndPoint).Port;
				string text;

				using (TcpClient first = new TcpClient(Loopback.Address, listenPort))
				{
					Loopback.Write(first.GetStream(), "one");
					Assert.True(received.TryTake(out text, 3000), "first client not heard");
					Assert.Equal("one", text);
				}
				// The pause lets the port deal with the first client's hang-up before the next
				// client connects.
				Thread.Sleep(200);

				using (TcpClient second = new TcpClient(Loopback.Address, listenPort))
				{
					second.GetStream().ReadTimeout = 3000;
					Loopback.Write(second.GetStream(), "two");
					Assert.True(received.TryTake(out text, 3000), "second client not heard");
					Assert.Equal("two", text);

					port.AddMessageToTransmitQueue(new DeviceMessage("bye"));
					// The message goes to the second client, the one connected now.
					Assert.Equal("bye", Loopback.ReadText(second.GetStream(), 3));
				}
				Thread.Sleep(200);

				// a client that resets its connection fails the pending receive with a socket error;
				// closing its socket directly sends only the RST, where disposing the TcpClient would
				// shut the connection down cleanly first
				using (TcpClient third = new TcpClient(Loopback.Address, listenPort))
				{
					third.LingerState = new LingerOption(true, 0);
					Loopback.Write(third.GetStream(), "three");
					Assert.True(received.TryTake(out text, 3000), "third client not heard");
					Thread.Sleep(200);
					third.Client.Close();
				}
				Thread.Sleep(200);

				using (TcpClient fourth = new TcpClient(Loopback.Address, listenPort))
				{
					Loopback.Write(fourth.GetStream(), "four");
					Assert.True(received.TryTake(out text, 3000), "client after a reset not heard");
					// A fourth client is still heard, so the reset did not stop the listener.
					Assert.Equal("four", text);
				}
			}
		}

		[Fact]
		public void ListenerServesASecondClientThatConnectsWhileTheFirstIsOpen()
		{
			using (InterfaceSocketListener port = new InterfaceSocketListener())
			{
				var received = new BlockingCollection<string>();
				port.UnsolicitedDataReceived += (s, e) => received.Add(Text(e));
				port.Loopback = true;
				port.NetworkProtocol = NetworkProtocolType.TCP;
				port.Connect(Loopback.Address, 0);
				int listenPort = ((IPEndPoint)port.LocalEndPoint).Port;
				string text;

				// the write fails with no client to take it
				Assert.ThrowsAny<Exception>(() => port.AddMessageToTransmitQueue(new DeviceMessage("early")));

				using (TcpClient first = new TcpClient(Loopback.Address, listenPort))
				{
					Loopback.Write(first.GetStream(), "one");
					Assert.True(received.TryTake(out text, 3000), "first client not heard");
					Assert.Equal("one", text);

					// the second client replaces the first, whose receive is still pending
					using (TcpClient second = new TcpClient(Loopback.Address, listenPort))
					{
						second.GetStream().ReadTimeout = 3000;
						Loopback.Write(second.GetStream(), "two");
						Assert.True(received.TryTake(out text, 3000), "second client not heard");
						// The second client is served while the first connection is still open.
						Assert.Equal("two", text);

						// the message that failed no longer blocks the queue
						port.AddMessageToTransmitQueue(new DeviceMessage("welcome"));
						// Reading seven bytes that spell welcome shows early was not delivered to
						// this client ahead of it.
						Assert.Equal("welcome", Loopback.ReadText(second.GetStream(), 7));
					}
				}
			}
		}

		#endregion
	}
}
