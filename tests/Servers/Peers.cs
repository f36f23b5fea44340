using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Tests.Ports;
using Xunit;

namespace Tests.Servers
{
	/// <summary>
	/// Free ports, scratch folders and peer programs on 127.0.0.1 for the server tests. A peer
	/// program is ended by its own process id when the test is done.
	/// </summary>
	public static class Peers
	{
		public static int FreeTcpPort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static int FreeUdpPort()
		{
			using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
			}
		}

		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "servers-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Connects to a server that may still be binding its port, from the loopback address from
		/// when it is given (127.0.0.2 is one that the servers take for another host).
		/// </summary>
		public static TcpClient Connect(int port, string from = null)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (true)
			{
				TcpClient client = from == null ? new TcpClient() : new TcpClient(new IPEndPoint(IPAddress.Parse(from), 0));
				try
				{
					client.Connect(Loopback.Address, port);
					return client;
				}
				catch (SocketException)
				{
					client.Close();
					if (watch.ElapsedMilliseconds > 5000)
					{
						throw;
					}
					Thread.Sleep(20);
				}
			}
		}

		public static bool Accepts(int port)
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect(Loopback.Address, port);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}
	}

	/// <summary>
	/// A program the test starts as a peer; Dispose ends it.
	/// </summary>
	public sealed class PeerProcess : IDisposable
	{
		private readonly Process process;

		public PeerProcess(string program, string arguments, string variable = null, string value = null)
		{
			ProcessStartInfo info = new ProcessStartInfo(program, arguments);
			info.UseShellExecute = false;
			if (variable != null)
			{
				info.EnvironmentVariables[variable] = value;
			}
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			process = Process.Start(info);
			process.OutputDataReceived += (sender, e) => { };
			process.ErrorDataReceived += (sender, e) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
		}

		public bool HasExited
		{
			get { return process.HasExited; }
		}

		public void Dispose()
		{
			if (!process.HasExited)
			{
				process.Kill();
				process.WaitForExit(5000);
			}
			process.Dispose();
		}
	}

	/// <summary>
	/// Debian's pyftpdlib serving Folder on 127.0.0.1 to one user with write rights.
	/// </summary>
	public sealed class FtpPeer : IDisposable
	{
		public const string User = "tester";
		public const string Password = "secret";

		/// <summary>
		/// pyftpdlib's server with one change: it tells a file's size in ASCII mode too, as many
		/// servers do, since Mono's FtpWebRequest asks for the size without switching to binary.
		/// </summary>
		private const string script =
			"import sys\n" +
			"from pyftpdlib.authorizers import DummyAuthorizer\n" +
			"from pyftpdlib.handlers import FTPHandler\n" +
			"from pyftpdlib.servers import FTPServer\n" +
			"class Handler(FTPHandler):\n" +
			"    def ftp_SIZE(self, path):\n" +
			"        kind, self._current_type = self._current_type, 'i'\n" +
			"        try:\n" +
			"            return FTPHandler.ftp_SIZE(self, path)\n" +
			"        finally:\n" +
			"            self._current_type = kind\n" +
			"address, port, folder, user, password = sys.argv[1:]\n" +
			"Handler.authorizer = DummyAuthorizer()\n" +
			"Handler.authorizer.add_user(user, password, folder, perm='elradfmw')\n" +
			"FTPServer((address, int(port)), Handler).serve_forever()\n";

		private readonly PeerProcess process;

		public FtpPeer()
		{
			Folder = Peers.NewFolder();
			Port = Peers.FreeTcpPort();
			process = new PeerProcess("/usr/bin/python3", "-c \"" + script + "\" " + Loopback.Address + " " + Port + " " +
				Folder + " " + User + " " + Password);
			Loopback.WaitUntil(() => process.HasExited || Peers.Accepts(Port), "the FTP server", 10000);
			Assert.False(process.HasExited, "pyftpdlib did not start (Debian package python3-pyftpdlib)");
		}

		public string Folder { get; private set; }

		public int Port { get; private set; }

		/// <summary>
		/// host:port as the FTP classes take it in place of an address.
		/// </summary>
		public string Host
		{
			get { return Loopback.Address + ":" + Port; }
		}

		public void Dispose()
		{
			process.Dispose();
			Directory.Delete(Folder, true);
		}
	}
}
