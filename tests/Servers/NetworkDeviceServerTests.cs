/*
 * Tests a network device server over loopback TCP and UDP. Each test builds a server with Server,
 * attaches handlers to its events, starts it and connects real sockets through Peers.
 * Loopback.WaitUntil waits for the server's own threads to catch up before the test checks the
 * client list, the per-client DataStats or the bytes sent back. The last test saves a server as
 * XML and as JSON and reads it back, checking that the encoding survives.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonLibrary.IO;
using CommonLibrary.Servers;
using CommonLibrary.Utilities;
using Tests.Library;
using Tests.Ports;
using Xunit;

namespace Tests.Servers
{
	/// <summary>
	/// NetworkDeviceServer serving TCP and UDP clients on 127.0.0.1.
	/// </summary>
	public class NetworkDeviceServerTests
	{
		/// <summary>
		/// Returns a server that has not been started. ASCII encoding makes every test string one
		/// byte per character, and the byte counts given to ReadText rely on that.
		/// </summary>
		static NetworkDeviceServer Server(NetworkProtocolType protocol, int port)
		{
			NetworkDeviceServer server = new NetworkDeviceServer();
			server.IpAddress = Loopback.Address;
			server.Port = port;
			server.NetworkProtocol = protocol;
			server.Encoding = Encoding.ASCII;
			return server;
		}

		/// <summary>
		/// Loops because a TCP read may return fewer bytes than asked. A zero-byte read means the
		/// peer closed, so the test fails instead of spinning, and a read timeout set by the caller
		/// ends a stalled wait with an IOException.
		/// </summary>
		static string ReadText(NetworkStream stream, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				Assert.True(n > 0, "the server closed the connection");
				read += n;
			}
			return Encoding.ASCII.GetString(buffer);
		}

		[Fact]
		public void TcpServerReceivesFromAClientAndSendsToIt()
		{
			int port = Peers.FreeTcpPort();
			using (NetworkDeviceServer server = Server(NetworkProtocolType.TCP, port))
			{
				BlockingCollection<string> received = new BlockingCollection<string>();
				// The handler runs on a server thread, and the BlockingCollection hands each
				// message to the test thread, which waits up to 5 seconds for it.
				server.ClientDataReceived += (sender, e) => received.Add(Encoding.ASCII.GetString(e.Data));
				server.Start();
				Assert.True(server.IsRunning);
				using (TcpClient client = Peers.Connect(port))
				{
					NetworkStream stream = client.GetStream();
					stream.ReadTimeout = 5000;
					// Connect returns once the operating system completes the handshake, which can
					// be before the server has accepted the client and put it in its list.
					Loopback.WaitUntil(() => server.TcpListenerClients.Count == 1, "the client in the list");
					byte[] hello = Encoding.ASCII.GetBytes("hello server");
					stream.Write(hello, 0, hello.Length);
					string text;
					Assert.True(received.TryTake(out text, 5000), "no data received");
					Assert.Equal("hello server", text);

					server.SendStreamData("hello client");
					// 12 is the byte length of "hello client" in ASCII.
					Assert.Equal("hello client", ReadText(stream, 12));
				}
				server.Stop();
				Assert.False(server.IsRunning);
				Assert.False(server.IsListening);
			}
			// After Dispose the port must refuse connections, which shows the listener was
			// released.
			Assert.False(Peers.Accepts(port));
		}

		[Fact]
		public void ClientThatHungUpLeavesTheListWhenTheNextOneConnects()
		{
			int port = Peers.FreeTcpPort();
			using (NetworkDeviceServer server = Server(NetworkProtocolType.TCP, port))
			{
				int added = 0;
				// Counts every accepted client. When it reaches 3, the third connection has been
				// accepted, and the count of 2 then shows the hung-up first client was removed at
				// that accept.
				server.ClientAdded += (sender, e) => added++;
				server.Start();
				using (TcpClient first = Peers.Connect(port))
				using (TcpClient second = Peers.Connect(port))
				{
					Loopback.WaitUntil(() => server.TcpListenerClients.Count == 2, "two clients in the list");
					// Only the client side closes here, and nothing is read from this socket
					// afterwards, so the server has to notice the close without being told.
					first.Close();
					using (TcpClient third = Peers.Connect(port))
					{
						Loopback.WaitUntil(() => added == 3, "the third client");
						Assert.Equal(2, server.TcpListenerClients.Count);
						server.SendStreamData("news");
						second.GetStream().ReadTimeout = 5000;
						third.GetStream().ReadTimeout = 5000;
						Assert.Equal("news", ReadText(second.GetStream(), 4));
						Assert.Equal("news", ReadText(third.GetStream(), 4));
					}
				}
			}
		}

		[Fact]
		public void ClientThatClosesLeavesTheList()
		{
			int port = Peers.FreeTcpPort();
			using (NetworkDeviceServer server = Server(NetworkProtocolType.TCP, port))
			{
				server.Start();
				using (TcpClient client = Peers.Connect(port))
				{
					Loopback.WaitUntil(() => server.TcpListenerClients.Count == 1, "the client in the list");
					client.Close();
					Loopback.WaitUntil(() => server.TcpListenerClients.Count == 0, "the closed client out of the list");
				}
			}
		}

		[Fact]
		public void ClosingOneOfTwoConnectionsFromAHostKeepsTheOther()
		{
			int port = Peers.FreeTcpPort();
			using (NetworkDeviceServer server = Server(NetworkProtocolType.TCP, port))
			{
				BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
				server.ClientDataReceived += (sender, e) => received.Add(e.Data);
				server.Start();
				using (TcpClient first = Peers.Connect(port, "127.0.0.2"))
				using (TcpClient second = Peers.Connect(port, "127.0.0.2"))
				{
					Loopback.WaitUntil(() => server.TcpListenerClients.Count == 2, "two clients from one host");
					Loopback.Write(first.GetStream(), "abc");
					byte[] data;
					Assert.True(received.TryTake(out data, 5000), "no data received");
					// DataStats is expected in connection order: the 3 bytes of "abc" are counted
					// for the first client and none for the second.
					Assert.Equal(3, server.DataStats[0].TotalBytes);
					Assert.Equal(0, server.DataStats[1].TotalBytes);
					first.Close();
					Loopback.WaitUntil(() => server.TcpListenerClients.Count == 1, "the closed connection out of the list");
					server.SendStreamData("still here");
					second.GetStream().ReadTimeout = 5000;
					Assert.Equal("still here", ReadText(second.GetStream(), 10));
				}
			}
		}

		[Fact]
		public void StatisticsStayWithTheirClientsWhenClosedOnesAreDropped()
		{
			int port = Peers.FreeTcpPort();
			using (NetworkDeviceServer server = Server(NetworkProtocolType.TCP, port))
			{
				// A handler still at work keeps its client's read task from seeing the close, so the
				// server drops that client on the next accept or on a failed send.
				int busy = 0;
				int added = 0;
				ManualResetEventSlim release = new ManualResetEventSlim();
				// Each handler blocks for up to 5 seconds on release, holding that client's read
				// task, and busy counts how many handlers have been entered.
				server.ClientDataReceived += (sender, e) => { Interlocked.Increment(ref busy); release.Wait(5000); };
				server.ClientAdded += (sender, e) => Interlocked.Increment(ref added);
				server.Start();
				try
				{
					using (TcpClient kept = Peers.Connect(port))
					using (TcpClient droppedOnAccept = Peers.Connect(port))
					using (TcpClient droppedOnSend = Peers.Connect(port))
					{
						Loopback.WaitUntil(() => added == 3, "three clients");
						Loopback.Write(droppedOnAccept.GetStream(), "x");
						Loopback.WaitUntil(() => busy == 1, "the handler");
						droppedOnAccept.Close();
						using (TcpClient late = Peers.Connect(port))
						{
							Loopback.WaitUntil(() => added == 4, "the late client");
							// Keeps the statistics object of the newest client. After the two
							// closed clients are dropped, it must be the same instance at index 1,
							// behind the kept client.
							IDataTranscieverStatistics lateStats = server.DataStats[server.DataStats.Count - 1];
							Loopback.Write(droppedOnSend.GetStream(), "x");
							Loopback.WaitUntil(() => busy == 2, "the second handler");
							droppedOnSend.Close();
							// Sends again on every poll because a send to a socket the peer has
							// just closed can still succeed. Only a later send fails, and that
							// failure drops the client, leaving the kept and late clients.
							Loopback.WaitUntil(() =>
							{
								server.SendStreamData("news");
								return server.TcpListenerClients.Count == 2;
							}, "the failed send");
							Assert.Equal(2, server.DataStats.Count);
							Assert.Same(lateStats, server.DataStats[1]);
						}
					}
				}
				finally
				{
					// The released read tasks then remove their clients, and the server's stop
					// waits for its read tasks while holding the lock they need for that: give them
					// time to end before disposing.
					release.Set();
					Thread.Sleep(200);
				}
			}
		}

		[Fact]
		public void TcpServerSendsToTheClientOfAnEndPointOnly()
		{
			int port = Peers.FreeTcpPort();
			using (NetworkDeviceServer server = Server(NetworkProtocolType.TCP, port))
			{
				BlockingCollection<IPEndPoint> added = new BlockingCollection<IPEndPoint>();
				server.ClientAdded += (sender, e) => added.Add(e.RemoteIpEndPoint);
				server.Start();
				using (TcpClient first = Peers.Connect(port))
				{
					IPEndPoint endPoint;
					Assert.True(added.TryTake(out endPoint, 5000), "no client added");
					using (TcpClient second = Peers.Connect(port))
					{
						Loopback.WaitUntil(() => server.TcpListenerClients.Count == 2, "two clients in the list");
						// The first client gets "to first" alone and then the broadcast "all", so
						// it reads 11 bytes in that order while the second reads only 3.
						server.SendStreamData("to first", endPoint);
						server.SendStreamData("all");
						first.GetStream().ReadTimeout = 5000;
						second.GetStream().ReadTimeout = 5000;
						Assert.Equal("all", ReadText(second.GetStream(), 3));
						Assert.Equal("to firstall", ReadText(first.GetStream(), 11));
					}
				}
			}
		}

		[Fact]
		public void StartRefusesAProtocolOtherThanTcpOrUdp()
		{
			using (NetworkDeviceServer server = Server(NetworkProtocolType.unknown, Peers.FreeTcpPort()))
			{
				// An unknown protocol must throw at Start and leave the server not running.
				Assert.Throws<NotSupportedException>(() => server.Start());
				Assert.False(server.IsRunning);
			}
		}

		[Fact]
		public void UdpServerAnswersTheSenderOfADatagram()
		{
			int port = Peers.FreeUdpPort();
			using (NetworkDeviceServer server = Server(NetworkProtocolType.UDP, port))
			using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				client.Client.ReceiveTimeout = 5000;
				server.ClientDataReceived += (sender, e) =>
				{
					string request = Encoding.ASCII.GetString(e.Data);
					// Replies to the endpoint the datagram came from, from inside the receive
					// handler.
					server.SendStreamData("echo " + request, (IPEndPoint)e.Sender);
				};
				server.Start();
				Assert.True(server.IsListening);
				byte[] ping = Encoding.ASCII.GetBytes("ping");
				// The client is bound to an ephemeral loopback port so that the datagram carries a
				// return address the server can answer.
				client.Send(ping, ping.Length, new IPEndPoint(IPAddress.Loopback, port));
				IPEndPoint from = null;
				byte[] answer = client.Receive(ref from);
				Assert.Equal("echo ping", Encoding.ASCII.GetString(answer));
				// The reply's source port equals the server's port, so the answer came from the
				// listening socket.
				Assert.Equal(port, from.Port);
				// The server ends its send in a callback that fails on a closed socket, and that
				// failure would end the process: give the callback time to run before disposing.
				Thread.Sleep(500);
			}
		}

		[Fact]
		public void SavedEncodingReadsBackFromXmlAndJson()
		{
			// Port 502 is never bound because the server is not started; only the saved encoding
			// is compared after a JSON round trip and an XML round trip.
			using (NetworkDeviceServer server = Server(NetworkProtocolType.TCP, 502))
			using (NetworkDeviceServer fromJson = new NetworkDeviceServer())
			using (NetworkDeviceServer fromXml = XmlText.Read<NetworkDeviceServer>(XmlText.Write(server)))
			{
				fromJson.ParseJson(server.Stringify());
				Assert.Equal(Encoding.ASCII, fromJson.Encoding);
				Assert.Equal(Encoding.ASCII, fromXml.Encoding);
			}
		}
	}
}
