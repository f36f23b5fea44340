/*
 * Presents a socket connection as a text terminal. Strings are sent as ASCII bytes, and incoming
 * bytes are received asynchronously, stripped of telnet negotiation and raised as
 * TerminalDataReceived text. Every send goes through Write(byte[]), which stops the response
 * timer, sends, raises TerminalDataSent and, while the timeout is enabled, keeps a copy of the
 * data and restarts the timer. Receiving starts in OpenConnection and re-arms itself from each
 * completion under ReceiveLock; the receiving flag keeps a second receive from being begun.
 * Received data resets the retry count and timer, and on each elapse the last block is resent
 * until the count passes ResponseTimeoutRetries, when ResponseTimeout is raised.
 */
using CommonLibrary.BaseTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.IO
{
	[XmlRoot("InterfaceSocketTerminal")]
	public class InterfaceSocketTerminal : InterfaceSocket, IInterfaceTerminal, IXmlSerializable
	{
		#region private vairable declarations

		/// <summary>
		/// Prefix of every trace message; InitializeProperties also uses it as the element name
		/// that ends XML reading, and it holds the same text as the XmlRoot name.
		/// </summary>
		const string className = "InterfaceSocketTerminal";

		private const string DEFAULT_DESCRIPTION = "generic telnet connection";
		/// <summary>
		/// Milliseconds. Used by responseTimeoutTimerInitialize only while
		/// ResponseTimeoutTimerInterval is still 0; it sizes the timer but does not enable the
		/// timeout.
		/// </summary>
		public const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 5000;
		/// <summary>
		/// With 3, a block is sent once and resent on up to three elapses; the fourth elapse raises
		/// ResponseTimeout instead.
		/// </summary>
		public const int DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX = 3;

		//XML Element Strings
		private const string XML_ResponseTimeoutRetries = "Retries";
		/// <summary>
		/// These element names also serve as the keys in ToHashtable and FromHashtable.
		/// </summary>
		private const string XML_ResponseTimeoutTimerInterval = "Timeout";
		private List<TerminalCommandType> terminalCommandList;
		/// <summary>
		/// Non-null exactly while the timer is armed with its handler attached;
		/// responseTimeoutTimerStart returns early when it is set, so the handler is never attached
		/// twice.
		/// </summary>
		private System.Timers.ElapsedEventHandler eventHandlerResponseTimeoutTimerElapsed;
		private AsyncCallback asyncReceiveCallback;
		/// <summary>
		/// True while an asynchronous receive is pending; both begin methods return at once when it
		/// is set, and completions clear it before re-arming.
		/// </summary>
		private bool receiving = false;
		/// <summary>
		/// Copy of the last block written while the timeout is enabled; it is what a timeout
		/// resends. When null, the first elapse raises ResponseTimeout without resending.
		/// </summary>
		private byte[] lastTerminalData = null;
		private int responseTimeoutRetries;
		private SocketTerminalTypes terminalType;
		/// <summary>
		/// Shared by every receive: received bytes land from StopIndex onward, parseTelnet advances
		/// StartIndex up to StopIndex, and the buffer is cleared after each pass.
		/// </summary>
		private AsyncReceiveBuffer receiveBuffer;
		private System.Timers.Timer responseTimeoutTimer;
		/// <summary>
		/// Counts timer elapses and zero-length reads since data was last received;
		/// processReceiveBuffer sets it back to 0.
		/// </summary>
		protected int ResponseTimeoutCount;
		private double responseTimeoutTimerInterval;

		#endregion private variable declarations

		#region Events

		public event EventHandler<TerminalDataEventArgs> TerminalDataReceived;
		public event EventHandler<TerminalDataEventArgs> TerminalDataSent;
		public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;

		#endregion Events

		#region Properties

		/// <summary>
		/// True from InitializeProperties until a nonzero interval is set; while true, Write keeps
		/// no copy and the timer is not started.
		/// </summary>
		[XmlIgnore]
		protected bool ResponseTimeoutTimerDisabled { get; set; }

		[XmlElement(XML_ResponseTimeoutTimerInterval, IsNullable = false)]
		public double ResponseTimeoutTimerInterval
		{
			get
			{
				return responseTimeoutTimerInterval;
			}
			set
			{
				// Setting 0 disables the timeout; a nonzero value enables it and updates an
				// existing timer. It takes effect at the next Write, which starts the timer.
				if (responseTimeoutTimerInterval != value)
				{
					setResponseTimeoutTimerInterval(value);
					OnPropertyChanged("ResponseTimeoutTimerInterval");
				}
			}
		}

		[XmlElement(XML_ResponseTimeoutRetries, IsNullable = false)]
		public int ResponseTimeoutRetries
		{
			get
			{
				return responseTimeoutRetries;
			}
			set
			{
				if (responseTimeoutRetries != value)
				{
					responseTimeoutRetries = value;
					OnPropertyChanged("ResponseTimeoutRetries");
				}
			}
		}

		/// <summary>
		/// Not serialized; InitializeProperties sets Telnet, and processReceiveBuffer throws
		/// NotImplementedException for any other value.
		/// </summary>
		[XmlIgnore]
		public SocketTerminalTypes TerminalType
		{
			get
			{
				return terminalType;
			}
			set
			{
				if (terminalType != value)
				{
					terminalType = value;
					OnPropertyChanged("TerminalType");
				}
			}
		}

		#endregion Properties

		#region public methods

		/// <summary>
		/// default constructor
		/// </summary>
		public InterfaceSocketTerminal()
		{
			string TAG = "::InterfaceSocketTerminal()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);
		}

		/// <summary>
		/// convenience constructor
		/// </summary>
		/// <param name="interfaceSocket"></param>
		public InterfaceSocketTerminal(InterfaceSocket interfaceSocket) : base(interfaceSocket)
		{
			string TAG = "::InterfaceSocketTerminal()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);
		}

		/// <summary>
		/// Dispose() disposes the managed and unmanaged objects in this class.
		/// </summary>
		public override void Dispose()
		{
			string TAG = "::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// The timer is stopped, its handler detached and the timer released before the base
			// class disposes the connection.
			responseTimeoutTimerDispose();

			base.Dispose();
		}

		/// <summary>
		/// WriteLine() sends data followed by a line feed.
		/// </summary>
		/// <param name="data">string</param>
		public void WriteLine(string data)
		{
			string TAG = "::WriteLine";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// Appends a bare line feed, no carriage return.
			Write(data + "\n");
		}

		/// <summary>
		/// Write() converts the string to ASCII bytes and sends them out the terminal connection.
		/// </summary>
		/// <param name="data">ASCII string to be sent to the terminal interface	(in case of a telnet connection)</param>
		public void Write(string data)
		{
			string TAG = "::Write(String)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			AssertConnection();

			// sending a null buffer is invalid.
			if (data == null)
				throw new ArgumentNullException(className + TAG);

			//TELNET requires each byte with the value of 0xFF to be transmitted as 2 bytes 0xFF 0xFF
			Debugging.TRACE_EVENT(TraceEventType.Information, Globals.dataHandle, className + TAG + ">> " + data);

			// Encoding.ASCII turns every character above 0x7F into '?', so only 7-bit text goes
			// out unchanged.
			byte[] buf = Encoding.ASCII.GetBytes(data.Replace("\0xFF", "\0xFF\0xFF"));
			Write(buf, 0, buf.Length);
		}

		/// <summary>
		/// Returns the number of bytes sent, or 0 when the arguments are rejected or the socket
		/// fails. The range must fit the buffer: with a 10-byte buffer and offset 4, length 6
		/// passes and length 7 returns 0.
		/// </summary>
		public override int Write(byte[] buffer, int offset, int length)
		{
			string TAG = "::Write(byte[])";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			AssertConnection();

			//sending a null buffer is invalid.
			//sending a zero-length buffer is invalid.
			if ((buffer == null) == true ||
				(length <= 0) == true ||
				buffer.Length < offset + length)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG);
				return 0;
			}

			try
			{
				// The timer is stopped first and restarted only after a successful send, so a
				// failed send leaves it stopped.
				responseTimeoutTimerStop();
				// tell the socket to send the data to the physical port.
				int bytesSent = Socket.Send(buffer, offset, length, SocketFlags.None);
			// TxBytes holds this send's count only, while TxLostBytes accumulates any shortfall. A
			// short send then throws a plain Exception; the filter below does not catch it, so it
			// reaches the caller.
			TxBytes = bytesSent;
			TxLostBytes += length - TxBytes;

				if (bytesSent != length)
				{
					String message = className + TAG + ": bytesSent != length";
					throw (new Exception(message));
				}

				OnTerminalDataSent(buffer, offset, length);

				// While the timeout is disabled (interval 0, or before an interval is set),
				// nothing is kept for resend.
				if (!ResponseTimeoutTimerDisabled)
				{
					// copy the package to send.
					lastTerminalData = new byte[length];
					// The copy keeps the resend data independent of the caller's buffer after this
					// call returns.
					Array.Copy(buffer, offset, lastTerminalData, 0, length);

					responseTimeoutTimerStart();
				}
			}
			catch (Exception ex) when (ex is IOException || ex is SocketException)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG + ": write failed: " + ex.ToString());
				// A socket or IO failure is reported through the base class's OnUnknownTimeout,
				// and the call returns 0 with the timer stopped.
				OnUnknownTimeout(new InterfaceTimeoutEventArgs(ex));
				return 0;
			}

			String message2 = className + TAG + ": wrote " + length.ToString() + " bytes.";
			Debugging.TRACE_EVENT(TraceEventType.Information, Globals.dataHandle, message2);

			// Every successful write, including each single byte from WriteByte, yields the thread
			// for at least a millisecond.
			Thread.Sleep(1);
			return length;
		}

		/// <summary>
		/// WriteByte() sends a single byte out the port
		/// </summary>
		/// <param name="value"></param>
		public void WriteByte(byte value)
		{
			string TAG = "::WriteByte";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// Each byte is a separate Send. While the timeout is enabled it also replaces
			// lastTerminalData and restarts the timer.
			byte[] buffer = new byte[1];
			buffer[0] = value;
			Write(buffer, 0, 1);
		}

		public override void WriteXml(XmlWriter writer)
		{
			string TAG = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// The base class writes its elements first; the two timeout elements follow in the
			// order ParseXml accepts in any order.
			base.WriteXml(writer);

			WriteString(writer, XML_ResponseTimeoutRetries, ResponseTimeoutRetries.ToString());
			WriteString(writer, XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval.ToString());
		}

		#endregion public methods

		#region protected methods

		protected override void InitializeProperties()
		{
			string TAG = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			base.InitializeProperties();

			// Created once and reused by every connected-mode receive.
			asyncReceiveCallback = new AsyncCallback(this.onAsynDataReceive);
			receiveBuffer = new AsyncReceiveBuffer();
			responseTimeoutTimerInitialize();
			// Set after responseTimeoutTimerInitialize, so the timer exists but the timeout stays
			// off until ResponseTimeoutTimerInterval is given a nonzero value.
			ResponseTimeoutTimerDisabled = true;
			TerminalType = SocketTerminalTypes.Telnet;

			//create array/lists with initializations
			terminalCommandList = new List<TerminalCommandType>();

			// The XML reader stops at the end element carrying this class's name.
			ReadXmlEndElementName = className;
		}

		protected override void OpenConnection()
		{
			string TAG = "::OpenConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			//Use up the base class options - SocketSender, configure open network port
			base.OpenConnection();

			// Receiving can only begin once the base class has opened the socket.
			BeginReceive();
		}

		protected override void CloseConnection(string reason)
		{
			string TAG = "::CloseConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// Clearing receiving lets BeginReceive start a fresh receive after reopening; a late
			// completion for the old receive finds Connected false and is ended without re-arming.
			responseTimeoutTimerStop();
			receiving = false;
			base.CloseConnection(reason);
		}

		protected void ClearReceiveBuffer()
		{
			string TAG = "::ClearReceiveBuffer";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			if (receiveBuffer != null)
			{
				receiveBuffer.Clear();
			}
		}

		protected virtual void OnTerminalDataReceived(TerminalDataEventArgs e)
		{
			string TAG = "::OnTerminalDataReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// Copying the delegate to a local means an unsubscribe between the null check and the
			// call cannot leave a null to invoke.
			EventHandler<TerminalDataEventArgs> handler = this.TerminalDataReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnTerminalDataSent(byte[] buffer, int offset, int length)
		{
			string TAG = "::OnTerminalDataSent";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			EventHandler<TerminalDataEventArgs> handler = this.TerminalDataSent;
			if (handler != null)
			{
				// The bytes are converted to text only when someone is subscribed.
				String data = System.Text.Encoding.ASCII.GetString(buffer, offset, length);
				String message = className + TAG + ": " + data;

				Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, message);

				handler(this, new TerminalDataEventArgs(data));
			}
		}

		protected virtual void OnResponseTimeout(InterfaceTimeoutEventArgs e)
		{
			string TAG = "::OnResponseTimeout";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			EventHandler<InterfaceTimeoutEventArgs> handler = this.ResponseTimeout;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread, because the timer has no synchronizing object. With 3
		/// retries, elapses 1 to 3 resend lastTerminalData and elapse 4 raises ResponseTimeout
		/// without restarting the timer.
		/// </summary>
		protected virtual void HandleResponseTimeoutTimerElapsed(System.Timers.ElapsedEventArgs e)
		{
			string TAG = "::HandleResponseTimeoutTimerElapsed";

			Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG);

			try
			{
				// Stopping detaches the handler, so the resend below can start the timer again.
				responseTimeoutTimerStop();
				ResponseTimeoutCount++;

				Debugging.TRACE_EVENT(TraceEventType.Critical, Globals.dataHandle, className + TAG +
					":ResponseTimeoutCount=" + ResponseTimeoutCount.ToString() +
					", ResponseTimeoutRetries=" + ResponseTimeoutRetries.ToString());

				// Nothing has been kept for resend when lastTerminalData is null, so the timeout
				// is reported at once.
				if ((ResponseTimeoutCount > ResponseTimeoutRetries) || (lastTerminalData == null))
				{
					string message = " failed to respond to last command, " +
						ResponseTimeoutCount.ToString() + " times.";

					OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException(message)));
				}
				else
				{
					// The resend goes through Write, which restarts the timer but leaves the count
					// alone; only received data resets it.
					Write(lastTerminalData, 0, lastTerminalData.Length);
				}
			}
			catch (Exception ex)
			{
				// Any failure here, including the short-send Exception from Write, is reported as
				// a response timeout.
				Debugging.TRACE_EVENT(TraceEventType.Error, Globals.errorHandle, className + TAG + ": " + ex.ToString());
				OnResponseTimeout(new InterfaceTimeoutEventArgs(ex));
			}
		}

		protected void BeginReceive()
		{
			string TAG = "::BeginReceive";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// Loopback sockets are read with BeginReceiveFrom; all others with BeginReceive.
			if (Loopback)
			{
				beginReceiveFrom();
			}
			else
			{
				asynBeginReceive();
			}
		}

		protected override void ParseXml(XmlReader reader)
		{
			string TAG = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			String text = String.Empty;
			switch (reader.Name)
			{
				case XML_ResponseTimeoutRetries:
					text = GetXmlText(reader);
					ResponseTimeoutRetries = Int32.Parse(text);
					Debugging.TRACE_EVENT(TraceEventType.Information, Globals.infoHandle, className + TAG + ": " + reader.Name + ": " + text);
					break;
				case XML_ResponseTimeoutTimerInterval:
					text = GetXmlText(reader);
					ResponseTimeoutTimerInterval = Int32.Parse(text);
					Debugging.TRACE_EVENT(TraceEventType.Information, Globals.infoHandle, className + TAG + ": " + reader.Name + ": " + text);
					break;
				default:
					base.ParseXml(reader);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			string TAG = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			base.ToHashtable(hashtable);

			// Hashtable.Add throws when a key is already present, so each key can be added only
			// once across this class and its base.
			hashtable.Add(XML_ResponseTimeoutRetries, ResponseTimeoutRetries);
			hashtable.Add(XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			string TAG = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			switch ((string)entry.Key)
			{
				case XML_ResponseTimeoutRetries:
					// The hashtable value may be a boxed int or double, so it is converted
					// rather than unboxed.
					ResponseTimeoutRetries = (int)Convert.ToDouble(entry.Value);
					break;
				case XML_ResponseTimeoutTimerInterval:
					// ToHashtable stores the interval as a double, which this unboxing cast
					// expects.
					ResponseTimeoutTimerInterval = (int)((double)entry.Value);
					break;
				default:
					base.FromHashtable(entry);
					break;
			}
		}

		#endregion protected methods

		#region private methods

		/// <summary>
		/// Asks for the free tail of receiveBuffer, from StopIndex to BufferSize. For example, with
		/// BufferSize 1024 and StopIndex 0 it asks for up to 1024 bytes. A failure clears receiving
		/// but does not retry.
		/// </summary>
		private void asynBeginReceive()
		{
			string TAG = "::asynBeginReceive()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			try
			{
				if (receiving == true)
				{
					return;
				}

				AssertConnection();

				// Set before BeginReceive, because the completion may run at once on another
				// thread and clear the flag; setting it afterwards would overwrite that.
				receiving = true;

				// Recorded so that the completion ends the receive on the same socket it was begun
				// on.
				receiveBuffer.WorkSocket = Socket;
				Socket.BeginReceive(
					receiveBuffer.Buffer,
					receiveBuffer.StopIndex,
					receiveBuffer.BufferSize - receiveBuffer.StopIndex,
					SocketFlags.None,
					asyncReceiveCallback,
					receiveBuffer);
			}
			catch (SocketException ex)
			{
				receiving = false;
				Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG + ": SocketException caught - " + ex.ToString());
			}
			catch (Exception ex)
			{
				receiving = false;
				Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG + ": Exception caught - " + ex.ToString());
			}
		}

		/// <summary>
		/// The first five checks return without ending the operation and leave receiving set, so no
		/// further receive starts from here. The two disconnection checks end the operation and
		/// clear receiving without re-arming.
		/// </summary>
		private void onAsynDataReceive(IAsyncResult ar)
		{
			string TAG = "::onAsynDataReceive";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			lock (ReceiveLock)
			{
				if (ar == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle,
						this.ToString() + ": InterfaceSocketTerminal" + TAG + ": IAsyncResult ar is null");
					return;
				}
				if (ar.AsyncState is AsyncReceiveBuffer == false)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle,
						this.ToString() + ": InterfaceSocketTerminal" + TAG + ": (ar.AsyncState is AsyncReceiveBuffer) == false");
					return;
				}
				if (ar.AsyncState != receiveBuffer)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle,
						this.ToString() + ": InterfaceSocketTerminal" + TAG + ": AsyncReceiveBuffer object is invalid.");
					return;
				}
				if (receiveBuffer.Buffer.Length == 0)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle,
						this.ToString() + ": InterfaceSocketTerminal" + TAG + ": AsyncReceiveBuffer.Buffer.Length <= 0.");
					return;
				}
				if (receiveBuffer.WorkSocket == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle,
						this.ToString() + ": InterfaceSocketTerminal" + TAG + ": asyncReceiveBuffer.WorkSocket is null");
					return;
				}
				if (receiveBuffer.WorkSocket.Connected == false)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle,
						this.ToString() + ": InterfaceSocketTerminal" + TAG + ": asyncReceiveBuffer.WorkSocket.Connected is false");
					// endReceive completes the operation and clears receiving; nothing is
					// re-armed.
					endReceive(ar);
					return;
				}
				if (Connected == false)
				{
					string message = this.ToString() + ": InterfaceSocketTerminal" + TAG + ": received message when not connected.";
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, message);
					endReceive(ar);
					return;
				}

				try
				{
					// RxBytes holds the byte count of the latest read only.
					RxBytes = receiveBuffer.WorkSocket.EndReceive(ar);

					if (RxBytes > 0)
					{
						receiveBuffer.StopIndex += RxBytes;
						processReceiveBuffer();
					}
					else
					{
						// On a stream socket a zero-length read means the peer closed. It is
						// counted like a timeout; once the count passes ResponseTimeoutRetries,
						// ResponseTimeout is raised and receiving is not re-armed.
						Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG + ": read <= 0");
						ResponseTimeoutCount++;
						if (ResponseTimeoutCount > ResponseTimeoutRetries)
						{
							OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException("Failed to respond " + ResponseTimeoutRetries.ToString() + " times.")));
							return;
						}
					}
				}
				catch (SocketException ex1)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": Exception caught - " + ex1.Message);

					OnResponseTimeout(new InterfaceTimeoutEventArgs(ex1));
					return;
				}
				catch (Exception ex)
				{
					// Any other failure, including the NotImplementedException from
					// processReceiveBuffer or an exception from an event handler, is logged, and
					// receiving continues below.
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": Exception caught - " + ex.Message);
				}

				try
				{
					// Cleared first, because the begin methods return at once while it is set.
					receiving = false;
					BeginReceive();
				}
				catch (SocketException ex1)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": Exception caught - " + ex1.Message);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(ex1));
					return;
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": Exception caught - " + ex.Message);
				}
			}
		}

		/// <summary>
		/// The loopback path requires a bound socket. Its state object is RemoteEndPoint, not
		/// receiveBuffer, so onDataReceiveFrom reads receiveBuffer directly.
		/// </summary>
		private void beginReceiveFrom()
		{
			string TAG = "::beginReceiveFrom()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			try
			{
				if (receiving == true)
				{
					return;
				}

				// Set before the checks below; each failed check clears it again.
				receiving = true;

				receiveBuffer.WorkSocket = Socket;

				if (Socket == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": DeviceSocket == null");
					receiving = false;
					return;
				}
				if (Socket.IsBound == false)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": DeviceSocket.Connected == false");
					receiving = false;
					return;
				}

				// A local is needed because the endpoint is passed by ref.
				EndPoint endPoint = RemoteEndPoint;
				Socket.BeginReceiveFrom(receiveBuffer.Buffer,
						receiveBuffer.StopIndex,
						receiveBuffer.BufferSize - receiveBuffer.StopIndex,
						SocketFlags.None,
						ref endPoint,
						new AsyncCallback(this.onDataReceiveFrom),
						RemoteEndPoint);
			}
			catch (Exception ex)
			{
				receiving = false;
				Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": Exception caught - " + ex.Message);
			}
		}

		/// <summary>
		/// Unlike the connected path, this re-arms after every completion, even a failed read,
		/// unless ar is null or the interface is disconnected.
		/// </summary>
		private void onDataReceiveFrom(IAsyncResult ar)
		{
			string TAG = "::onDataReceiveFrom";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			lock (ReceiveLock)
			{
				if (ar == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": IAsyncResult ar is null");
					return;
				}
				if (Connected == false)
				{
					string message = this.ToString() + ": InterfaceSocketTerminal" + TAG + ": Received message when not connected.";
					Debugging.TRACE_EVENT(TraceEventType.Information, Globals.dataHandle, message);
					endReceive(ar);
					return;
				}

				try
				{
					// The received length is taken from EndReceiveFrom, which also completes the
					// loopback receive.
					EndPoint senderEndPoint = RemoteEndPoint;
					// The sender endpoint it fills in is not used afterwards.
					int charactersReceived = receiveBuffer.WorkSocket.EndReceiveFrom(ar, ref senderEndPoint);
					receiveBuffer.StopIndex += charactersReceived;
					processReceiveBuffer();
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": Exception caught - " + ex.Message);
				}

				receiving = false;
				BeginReceive();
			}
		}

		/// <summary>
		/// Consumes the result of a pending receive that will not be processed, and clears
		/// receiving. Exceptions from the End call are logged only.
		/// </summary>
		private void endReceive(IAsyncResult ar)
		{
			string TAG = "::endReceive";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			receiving = false;

			if (receiveBuffer == null)
			{
				return;
			}

			if (receiveBuffer.WorkSocket == null)
			{
				return;
			}

			try
			{
				// The End call has to match the way the receive was begun: EndReceiveFrom for
				// loopback, EndReceive otherwise.
				if (Loopback)
				{
					EndPoint EndPoint = RemoteEndPoint;
					receiveBuffer.WorkSocket.EndReceiveFrom(ar, ref EndPoint);
				}
				else if (receiveBuffer.WorkSocket.Connected)
				{
					receiveBuffer.WorkSocket.EndReceive(ar);
				}
				else
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG + "!!!");
				}
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": Exception caught - " + ex.Message);
			}

		}

		/// <summary>
		/// processReceiveBuffer() resets the response timeout and, for telnet terminals, strips the TELNET
		/// negotiation bytes from the received data, fires TerminalDataReceived with the remaining text
		/// and clears the buffer.
		/// </summary>
		private void processReceiveBuffer()
		{
			string TAG = "::processReceiveBuffer";
			// An empty range returns before the count or timer is touched, so it does not count as
			// a response.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// check if there is anything in the buffer
			if (receiveBuffer.StartIndex == receiveBuffer.StopIndex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, this.ToString() + ": InterfaceSocketTerminal" + TAG + ": StartIndex == StopIndex");
				return;
			}

			// reset response timeout
			ResponseTimeoutCount = 0;
			// Any received chunk counts as a response. While the timeout is enabled, the reset
			// restarts the full interval, which then counts from this chunk rather than from the
			// send.
			responseTimeoutTimerReset();

			switch (TerminalType)
			{
				case SocketTerminalTypes.Telnet:
					// Telnet interfaces need to parse out telnet codes.  Use Telnet parser.
					String telnetMessage = parseTelnet();

					// parseTelnet consumes every byte up to StopIndex and may write negotiation
					// replies. Empty text, for example a chunk of pure negotiation, raises no
					// event, and the buffer is cleared either way.
					if (!String.IsNullOrEmpty(telnetMessage))
					{
						OnTerminalDataReceived(new TerminalDataEventArgs(telnetMessage));
					}

					// remove the processed data.
					receiveBuffer.Clear();

					Debugging.TRACE_EVENT(TraceEventType.Information, Globals.dataHandle,
						this.ToString() + ": InterfaceSocketTerminal" + TAG + ": complete");
					break;

				// These throws are caught and logged by the receive completions, which then carry
				// on receiving.
				case SocketTerminalTypes.SSH:
					throw new NotImplementedException("SSH terminal type not implemented");

				case SocketTerminalTypes.Other:
					throw new NotImplementedException("Other terminal type not implemented");

				default:
					throw new NotImplementedException("default terminal type not implemented");
			}
		}

		/// <summary>
		/// Builds text from StartIndex to StopIndex. NUL bytes are skipped, IAC IAC gives one 0xFF
		/// character, and IAC with WILL, WONT, DO or DONT and an option byte is answered and left
		/// out of the text. IAC with any other command byte drops both bytes. Every other byte is
		/// appended as the character with the same code.
		/// </summary>
		private String parseTelnet()
		{
			string TAG = "::parseTelnet";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			StringBuilder builder = new StringBuilder();

			while (receiveBuffer != null && receiveBuffer.StartIndex < receiveBuffer.StopIndex)
			{
				// get data byte
				int value = receiveBuffer.Buffer[receiveBuffer.StartIndex++];

				switch (value)
				{
					case Verbs.NULL:
                        //skip
                        continue;
					case Verbs.IAC:
						// An IAC that ends the chunk is dropped; the next chunk's first byte is
						// then read as ordinary data.
						if (receiveBuffer.StartIndex >= receiveBuffer.StopIndex)
						{
							Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG + ": Verbs.IAC: receiveBuffer.StartIndex >= receiveBuffer.StopIndex");
							continue;
						}

						//get option value
						int option = receiveBuffer.Buffer[receiveBuffer.StartIndex++];

						if (option == -1)
                        { 
                            continue;
                        }

                        // IAC IAC == 0xFF
                        if (option == Verbs.IAC)
                        {
                            // This break leaves the outer switch, so the 0xFF is appended once.
                            builder.Append((Char)option);
                            break;
                        }

						// A command byte that matches no case here is consumed and dropped.
						switch (option)
						{
							case Verbs.WILL:
							case Verbs.WONT:
							case Verbs.DO:
							case Verbs.DONT:
								if (receiveBuffer.StartIndex >= receiveBuffer.StopIndex)
								{
									Debugging.TRACE_EVENT(TraceEventType.Warning, Globals.warningHandle, className + TAG + ": Verbs.WONT: receiveBuffer.StartIndex >= receiveBuffer.StopIndex");
									break;
								}

								int optionCode = receiveBuffer.Buffer[receiveBuffer.StartIndex++];

								if (optionCode == -1)
								{
									break;
								}

								// Each WriteByte below replaces lastTerminalData while the timeout
								// is enabled, so the last real command is saved and restored
								// afterwards.
								byte[] lastCommandData = lastTerminalData;
								// The reply is IAC, a verb and the same option, as three separate
								// one-byte writes. For SUPPRESS_GO_AHEAD, DO gets WILL and the
								// other verbs get DO; for any other option, DO gets WONT and the
								// other verbs get DONT. For example, IAC DO SUPPRESS_GO_AHEAD is
								// answered with IAC WILL SUPPRESS_GO_AHEAD.
								WriteByte(Verbs.IAC);

								// try and be subservient :)
								if (optionCode == Options.SUPPRESS_GO_AHEAD)
								{
									byte responseOption = Verbs.DO;
									if (option == Verbs.DO)
									{
										responseOption = Verbs.WILL;
									}

									WriteByte(responseOption);
								}
								else
								{
									byte responseOption = Verbs.DONT;
									if (option == Verbs.DO)
									{
										responseOption = Verbs.WONT;
									}
									WriteByte(responseOption);
								}

								// The cast is lossless, since optionCode came from a byte.
								WriteByte((byte)optionCode);
								// the last command, not the reply, stays the data resent on timeout
								lastTerminalData = lastCommandData;

								break;
						}
						break;
					default:
						builder.Append((Char)value);
						break;
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// set_responseTimeoutTimerInterval() sets the time out interval, and configures the
		/// responseTimeout timer.  If value is sero, the responseTimeout is turned off.
		/// setting any non-zero value enables the responseTimeout.
		/// If the responseTimout is zero, there will never be a responseTimeout.
		/// </summary>
		/// <param name="value"></param>
		private void setResponseTimeoutTimerInterval(double value)
		{
			// Changing the interval never starts the timer; the next successful Write does.
			string TAG = "::setResponseTimeoutTimerInterval";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			responseTimeoutTimerInterval = value;

			if (responseTimeoutTimerInterval == 0)
			{
				ResponseTimeoutTimerDisabled = true;
				if (responseTimeoutTimer != null)
				{
					// Disabling stops a running timer, but its handler stays attached until the
					// next responseTimeoutTimerStop, which Write always calls first.
					responseTimeoutTimer.Enabled = false;
				}
			}
			else
			{
				if (ResponseTimeoutTimerDisabled)
				{
					ResponseTimeoutTimerDisabled = false;
				}
				if (responseTimeoutTimer != null)
				{
					// responseTimeoutTimerStart sets the interval again from the property at every
					// start.
					responseTimeoutTimer.Interval = responseTimeoutTimerInterval;
				}
			}
		}

		/// <summary>
		/// Creates the timer stopped, zeroes ResponseTimeoutCount and sets ResponseTimeoutRetries
		/// back to the default. This also happens when responseTimeoutTimerStart rebuilds a
		/// disposed timer.
		/// </summary>
		private void responseTimeoutTimerInitialize()
		{
			string TAG = "::responseTimeoutTimerInitialize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			double interval = ResponseTimeoutTimerInterval;
			if (interval == 0)
			{
				interval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
			}

			responseTimeoutTimer = new System.Timers.Timer(interval);
			// Each start gives one elapse at most; nothing repeats unless a resend starts the
			// timer again.
			responseTimeoutTimer.AutoReset = false;
			// Enabled then Stop leaves the timer created but not running.
			responseTimeoutTimer.Enabled = true;
			responseTimeoutTimer.Stop();

			ResponseTimeoutCount = 0;
			ResponseTimeoutRetries = DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX;

			// Marks the timer as unarmed, so the next start attaches a handler.
			eventHandlerResponseTimeoutTimerElapsed = null;
		}

		private void responseTimeoutTimerDispose()
		{
			string TAG = "::responseTimeoutTimerDispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			if (responseTimeoutTimer == null)
			{
				return;
			}
			responseTimeoutTimerStop();
			responseTimeoutTimer.Dispose();
			// A null timer lets responseTimeoutTimerStart build a new one.
			responseTimeoutTimer = null;
		}

		/// <summary>
		/// responseTimeoutTimerStart() start the timer that monitors message responses.
		/// If message is not responded to within the ResponseTimeoutInterval value,
		/// a ResponseTimeout event occurs.
		/// </summary>
		private void responseTimeoutTimerStart()
		{
			string TAG = "::responseTimeoutTimerStart";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// An armed timer is left running rather than restarted; responseTimeoutTimerReset
			// stops it first to get a fresh interval.
			if (eventHandlerResponseTimeoutTimerElapsed != null)
			{
				return;
			}

			if (ResponseTimeoutTimerDisabled)
			{
				return;
			}

			if (responseTimeoutTimer == null)
			{
				responseTimeoutTimerInitialize();
			}

			// The handler is attached after Enabled is set, and Start is called again once it is
			// attached.
			responseTimeoutTimer.AutoReset = false;
			responseTimeoutTimer.Interval = ResponseTimeoutTimerInterval;
			responseTimeoutTimer.Enabled = true;

			eventHandlerResponseTimeoutTimerElapsed = new ElapsedEventHandler(responseTimeoutTimer_Elapsed);
			responseTimeoutTimer.Elapsed += eventHandlerResponseTimeoutTimerElapsed;

			responseTimeoutTimer.Start();
		}

		/// <summary>
		/// responseTimeoutTimerStop() stops the timer that monitors message responses
		/// and detaches its elapsed handler.
		/// </summary>
		private void responseTimeoutTimerStop()
		{
			string TAG = "::responseTimeoutTimerStop";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			if (responseTimeoutTimer == null)
			{
				eventHandlerResponseTimeoutTimerElapsed = null;
				return;
			}
			if (eventHandlerResponseTimeoutTimerElapsed == null)
			{
				return;
			}

			// The timer is disabled before the handler is detached and the marker cleared, so the
			// next start attaches exactly one handler.
			responseTimeoutTimer.Enabled = false;
			responseTimeoutTimer.Elapsed -= eventHandlerResponseTimeoutTimerElapsed;
			eventHandlerResponseTimeoutTimerElapsed = null;

			responseTimeoutTimer.Stop();
		}

		/// <summary>
		/// this function resets the responseTimeout timer.
		/// </summary>
		private void responseTimeoutTimerReset()
		{
			string TAG = "::responseTimeoutTimerReset";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			// Stop then start gives a full interval from now, but only while the timeout is
			// enabled.
			responseTimeoutTimerStop();
			responseTimeoutTimerStart();
		}

		/// <summary>
		/// Raised on a thread-pool thread; the elapse work itself is in the overridable
		/// HandleResponseTimeoutTimerElapsed.
		/// </summary>
		private void responseTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			string TAG = "::responseTimeoutTimer_Elapsed";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Globals.infoHandle, className + TAG);

			HandleResponseTimeoutTimerElapsed(e);
		}
		#endregion private methods
	}
}
