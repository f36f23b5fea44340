using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Tests.Ports
{
	/// <summary>
	/// Two pseudo-terminals joined by socat, standing in for two serial ports on a null-modem
	/// cable: the code under test opens PortName with System.IO.Ports.SerialPort, the test reads and
	/// writes the other end through ReadPeer and WritePeer. socat is started here and ended by its process id.
	///
	/// Two gaps of Mono's SerialPort on Linux are filled for the test process only:
	/// - Mono 6.8 turns the failing modem-line ioctl of a pty (a pty has no DTR/RTS lines) into an
	///   IOException from Open, where newer Mono reports success for pseudo-ttys. The native
	///   set_signal call of Mono's serial helper is therefore routed to a libc function that
	///   succeeds without touching the lines.
	/// - Mono never raises SerialPort.DataReceived. Pump stands in for the event thread of the
	///   .NET Framework's serial stream: it raises the event when bytes are waiting.
	/// </summary>
	public sealed class PtyPair : IDisposable
	{
		private static readonly object shimLock = new object();
		private static bool shimInstalled;

		private readonly Process socat;
		private readonly string directory;

		public string PortName { get; private set; }
		private readonly FileStream peerReader;
		private readonly FileStream peerWriter;

		[DllImport("__Internal")]
		private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

		public PtyPair()
		{
			InstallSignalShim();
			directory = Path.Combine(Path.GetTempPath(), "pty" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			PortName = Path.Combine(directory, "port");
			string peerName = Path.Combine(directory, "peer");
			ProcessStartInfo info = new ProcessStartInfo("socat",
				"pty,raw,echo=0,link=" + PortName + " pty,raw,echo=0,link=" + peerName);
			info.UseShellExecute = false;
			socat = Process.Start(info);
			Stopwatch watch = Stopwatch.StartNew();
			while (!(File.Exists(PortName) && File.Exists(peerName)))
			{
				if (watch.ElapsedMilliseconds > 5000 || socat.HasExited)
				{
					throw new InvalidOperationException("socat did not create the pty pair");
				}
				Thread.Sleep(20);
			}
			// Separate streams for the two directions: a read-write FileStream on Mono writes its
			// read buffer back out on the next Write.
			peerReader = new FileStream(peerName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
			peerWriter = new FileStream(peerName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
		}

		public void WritePeer(byte[] data)
		{
			peerWriter.Write(data, 0, data.Length);
			peerWriter.Flush();
		}

		/// <summary>
		/// Reads exactly count bytes from the peer end, or throws after timeoutMs.
		/// </summary>
		public byte[] ReadPeer(int count, int timeoutMs = 3000)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				var task = peerReader.ReadAsync(buffer, read, count - read);
				if (!task.Wait(timeoutMs))
				{
					throw new TimeoutException("peer read " + read + " of " + count + " bytes");
				}
				read += task.Result;
			}
			return buffer;
		}

		public void Dispose()
		{
			try
			{
				peerReader.Dispose();
				peerWriter.Dispose();
			}
			catch (Exception)
			{
			}
			if (!socat.HasExited)
			{
				socat.Kill();
				socat.WaitForExit(2000);
			}
			socat.Dispose();
			try
			{
				Directory.Delete(directory, true);
			}
			catch (Exception)
			{
			}
		}

		private static void InstallSignalShim()
		{
			if (Type.GetType("Mono.Runtime") == null)
			{
				return;
			}
			lock (shimLock)
			{
				if (!shimInstalled)
				{
					mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libMonoPosixHelper.so", "getpid");
					shimInstalled = true;
				}
			}
		}

		/// <summary>
		/// Raises DataReceived on the given port whenever bytes are waiting, one call at a time, as
		/// the .NET Framework's serial event thread does. Does nothing outside Mono.
		/// </summary>
		public sealed class Pump : IDisposable
		{
			private static readonly MethodInfo onDataReceived = typeof(SerialPort).GetMethod("OnDataReceived",
				BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
			private static readonly ConstructorInfo argsConstructor = typeof(SerialDataReceivedEventArgs).GetConstructor(
				BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialData) }, null);

			private readonly Func<SerialPort> port;
			private readonly Thread thread;
			private volatile bool stop;

			/// <param name="port">Returns the SerialPort the code under test holds now.</param>
			public Pump(Func<SerialPort> port)
			{
				this.port = port;
				if (Type.GetType("Mono.Runtime") == null)
				{
					return;
				}
				thread = new Thread(run);
				thread.IsBackground = true;
				thread.Start();
			}

			/// <summary>
			/// The protected SerialPort of an InterfaceSerial (or its subclass).
			/// </summary>
			public static Func<SerialPort> Of(object interfaceSerial)
			{
				PropertyInfo property = typeof(global::CommonLibrary.IO.InterfaceSerial).GetProperty("SerialPort",
					BindingFlags.NonPublic | BindingFlags.Instance);
				return () => (SerialPort)property.GetValue(interfaceSerial, null);
			}

			private void run()
			{
				while (!stop)
				{
					try
					{
						SerialPort serialPort = port();
						if ((serialPort != null) && serialPort.IsOpen && (serialPort.BytesToRead > 0))
						{
							onDataReceived.Invoke(serialPort, new object[] { argsConstructor.Invoke(new object[] { SerialData.Chars }) });
						}
					}
					catch (Exception)
					{
						// the port was closed between the check and the call
					}
					Thread.Sleep(10);
				}
			}

			public void Dispose()
			{
				stop = true;
				if (thread != null)
				{
					thread.Join(1000);
				}
			}
		}
	}
}
