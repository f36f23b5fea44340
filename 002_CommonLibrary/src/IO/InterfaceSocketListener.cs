using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
	/// <summary>
	/// This class contains methods to create, destroy and manipulate a socket
	/// in listen mode.  Also contains methods to asynchronously send and 
	/// receive data from the socket.
	/// </summary>
	[XmlRoot("InterfaceSocketListener")]
	public class InterfaceSocketListener : InterfaceSocket, IInterfaceSocketListener
	{
		private const string className = "InterfaceSocketListener";
		#region Constants
		private const string DEFAULT_DESCRIPTION = "socket listener";

		private const int DELAY_BETWEEN_TRANSMITS = 2; // milliseconds

		/// <summary>
		/// The default interval in ms that the responseTimeoutTimer will up if no notification is
		/// received when waiting for a response from the client.
		/// </summary>
		/// <value> DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1000 </value>
		protected const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1 * 1000;

		/// <summary>
		/// The default time the device reset timer waits in ms for a response back before
		/// timing out and resetting the device.
		/// </summary>
		/// <value> DEFAULT_DEVICE_RESET_TIMER_INTERVAL = 10 * 1000 </value>
		private const int DEFAULT_DEVICE_RESET_TIMER_INTERVAL = 10 * 1000;

		/// <summary>The number of retries allowed during connection startup.</summary>
		/// <value> RETRIES_DURING_STARTUP = 1 </value>
		private const int RETRIES_DURING_STARTUP = 1;

		// xml element to save and restore object to and from an ascii file.
		private const string XML_ResponseTimeoutTimerInterval = "Timeout";
		#endregion Constants

		#region Attributes
		private Socket clientSocket;
		private bool clientConnected;
		private object transmitQueueLock;

		// callbacks for async writes.
		private AsyncCallback asyncReceiveCallback;
		private AsyncCallback asyncCallbackBeginAccept;
		private bool receiving;
		private bool clearReceiveBuffer;

		/// <summary>When true, messages are taken from the queue without being written to the socket.</summary>
		protected bool DontSendCommands = false;
		#endregion Attributes

		#region Event Handlers

		/// <summary>
		/// The event occurs when a message is sent to a remote device.
		/// </summary>
		public event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;

		/// <summary>
		/// The event occurs after a response timeout.  
		/// </summary>
		public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;

		/// <summary>
		/// The event occurs when not waiting for a response from a device, 
		/// and we receive some data.
		/// </summary>
		public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

		#endregion // Event Handlers

		/// <summary>
		/// Notification for response timeout elapsed from the device (remote end). 
		/// </summary>
		private ElapsedEventHandler eventHandlerResponseTimeoutTimerElapsed;

		/// <summary>The receive buffer used by BeginRead and EndRead.</summary>
		/// <value> private AsyncReceiveBuffer receiveBuffer = null </value>
		private AsyncReceiveBuffer receiveBuffer;

		/// <summary>The queue of messages sent to the remote endpoint.</summary>
		/// <value> <code> private List&lt;IDeviceMessage&gt; transmitQueue </code> 	</value>
		private List<IDeviceMessage> transmitQueue;

		/// <summary>The timer used to trigger a supervised state for response timeout errors.</summary>
		/// <value> private System.Timers.Timer responseTimeoutTimer </value>
		private System.Timers.Timer responseTimeoutTimer;

		/// <summary> The value in ms of the time between a command and it's response.</summary>
		/// <value> private double responseTimeoutTimerInterval </value>
		private double responseTimeoutTimerInterval;

		/// <summary> Indicates if the timeout timer for sending a command is disabled. </summary>
		/// <value> protected bool ResponseTimeoutTimerDisabled
		/// <para>
		/// The behavior of this attribute is if you set 'ResponseTimeoutTimerInterval'
		/// to zero (0).
		/// </para></value>
		[XmlIgnore()]
		protected bool ResponseTimeoutTimerDisabled
		{
			get; set;
		}

		/// <summary><value>PROPERTY: ResponseTimeoutTimerInterval</value>
		/// <para> This is the time interval that we time out between sending a message and its response </para>
		/// <para> to a devive. </para> </summary>
		[XmlElement(XML_ResponseTimeoutTimerInterval, IsNullable = false)]
		public double ResponseTimeoutTimerInterval
		{
			get { return responseTimeoutTimerInterval; }
			set
			{
				if (responseTimeoutTimerInterval != value)
				{
					setResponseTimeoutTimerInterval(value);
					OnPropertyChanged("ResponseTimeoutTimerInterval");
				}
			} // end accessor for the ResponseTimeoutTimerInterval attribute
		} // end of the ResponseTimeoutTimerInterval property

		/// <summary>Generic constructor.</summary>
		public InterfaceSocketListener()
		{
			const string s = className + "::InterfaceSocketListener()";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, s);
		} // end generic default constructor.

		/// <summary>Copy constructor.</summary>
		/// <param name="interfaceSocket">IInterfaceSocketListener object</param>
		public InterfaceSocketListener(IInterfaceSocketListener interfaceSocket)
			:
			base(interfaceSocket as IInterfaceSocket)
		{
			const string s = className + "::InterfaceSocketListener(IInterfaceSocketListener)";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, s);

			ResponseTimeoutTimerInterval = interfaceSocket.ResponseTimeoutTimerInterval;
		} // end of the copy constructor

		#region Dispose

		/// <summary>
		/// Dispose of this object.
		/// </summary>
		public override void Dispose()
		{
			const string s = "::Dispose";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			responseTimeoutTimerDispose();

			base.Dispose();

			if (clientSocket != null)
			{
				clientSocket.Dispose();
			}
		} // end of the Dispose method

		#endregion // Dispose

		/// <summary>
		/// Add a message to the transmit queue.
		/// </summary>
		/// <param name="deviceMessage">IDeviceMessage object</param>
		public void AddMessageToTransmitQueue(IDeviceMessage deviceMessage)
		{
			const string s = "::AddMessageToTransmitQueue";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);
			if ((deviceMessage == null) || (deviceMessage.Data == null))
			{
				throw new ArgumentNullException(className + s + ": deviceMessage == null || deviceMessage.Data == null");
			}
			else if (!Connected)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": Connection is closed.");
				return;
			} // end else if not connected

			lock (transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s + ": locked");

				// check for adding duplicate command to the queue
				// don't want to build up too much of a queue buffer
				try
				{
					// The scan runs from the tail down to index 1 and never compares the head
					// entry, which is the message currently in flight; a queue of one entry is
					// therefore never checked for a duplicate.
					for(var i = transmitQueue.Count - 1; i > 0; i--)
					{
						if (transmitQueue[i].Equals(deviceMessage))
						{
							Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + s + ": Discarding duplicate command.");
							return;
						} // end if equals command at the end of the queue
					} // end for each command already in the queue
				} // end try
				catch(Exception exception)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + s + ": " + exception.Message);
				} // end catch

				transmitQueue.Add(deviceMessage);
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s + ": message in queue: " + deviceMessage.ToString() + ": " + deviceMessage.Message);

				// Only the call that makes the queue go from empty to one entry starts sending;
				// later additions wait behind the head entry, so at most one send is started per
				// transition out of empty.
				if (transmitQueue.Count == 1)
				{
					// if there are no other commands on the queue
					// start the next transmit string
					sendNextMessage();
				} // end if there is only one command on the list
			} // end lock
		}  // end of the AddMessageToTransmitQueue method

		/// <summary>
		/// The method removes all messages but the first one from the transmit queue.
		/// </summary>
		public void ClearTransmitBuffer()
		{
			const string s = "::ClearTransmitBuffer";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			lock (transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s + ": locked");
				if (transmitQueue == null)
				{
					return;
				}

				// Stops at index 1 so the head entry, the message currently in flight, survives; a
				// queue of 0 or 1 entries is left unchanged.
				for (var i = transmitQueue.Count - 1; i > 0; )
				{
					// Walking from the tail downward keeps the lower indices valid while entries
					// are removed.
					removeMessageFromTransmitQueue(i--);
				}
			} // end of lock on queue
		} // end of ClearTransmitBuffer method

		/// <summary>
		/// The method stops all port activity even if there are more messages in the
		/// buffer or queue to be sent.
		/// </summary>
		public void ClearTransmitQueue()
		{
			const string s = "::ClearTransmitQueue";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			responseTimeoutTimerStop();

			lock (transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s + ": locked");
				if (transmitQueue == null)
				{
					return;
				}

				// Unlike ClearTransmitBuffer this loop includes index 0, so the in-flight message
				// is dropped as well and the queue ends empty.
				for (var i = transmitQueue.Count - 1; i >= 0; )
				{
					removeMessageFromTransmitQueue(i--);
				}
			} // end of lock on queue
		} // end of ClearTransmitQueue method

		/// <summary> Clears the receive buffer.</summary>
		public void ClearReceiveBuffer()
		{
			const string s = "::ClearReceiveBuffer";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// While a receive is pending the buffer cannot be cleared in place, so the unread data
			// is skipped by moving StartIndex up to StopIndex and the real clear is deferred to
			// the next asynBeginReceive through the clearReceiveBuffer flag.
			if (receiving && !(receiveBuffer.StartIndex == receiveBuffer.StopIndex))
			{ // if we are actively receiveing we need to wait until the receive is complete before clearing
				receiveBuffer.StartIndex = receiveBuffer.StopIndex;
				clearReceiveBuffer = true;
				return;
			} // end if the buffer is being accessed by the receiver thread
			if (receiveBuffer != null)
			{
				receiveBuffer.Clear(500);
			} // end if the receive buffer is not null
		} // end of ClearReceiveBuffer method

		///<summary> Starts point to point receiving of data asynchronously.</summary>
		protected void BeginReceive()
		{
			const string s = "::BeginReceive";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// Until a client has been accepted there is nothing to read from, so the listening
			// socket is put back into accept mode instead.
			if (!clientConnected)
			{
				startListening();
			} // end if the client not connected
			else
			{
				asynBeginReceive(clientSocket);
			} // end else the client has connected
		} // end of BeginReceive

		///<summary> Write to the port.</summary>
		///<param name="buffer">The buffer of data to be written to the device.</param>
		///<param name="offset">The offset in the buffer to the starting byte.</param>
		///<param name="count">The number of bytes to be written to the device.</param>
		///<returns>The number of bytes written to the device.</returns>
		public override int Write(byte[] buffer, int offset, int count)
		{
			const string s = "::Write";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);
			// TxBytes is reset before taking the lock so a failed or rejected write always reports
			// zero bytes.
			TxBytes = 0;

			lock (SendLock)
			{
				try
				{
					if (buffer == null)
					{ // nothing to write
						throw new ArgumentNullException("buffer == null");
					} // end if the buffer is null

					if (count < 1)
					{ // nothing to write
						throw new ArgumentOutOfRangeException("count < 1");
					} // end if the number of bytes to write is less than one

					if (Socket == null)
					{ // already closed or the member was never opened.
						Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + s + ": Socket == null");
						return -1;
					} // end if the socket is null

					if (clientSocket == null)
					{
						throw new NullReferenceException("listener == null");
					} // end if the client socket is null

					// Socket is the listening socket; data is always written to the accepted
					// client connection, never to the listener.
					TxBytes = clientSocket.Send(buffer, offset, count, SocketFlags.None);

					// Bytes the socket did not accept are added to TxLostBytes before the short
					// send is turned into an error below.
					TxLostBytes += count - TxBytes;

					// the number of bytes sent need to be equal to the bytes wanted to be sent.
					if (TxBytes != count)
					{
						throw new Exception("bytes != count");
					} // end if bytes != count
				} // end try
				catch (Exception exception)
				{ // couldn't write to the client for some reason
					// Every failure inside the lock, including the argument checks above, is
					// swallowed here and reported as zero bytes written, so callers see 0 rather
					// than an exception; only a null Socket returns -1.
					TxBytes = 0;
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + exception.ToString());
				} // end catch
			} // end of send lock

			return TxBytes;
		} // end of Write method

		///<summary> Converts this object to XML</summary>
		public override void WriteXml(XmlWriter writer)
		{
			const string s = "::WriteXml";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			base.WriteXml(writer);

			// The interval is written with the current culture's number format and read back in
			// ParseXml with int.Parse, so only whole-millisecond values round-trip.
			WriteString(writer, XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval.ToString());
		} // end method WriteXml

		#region Internal Methods

		/// <summary>
		/// Method defined by the Template Method design pattern to initialize all the attributes.
		/// Usually called from the constructor.
		/// </summary>
		protected override void InitializeProperties()
		{
			const string s = "::InitializeProperties";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);
			base.InitializeProperties();

			Description = DEFAULT_DESCRIPTION;

			// initialize attributes
			receiving = false;
			clientConnected = false;
			clearReceiveBuffer = false;
			receiveBuffer = new AsyncReceiveBuffer();
			transmitQueueLock = new object();
			transmitQueue = new List<IDeviceMessage>();

			// the async callbacks.
			asyncReceiveCallback = onAsynDataReceive;
			// The callbacks are created once and reused for every BeginReceive and BeginAccept so
			// each call does not allocate a new delegate.
			asyncCallbackBeginAccept = beginAcceptComplete;

			// controls if the response timeout is always enabled.
			ResponseTimeoutTimerDisabled = true;

			// build the timers for the interface.
			responseTimeoutTimerInitialize();

			ReadXmlEndElementName = className;
		} // end InitializeProperties

		/// <summary>
		/// Method defined by the Template Method design pattern to open the connection to the peripheral.
		/// </summary>
		protected override void OpenConnection()
		{
			const string s = "::OpenConnection";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			base.OpenConnection();

			// Messages queued before the connection was opened are discarded so the first send
			// after opening starts from an empty queue.
			ClearTransmitQueue();

			BeginReceive();
		} // end OpenConnection

		/// <summary>
		/// Method defined by the Template Method design pattern to close the connection to the peripheral.
		/// </summary>
		/// <param name="reason"> The reason we closed the connection.</param>
		protected override void CloseConnection(string reason)
		{
			// local method variables
			const string s = "::CloseConnection";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// tell the response timeout timer to stop timing out
			responseTimeoutTimerStop();

			// clear all the messages in the queue.
			ClearTransmitQueue();

			receiving = false;
		
			clientConnected = false;

			if (receiveBuffer != null)
			{
				// Detaching the work socket makes a receive callback that arrives after closing
				// take the WorkSocket == null path instead of reading a disposed socket.
				receiveBuffer.WorkSocket = null;
			} // end if the receive buffer is not null

			try
			{
				if (clientSocket != null)
				{
					// Close waits up to 50 ms for queued data to be sent before the connection is
					// dropped.
					clientSocket.Close(50);
					clientSocket.Dispose();
					clientSocket = null;
				} // end if the client socket is not null
			}// end try
			catch
			{ // ignore any error in this section
			}

			// close the socket and cleanup the object model.
			// we also need to be able to reopen the socket.
			base.CloseConnection(reason);
		} // end of CloseConnection method

		/// <description>Gets the message that was last transmitted.</description>
		/// <returns>IDeviceMessage</returns>
		protected IDeviceMessage GetLastMessageTransmitted()
		{
			const string s = "::GetLastMessageTransmitted";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			lock (transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s + ": locked");

				if (transmitQueue == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": TransmitQueue == null");
					return null;
				} // end if there is no Transmit Queue

				if (transmitQueue.Count <= 0)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": TransmitQueue.Count <= 0");
					return null;
				} // end if there are no messages in the queue

				// The head of the queue is the message most recently handed to Write;
				// sendNextMessage removes it only after writing, so while a response is awaited it
				// remains at index 0.
				return transmitQueue[0];
			} // end of lock on the queue
		} // end of the GetLastMessageTransmitted method

		/// <param name="dataBuffer">tye andsync receive buffer</param>
		/// <param name="startIndex">starting index in the buffer</param>
		/// <param name="stopIndex">ending index in the buffer</param>
		protected void OnUnsolicitedDataReceived(byte[] dataBuffer, int startIndex, int stopIndex)
		{
			const string s = "::OnUnsolicitedDataReceived";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			if (UnsolicitedDataReceived != null)
			{
				UnsolicitedDataReceived(this, new UnsolicitedDataReceivedEventArgs(dataBuffer, startIndex, stopIndex));
			} // end if there are listeners for the this.UnsolicitedDataReceived event
		} // end of OnUnsolicitedDataReceived method

		/// <description>
		/// Notification that the response timeout timer has elapsed.
		/// </description>
		/// <param name="e"> The timer event arguments.</param>
		protected virtual void HandleResponseTimeoutTimerElapsed(ElapsedEventArgs e)
		{
			const string s = "::HandleResponseTimeoutTimerElapsed";
			
			Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString());

			try
			{
				// The message is captured before the queue is cleared, because clearing would
				// leave nothing to name in the timeout report.
				IDeviceMessage deviceMessage = GetLastMessageTransmitted();

				ClearTransmitQueue();
				ClearReceiveBuffer();
				responseTimeoutTimerStop();

				// if the last command message is null.
				if (deviceMessage == null)
				{
					var temp = RemoteEndPoint.ToString() + " failed to respond to an unknown command.";
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new NullReferenceException(temp)));
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, temp);
				} // end if the last message is null
				else
				{
					String message = RemoteEndPoint.ToString() + " failed to respond to " + deviceMessage.ToString() + " command.";
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException(message)));
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, RemoteEndPoint.ToString() + " failed to respond after " + deviceMessage.ToString() + " command.");
				} // end else there was a last message
			} // end try
			catch (Exception exception)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + s + ": " + RemoteEndPoint.ToString() + ": " + exception.ToString());
				OnResponseTimeout(new InterfaceTimeoutEventArgs(exception));
			} // end catch
		} // end of HandleResponseTimeoutTimerElapsed method

		/// <description>
		/// Notification that a message has been sent to the remote device.
		/// </description>
		/// <param name="message">The device message that was sent to the remote device</param>
		protected virtual void OnDeviceMessageSent(IDeviceMessage message)
		{
			const string s = "::OnDeviceMessageSent";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			if (DeviceMessageSent != null)
			{
			    DeviceMessageSent(this, new DeviceMessageEventArgs(message));
			} // end if there are listeners for the this.DeviceMessageSent event
		} // end of OnDeviceMessageSent method

		/// <description>
		/// Notification that a message has timed out
		/// </description>
		/// <param name="e">The response timeout arguments.</param>
		protected virtual void OnResponseTimeout(InterfaceTimeoutEventArgs e)
		{
			const string s = "::OnResponseTimeout";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);
			if (ResponseTimeout != null)
			{
			    ResponseTimeout(this, e);
			} // end if there are listeners for the this.ResponseTimeout event
		} // end of OnResponseTimeout method

		/// <summary> Parses the attributes/body of the xml reader past to it.</summary>
		/// <param name="reader"> The reader containing the xml document.</param>
		protected override void ParseXml(XmlReader reader)
		{
			const string s = "::ParseXml";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);
			string text = string.Empty;

			switch (reader.Name)
			{
				case XML_ResponseTimeoutTimerInterval:
					text = GetXmlText(reader);
					// The text is parsed as an integer, so a fractional value such as "1500.5"
					// throws a FormatException here.
					ResponseTimeoutTimerInterval = int.Parse(text);
					Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + s + ": " + reader.Name + ": " + text);
					break;
				default:
					base.ParseXml(reader);
					break;
			} // end switch on the xmlReader.Name
		} // end of ParseXml method

		///<summary>Copies all public, private and protected property and 
		///member values to the dictionary. This
		///method is used to from another object to construct an exact copy
		///of any object in memory</summary>
		protected override void ToHashtable(Hashtable hashtable)
		{
			const string s = "::ToHashtable";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);
			
			base.ToHashtable(hashtable);

			hashtable.Add(XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval);
		} // end method ToHashtable

		///<summary>Copies all public, private and protected property and 
		///member values from the dictionary into the specified object. This
		///method is used to construct an exact copy of any object in memory
		///that is received from a XML WebMethod Call or loaded from an XML file.</summary>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			const string s = "::FromHashtable";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);
			
			switch ((string)entry.Key)
			{
				case XML_ResponseTimeoutTimerInterval:
					// The entry is unboxed as double (the type stored by ToHashtable) and then
					// truncated to whole milliseconds, e.g. 1500.7 becomes 1500.
					ResponseTimeoutTimerInterval = (int)(double)entry.Value;
					break;
				default:
					base.FromHashtable(entry);
					break;
			} // end switch
		} // end method FromHashtable

		#endregion // Internal Methods

		#region Private Methods

		private void setResponseTimeoutTimerInterval(double value)
		{
			const string s = "::setResponseTimeoutTimerInterval";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			responseTimeoutTimerInterval = value;

			// if the ResponseTimeoutTimerInterval is to be disabled
			if (responseTimeoutTimerInterval == 0)
			{
				ResponseTimeoutTimerDisabled = true;

				if (responseTimeoutTimer != null)
				{
					responseTimeoutTimer.Enabled = false;
				} // end if the responseTimeoutTimer is not null
			} // end if the ResponseTimeoutTimer was set to zero (disabled)
			else
			{
				if (ResponseTimeoutTimerDisabled)
				{
					ResponseTimeoutTimerDisabled = false;
				} // end if the ResponseTimeoutTimer was previously disabled

				if (responseTimeoutTimer != null)
				{
					responseTimeoutTimer.Interval = responseTimeoutTimerInterval;
				} // end if the responseTimeoutTimer is not null
			} // end else we are enableing the responseTimeoutTimer
		} // end method setResponseTimeoutTimerInterval

		private void responseTimeoutTimerInitialize()
		{
			const string s = "::responseTimeoutTimerInitialize";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			var temp = ResponseTimeoutTimerInterval;
			// System.Timers.Timer rejects an interval of zero, so the default of 1000 ms is used
			// to construct it while the configured interval is still 0.
			if (temp == 0)
			{
				temp = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
			}

			responseTimeoutTimer = new System.Timers.Timer(temp);
			responseTimeoutTimer.AutoReset = false;
			// Enabling and then stopping leaves the timer created but idle; it only runs once
			// responseTimeoutTimerStart subscribes a handler.
			responseTimeoutTimer.Enabled = true;
			responseTimeoutTimer.Stop();

			eventHandlerResponseTimeoutTimerElapsed = null;
		} // end of responseTimeoutTimerInitialize

		private void responseTimeoutTimerDispose()
		{
			const string s = "::responseTimeoutTimerDispose";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			if (responseTimeoutTimer == null)
			{
				return;
			} // end if the responseTimeoutTimer is null

			responseTimeoutTimerStop();

			responseTimeoutTimer.Dispose();
			responseTimeoutTimer = null;
		} // end of responseTimeoutTimerDispose method

		private void responseTimeoutTimerStart()
		{
			const string s = "::responseTimeoutTimerStart";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// A non-null handler means the timer is already running for the current message, so a
			// second start would subscribe Elapsed twice; a disabled timeout never starts.
			if ((eventHandlerResponseTimeoutTimerElapsed != null) || (ResponseTimeoutTimerDisabled))
			{
				return;
			} // end if the eventHandlerResponseTimeoutTimerElapsed != null

			if (responseTimeoutTimer == null)
			{
				responseTimeoutTimerInitialize(); 
			} // end if the timer is null

			responseTimeoutTimer.AutoReset = false;
			// Interval is reassigned on every start so a changed ResponseTimeoutTimerInterval
			// takes effect for the next message.
			responseTimeoutTimer.Interval = ResponseTimeoutTimerInterval;
			responseTimeoutTimer.Enabled = true;

			eventHandlerResponseTimeoutTimerElapsed = responseTimeoutTimer_Elapsed;
			responseTimeoutTimer.Elapsed += eventHandlerResponseTimeoutTimerElapsed;

			responseTimeoutTimer.Start();
		} // end of responseTimeoutTimerStart method

		private void responseTimeoutTimerStop()
		{
			const string s = "::responseTimeoutTimerStop";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			if (responseTimeoutTimer == null)
			{
				eventHandlerResponseTimeoutTimerElapsed = null;
				return;
			} // end if the timer is null

			// if there never was an event handler to save off.
			if (eventHandlerResponseTimeoutTimerElapsed == null)
			{
				return;
			} // end if the eventHandlerResponseTimeoutTimerElapsed == null

			responseTimeoutTimer.Enabled = false;
			// The handler is unsubscribed as well as the timer stopped, and the stored handler
			// nulled, so responseTimeoutTimerStart can subscribe again exactly once.
			responseTimeoutTimer.Elapsed -= eventHandlerResponseTimeoutTimerElapsed;
			eventHandlerResponseTimeoutTimerElapsed = null;

			responseTimeoutTimer.Stop();
		} // end of responseTimeoutTimerStop method

		private void responseTimeoutTimerReset()
		{
			const string s = "::responseTimeoutTimerReset";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// Stop then start restarts the full interval for every sent message instead of letting
			// an earlier message's remaining time run out.
			responseTimeoutTimerStop();
			responseTimeoutTimerStart();
		} // end of responseTimeoutTimerReset method

		private void responseTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			const string s = "::responseTimeoutTimer_Elapsed";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			HandleResponseTimeoutTimerElapsed(e);
		} // end of responseTimeoutTimer_Elapsed method

		private void removeMessageFromTransmitQueue(IDeviceMessage command)
		{
			const string s = "::removeMessageFromTransmitQueue";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			lock (transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s + ": locked");

				var temp = ": Removing from transmit queue: ";

				if (command == null)
				{
					temp += "command == null";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + temp);
					return;
				} // end if the message to be removed is null

				temp += command.ToString() + ": " + command.Message;

				if (transmitQueue == null)
				{
					temp += ", transmitQueue == null";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + temp);
					return;
				} // end if the transmit queue is null.

				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + temp);

				for (var i = 0; i < transmitQueue.Count; i++)
				{
					// Compares by reference, unlike the Equals test used for duplicates in
					// AddMessageToTransmitQueue, so only this exact instance is removed.
					if (transmitQueue[i] == command)
					{
						removeMessageFromTransmitQueue(i);
						return;
					}
				} // end foreach command in the queue

				temp = ": could not find message in transmit queue: " + command.ToString();
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + temp);
			} // end lock
		} // end of the removeMessageFromTransmitQueue method

		private void removeMessageFromTransmitQueue(int index)
		{
			const string s = "::removeMessageFromTransmitQueue";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			lock (transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s + ": locked");
				try
				{
					if ((index < 0) || (transmitQueue == null) || (index >= transmitQueue.Count))
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": index < 0 || transmitQueue == null || index >= transmitQueue.Count");
						return;
					} // end if the index is invalid

					var message = transmitQueue[index];

					if (message != null)
					{
						var temp = ": Removed from transmit queue: " + message.ToString() + ": " + message.Message;
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + temp);
					}

					transmitQueue.RemoveAt(index);
				} // end try
				catch (Exception exception)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + exception.ToString());
				} // end catch
			} // end lock
		} // end of the removeMessageFromTransmitQueue method

		private void sendNextMessage()
		{
			// local method variables
			const string s = "::sendNextMessage";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// After Dispose the queue is emptied so nothing further is written to a released
			// socket.
			if (Disposed)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + ": this.Disposed == true");
				ClearTransmitQueue();
				return;
			} // end if this object has been disposed

			if (transmitQueue.Count <= 0)
			{ // no more messages on the event queue
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + ": transmitQueue.Count <= 0");
				responseTimeoutTimerStop();
				BeginReceive();
				return;
			} // end if there are not messages in the queue to send

			// Checked only once there is something to send; an empty queue just returns to
			// receiving.
			AssertConnection();

			IDeviceMessage message = transmitQueue[0];

			// Listeners are told the message is sent before it is written, and the timeout
			// restarts before the write so a fast reply cannot arrive ahead of the timer.
			OnDeviceMessageSent(message);

			responseTimeoutTimerReset();

			if (DontSendCommands == false)
			{
				var messageBytes = Write(message.Data, 0, message.DataLength);

				Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + s + ": wrote message: " + message.ToString());

				// Write swallows its own errors and returns 0, so a failed write surfaces here as
				// this exception to the caller of sendNextMessage. The message is dropped first, so
				// the next one added finds an empty queue and is sent.
				if (messageBytes != message.DataLength)
				{
					removeMessageFromTransmitQueue(message);
					throw new Exception(className + s + ": bytesSent != deviceMessage.DataLength");
				}
			} // end if don't send commands is false

			// even if we don't wait for it, we still remove from the queue
			removeMessageFromTransmitQueue(message);

			if (transmitQueue.Count > 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + s + ": transmitQueue.Count > 0");
			} // end if the queue is not empty

			BeginReceive();
		} // end of sendNextMessage method

		private void asynBeginReceive(Socket socket)
		{
			const string s = "::asynBeginReceive";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// Only one BeginReceive may be outstanding; the flag is cleared in onAsynDataReceive
			// or endReceive when that receive finishes.
			if (receiving) return;

			try
			{
				AssertConnection();

				receiving = true;

				if (clearReceiveBuffer)
				{
					clearReceiveBuffer = false;
					receiveBuffer.Clear(500);
				} // end if we cleared the receive buffer on receive

				receiveBuffer.WorkSocket = socket;

				// Data is appended after StopIndex into the remaining space, so unprocessed bytes
				// between StartIndex and StopIndex are kept across reads.
				socket.BeginReceive(receiveBuffer.Buffer, receiveBuffer.StopIndex, receiveBuffer.BufferSize - receiveBuffer.StopIndex, SocketFlags.None, asyncReceiveCallback, receiveBuffer);
			} // end of try
			catch (SocketException exception)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": Exception caught - " + exception.Message);
				OnResponseTimeout(new InterfaceTimeoutEventArgs(exception));
			}
			catch (Exception exception)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": Exception caught - " + exception.Message);
				OnResponseTimeout(new InterfaceTimeoutEventArgs(exception));
			}
		} // end of asynBeginReceive method

		private void onAsynDataReceive(IAsyncResult ar)
		{
			const string s = "::onAsynDataReceive";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			lock (ReceiveLock)
			{
				// test for valid async result.
				if (ar == null)
				{
					var local_s = ": " + RemoteEndPoint.ToString() + " IAsyncResult ar is null";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + local_s);
					endReceive(ar);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new Exception(local_s)));
					return;
				} // end if the async result is null

				var asyncState = ar.AsyncState as AsyncReceiveBuffer;

				// test for valid async state object.
				if (asyncState == null)
				{
					var local_s = ": " + RemoteEndPoint.ToString() + " (ar.AsyncState is AsyncReceiveBuffer) == false";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + local_s);
					endReceive(ar);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new Exception(local_s)));
					return;
				} // end if the asyncState is not a AsyncReceiveBuffer type

				if (asyncState.Buffer.Length == 0)
				{
					var local_s = ": " + RemoteEndPoint.ToString() + " asyncState.Buffer.Length <= 0.";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + local_s);
					endReceive(ar);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new Exception(local_s)));
					return;
				} // end if the buffer is empty

				if (asyncState.WorkSocket == null)
				{
					var local_s = ": " + RemoteEndPoint.ToString() + " asyncState.WorkSocket is null";
					Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + s + local_s);
					endReceive(ar);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new Exception(local_s)));
					return;
				}

				if (!asyncState.WorkSocket.Connected)
				{
					var local_s = ": " + RemoteEndPoint.ToString() + " asyncState.WorkSocket.Connected is false";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + local_s);
					endReceive(ar);
					// The socket was closed when a new client replaced it, so with this receive ended
					// one is started on the new client.
					BeginReceive();
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new Exception(local_s)));
					return;
				}

				if (!Connected)
				{
					var local_s = ": " + RemoteEndPoint.ToString() + "  received message when not connected.";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + local_s);
					endReceive(ar);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new Exception(local_s)));
					return;
				}

				try
				{
					// EndReceive is called on the buffer's work socket, which asynBeginReceive set
					// to the socket the receive was started on.
					var read = receiveBuffer.WorkSocket.EndReceive(ar);

					if (read > 0)
					{
						// Data from the client is its response, so the response timeout is stopped.
						responseTimeoutTimerStop();

						// StopIndex moves past the new bytes before processing; e.g. StopIndex 10
						// and 6 bytes read gives 16.
						receiveBuffer.StopIndex += read;
						processReceiveBuffer();
					} //end if the number of bytes read from the socket is greater than zero
					else
					{
						// A zero-byte read means the client closed its side of the connection, and
						// it is reported as a timeout. No receive is pending any more, so the next
						// accepted client can start one.
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": read <= 0");
						receiving = false;
						OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException("remote shutdown")));
						return;
					}
				} // end of try
				catch (SocketException exception)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": Exception caught - " + exception.Message);
					receiving = false;
					OnResponseTimeout(new InterfaceTimeoutEventArgs(exception));
					return;
				} // end of catch
				catch (Exception exception)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + ": Exception caught - " + exception.Message);
				} // end of catch

				// The flag is cleared here for the paths that did not return early; the early
				// returns above clear it themselves.
				receiving = false;
			} // end of lock

			// The next receive is started outside ReceiveLock so a receive that completes
			// synchronously and calls back into this method does not run while the lock is held.
			try
			{
				if (!Connected)
				{
					endReceive(ar);
					return;
				} // end if the connection was closed after the read
				BeginReceive();
			} // end of try
			catch (SocketException exception)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + ": Exception caught - " + exception.Message);
				OnResponseTimeout(new InterfaceTimeoutEventArgs(exception));
			} // end of catch
			catch (Exception exception)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + ": Exception caught - " + exception.Message);
			} // end of catch
		} // end of the onAsynDataReceive method

		private void startListening()
		{
			const string s = "::startListening";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);
			try
			{ // begin listening for connections.

				if (Socket == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + ": Socket == null");
					receiving = false;
					return;
				} // end if the socket is null

				if (!Socket.IsBound)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + ": Socket.Connected == false");
					receiving = false;
					return;
				} // end if the socket is not bound.

				// The backlog of 100 only limits pending connections; a newly accepted client
				// replaces the current one in beginAcceptComplete, so one client is served at a
				// time.
				Socket.Listen(100);
				Socket.BeginAccept(asyncCallbackBeginAccept, Socket);
			} // end try
			catch (Exception exception)
			{ // couldn't start listening for some reason
				receiving = false;
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + ": Exception caught - " + exception.Message);
			} // end catch
		} // end of startListening method

		private void beginAcceptComplete(IAsyncResult ar)
		{
			const string s = "::beginAcceptComplete";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			lock (ReceiveLock)
			{
				// test for valid async result.
				if (ar == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + " IAsyncResult ar is null");
					endReceive(ar);
					return;
				} // end if the async result is null

				var workSocket = ar.AsyncState as Socket;

				// test for valid async state object.
				if (workSocket == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + " (ar.AsyncState is Socket) == false");
					endReceive(ar);
					return;
				} // end if the asyncState is not a Socket type

				if (!workSocket.IsBound)
				{
					var local_s = ": not connected.";
					Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + local_s);
					endReceive(ar);
					return;
				} // end if the socket is not bound

				// A new connection replaces the current client; the old one is closed first, so
				// there is at most one client socket.
				if (clientSocket != null)
				{
					clientSocket.Close(50);
					clientSocket.Dispose();
					clientSocket = null;
				} // end if the client socket is not null, then close it

				try
				{ // if any errors occur, don't read anymore. Just return.
					clientSocket = workSocket.EndAccept(ar);

					if (clientSocket == null)
					{
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + ": clientSocket == null");
						endReceive(ar);
						return;
					} // end if the connection is null

					Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + s + ": New client connection: " + clientSocket.RemoteEndPoint.ToString());

					clientConnected = true;

					asynBeginReceive(clientSocket);

					// Accepting again right away lets a reconnecting client be picked up without
					// waiting for the old connection to fail.
					startListening();
				} // end try
				catch (ObjectDisposedException exception)
				{	// common after an exit has during a read has occurred.
					Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + ": " + exception.Message);
					endReceive(ar);
					return;
				} // end catch
				catch (Exception exception)
				{
					Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + ": " + exception.Message);
					endReceive(ar);
					return;
				} // end catch
			} // end of lock
		} // end of beginAcceptComplete method

		private void endReceive(IAsyncResult ar)
		{
			const string s = "::endReceive";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// Cleared before the early returns so a failed receive never leaves receiving stuck at
			// true, which would block every later asynBeginReceive.
			receiving = false;

			if ((receiveBuffer == null) || (receiveBuffer.WorkSocket == null))
			{
				return;
			} // end if the receive buffer is null

			try
			{ // clean up the connection request
				EndPoint remoteEndPoint = RemoteEndPoint;
				receiveBuffer.WorkSocket.EndReceiveFrom(ar, ref remoteEndPoint);
			} // end try
			catch (Exception exception)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": " + RemoteEndPoint.ToString() + ": Exception caught - " + exception.Message);
			} // end catch
		} // end of endReceive method

		private void processReceiveBuffer()
		{
			// local method variables
			const string s = "::processReceiveBuffer";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			if (receiveBuffer == null)
			{
				return;
			} // end if the receive buffer is null

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s + ": StartIndex=" + receiveBuffer.StartIndex.ToString() + ", StopIndex=" + receiveBuffer.StopIndex.ToString());
			if (receiveBuffer.StartIndex == receiveBuffer.StopIndex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + s + ": StartIndex == StopIndex");
				return;
			} // end if the receive buffer holds no new data.

			// Listeners are given the raw buffer with the start and stop indices and must read
			// only the bytes in between.
			OnUnsolicitedDataReceived(receiveBuffer.Buffer,
			                          receiveBuffer.StartIndex,
			                          receiveBuffer.StopIndex);

			// Because every new byte is passed to listeners, this count is always the full unread
			// span, so after the update StartIndex equals StopIndex.
			var bytesProcessed = receiveBuffer.StopIndex - receiveBuffer.StartIndex;

			if (bytesProcessed == 0)
			{ // no bytes could be processed
				var local_s = ": " + RemoteEndPoint.ToString() + ": partial response received";
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + local_s);
				return;
			} // end if no bytes were processed

			// move the start receive buffer index to tell subsequent calls that those bytes were already handled.
			receiveBuffer.StartIndex += bytesProcessed;

			var temp = ": " + RemoteEndPoint.ToString() + ": Bytes processed=" + bytesProcessed.ToString() + ", StartIndex=" + receiveBuffer.StartIndex.ToString() + ", StopIndex=" + receiveBuffer.StopIndex.ToString();
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + s + temp);
			return;
		} // end of processReceiveBuffer method

		private string receiveBufferToString()
		{
			// Local method variables
			const string s = "::receiveBufferToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + s);

			// if it starts like a text message print it as such
			string text = string.Empty;
			int i = receiveBuffer.StartIndex;

			// The first unread byte decides the format: if it is 3 or printable ASCII (32 to 127)
			// the whole span is shown as text with control characters escaped, otherwise as
			// two-digit hex per byte.
			if ((receiveBuffer.Buffer[i] == 3) || ((receiveBuffer.Buffer[i] > 31) && (receiveBuffer.Buffer[i] < 128)))
			{
				while (i < receiveBuffer.StopIndex)
				{
					char data = (char)receiveBuffer.Buffer[i++];
					if (data == '\r')  
					{ text += "\\r"; }
					else if (data == '\n')  
					{ text += "\\n"; }
					else if (data == (char)3)
					{ text += "\\EOT"; } 
					else if (data == (char)1)
					{ text += "\\SOH"; } 
					else if (data == (char)2)
					{ text += "\\SOT"; } 
					else if (data == (char)0)
					{ text += "\\NULL"; } 
					else
					{ text += data.ToString(); }
				} // end of looping through the received message.
			} // end of if the message is not a controller msg
			else
			{ // it's a control message, thus print it as hex
				while (i < receiveBuffer.StopIndex)
				{ text += receiveBuffer.Buffer[i++].ToString("X02"); }
			} // end else

			return text;
		} // end of receiveBufferToString method

		#endregion // Private Methods

	} // end of InterfaceSocketListener class
} // end of the CommonLibrary.IO namespace
