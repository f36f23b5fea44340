using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.Ports
{
	/// <summary>
	/// Peers on 127.0.0.1 for the port and device tests: a TCP listener or UDP socket on a port the
	/// system picks, and waits bounded to a few seconds.
	/// </summary>
	public static class Loopback
	{
		public const string Address = "127.0.0.1";

		public static TcpListener Listen()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			return listener;
		}

		public static int PortOf(TcpListener listener)
		{
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public static TcpClient Accept(TcpListener listener, int timeoutMs = 3000)
		{
			var task = listener.AcceptTcpClientAsync();
			Assert.True(task.Wait(timeoutMs), "no client connected");
			TcpClient client = task.Result;
			client.GetStream().ReadTimeout = timeoutMs;
			return client;
		}

		/// <summary>
		/// Reads exactly count bytes from the stream (its ReadTimeout bounds each read).
		/// </summary>
		public static byte[] Read(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0)
				{
					throw new EndOfStreamException("read " + read + " of " + count + " bytes");
				}
				read += n;
			}
			return buffer;
		}

		public static string ReadText(Stream stream, int count)
		{
			return Encoding.ASCII.GetString(Read(stream, count));
		}

		public static void Write(Stream stream, string text)
		{
			byte[] data = Encoding.ASCII.GetBytes(text);
			stream.Write(data, 0, data.Length);
			stream.Flush();
		}

		public static UdpClient Udp()
		{
			UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			udp.Client.ReceiveTimeout = 3000;
			return udp;
		}

		public static int PortOf(UdpClient udp)
		{
			return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
		}

		public static void WaitUntil(Func<bool> condition, string what, int timeoutMs = 3000)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.ElapsedMilliseconds > timeoutMs)
				{
					Assert.True(false, "timed out waiting for " + what);
				}
				Thread.Sleep(10);
			}
		}
	}
}
