using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using Timer = System.Timers.Timer;

using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;


namespace CommonLibrary.IO
{
	#region Public Interface
	/// <summary>
	/// The Interface for InterfaceSocketControl.
	/// </summary>
	/// inherits IInterfaceSocket and IControlPort.
	public interface IInterfaceSocketControl : IInterfaceSocket, IControlPort
	{
		// Control
		double ResponseTimeoutTimerInterval
		{
			get;
			set;
		}
		int    ResponseTimeoutRetries
		{
			get;
			set;
		}
		int    ResponseTimeoutCount
		{
			get;
			set;
		}
		bool   DiscardDuplicateCommands
		{
			get;
			set;
		}

		int    TransmitQueueCount
		{
			get;
		}

		// methods

		// Control
		void AddCommandToTransmitQueue(IDeviceCommand deviceCommand);
		void ClearTransmitBuffer();
		void ClearTransmitQueue();
		void ClearReceiveBuffer();
	}
	#endregion

	/// <summary>
	/// A socket interface that sends device commands and waits for their responses.
	/// </summary>
	/// inherits InterfaceSocket, IInterfaceSocketControl.
	[XmlRoot("InterfaceSocketControl")]
	public class InterfaceSocketControl : InterfaceSocket, IInterfaceSocketControl
	{
		#region Constants

		private const string className = "InterfaceSocketControl";

		const string DEFAULT_DESCRIPTION = "control socket";

		/// <summary>
		/// default value for the response timeout timer interval.
		/// </summary>
		protected const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1000.0;		

		/// <summary>
		/// default value for the response timeout count maximum.
		/// </summary>
		private const int      DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX     = 3;

		/// <summary>
		/// default value for the device reset timeout timer interval.
		/// </summary>
		private const int      DEFAULT_DEVICE_RESET_TIMER_INTERVAL = 10000;

		/// <summary>
		/// the number of time to retry a command during the startup.
		/// </summary>
		private const int RETRIES_DURING_STARTUP = 1;

		/// <summary>
		/// The name in the xml description file of the response timeout retries attribute.
		/// </summary>
		private const string XML_ResponseTimeoutRetries       = "Retries";

		/// <summary>
		/// The name in the xml description file of the response timeout timer interval attribute.
		/// </summary>
		private const string XML_ResponseTimeoutTimerInterval = "Timeout";

		#endregion

		#region Private Data

		// serialized

		/// <summary>
		/// the number of times this port will retry sending a command before aborting, when a response is not received.
		/// </summary>
		private int responseTimeoutRetries;

		/// <summary>
		/// the number of times this port has retried sending a command when a response was not received.
		/// </summary>
		private int responseTimeoutCount;

		// threads

		/// <summary>
		/// critical section locker for synchronizing the access to the DeviceCommand Queue.
		/// </summary>
		private object transmitQueueLock;

		/// <summary>
		/// callback for asyncronous receive.
		/// </summary>
		private AsyncCallback asyncReceiveCallback;



		// receive buffers

		/// <summary>
		/// indicates that the program is listening to the port for responses and unsolicited messages.
		/// </summary>
		private bool receiving;

		/// <summary>
		/// indicates that the receive buffer should be cleared when it is no longer 
		/// waiting for incoming data.
		/// </summary>
		private bool clearReceiveBuffer;


		// state machine
		/// <summary>
		/// controls whether duplicate commands should be discarded. 
		/// Duplicate commands will not be sent if a previous copy of the 
		/// command is already waiting in the transmit queue.
		/// </summary>
		private bool   discardDuplicateCommands;


		// events

		/// <summary>
		/// event handler for the response timeout timer elapsed event.
		/// </summary>
		private System.Timers.ElapsedEventHandler eventHandlerResponseTimeoutTimerElapsed = null;


		// system

		/// <summary>
		/// Asynchronous receive buffer that will be passed to the BeginReceive function.
		/// the buffer data will be set in the provided callback.
		/// </summary>
		private AsyncReceiveBuffer receiveBuffer;


		// transmit

		/// <summary>
		/// the transmit queue.
		/// </summary>
		private List<IDeviceCommand> transmitQueue;

		/// <summary>
		/// Timer object for timing the response timeout. A null reference indicates that the
		/// response timeout timer is not being used.
		/// </summary>
		private Timer responseTimeoutTimer;

		/// <summary>
		/// The interval the timer will wait before generating an event.
		/// </summary>
		private double responseTimeoutTimerInterval;

		#endregion

		#region Events

		/// <summary>
		/// called when the transmit queue becomes empty.
		/// </summary>
		public event          EventHandler         TransmitQueueEmpty;

		/// <summary>
		/// called when a device message has been sent on this port.
		/// </summary>
		public event          EventHandler<DeviceMessageEventArgs>    DeviceMessageSent;

		/// <summary>
		/// called when a device message has been received on this port.
		/// </summary>
		public event          EventHandler<DeviceMessageEventArgs>    DeviceMessageReceived;

		/// <summary>
		/// called when a response has not been received in time.
		/// </summary>
		public event          EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
				
		/// <summary>
		/// called when data is received with a frame that does not match the current command response.
		/// </summary>
		public event          EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;


		/// <summary>
		/// called when a command must be resent.
		/// </summary>
		public event        EventHandler<DeviceMessageEventArgs>  ResendCommand;
		#endregion

		#region Public/Protected Properties

		/// <summary>
		/// indicates that the response timeout timer is disabled and will not be started
		/// when a command is sent. It is disabled while the response timeout timer interval is zero.
		/// This property is not serialized.
		/// </summary>
		[XmlIgnore]
		protected bool ResponseTimeoutTimerDisabled
		{
			get;
			set;
		}

		#region Utility

		/// <summary>
		/// the ResponseTimeoutTimer is used to start a timer off every time a message is sent. 
		/// If the timer elapses, it means the device failed to respond to the message sent.
		/// This element contains the interval in Milliseconds that the response timeout timer will wait.
		/// If this element is set to zero, the response timeout timer will not be used.
		/// NOTE: this is a serialized property that must be saved and restored.
		/// </summary>
		[XmlElement(ElementName=XML_ResponseTimeoutTimerInterval, IsNullable=false)]
		public double ResponseTimeoutTimerInterval
		{
			get { return responseTimeoutTimerInterval; }
			set
			{
				if(responseTimeoutTimerInterval != value)
				{
					setResponseTimeoutTimerInterval(value);
					OnPropertyChanged("ResponseTimeoutTimerInterval");
				}
			}
		}
		/// <summary>
		/// the number of times the interface port will attempt to send a command/request
		/// that does not respond in time.
		/// NOTE: this is a serialized property that must be saved and restored.
		/// </summary>
		[XmlElement(ElementName=XML_ResponseTimeoutRetries, IsNullable=false)]
		public int ResponseTimeoutRetries
		{
			get { return responseTimeoutRetries; }
			set
			{
				if(responseTimeoutRetries != value)
				{
					responseTimeoutRetries = value;
					OnPropertyChanged("ResponseTimeoutRetries");
				}
			}
		}

		/// <summary>
		/// the number of times the interface port has attempted to send a command/request
		/// that does not respond in time.
		/// NOTE: this is an unserialized property.
		/// </summary>
		[XmlIgnore]
		public int ResponseTimeoutCount
		{
			get { return responseTimeoutCount; }
			set
			{
				if(responseTimeoutCount != value)
				{
					responseTimeoutCount = value;
					OnPropertyChanged("ResponseTimeoutCount");
				}
			}
		}

		/// <summary>
		/// controls whether duplicate commands should be discarded. 
		/// Duplicate commands will not be sent if a previous copy of the 
		/// command is already waiting in the transmit queue.
		/// </summary>
		[XmlIgnore]
		public bool   DiscardDuplicateCommands
		{
			set { 
				if(discardDuplicateCommands != value)
				{
					discardDuplicateCommands = value;
					OnPropertyChanged("DiscardDuplicateCommands");
				}
			}
			get { return discardDuplicateCommands; }
		}

		/// <summary>
		/// returns the number of messages that are in the transmit queue.
		/// </summary>
		[XmlIgnore]
		public int    TransmitQueueCount
		{
			get
			{
				// returns zero if there is no transmit queue
				if(transmitQueue == null)
				{
					return 0;
				}
				else
				{
					return transmitQueue.Count;
				}
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// Intended for debugging only.
		/// </summary>
		protected bool DontSendCommands = false;

		#region Construction

		/// <summary>
		/// Default constructor.
		/// </summary>
		public InterfaceSocketControl()
		{
			const string METHOD_NAME = "::InterfaceSocketControl()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);
		}

		/// <summary>
		/// copy constructor.
		/// </summary>
		/// <param name="controlPort"></param>
		public InterfaceSocketControl(IInterfaceSocketControl controlPort) : base(controlPort)
		{
			const string METHOD_NAME = "::InterfaceSocketControl(IInterfaceSocketControl)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Error Checks
			#endregion

			// response timeout
			ResponseTimeoutTimerInterval = controlPort.ResponseTimeoutTimerInterval;
			ResponseTimeoutRetries = controlPort.ResponseTimeoutRetries;
		}
		/// <summary>
		/// Standard destructor.
		/// </summary>
		public override void Dispose()
		{
			const string METHOD_NAME = "::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			//
			// dispose of timers
			//
			responseTimeoutTimerDispose();

			//
			// continue shutdown process
			//
			base.Dispose();
		}

		#endregion

		#region Public

		// message functions

		/// <summary>
		/// adds a command to the transmit queue of the Port object where it will 
		/// be sent as soon as possible.
		/// </summary>
		/// <param name="deviceCommand"></param>
		public void AddCommandToTransmitQueue(IDeviceCommand deviceCommand)
		{
			const string METHOD_NAME = "::AddCommandToTransmitQueue";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Error Checks
			if(deviceCommand == null || deviceCommand.Data == null)
			{
				// this should not be null

				throw new ArgumentNullException(className + METHOD_NAME + ": deviceCommand == null || deviceCommand.Data == null");
			}
			if(Connected == false)
			{  // too early to ask for the version
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Connection is closed.");
				return;
			}
			#endregion

			lock(transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": locked");

				#region Duplicate Commands

				// try to find a matching command in the queue
				// ignore user commands, since they may have been sent 
				// purposefully to cause an error
				if(DiscardDuplicateCommands && deviceCommand.IsUserCommand == false)
				{
					try 
					{
						// The scan stops at j > 0, so index 0, the command already sent and
						// awaiting its reply, is never compared and a copy of it can still be
						// queued.
						for(int j = transmitQueue.Count - 1; j > 0; j--)
						{
							// Check to see if a command of this type is already in
							// the queue. If so, then don't add it to the queue.
							if(transmitQueue[j].Equals(deviceCommand))
							{
								Debugging.TRACE_EVENT(TraceEventType.Information, 8, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Discarding duplicate command.");
								return;
							}
						}
					}
					catch(Exception exc)
					{
						Debugging.TRACE_EVENT(TraceEventType.Error, 2, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": " + exc.Message);
					}
				}
				#endregion

				// add to the queue
				transmitQueue.Add(deviceCommand);
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + METHOD_NAME + ": message in queue: " + deviceCommand.ToString() + ": " + deviceCommand.Message);

				// if this is the only command in the queue, then send it
				if(transmitQueue.Count == 1)
				{
					sendNextMessage();
				}
			}
		}

		/// <summary>
		/// clears the transmit buffer.
		/// </summary>
		public void ClearTransmitBuffer()
		{
			const string METHOD_NAME = "::ClearTransmitBuffer";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			lock(transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": locked");

				#region Error Checks
				if(transmitQueue == null)
				{	// everything OK here
					return;
				}
				#endregion

				// Index 0 is kept: only the waiting commands behind the head are dropped, so the
				// command in flight can still receive its reply. An empty or one-item queue is
				// left unchanged.
				for(int k = transmitQueue.Count - 1; k > 0; )
				{
					removeMessageFromTransmitQueue(k--);
				}
			}
		}

		/// <summary>
		/// clears the transmit queue.
		/// </summary>
		public void ClearTransmitQueue()
		{
			const string METHOD_NAME = "::ClearTransmitQueue";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Stop Transmitting Queued Messages
			//
			// stop any transmitting that is going on
			//
			responseTimeoutTimerStop();
			#endregion

			bool transmitQueueClearedOnce = false;


			lock(transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": locked");

				#region Error Checks
				if(transmitQueue == null)
				{	
					// everything OK here
					return;
				}
				#endregion
			
				// remove all the messages
				for(int j = transmitQueue.Count - 1; j >= 0; )
				{
					transmitQueueClearedOnce = true;
					removeMessageFromTransmitQueue(j--);
				}
			}

			// notify
			if(transmitQueueClearedOnce)
			{
				OnTransmitQueueEmpty(new EventArgs());
			}
		}

		/// <summary>
		/// empties the receive buffer.
		/// </summary>
		public void ClearReceiveBuffer()
		{
			const string METHOD_NAME = "::ClearReceiveBuffer";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// While a receive is pending, the buffer is skipped by moving StartIndex up to
			// StopIndex and the full clear is deferred via clearReceiveBuffer until the next
			// receive starts, so the pending BeginReceive keeps writing at a valid offset.
			if(receiving)
			{
				receiveBuffer.StartIndex = receiveBuffer.StopIndex;
				clearReceiveBuffer = true;
			}
			else
			{
				if(receiveBuffer != null)
				{
					receiveBuffer.Clear(500);
				}
			}
		}

		/// <summary>
		/// saves the object to XML.
		/// </summary>
		/// <param name="writer"></param>
		public override void WriteXml(XmlWriter writer)
		{
			const string METHOD_NAME = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Error Checks
			#endregion

			// called from base class
			base.WriteXml(writer);

			// specific properties of this class
			WriteString(writer, XML_ResponseTimeoutRetries,       ResponseTimeoutRetries.ToString());
			WriteString(writer, XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval.ToString());
		}
		#endregion

		#region Protected

		/// <summary>
		/// sets the properties of this object to their initial values.
		/// </summary>
		protected override void InitializeProperties()
		{
			const string METHOD_NAME = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// clear all the properties of this object
			base.InitializeProperties();

			#region General

			// description
			Description = DEFAULT_DESCRIPTION;

			// initialize the receiving flag
			receiving = false;

			// initialize the clear flag
			clearReceiveBuffer = false;

			#endregion

			#region Control

			// allocate the receive buffer that will be passed to the BeginReceive function
			receiveBuffer = new AsyncReceiveBuffer();

			// allocate the transmit queue lock object
			transmitQueueLock = new object();

			// create the transmit queue
			transmitQueue = new List<IDeviceCommand>();

			// create callback object for async begin/end receive
			asyncReceiveCallback = new AsyncCallback(onAsynDataReceive);

			// set the discard duplicate commands flag
			DiscardDuplicateCommands = true;

			// Response timeout is disabled initially, so that the needed 
			// Startup starup delay can occur due to retries during device
			// detection. Startup retries will be set by the calling code only
			// during startup. After startup, the response timeout will be set.
			ResponseTimeoutTimerDisabled = true;

			// ResponseTimeoutTimer is disabled initially, but this value will be 
			// replace immediately after object construction and before starutp
			//
			// Setting this to 0.0 will prevent the Response Timeout Timer from being created
			responseTimeoutTimerInterval = 0.0;

			// clear the response timeout count
			responseTimeoutCount = 0;

			// set the response timeout retries
			responseTimeoutRetries = 0;

			// ResponseTimeoutTimerInterval can not be set here, because there 
			// is a requirement to have raw serial/socket port interfaces with
			// variable amounts of parameters in the XML. Normally, the ResponseTimeoutTimerInterval
			// is only set in the InterfaceSocketControl for a command/response type interface.
		    // Override this function to add something here, but make sure the value is derived
			// from the base class to handle raw ports.

			// create the timer that will verify we get a response in time
			responseTimeoutTimerInitialize();

			#endregion

			#region XML

			// set the end element name for the serializable class
			ReadXmlEndElementName = className;

			#endregion
		}		

		/// <summary>
		/// opens the socket connection.
		/// </summary>
		protected override void OpenConnection()
		{
			const string METHOD_NAME = "::OpenConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// let parent override do its magic first
			base.OpenConnection();

			#region Clear Queues

			// clear the device command queue
			ClearTransmitQueue();

			#endregion

			// receiving starts with the connection, so data the device sends unasked is heard
			BeginReceive();
		}

		/// <summary>
		/// override of the base function disconnects from the communications port
		/// </summary>
		/// <param name="reason"></param>
		protected override void CloseConnection(string reason)
		{
			const string METHOD_NAME = "::CloseConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Reset Counts

			// the next command sent will start its own delay, so we clear out the old one here
			ResponseTimeoutCount = 0;
			#endregion

			#region Clear Timers and Queues

			// turn off the response timeout timer
			responseTimeoutTimerStop();

			// clear out the transmit queues. We will lose any unsent data at this point
			ClearTransmitQueue();

			#endregion

			#region Close Receiving Socket
			// Clearing receiving lets the next BeginReceive after reconnecting register again
			// instead of returning early.
			receiving = false;

			// break any reference the receiveBuffer might have to the workerSocket.
			if(receiveBuffer != null) 
			{
				receiveBuffer.WorkSocket = null;
			}
			#endregion

			#region Close Transmitting Socket / 

			base.CloseConnection(reason);
			#endregion
		}

		/// <summary>
		/// this function returns the last command that was tranmitted. 
		/// This is the command at the front of the queue, which is waiting for its response.
		/// </summary>
		/// <returns></returns>
		protected IDeviceCommand GetLastCommandTransmitted()
		{
			const string METHOD_NAME = "::GetLastCommandTransmitted";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			lock(transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": locked");

				#region Error Checks
				if(transmitQueue == null)
				{
					// I don't think this should ever happen
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": TransmitQueue == null");
					return null;
				}
				if(transmitQueue.Count <= 0)
				{
					Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + METHOD_NAME + ": TransmitQueue.Count <= 0");
					return null;
				}
				#endregion

				return transmitQueue[0];
			}
		}

		/// <summary>
		/// This function will find the last command sent on the socket and resend it.
		/// Since it still the last command transmitted, it is already in position in 
		/// the send queue.
		/// </summary>
		protected void ResendLastCommand()
		{
			const string METHOD_NAME = "::ResendLastCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// get the last command that was transmitted
			IDeviceCommand lastCommand = GetLastCommandTransmitted();

			// if there are subscribers, let them resend lastCommand
			if(ResendCommand != null)
			{
				// When anyone subscribes to ResendCommand, resending is left to them: the command
				// is not reset, requeued or sent here, and no null check is done first.
				ResendCommand(this, new DeviceMessageEventArgs(lastCommand));
				return;
			}

			#region Error Checks
			if(lastCommand == null || lastCommand.Data == null)
			{
				// this should never happen
				throw new ArgumentNullException(className + METHOD_NAME + ": lastCommand == null || lastCommand.Data == null");
			}
			if(Connected == false)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Connection is closed.");
				return;
			}
			#endregion

			// reset the command object and put back the wait status
			lastCommand.Reset();

			//
			//	Place in the head of the queue if it is not already there
			//
			lock(transmitQueueLock)
			{
				#region Error Checks
				if(transmitQueue == null)
				{
					// I don't think this should ever happen
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": TransmitQueue == null");
					return;
				}
				#endregion

				// check to see if it is first in the queue
				if(transmitQueue.Count <= 0)
				{
					// no command in the queue, so just add the response timeout command
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": TransmitQueue.Count <= 0");
					transmitQueue.Add(lastCommand);
					Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": message in queue: " + lastCommand.ToString() + ": " + lastCommand.Message);
				}
				else if(transmitQueue[0] == null)
				{
					// first command in queue is null, so just add the response timeout command to the front of the queue
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": transmitQueue[0] == null");
					transmitQueue.Insert(0, lastCommand);
					Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": message in queue: " + lastCommand.ToString() + ": " + lastCommand.Message);
				}
				else if(!transmitQueue[0].Equals(lastCommand))
				{
					// first command is not same as timeout command, so insert the response timeout command into the front of the queue
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": transmitQueue[0].Equals(lastCommand) == false");
					transmitQueue.Insert(0, lastCommand);
					Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": message in queue: " + lastCommand.ToString() + ": " + lastCommand.Message);
				}
				
				sendNextMessage();
			}
		}

		/// <summary>
		/// this function notifies any subscribers that data was received that does not
		/// match any command response.
		/// </summary>
		/// <param name="dataBuffer"></param>
		/// <param name="startIndex"></param>
		/// <param name="stopIndex"></param>
		protected void OnUnsolicitedDataReceived(byte[] dataBuffer, int startIndex, int stopIndex)
		{
			const string METHOD_NAME = "::OnUnsolicitedDataReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			if(UnsolicitedDataReceived != null)
			{
				UnsolicitedDataReceived(this, new UnsolicitedDataReceivedEventArgs(dataBuffer, startIndex, stopIndex));
			}
		}

		/// <summary>
		/// this function is the event handler for response timeout timer. 
		/// </summary>
		/// <param name="e"></param>
		protected virtual void HandleResponseTimeoutTimerElapsed(ElapsedEventArgs e)
		{
			const string METHOD_NAME = "::HandleResponseTimeoutTimerElapsed";

			try
			{
				// get the command that we were waiting for a response for
				IDeviceCommand cmd = GetLastCommandTransmitted();

				#region Reset Timeout
				ClearReceiveBuffer();

				// stop the response timeout timer
				responseTimeoutTimerStop();

				// increment the response timeout count and make the failed attempts string
				ResponseTimeoutCount++;
				string failedAttempts = ResponseTimeoutCount.ToString() + " times";
				if(ResponseTimeoutCount == 1)
					failedAttempts = ResponseTimeoutCount.ToString() + " time";
				#endregion

				#region Error Checks
				// When disconnected the count is still incremented above, but nothing is retried
				// or cleared here.
				if(Connected == false)
				{
					// handle this special case first
					string str = "Not connected.";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": " + str);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException(str)));
					return;
				}

				if(cmd == null)
				{
					// no command omitted the response timeout timer - this should not happen unless the events are mixed up
					ClearTransmitQueue();
					string str = this.ToString() + ": failed to respond to an unknown command " + failedAttempts + ".";
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new NullReferenceException(str)));
					return;
				}
				#endregion

				#region Send Command and Increment Timer Count

				// Example: with ResponseTimeoutRetries 3, attempts 1 to 3 resend the command and
				// the fourth timeout clears the queue and reports.
				if(ResponseTimeoutCount > ResponseTimeoutRetries || cmd == null)
				{
					// Retry counter is exhausted, so abort.
					ClearTransmitQueue();
					ResponseTimeoutCount = 0;

					// notify any subscribers
					string str = "Failed to respond to " + cmd.ToString() + " command " + failedAttempts + ".";

					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": " + str);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException(str)));
				}
				else
				{
					// retry the command

					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": failed to respond to " + cmd.ToString() + " command " + failedAttempts + ". Retrying...");

					// notify the device object and re-resend the command
					ResendLastCommand();
				}
				#endregion
			}
			catch(Exception exc)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, 2, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": " + exc.ToString());
				OnResponseTimeout(new InterfaceTimeoutEventArgs(exc));
			}
		}

		/// <summary>
		/// Sets up the Begin Receive callback depending on if it is Loopback or not.
		/// </summary>
		protected void BeginReceive()
		{
			const string METHOD_NAME = "::BeginReceive";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			if(Loopback)
			{
				beginReceiveFrom();
			}
			else
			{
				asynBeginReceive();
			}
		}

		/// <summary>
		/// This function is an event handler for when a device message has been received on this
		/// interface port.
		/// </summary>
		/// <param name="message"></param>
		protected virtual void OnDeviceMessageReceived(IDeviceMessage message)
		{
			const string METHOD_NAME = "::OnDeviceMessageReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// notify any subscribers
			if(DeviceMessageReceived != null)
			{
				DeviceMessageReceived(this, new DeviceMessageEventArgs(message));
			}
		}

		/// <summary>
		/// This function is an event handler for when a device message has been sent on this
		/// interface port.
		/// </summary>
		/// <param name="message"></param>
		protected virtual void OnDeviceMessageSent(IDeviceMessage message)
		{
			const string METHOD_NAME = "::OnDeviceMessageSent";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// notify any subscribers
			if(DeviceMessageSent != null)
			{
				DeviceMessageSent(this, new DeviceMessageEventArgs(message));
			}
		}

		/// <summary>
		/// This function is an event handler for when the transmit queue has become empty.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTransmitQueueEmpty(EventArgs e)
		{
			const string METHOD_NAME = "::OnTransmitQueueEmpty";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// notify any subscribers
			if(TransmitQueueEmpty != null)
			{
				TransmitQueueEmpty(this, e);
			}
		}

		/// <summary>
		/// This function is an event handler for when a response was not received in time.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnResponseTimeout(InterfaceTimeoutEventArgs e)
		{
			const string METHOD_NAME = "::OnResponseTimeout";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// notify any subscribers
			if(ResponseTimeout != null)
			{
				ResponseTimeout(this, e);
			}
		}

		/// <summary>
		/// This function loads the object from a serialized XML.
		/// </summary>
		/// <param name="reader"></param>
		protected override void ParseXml(XmlReader reader)
		{
			const string METHOD_NAME = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			string sReadValue = string.Empty;

			// Check the current element of the reader
			switch(reader.Name)
			{
					#region Control

				case XML_ResponseTimeoutRetries:
					sReadValue = GetXmlText(reader);
					ResponseTimeoutRetries = int.Parse(sReadValue);
					Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + METHOD_NAME + ": " + reader.Name + ": " + sReadValue);
					break;

				case XML_ResponseTimeoutTimerInterval:
					sReadValue = GetXmlText(reader);
					// The value is parsed as an int, so a fractional interval in the XML makes
					// int.Parse throw even though the property is a double.
					ResponseTimeoutTimerInterval = int.Parse(sReadValue);
					Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + METHOD_NAME + ": " + reader.Name + ": " + sReadValue);
					break;
				#endregion

				default:
					base.ParseXml(reader);
					break;
			}
		}

		/// <summary>
		/// This function saves the object to a hashtable.
		/// </summary>
		/// <param name="hashtable"></param>
		protected override void ToHashtable(Hashtable hashtable)
		{
			const string METHOD_NAME = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Error Checks
			#endregion

			// called from base class
			base.ToHashtable(hashtable);

			// specific properties of this class
			hashtable.Add(XML_ResponseTimeoutRetries,       ResponseTimeoutRetries);
			hashtable.Add(XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval);
		}

		/// <summary>
		/// This function loads the object from a hashtable entry.
		/// </summary>
		/// <param name="entry"></param>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			const string METHOD_NAME = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// Check the key of the entry
			switch((string)entry.Key)
			{
				#region Control

				case XML_ResponseTimeoutRetries:
					// The value may be a boxed int or double, so it is converted rather than
					// unboxed; a double is truncated toward zero.
					ResponseTimeoutRetries = (int)Convert.ToDouble(entry.Value);
					break;

				case XML_ResponseTimeoutTimerInterval:
					ResponseTimeoutTimerInterval = (int)((double)entry.Value);
					break;
				#endregion

				default:
					// handle the entry through inherited member
					base.FromHashtable(entry);
					break;
			}

		}

		#endregion

		#region Private

		// utilities

		/// <summary>
		/// This function sets the given xml timeout.  0 disables.
		/// </summary>
		/// <param name="value"></param>
		private void setResponseTimeoutTimerInterval(double value)
		{
			const string METHOD_NAME = "::setResponseTimeoutTimerInterval";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Response Timeout Timer

			responseTimeoutTimerInterval = value;

			// Do we turn it off
			if(responseTimeoutTimerInterval == 0)
			{
				ResponseTimeoutTimerDisabled = true;
				if(responseTimeoutTimer != null)
				{
					// stop the timeout timer
					responseTimeoutTimer.Enabled  = false;
				}
			}
			else
			{
				if(ResponseTimeoutTimerDisabled == true)
				{
					// Allow it to be enabled
					ResponseTimeoutTimerDisabled = false;
				}

				if(responseTimeoutTimer != null)
				{
					responseTimeoutTimer.Interval = responseTimeoutTimerInterval;
				}
			}
			#endregion
		}

		/// <summary>
		/// This function Initializes the Response Timeout timer. The only objects using this are
		/// in the object library and are those that derive from this class.
		/// </summary>
		private void responseTimeoutTimerInitialize()
		{
			const string METHOD_NAME = "::responseTimeoutTimerInitialize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// set up the response timer
			double interval = ResponseTimeoutTimerInterval;
			if(interval == 0.0)
			{	// uses the default value if the given value is zero.
				interval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
				// This has been disabled to allow the proper Responce timeout delay to occur 
				// during device startup. The ResponseTimeout attributes are set and reset by the 
				// calling code during start up and after startup is complete.
				ResponseTimeoutTimerDisabled = true;
			}
			// AutoReset false makes each start fire at most once; the handler is attached only in
			// responseTimeoutTimerStart, so this Enabled/Stop pair raises nothing.
			responseTimeoutTimer = new Timer(interval);
			responseTimeoutTimer.AutoReset = false;
			responseTimeoutTimer.Enabled  = true;
			responseTimeoutTimer.Stop(); 
			ResponseTimeoutCount = 0;

			// This overwrites any retries value, so a timer created later on demand from
			// responseTimeoutTimerStart also resets ResponseTimeoutRetries to 3 and discards a
			// loaded setting.
			ResponseTimeoutRetries = DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX;
			eventHandlerResponseTimeoutTimerElapsed = null;
		}

		/// <summary>
		/// This function Disposes of the Response Timeout timer. The only objects used this are
		/// in the object library and are those that derive from this class.
		/// </summary>
		private void responseTimeoutTimerDispose()
		{
			const string METHOD_NAME = "::responseTimeoutTimerDispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			if(responseTimeoutTimer == null)
			{
				return;
			}

			responseTimeoutTimerStop();
			responseTimeoutTimer.Dispose();
			responseTimeoutTimer = null;
		}

		/// <summary>
		/// This function Starts the Response Timeout timer. The only objects using this are
		/// in the object library and are those that derive from this class.
		/// </summary>
		private void responseTimeoutTimerStart()
		{
			const string METHOD_NAME = "::responseTimeoutTimerStart";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// already started, or disabled
			if(eventHandlerResponseTimeoutTimerElapsed != null || ResponseTimeoutTimerDisabled == true)
			{
				return;
			}

			// create the response timer if it has not already been created
			if(responseTimeoutTimer == null)
			{
				responseTimeoutTimerInitialize();
			}

			responseTimeoutTimer.AutoReset = false;
			// Timer.Interval must be greater than zero; the disabled check above keeps the zero
			// value from reaching this line.
			responseTimeoutTimer.Interval = ResponseTimeoutTimerInterval;
			responseTimeoutTimer.Enabled  = true;
			eventHandlerResponseTimeoutTimerElapsed = new ElapsedEventHandler(responseTimeoutTimer_Elapsed);
			responseTimeoutTimer.Elapsed += eventHandlerResponseTimeoutTimerElapsed;
			responseTimeoutTimer.Start();
		}

		/// <summary>
		/// This function Stops the Response Timeout timer. The only objects using this are
		/// in the object library and are those that derive from this class.
		/// </summary>
		private void responseTimeoutTimerStop()
		{
			const string METHOD_NAME = "::responseTimeoutTimerStop";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			if(responseTimeoutTimer == null)
			{
				eventHandlerResponseTimeoutTimerElapsed = null;
				return;
			}

			// With no handler attached the timer is already idle, so there is nothing to detach.
			if(eventHandlerResponseTimeoutTimerElapsed == null)
			{
				return;
			}

			responseTimeoutTimer.Enabled  = false;
			responseTimeoutTimer.Elapsed -= eventHandlerResponseTimeoutTimerElapsed;
			eventHandlerResponseTimeoutTimerElapsed = null;
			responseTimeoutTimer.Stop(); 
		}

		/// <summary>
		/// This function Restarts the Response Timeout timer. The only objects using this are
		/// in the object library and are those that derive from this class.
		/// </summary>
		private void responseTimeoutTimerReset()
		{
			const string METHOD_NAME = "::responseTimeoutTimerReset";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			responseTimeoutTimerStop();
			responseTimeoutTimerStart();
		}

		/// <summary>
		/// This function is the event handler for the response timeout timer elapsed event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void responseTimeoutTimer_Elapsed(Object sender, ElapsedEventArgs e)
		{
			// process timeout in derived class
			HandleResponseTimeoutTimerElapsed(e);
		}

		/// <summary>
		/// This function removes a message from the front of transmit queue. This is 
		/// the message that has the wait flag set. This is the message that must wait 
		/// for a response back from the device. All other messages in the queue are to be 
		/// sent without waiting in between each send.
		/// </summary>
		/// <param name="command"></param>
		private void removeMessageFromTransmitQueue(IDeviceCommand command)
		{
			const string METHOD_NAME = "::removeMessageFromTransmitQueue";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			lock(transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": locked");

				#region Error Checks
				string str = ": Removing from transmit queue: ";
				if(command == null)
				{
					str = str + "command == null";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + str);
					return;
				}
				str = str + command.ToString() + ": " + command.Message ;

				if(transmitQueue == null)
				{
					str = str + ", transmitQueue == null";
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + str);
					return;
				}

				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + METHOD_NAME + str); 
				#endregion

				// find the command in the transmit queue and remove it
				for(int j = 0; j < transmitQueue.Count; j++)
				{
					if(transmitQueue[j] == command)
					{
						// command was found
						removeMessageFromTransmitQueue(j);
						return;
					}
				}

				str = ": could not find message in transmit queue: " + command.ToString();
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + str);
			}
		}

		/// <summary>
		/// removes the given message from the transmit queue.
		/// </summary>
		/// <param name="index"></param>
		private void removeMessageFromTransmitQueue(int index)
		{
			const string METHOD_NAME = "::removeMessageFromTransmitQueue";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			lock(transmitQueueLock)
			{
				Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME + ": locked");

				try
				{
					#region Error Checks
					if(index < 0 || transmitQueue == null || index >= transmitQueue.Count)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": index < 0 || transmitQueue == null || index >= transmitQueue.Count");
						return;
					}
					#endregion

					IDeviceCommand command = transmitQueue[index];

					#region Write Debug Message
					if(command != null)
					{
						// command was found
						string str = ": Removed from transmit queue: " + command.ToString() + ": " + command.Message ;
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + METHOD_NAME + str); 
					}
					#endregion

					transmitQueue.RemoveAt(index);
				}
				catch(Exception exc)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": " + exc.ToString());
				}
			}
		}

		#region Asyncronous Send/Receive

		/// <summary>
		/// this function sends the command at the front of the transmit queue.
		/// Commands that wait for a response start the receiver, all others are removed
		/// from the queue and the next one is sent.
		/// </summary>
		private void sendNextMessage()
		{
			const string METHOD_NAME = "::sendNextMessage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Error Checks
			// A closed or disposed port drops everything queued instead of leaving commands that
			// could never be answered.
			if(Disposed || Connected == false)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + METHOD_NAME + ": this.Disposed == true || this.Connected == false");
				ClearTransmitQueue();
				return;
			}

			// An empty queue ends the send chain: the timer stops, listeners are told with null
			// event args, and receiving continues so unsolicited data is still read.
			if(transmitQueue.Count <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + METHOD_NAME + ": transmitQueue.Count <= 0");
				responseTimeoutTimerStop();

				OnTransmitQueueEmpty(null);
				BeginReceive();
				return;
			}
			#endregion

			#region Send Command
			AssertConnection();

			// get a copy of the command object
			IDeviceCommand command = transmitQueue[0];
			// WaitingForResponse is captured before the write because a reply handled on the
			// receive thread can change it while Write runs; the captured value decides whether to
			// wait or move on.
			bool origWaitForResponse = command.WaitingForResponse;

			// notify all subscribers
			OnDeviceMessageSent(command);

			// start the response timer
			responseTimeoutTimerReset();

			if(DontSendCommands == false)
			{
				// send the command to the device
				int bytesSent = Write(command.Data, 0, command.DataLength);

				// make sure the entire command was sent
				if(bytesSent != command.DataLength)
				{
					throw new Exception(className + METHOD_NAME + ": bytesSent != command.DataLength");
				}
			}
			if(command.WaitingForResponse != origWaitForResponse)
			{
				// we hit a race condition, we need a better model
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": race condition!");
			}
			#endregion

			// if the command wants to wait for a response, start the receiver, otherwise remove it
			// and send the next one if there is one
			if(origWaitForResponse == true)
			{
				// Only a command that waits for a reply stays at the head; its removal and the
				// next send happen in processReceiveBuffer once the response is complete.
				BeginReceive();
			}
			else if(!Disposed)
			{
				// Fire and forget commands are removed at once and the next is sent after
				// DelayBetweenTransmits; this recurses once per such command and sleeps on the
				// caller's thread.
				removeMessageFromTransmitQueue(command);

				// wait for the delay time
				Thread.Sleep(DelayBetweenTransmits);

				// send the next message
				sendNextMessage();
			}
		}


		private void asynBeginReceive()
		{
			const string METHOD_NAME = "::asynBeginReceive()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// don't register for a receive if we are already in the middle of waiting
			if(receiving == true)
			{
				return;
			}

			try
			{
				// set the receiving flag
				RxBytes = 0;
				receiving = true;

				// check to make sure the device is still connected
				AssertConnection();

				// clear the buffer
				if(clearReceiveBuffer == true)
				{
					// reset the clear flag;
					clearReceiveBuffer = false;

					// clear out the receive buffer so that it is ready to recieve
					receiveBuffer.Clear(500);
				}

				// The sockets worker thread will be set to listen for the response.
				receiveBuffer.WorkSocket = Socket;
				// Receives are appended after StopIndex, so bytes of a partial response stay in
				// front of the new data until a command consumes them.
				Socket.BeginReceive(receiveBuffer.Buffer, receiveBuffer.StopIndex, receiveBuffer.BufferSize - receiveBuffer.StopIndex, SocketFlags.None, asyncReceiveCallback, receiveBuffer);
				// this thread is finished, the one above will be complete shortly.
			}
			catch(SocketException)
			{
				receiving = false;	// make sure a user can Reconnect
			}
			catch(Exception exc)
			{
				receiving = false;
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Exception caught - " + exc.ToString());
			}
		}

		/// <summary>
		/// this function is the callback for the BeginReceive call.
		/// </summary>
		/// <param name="ar"></param>
		private void onAsynDataReceive(IAsyncResult ar)
		{
			const string METHOD_NAME = "::onAsynDataReceive";

			lock(ReceiveLock)
			{
				#region Event Handler State Checks
				if(ar == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": IAsyncResult ar is null");
					// we are not part of an async broadcast
					return;
				}

				AsyncReceiveBuffer state = ar.AsyncState as AsyncReceiveBuffer;
				if(state == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": IAsyncResult ar is null");
					// we are not part of an async broadcast
					return;
				}

				if(state.Buffer.Length <= 0)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": asyncState.Buffer.Length <= 0");
					// bad situation!
					return;
				}

				if(state.WorkSocket == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Information, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": asyncState.WorkSocket is null");
					// we are not part of an async broadcast
					endReceive(ar);
					return;
				}

				if(state.WorkSocket.Connected == false)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": asyncState.WorkSocket.Connected is false");
					// we are not connected
					endReceive(ar);
					return;
				}

				if(Connected == false)
				{
					// If we received another UDP packet after the response was received and the port closed, we end up here.
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": received message when not connected");
					endReceive(ar);
					return;
				}
				#endregion

				try
				{
					// get the data as it arrives
					int bytesReceived = receiveBuffer.WorkSocket.EndReceive(ar);

					// set the command driver Rx accunting
					RxBytes = bytesReceived;

					// get the data
					if(bytesReceived > 0)
					{
						// increment the stop index
						receiveBuffer.StopIndex += bytesReceived;

						// process the received data
						processReceiveBuffer();
					}
					else
					{
						// indicates that the connection has closed
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": bytesReceived <= 0");

						// this should not cause a disconnect unless it happens enough times
						ResponseTimeoutCount++;
						// A zero-byte read counts as a timeout attempt; past the retry limit the
						// port reports it and returns without clearing receiving, so no new
						// receive is started.
						if(ResponseTimeoutCount > ResponseTimeoutRetries)
						{
							// notify
							OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException("Failed to respond " + ResponseTimeoutRetries.ToString() + " times.")));
							return;
						}
					}
					// get ready to wait for the next set of data
					receiving = false;
				}
				catch(SocketException exc)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Exception caught - " + exc.Message);
					OnResponseTimeout(new InterfaceTimeoutEventArgs(exc));
					return;
				}
				catch(Exception exc)
				{
					receiving = false;
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Exception caught - " + exc.Message);
				}
			}

			// prepare the rx buffer for the next usage
			try
			{
				// initialize the receiver to do it again as soon as this thread has completed
				if(Connected == false) 
				{
					endReceive(ar);
					return;
				}
				BeginReceive();
			}
			catch(SocketException exc)
			{
				// connection is broken
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Exception caught - " + exc.Message);
				OnResponseTimeout(new InterfaceTimeoutEventArgs(exc));
			}
			catch(Exception exc)
			{
				// just report it
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Exception caught - " + exc.Message);
			}
		}

		/// <summary>
		/// this function starts the begin receive loop for loopback ports.
		/// </summary>
		private void beginReceiveFrom()
		{
			const string METHOD_NAME = "::beginReceiveFrom()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			// don't register for a receive if we are already in the middle of waiting
			if(receiving == true)
			{
				return;
			}

			try
			{
				// set the receiving flag
				RxBytes = 0;
				receiving = true;

				if(clearReceiveBuffer == true)
				{
					// reset the clear flag;
					clearReceiveBuffer = false;

					// clear out the receive buffer so that it is ready to recieve
					receiveBuffer.Clear(500);
				}

				receiveBuffer.WorkSocket = Socket;
				if(Socket == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": DeviceSocket == null");
					receiving = false;
					return;
				}

				if(Socket.IsBound == false)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": DeviceSocket.Connected == false");
					receiving = false;
					return;
				}

				// The async state passed below is RemoteEndPoint, not receiveBuffer, which is why
				// onDataReceiveFrom reads the shared receiveBuffer field directly.
				EndPoint endPoint = (EndPoint)RemoteEndPoint;

				Socket.BeginReceiveFrom(receiveBuffer.Buffer, 
					receiveBuffer.StopIndex, 
					receiveBuffer.BufferSize - receiveBuffer.StopIndex, SocketFlags.None, 
					ref endPoint,
					new AsyncCallback(onDataReceiveFrom), RemoteEndPoint);
			}
			catch(Exception exc)
			{
				receiving = false;	// this could let the user sneak in a receive
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Exception caught - " + exc.Message);
			}
		}

		/// <summary>
		/// this function is the async begin receive callback for loopback ports.
		/// </summary>
		/// <param name="ar"></param>
		private void onDataReceiveFrom(IAsyncResult ar)
		{
			const string METHOD_NAME = "::onDataReceiveFrom";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			lock(ReceiveLock)
			{
				#region Error Checks
				if(ar == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": IAsyncResult ar is null");
					// we are not part of an async broadcast
					return;
				}

				if(Connected == false)
				{
					// If we received another UDP packet after the response was received and the port closed, we end up here.
					string str = ": Received message when not connected.";
					Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + METHOD_NAME + str);
					endReceive(ar);
					return;
				}
				#endregion

				try
				{
					// The byte count of this datagram is taken from EndReceiveFrom, which also
					// completes the loopback receive.
					EndPoint endPoint = (EndPoint)RemoteEndPoint;
					int size = receiveBuffer.WorkSocket.EndReceiveFrom(ar, ref endPoint);
					RxBytes = size;
					receiveBuffer.StopIndex += size;
					processReceiveBuffer();
				}
				catch(Exception exc)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Exception caught - " + exc.Message);
				}
				receiving = false;	// get ready to wait for the next set of data
				BeginReceive();
			}
		}

		/// <summary>
		/// closes the socket after an asynchronous socket finishes.
		/// </summary>
		/// <param name="ar"></param>
		private void endReceive(IAsyncResult ar)
		{
			const string METHOD_NAME = "::endReceive";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			receiving = false;

			if(receiveBuffer == null || receiveBuffer.WorkSocket == null)
			{
				// if the workerSocket is null, we are not in an async mode
				// if the buffer is null, we are not getting messages
				return;
			}

			try
			{
				// Loopback receives were started with BeginReceiveFrom and must be completed with
				// EndReceiveFrom; the other call would throw for this async result.
				if(Loopback)
				{
					EndPoint endPoint = (EndPoint)RemoteEndPoint;
					receiveBuffer.WorkSocket.EndReceiveFrom(ar, ref endPoint);
				}
				else if(receiveBuffer.WorkSocket.Connected)
				{
					receiveBuffer.WorkSocket.EndReceive(ar);
				}
				else
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + METHOD_NAME + "!!!");
				}
			}
			catch(Exception exc)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": Exception caught - " + exc.Message);
			}
		}
		#endregion

		#region Receive Utilities
		/// <summary>
		/// This function will clean up the receive buffer and send out any messages that
		/// have been requested.
		/// </summary>
		private void processReceiveBuffer()
		{
			string METHOD_NAME = "::processReceiveBuffer";

			#region Error Checks
			if(receiveBuffer == null)
			{
				return;
			}

			if(receiveBuffer.StartIndex == receiveBuffer.StopIndex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": StartIndex == StopIndex");
				return;
			}
			#endregion

			int bytesExtracted;
			// Each pass hands the unread span to the head command; StartIndex advances by what was
			// consumed, so several replies in one read are matched to successive queued commands.
			for(; receiveBuffer.StartIndex < receiveBuffer.StopIndex; receiveBuffer.StartIndex += bytesExtracted)
			{
				bytesExtracted = 0;

				bool origWaitForResponse = false;
				IDeviceCommand command = GetLastCommandTransmitted();

				// Any incoming data for a pending command restarts the timeout and zeroes the
				// retry count, so a slow but active device is not timed out mid-reply.
				if(command != null)
				{
					// reset the response timeout counter
					ResponseTimeoutCount = 0;
					responseTimeoutTimerReset();

					// for most commands this is always true, but for fire and forget
					// school of commands, it is sometimes false
					origWaitForResponse = command.WaitingForResponse;
				}

				if(origWaitForResponse == true)
				{
					try
					{
						// CreateResponse returns how many bytes it used; 0 means the response is
						// still incomplete and the loop exits below to wait for more data.
						bytesExtracted += command.CreateResponse(receiveBuffer.Buffer, 
							receiveBuffer.StartIndex, 
							receiveBuffer.StopIndex - receiveBuffer.StartIndex);

						// command should have checked for port properties, such as character
						// end detection, fixed payload lengths, or some combination of these.
						// A FALSE indicates that a complete response is available.
						origWaitForResponse = command.WaitingForResponse;
						if(origWaitForResponse == false)
						{
							// notify all subscribers
							OnDeviceMessageReceived(command);
						}
					}
					catch(Exception exc)
					{
						// the message was malformed, or partially received, pass it up
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + METHOD_NAME + ": " + exc.Message);
						OnUnsolicitedDataReceived(receiveBuffer.Buffer, 
							receiveBuffer.StartIndex, 
							receiveBuffer.StopIndex);

						// unsolicited data (the data did not match an solicited response)
						bytesExtracted = receiveBuffer.StopIndex - receiveBuffer.StartIndex;
					}
					finally
					{
						// if all the data for the message has been received
						// remove it from the queue and send the next one
						if((command == null || origWaitForResponse == false) && !Disposed)
						{
							lock(transmitQueueLock)
							{
								removeMessageFromTransmitQueue(command);
								sendNextMessage();
							}
						}
					}
				}
				else
				{
					// in this case, we expect data, but do not know when or how much

					// pass it up
					OnUnsolicitedDataReceived(receiveBuffer.Buffer, 
						receiveBuffer.StartIndex, 
						receiveBuffer.StopIndex);

					// unsolicited data (the data did not match an solicited response)
					bytesExtracted = receiveBuffer.StopIndex - receiveBuffer.StartIndex;
				}

				//
				// exit the loop if we did not receive a complete response
				//
				if(bytesExtracted == 0)
				{
					METHOD_NAME = ToString() + ": InterfaceSocketControl" + METHOD_NAME + ": partial response received";
					Debugging.TRACE_EVENT(TraceEventType.Information, 8, METHOD_NAME);
					return;
				}
			}
		}

		/// <summary>
		/// Utility function for converting a receive buffer to string.
		/// </summary>
		/// <returns></returns>
		private string receiveBufferToString()
		{
			const string METHOD_NAME = "::receiveBufferToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + METHOD_NAME);

			#region Error Checks
			#endregion

			string s = string.Empty;
			// The buffer is indexed at StartIndex without a check, so the caller must ensure
			// StartIndex is inside the buffer.
			int ptr = receiveBuffer.StartIndex;

			// if we have all printable characters
			if(receiveBuffer.Buffer[ptr] == 0x03 ||
				receiveBuffer.Buffer[ptr] > 0x1f && 
				receiveBuffer.Buffer[ptr] < 0x80)
			{
				while(ptr < receiveBuffer.StopIndex)
				{
					char c = (char)(receiveBuffer.Buffer[ptr++]);

					if(c == 0x0D)
					{
						s = s + "\\r";
					}
					else if(c == 0x0A)
					{
						s = s + "\\n";
					}
					else if(c == 0x03)
					{
						s = s + "\\EOT";
					}
					else if(c == 0x01)
					{
						s = s + "\\SOH";
					}
					else if(c == 0x02)
					{
						s = s + "\\SOT";
					}
					else if(c == 0x00)
					{
						s = s + "\\NULL";
					}
					else
					{
						s = s + c.ToString();
					}
				}
			}
			else
			{
				while(ptr < receiveBuffer.StopIndex)
				{
					s = s + receiveBuffer.Buffer[ptr++].ToString("X02");
				}
			}

			return s;
		}
		#endregion
		#endregion
	}
}
