/*
 * Exercises each device type of the library end to end over real sockets or a pseudo-terminal
 * pair. A test configures a device, connects it to a peer it controls, moves bytes each way and
 * asserts on what arrives and on the device's state. The nested subclasses fill in only the
 * overrides their base types need, such as a startup query, message framing or an end point list
 * kept in memory. Received data crosses from the device's receive thread to the test thread
 * through a BlockingCollection or a locked StringBuilder, with timeouts so a silent device fails
 * the test instead of hanging it. Sockets bound to port 0 are read back through LocalEndPoint to
 * learn the port actually in use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Simulators;
using Tests.Ports;
using Xunit;

namespace Tests.Devices
{
	/// <summary>
	/// The devices, each through the smallest subclass a caller would write, against peers on
	/// 127.0.0.1 or a pty pair.
	/// </summary>
	[Collection(PortsCollection.Name)]
	public class DeviceTests
	{
		static byte[] Ascii(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		/// <summary>
		/// Decodes only the event's window of the buffer, StartIndex inclusive to StopIndex
		/// exclusive; with StartIndex 0 and StopIndex 9 it yields the nine characters "ALARM
		/// 3\r\n".
		/// </summary>
		static string Text(UnsolicitedDataReceivedEventArgs e)
		{
			return Encoding.ASCII.GetString(e.DataBuffer, e.StartIndex, e.StopIndex - e.StartIndex);
		}

		/// <summary>
		/// Reads the non-public instance property InterfacePort declared on InterfaceDevice by
		/// reflection, so a test can reach the port a device built for itself, as the serial test
		/// does to attach its pump.
		/// </summary>
		static IInterfacePort PortOf(InterfaceDevice device)
		{
			return (IInterfacePort)typeof(InterfaceDevice).GetProperty("InterfacePort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device, null);
		}

		#region Subclasses a caller would write

		/// <summary>
		/// A network device that answers "VER?" during startup and takes hex commands.
		/// </summary>
		class Projector : NetworkControlInterfaceDevice
		{
			/// <summary>
			/// The base startup runs first, then the version query is queued, and the query is the
			/// first thing the peer reads after connecting.
			/// </summary>
			protected override void StartupQuery()
			{
				base.StartupQuery();
				AddCommandToTransmitQueue(new DeviceCommand("VER?\r", true));
			}

			/// <summary>
			/// Only a reply that arrives before startup completes is taken as the version, and
			/// later replies fall through untouched; the tests see the state move from Connecting
			/// to Connected only after this reply.
			/// </summary>
			protected override void ProcessReceivedMessage(IDeviceCommand command)
			{
				if (!StartupComplete)
				{
					DeviceVersion = command.Response.Message;
					StartupComplete = true;
				}
			}
		}

		/// <summary>
		/// A telnet console: ready once the device sends its first text.
		/// </summary>
		class Console : TerminalInterfaceDevice
		{
			/// <summary>
			/// The device talks through a socket terminal built here; InterfacePort is set last, so
			/// it receives a terminal that is already fully configured.
			/// </summary>
			public Console(string ipAddress, int port)
			{
				InterfaceSocketTerminal terminal = new InterfaceSocketTerminal();
				terminal.NetworkProtocol = NetworkProtocolType.TCP;
				terminal.RemoteIpAddress = ipAddress;
				terminal.RemotePort = port;
				InterfacePort = terminal;
			}

			public override void WriteTerminalData(string terminalData)
			{
				// WriteLine ends the text with a newline, so "uptime" reaches the peer as the
				// seven bytes "uptime\n".
				TerminalInterface.WriteLine(terminalData);
			}

			public override void LoadOptionSettings()
			{
			}

			/// <summary>
			/// The first text from the peer marks startup complete, which is why the terminal test
			/// sees Connected right after the prompt arrives; the base handling runs before the
			/// event is raised.
			/// </summary>
			protected override void ProcessReceivedTerminalData(string terminalData)
			{
				base.ProcessReceivedTerminalData(terminalData);
				StartupComplete = true;
				OnTerminalDataReceived(terminalData);
			}
		}

		/// <summary>
		/// Simulates a device that answers "?name" with "!name".
		/// </summary>
		class EchoSimulator : SimulatorDevice
		{
			public EchoSimulator(InterfaceSocketListener port)
			{
				InterfacePort = port;
			}

			/// <summary>
			/// Marks '?' as the byte that starts a request.
			/// </summary>
			public override bool IsStartOfMessage(byte data)
			{
				return data == (byte)'?';
			}

			// Takes one request at a time, each up to the next "?".
			protected override int ProcessReceivedData(byte[] dataBuffer, int startIndex, int stopIndex)
			{
				// The search begins one past startIndex so the request's own '?' is skipped; for
				// "?pump1?pump2" with startIndex 0 and stopIndex 12 it looks at the 11 bytes from
				// index 1 and finds the next '?' at 6.
				int next = Array.IndexOf(dataBuffer, (byte)'?', startIndex + 1, stopIndex - startIndex - 1);
				// With no further '?', the request runs to stopIndex; in the example next is 6, so
				// length is 6 and the request is "?pump1".
				int length = ((next < 0) ? stopIndex : next) - startIndex;
				string request = Encoding.ASCII.GetString(dataBuffer, startIndex, length);
				// The reply swaps the leading '?' for '!', turning "?pump1" into "!pump1".
				AddMessageToTransmitQueue(new DeviceMessage("!" + request.Substring(1)));
				// Returns how many bytes this request used, 6 in the example, leaving "?pump2"
				// unconsumed; the test that sends both in one write expects both to be answered.
				return length;
			}
		}

		/// <summary>
		/// The server side of a control protocol: acknowledges every request.
		/// </summary>
		class Acknowledger : NetworkControlListenerInterfaceDevice
		{
			public Acknowledger()
			{
				Loopback = true;
			}

			public override void LoadOptionSettings()
			{
			}

			/// <summary>
			/// Every incoming chunk is answered with its own text behind "ACK ", so "GET 1" gets
			/// the nine bytes "ACK GET 1" back; the reply goes through the transmit queue and is
			/// reported by MessageSent.
			/// </summary>
			protected override void ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
			{
				string request = Encoding.ASCII.GetString(dataBuffer, startIndex, stopIndex - startIndex);
				AddMessageToTransmitQueue(new DeviceMessage("ACK " + request));
			}
		}

		/// <summary>
		/// Fans a stream out to a list of end points kept in memory.
		/// </summary>
		class Fanout : MulticastStreamDevice
		{
			public override void LoadMulticastList()
			{
			}

			public override void SaveMulticastList()
			{
			}

			public override IMulticastStreamDevice Clone()
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Finds devices by sending "WHO?" to a responder; a reply reads "name,mac,port".
		/// </summary>
		internal class WhoDiscovery : NetworkDeviceDiscovery
		{
			/// <summary>
			/// The send and IsEcho both use these same four bytes.
			/// </summary>
			static readonly byte[] query = Ascii("WHO?");
			/// <summary>
			/// Must be set before StartDiscovery, since SendDiscoveryCommand sends to this port on
			/// 127.0.0.1.
			/// </summary>
			public int ResponderPort;

			class Found : DiscoveryResponse
			{
				public Found(string name, string mac, string ip, int port)
				{
					DeviceName = name;
					MacAddress = mac;
					IpAddress = ip;
					ControlPort = port;
				}
			}

			protected override void InitializeDiscoveryPortList()
			{
				base.InitializeDiscoveryPortList();
				AddDiscoveryPort(0);
			}

			protected override void SendDiscoveryCommand(Socket discoverySocket)
			{
				// The query goes to the loopback responder only, not to a broadcast address.
				discoverySocket.SendTo(query, new IPEndPoint(IPAddress.Loopback, ResponderPort));
			}

			protected override void ProcessDiscoveryResponse(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, byte[] responseData, int responseLength)
			{
				// Name, MAC and control port come from the reply text, but the IP address comes
				// from the sender's end point; "pump-7,00:11:22:33:44:55,5025" splits into three
				// fields with port 5025. A reply with fewer than three fields, or a non-numeric
				// port, throws here.
				string[] fields = Encoding.ASCII.GetString(responseData, 0, responseLength).Split(',');
				AddDiscoveryResponseToList(new Found(fields[0], fields[1], remoteEndPoint.Address.ToString(), int.Parse(fields[2])));
			}

			protected override bool IsEcho(int port, byte[] dataBuffer, int dataLength)
			{
				// Recognises the socket hearing its own query: only a datagram of exactly four
				// bytes reading "WHO?" counts as an echo, so a reply of any other length is
				// processed.
				return (dataLength == query.Length) && (Encoding.ASCII.GetString(dataBuffer, 0, dataLength) == "WHO?");
			}
		}

		/// <summary>
		/// A routing scheme manager that owns one multicaster.
		/// </summary>
		class Router : RoutingSchemeManager
		{
			public Router(IMulticastStreamDevice multicaster)
			{
				// The multicaster is handed over at construction; the routing test leaves it
				// unconnected until the manager connects.
				Multicaster = multicaster;
			}

			public override void UpdateMulticastList()
			{
			}

			public override void LoadDeviceList()
			{
			}

			public override void SaveDeviceList()
			{
			}
		}

		#endregion

		#region End-to-end use

		[Fact]
		public void NetworkStreamDeviceSendsItsStream()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (NetworkStreamInterfaceDevice device = new NetworkStreamInterfaceDevice())
				{
					device.NetworkProtocol = NetworkProtocolType.TCP;
					// Connect comes before Accept, and the state is checked only once the peer
					// side has been accepted.
					device.Connect(Loopback.Address, Loopback.PortOf(listener));
					using (TcpClient peer = Loopback.Accept(listener))
					{
						Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);
						// Send reports the byte count written, all six here.
						Assert.Equal(6, device.Send(Ascii("$PING\n"), 6));
						Assert.Equal("$PING\n", Loopback.ReadText(peer.GetStream(), 6));
					}
					// The device reports NotConnected after Close while it is still inside its
					// using block, so Dispose is not what closes it here.
					device.Close("done");
					Assert.True(device.NotConnected);
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void StreamNetworkDeviceHearsWhatThePeerSendsUnasked()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (StreamNetworkInterfaceDevice device = new StreamNetworkInterfaceDevice())
				{
					var received = new BlockingCollection<string>();
					// The handler runs on the device's receive thread; the BlockingCollection
					// hands each chunk to the test thread.
					device.UnsolicitedDataReceived += (s, e) => received.Add(Text(e));
					device.NetworkProtocol = NetworkProtocolType.TCP;
					device.Connect(Loopback.Address, Loopback.PortOf(listener));
					using (TcpClient peer = Loopback.Accept(listener))
					{
						Loopback.Write(peer.GetStream(), "ALARM 3\r\n");
						string text;
						// TryTake waits up to 3000 ms, so a device that never raises the event
						// fails with the message instead of blocking.
						Assert.True(received.TryTake(out text, 3000), "the device heard nothing");
						Assert.Equal("ALARM 3\r\n", text);
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void StreamListenerDeviceHearsItsClientAndAnswers()
		{
			using (NetworkStreamListenerInterfaceDevice device = new NetworkStreamListenerInterfaceDevice())
			{
				var received = new BlockingCollection<string>();
				device.UnsolicitedDataReceived += (s, e) => received.Add(Text(e));
				device.LoopBack = true;
				device.NetworkProtocol = NetworkProtocolType.TCP;
				// Port 0 lets the operating system choose a free port; the port actually in use is
				// read back from LocalEndPoint.
				device.Connect(Loopback.Address, 0);
				int port = ((IPEndPoint)device.LocalEndPoint).Port;

				using (TcpClient client = new TcpClient(Loopback.Address, port))
				{
					// With this timeout, a later read fails after three seconds instead of hanging
					// if the device never answers.
					client.GetStream().ReadTimeout = 3000;
					Loopback.Write(client.GetStream(), "$GPRMC,1\r\n");
					string text;
					Assert.True(received.TryTake(out text, 3000), "the device heard nothing");
					Assert.Equal("$GPRMC,1\r\n", text);

					// The listener device sends back to the client that connected to it.
					Assert.Equal(3, device.Send(Ascii("ok\n"), 3));
					Assert.Equal("ok\n", Loopback.ReadText(client.GetStream(), 3));
				}
			}
		}

		[Fact]
		public void SerialStreamListenerDeviceHearsThePeerAndSends()
		{
			// The pump is created from the device's own port, reached by reflection; the using
			// blocks dispose the pump first, then the device, then the pty pair.
			using (PtyPair pty = new PtyPair())
			using (SerialStreamListenerInterfaceDevice device = new SerialStreamListenerInterfaceDevice())
			using (new PtyPair.Pump(PtyPair.Pump.Of(PortOf(device))))
			{
				var received = new StringBuilder();
				// The lock keeps the receive thread's appends from overlapping the wait's reads of
				// the builder.
				device.UnsolicitedDataReceived += (s, e) => { lock (received) received.Append(Text(e)); };
				device.Connect(pty.PortName, 4800);
				Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);

				pty.WritePeer(Ascii("$GPGLL,5\r\n"));
				// The sentence may arrive over several events, so the check looks at the end of
				// everything received so far.
				Loopback.WaitUntil(() => { lock (received) return received.ToString().EndsWith("$GPGLL,5\r\n"); }, "the sentence");

				Assert.Equal(4, device.Send(Ascii("PMTK"), 4));
				Assert.Equal("PMTK", Encoding.ASCII.GetString(pty.ReadPeer(4)));
			}
		}

		[Fact]
		public void ControlDeviceStartsUpThenSendsCommands()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (Projector device = new Projector())
				{
					var sent = new BlockingCollection<IDeviceMessage>();
					device.MessageSent += (s, e) => sent.Add(e.Message);
					device.RemoteIpAddress = Loopback.Address;
					device.RemotePort = Loopback.PortOf(listener);
					device.Connect();
					using (TcpClient peer = Loopback.Accept(listener))
					{
						NetworkStream stream = peer.GetStream();
						// The startup query is the first thing on the wire, and until it is
						// answered the device stays Connecting.
						Assert.Equal("VER?\r", Loopback.ReadText(stream, 5));
						Assert.Equal(ConnectionStateType.Connecting, device.ConnectionState);
						// The peer ends its reply with a NUL byte, and the recorded version is
						// "P-1.0" without it.
						Loopback.Write(stream, "P-1.0\0");
						Loopback.WaitUntil(() => device.ConnectionState == ConnectionStateType.Connected, "startup to complete");
						Assert.Equal("P-1.0", device.DeviceVersion);

						// The command is given as 14 hex digits and reaches the peer as the seven
						// bytes "PWR ON\r".
						Assert.True(device.SendCustomCommand("505752204F4E0D"));
						Assert.Equal("PWR ON\r", Loopback.ReadText(stream, 7));
						IDeviceMessage message;
						// The first message reported sent is the startup query, so the second
						// TryTake yields the custom command, whose Message keeps the hex text as
						// it was given.
						Assert.True(sent.TryTake(out message, 1000));
						Assert.True(sent.TryTake(out message, 1000));
						Assert.Equal("505752204F4E0D", message.Message);
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void TerminalDeviceTalksToItsConsole()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (Console device = new Console(Loopback.Address, Loopback.PortOf(listener)))
				{
					var received = new BlockingCollection<string>();
					device.TerminalDataReceived += (s, e) => received.Add(e.TerminalData);
					device.Connect();
					using (TcpClient server = Loopback.Accept(listener))
					{
						NetworkStream stream = server.GetStream();
						// The prompt has no line ending, yet it still arrives as terminal text and
						// completes startup.
						Loopback.Write(stream, "ready> ");
						string text;
						Assert.True(received.TryTake(out text, 3000), "no terminal text");
						Assert.Equal("ready> ", text);
						Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);

						device.WriteTerminalData("uptime");
						Assert.Equal("uptime\n", Loopback.ReadText(stream, 7));
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void TerminalDeviceTalksWithStatusPollingTurnedOff()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (Console device = new Console(Loopback.Address, Loopback.PortOf(listener)))
				{
					var received = new BlockingCollection<string>();
					device.TerminalDataReceived += (s, e) => received.Add(e.TerminalData);
					// An interval of 0 turns status polling off, and startup must still complete
					// on the first text.
					device.StatusTimerInterval = 0;
					device.Connect();
					using (TcpClient server = Loopback.Accept(listener))
					{
						Loopback.Write(server.GetStream(), "ready> ");
						string text;
						Assert.True(received.TryTake(out text, 3000), "no terminal text");
						Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void SimulatorDeviceAnswersItsMaster()
		{
			InterfaceSocketListener port = new InterfaceSocketListener();
			port.Loopback = true;
			port.NetworkProtocol = NetworkProtocolType.TCP;
			port.RemoteIpAddress = Loopback.Address;
			// With port 0, the listener's actual port is only known after Connect, from
			// LocalEndPoint.
			port.RemotePort = 0;
			using (EchoSimulator device = new EchoSimulator(port))
			{
				device.Connect();
				int listenPort = ((IPEndPoint)port.LocalEndPoint).Port;
				using (TcpClient master = new TcpClient(Loopback.Address, listenPort))
				{
					master.GetStream().ReadTimeout = 3000;
					Loopback.Write(master.GetStream(), "?pump1");
					Assert.Equal("!pump1", Loopback.ReadText(master.GetStream(), 6));

					// two requests that arrive in one read are each answered
					Loopback.Write(master.GetStream(), "?pump1?pump2");
					Assert.Equal("!pump1!pump2", Loopback.ReadText(master.GetStream(), 12));
				}
			}
		}

		[Fact]
		public void NetworkControlListenerDeviceAnswersItsClient()
		{
			using (Acknowledger device = new Acknowledger())
			{
				var sent = new BlockingCollection<IDeviceMessage>();
				device.MessageSent += (s, e) => sent.Add(e.Message);
				// Port 0 again lets the system choose, and the device reports Connected before any
				// client arrives.
				device.Connect(Loopback.Address, 0);
				Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);
				int port = ((IPEndPoint)device.LocalEndPoint).Port;

				using (TcpClient client = new TcpClient(Loopback.Address, port))
				{
					client.GetStream().ReadTimeout = 3000;
					Loopback.Write(client.GetStream(), "GET 1");
					Assert.Equal("ACK GET 1", Loopback.ReadText(client.GetStream(), 9));
					IDeviceMessage message;
					// MessageSent reports the acknowledgement with the same text that went over
					// the wire.
					Assert.True(sent.TryTake(out message, 1000));
					Assert.Equal("ACK GET 1", message.Message);
				}
			}
		}

		[Fact]
		public void MulticastDeviceFansItsStreamOutToTheEnabledEndPoints()
		{
			using (UdpClient broadcastPeer = Loopback.Udp())
			using (UdpClient group1 = Loopback.Udp())
			using (UdpClient group2 = Loopback.Udp())
			using (Fanout device = new Fanout())
			{
				device.NetworkProtocol = NetworkProtocolType.UDP;
				// Mono never completes an asynchronous connect of a datagram socket, so each socket
				// waits out its SocketTimeOut (3 s for the end point sockets) before it is used.
				device.SocketTimeOut = 200;
				device.RemoteIpAddress = Loopback.Address;
				device.RemotePort = Loopback.PortOf(broadcastPeer);
				device.Connect();
				// This end point is enabled and the next one is not; only enabled end points get
				// the stream.
				device.AddEndPoint(new MulticastEndPoint(true, "g1", Loopback.Address, Loopback.PortOf(group1)));
				device.AddEndPoint(new MulticastEndPoint(false, "g2", Loopback.Address, Loopback.PortOf(group2)));

				byte[] frame = { 0x80, 0x60, 0x00, 0x01, 0xAA };
				// Send returns the frame's full length of 5 bytes.
				Assert.Equal(frame.Length, device.Send(frame, frame.Length));
				IPEndPoint from = null;
				Assert.Equal(frame, group1.Receive(ref from));
				// While broadcast is off, neither the disabled end point nor the broadcast peer
				// gets anything.
				Assert.Equal(0, group2.Available);
				Assert.Equal(0, broadcastPeer.Available);

				// With broadcast on, the frame reaches the peer at the device's RemoteIpAddress
				// and RemotePort.
				device.BroadcastEnabled = true;
				device.Send(frame, frame.Length);
				Assert.Equal(frame, broadcastPeer.Receive(ref from));
			}
		}

		[Fact]
		public void MulticastDeviceLoadedWithNoGroupsSendsNothing()
		{
			using (UdpClient broadcastPeer = Loopback.Udp())
			using (UdpClient group1 = Loopback.Udp())
			using (Fanout device = new Fanout())
			{
				device.NetworkProtocol = NetworkProtocolType.UDP;
				device.SocketTimeOut = 200;
				device.RemoteIpAddress = Loopback.Address;
				device.RemotePort = Loopback.PortOf(broadcastPeer);
				device.Connect();
				device.AddEndPoint(new MulticastEndPoint(true, "g1", Loopback.Address, Loopback.PortOf(group1)));
				// Loading an empty Hashtable leaves the device with no end points, so the one just
				// added no longer receives.
				device.FromHashtable(new System.Collections.Hashtable());

				// With nothing to send to, Send reports 0 bytes.
				Assert.Equal(0, device.Send(new byte[] { 0x80, 0x60 }, 2));
				Assert.Equal(0, broadcastPeer.Available);
				Assert.Equal(0, group1.Available);
			}
		}

		[Fact]
		public void DiscoveryCollectsTheResponderAnswer()
		{
			// The wait time is a setting on the shared DataManager instance, so it is saved here
			// and restored in finally; 500 ms keeps the search short.
			int savedWait = DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime;
			DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime = 500;
			try
			{
				using (UdpClient responder = Loopback.Udp())
				{
					var answered = new System.Threading.ManualResetEvent(false);
					// The responder answers one query, and only if that query reads "WHO?"; 29 is
					// the byte length of the reply text.
					var responderTask = System.Threading.Tasks.Task.Run(() =>
					{
						IPEndPoint from = null;
						byte[] query = responder.Receive(ref from);
						if (Encoding.ASCII.GetString(query) == "WHO?")
						{
							responder.Send(Ascii("pump-7,00:11:22:33:44:55,5025"), 29, from);
						}
					});
					WhoDiscovery discovery = new WhoDiscovery();
					discovery.ResponderPort = Loopback.PortOf(responder);
					var done = new System.Threading.ManualResetEvent(false);
					discovery.DiscoveryCompleted += (s, e) => done.Set();

					discovery.StartDiscovery();
					// Completion is signalled from another thread, and waiting up to 5000 ms
					// covers the 500 ms response window.
					Assert.True(done.WaitOne(5000), "discovery did not complete");
					// Confirms that the query really reached the responder.
					Assert.True(responderTask.Wait(1000), "the responder was not asked");
					// The single response comes from the responder's reply, with the control port
					// parsed from its third field.
					IDiscoveryResponse found = Assert.Single(discovery.DiscoveryResponseList);
					Assert.Equal("pump-7", found.DeviceName);
					Assert.Equal("00:11:22:33:44:55", found.MacAddress);
					Assert.Equal(5025, found.ControlPort);
					// After completion the discovery is back to Stopped.
					Assert.Equal(NetworkDeviceDiscoveryStateType.Stopped, discovery.State);
					discovery.Dispose();
				}
			}
			finally
			{
				DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime = savedWait;
			}
		}

		[Fact]
		public void DiscoveryStartedAgainWhileSearchingRunsTheNewSearch()
		{
			int savedWait = DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime;
			DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime = 500;
			try
			{
				using (UdpClient responder = Loopback.Udp())
				{
					// This responder answers every datagram until the socket is disposed at the
					// end of the using block; the exception Receive throws then ends the task
					// quietly.
					System.Threading.Tasks.Task.Run(() =>
					{
						try
						{
							while (true)
							{
								IPEndPoint from = null;
								responder.Receive(ref from);
								responder.Send(Ascii("pump-7,00:11:22:33:44:55,5025"), 29, from);
							}
						}
						catch (SocketException)
						{
						}
						catch (ObjectDisposedException)
						{
						}
					});
					WhoDiscovery discovery = new WhoDiscovery();
					discovery.ResponderPort = Loopback.PortOf(responder);
					var done = new System.Threading.ManualResetEvent(false);
					// A search cut short completes with Cancelled set, so only a completion that
					// was not cancelled releases the wait.
					discovery.DiscoveryCompleted += (s, e) => { if (!e.Cancelled) done.Set(); };

					discovery.StartDiscovery();
					// The second start comes while the first search is still running.
					discovery.StartDiscovery();
					Assert.True(done.WaitOne(5000), "the new search did not complete");
					// Exactly one response is kept, so the interrupted search leaves none behind.
					IDiscoveryResponse found = Assert.Single(discovery.DiscoveryResponseList);
					Assert.Equal("pump-7", found.DeviceName);
					discovery.Dispose();
				}
			}
			finally
			{
				DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime = savedWait;
			}
		}

		[Fact]
		public void RoutingSchemeManagerOpensItsMulticasterWhenADeviceConnects()
		{
			TcpListener deviceListener = Loopback.Listen();
			try
			{
				using (UdpClient broadcastPeer = Loopback.Udp())
				using (UdpClient groupPeer = Loopback.Udp())
				{
					// The multicaster is configured but not connected, and the router owns it from
					// construction on.
					Fanout multicaster = new Fanout();
					multicaster.NetworkProtocol = NetworkProtocolType.UDP;
					multicaster.SocketTimeOut = 200;
					multicaster.RemoteIpAddress = Loopback.Address;
					multicaster.RemotePort = Loopback.PortOf(broadcastPeer);
					using (Router router = new Router(multicaster))
					{
						router.AddEndPoint(new MulticastEndPoint(true, "g1", Loopback.Address, Loopback.PortOf(groupPeer)));
						NetworkStreamInterfaceDevice device = new NetworkStreamInterfaceDevice();
						device.NetworkProtocol = NetworkProtocolType.TCP;
						device.RemoteIpAddress = Loopback.Address;
						device.RemotePort = Loopback.PortOf(deviceListener);
						// Adding the device connects nothing, so the multicaster is still
						// NotConnected.
						router.AddDevice(device);
						Assert.True(multicaster.NotConnected);

						// Connecting the router connects its device, and the multicaster opens
						// with it.
						router.Connect();
						using (TcpClient devicePeer = Loopback.Accept(deviceListener))
						{
							Assert.False(multicaster.NotConnected);
							Assert.True(router.Connected);
							Assert.Equal(DeviceManagerStateType.Connected, router.State);

							byte[] frame = { 1, 2, 3 };
							// Under the routing scheme the router starts with, the frame goes to
							// the enabled end point.
							router.Multicaster.Send(frame, 3);
							IPEndPoint from = null;
							Assert.Equal(frame, groupPeer.Receive(ref from));

							// After the switch to Broadcast, the next frame reaches the
							// multicaster's remote address.
							router.RoutingScheme = RoutingSchemeType.Broadcast;
							router.Multicaster.Send(frame, 3);
							Assert.Equal(frame, broadcastPeer.Receive(ref from));
						}

						// Close takes down the multicaster and the device along with the manager.
						router.Close();
						Assert.True(multicaster.NotConnected);
						Assert.True(device.NotConnected);
						Assert.Equal(DeviceManagerStateType.Not_Connected, router.State);
					}
				}
			}
			finally
			{
				deviceListener.Stop();
			}
		}

		#endregion

		#region Underlying rules

		[Fact]
		public void ControlDeviceReconnectsAfterThePeerCloses()
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				using (Projector device = new Projector())
				{
					device.RemoteIpAddress = Loopback.Address;
					device.RemotePort = Loopback.PortOf(listener);
					// Reconnecting is switched on with a delay of 1, so the device must dial again
					// on its own.
					device.ReconnectLostConnection = true;
					device.ReconnectLostConnectionDelay = 1;
					device.Connect();
					using (TcpClient first = Loopback.Accept(listener))
					{
						Assert.Equal("VER?\r", Loopback.ReadText(first.GetStream(), 5));
						Loopback.Write(first.GetStream(), "P-1.0\0");
						Loopback.WaitUntil(() => device.ConnectionState == ConnectionStateType.Connected, "the first startup");
					}

					// The first peer's using block has ended, which closes that connection; the
					// device dials again, and Accept waits up to 5000 ms for it.
					using (TcpClient second = Loopback.Accept(listener, 5000))
					{
						// The lost connection is counted once.
						Assert.Equal(1, device.Disconnects);
						// Startup runs again on the new connection, and its reply replaces the
						// stored version.
						Assert.Equal("VER?\r", Loopback.ReadText(second.GetStream(), 5));
						Loopback.Write(second.GetStream(), "P-1.1\0");
						Loopback.WaitUntil(() => device.ConnectionState == ConnectionStateType.Connected, "the startup after reconnecting");
						Assert.Equal("P-1.1", device.DeviceVersion);
						// Reconnecting is false once the new connection has completed startup.
						Assert.False(device.Reconnecting);
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		#endregion
	}
}
