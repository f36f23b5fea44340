/*
 * Tests start a WebSocketListener on a free port and wait for its IsListening property change,
 * which shows that the port is bound. They then connect a ClientWebSocket through the handshake.
 * One test pushes text of several sizes with SendStreamData and reads it back whole. The other
 * sends a partial handshake, resets that connection, and checks that a later client still
 * completes its handshake.
 */
using System;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using CommonLibrary.Servers;
using Tests.Ports;
using Xunit;

namespace Tests.Servers
{
	/// <summary>
	/// WebSocketListener pushing text frames to a WebSocket client after the handshake.
	/// </summary>
	public class WebSocketListenerTests
	{
		static string Receive(ClientWebSocket client)
		{
			byte[] buffer = new byte[300000];
			int count = 0;
			WebSocketReceiveResult result;
			do
			{
				// Each receive writes after the bytes already held, because a message may arrive
				// in several parts; the loop ends at EndOfMessage.
				var receive = client.ReceiveAsync(new ArraySegment<byte>(buffer, count, buffer.Length - count), CancellationToken.None);
				Assert.True(receive.Wait(5000), "no frame received");
				result = receive.Result;
				Assert.Equal(WebSocketMessageType.Text, result.MessageType);
				count += result.Count;
				// This fails if a message fills the whole buffer, where a longer one would have
				// been cut off.
				Assert.True(count < buffer.Length, "message longer than expected");
			}
			while (!result.EndOfMessage);
			return Encoding.UTF8.GetString(buffer, 0, count);
		}

		/// <summary>
		/// Text in the lengths below is half 'é' (two UTF-8 bytes) and half 'x'. Length 5 gives 7
		/// bytes, within a frame's 125-byte one-byte length. Length 300 gives 450 bytes, which
		/// needs the 16-bit length. Length 70000 gives 105000 bytes, over 65535, which needs the
		/// 64-bit length.
		/// </summary>
		[Theory]
		[InlineData(5)]
		[InlineData(300)]
		[InlineData(70000)]
		public void ListenerPushesTextToAClientAfterTheHandshake(int length)
		{
			int port = Peers.FreeTcpPort();
			using (WebSocketListener listener = new WebSocketListener())
			using (ClientWebSocket client = new ClientWebSocket())
			{
				listener.Port = port;
				listener.Encoding = Encoding.UTF8;
				bool bound = false;
				// The |= keeps bound true once any IsListening change has been seen.
				listener.PropertyChanged += (sender, e) => bound |= e.PropertyName == "IsListening";
				listener.Start();
				Loopback.WaitUntil(() => bound, "the listener to bind its port");
				Assert.True(client.ConnectAsync(new Uri("ws://" + Loopback.Address + ":" + port + "/"), CancellationToken.None).Wait(5000),
					"no handshake");
				// The client must be in the listener's list before sending, or SendStreamData
				// would push to no one.
				Loopback.WaitUntil(() => listener.TcpListenerClients.Count == 1, "the client in the list");

				string text = new string('é', length / 2) + new string('x', length - length / 2);
				listener.SendStreamData(text);
				Assert.Equal(text, Receive(client));
				listener.Stop();
				Assert.False(listener.IsListening);
			}
		}

		[Fact]
		public void ListenerAcceptsAClientAfterAnotherDroppedDuringTheHandshake()
		{
			int port = Peers.FreeTcpPort();
			using (WebSocketListener listener = new WebSocketListener())
			using (ClientWebSocket client = new ClientWebSocket())
			{
				listener.Port = port;
				bool bound = false;
				listener.PropertyChanged += (sender, e) => bound |= e.PropertyName == "IsListening";
				listener.Start();
				Loopback.WaitUntil(() => bound, "the listener to bind its port");
				using (TcpClient dropped = Peers.Connect(port))
				{
					// This sends only a request line and a key, and the zero linger below resets
					// the socket. The listener therefore meets a connection lost partway through
					// its handshake.
					Loopback.Write(dropped.GetStream(), "GET / HTTP/1.1\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\n\r\n");
					// A zero linger time makes the close reset the connection.
					dropped.LingerState = new LingerOption(true, 0);
				}
				// The test passes if this second client still completes its handshake.
				Assert.True(client.ConnectAsync(new Uri("ws://" + Loopback.Address + ":" + port + "/"), CancellationToken.None).Wait(5000),
					"no handshake");
				listener.Stop();
			}
		}
	}
}
