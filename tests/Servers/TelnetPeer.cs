using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tests.Servers
{
	/// <summary>
	/// A small telnet server on 127.0.0.1 for one client at a time. It offers to echo and to
	/// suppress go-ahead and asks for the terminal type, keeps the client's answers, asks for the
	/// user name and password, and then runs each line through /bin/sh in its own folder and sends
	/// the output and a "$ " prompt.
	/// </summary>
	public sealed class TelnetPeer : IDisposable
	{
		public const byte Iac = 255;
		public const byte Will = 251;
		public const byte Wont = 252;
		public const byte Do = 253;
		public const byte Dont = 254;
		public const byte Echo = 1;
		public const byte SuppressGoAhead = 3;
		public const byte TerminalType = 24;

		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		private readonly Task serving;
		private readonly string user;
		private readonly string password;

		public TelnetPeer(string user, string password)
		{
			this.user = user;
			this.password = password;
			Folder = Peers.NewFolder();
			Answers = new ConcurrentQueue<string>();
			listener.Start();
			serving = Task.Run(() => serve());
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public string Folder { get; private set; }

		/// <summary>
		/// The client's option answers as "DO 3", "WONT 24" and so on.
		/// </summary>
		public ConcurrentQueue<string> Answers { get; private set; }

		public void Dispose()
		{
			listener.Stop();
			serving.Wait(5000);
			Directory.Delete(Folder, true);
		}

		private void serve()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (InvalidOperationException)
				{
					return;
				}
				using (client)
				{
					try
					{
						session(client.GetStream());
					}
					catch (IOException)
					{
					}
				}
			}
		}

		private void session(NetworkStream stream)
		{
			stream.ReadTimeout = 10000;
			send(stream, new[] { Iac, Will, Echo, Iac, Will, SuppressGoAhead, Iac, Do, TerminalType });
			while (true)
			{
				send(stream, "login: ");
				string name = readLine(stream);
				send(stream, "Password: ");
				string secret = readLine(stream);
				if (name == null || secret == null)
				{
					return;
				}
				if (name == user && secret == password)
				{
					break;
				}
				send(stream, "\r\nLogin incorrect\r\n");
			}
			send(stream, "\r\nWelcome\r\n$ ");
			for (string line = readLine(stream); line != null; line = readLine(stream))
			{
				send(stream, run(line).Replace("\n", "\r\n") + "$ ");
			}
		}

		private string run(string command)
		{
			ProcessStartInfo info = new ProcessStartInfo("/bin/sh");
			info.WorkingDirectory = Folder;
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			using (Process shell = Process.Start(info))
			{
				shell.StandardInput.WriteLine(command);
				shell.StandardInput.Close();
				string output = shell.StandardOutput.ReadToEnd();
				shell.WaitForExit();
				return output;
			}
		}

		/// <summary>
		/// Reads up to a line feed, taking the option answers out of the data; null when the
		/// client has gone.
		/// </summary>
		private string readLine(NetworkStream stream)
		{
			List<byte> line = new List<byte>();
			while (true)
			{
				int input = stream.ReadByte();
				if (input < 0)
				{
					return null;
				}
				if (input == Iac)
				{
					int verb = stream.ReadByte();
					int option = stream.ReadByte();
					string[] verbs = { "WILL", "WONT", "DO", "DONT" };
					Answers.Enqueue(verbs[verb - Will] + " " + option);
					continue;
				}
				if (input == '\n')
				{
					return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
				}
				line.Add((byte)input);
			}
		}

		private static void send(NetworkStream stream, string text)
		{
			send(stream, Encoding.ASCII.GetBytes(text));
		}

		private static void send(NetworkStream stream, byte[] data)
		{
			stream.Write(data, 0, data.Length);
		}
	}
}
