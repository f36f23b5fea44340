/*
 * Drives a serial device as a request/response link. Callers queue commands; only the command at
 * the head of the queue is on the wire at a time. Incoming bytes are read into a circular receive
 * buffer on the serial port's data-received thread. They are parsed against the head command, or
 * handed out as unsolicited data when nothing is awaiting a reply. A one-shot timer runs on a
 * separate thread and retries or abandons the head command when no reply arrives. The caller
 * threads, the data-received thread and the timer thread all reach the queue under one lock
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;

namespace CommonLibrary.IO
    {
    /// <summary>
    /// Adds a transmit queue, response parsing and a response timeout with retries on top of the
    /// serial interface. Only the retry count and the timeout interval are added to its XML form.
    /// </summary>
    [XmlRoot("InterfaceSerialControl")]
    public class InterfaceSerialControl : InterfaceSerial, IInterfaceSerialControl

        {
        /// <summary>
        /// Prefix used in every trace message of this class; it is also the end-element name that
        /// XML reading stops at.
        /// </summary>
        private const string className = "InterfaceSerialControl";

        /// <summary>
        /// Timer interval used in milliseconds, since System.Timers.Timer takes milliseconds, when
        /// the timer is created while the configured interval is still 0.
        /// </summary>
        public const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1000;

        /// <summary>
        /// Number of retries installed when the timer is first created, which overrides the 0 set
        /// just before in InitializeProperties.
        /// </summary>
        public const int DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX = 3;

        /// <summary>
        /// XML element and hashtable key for the retry count.
        /// </summary>
        private const string XML_ResponseTimeoutRetries = "Retries";

        /// <summary>
        /// XML element and hashtable key for the timeout interval.
        /// </summary>
        private const string XML_ResponseTimeoutTimerInterval = "Timeout";

        /// <summary>
        /// How many resends of the head command are allowed before the timeout is reported. A value
        /// of 3 means the fourth consecutive timeout gives up.
        /// </summary>
        private int responseTimeoutRetries;

        /// <summary>
        /// Consecutive timeouts for the current head command. It goes back to 0 when any bytes
        /// arrive, when the limit is exceeded and when the connection closes.
        /// </summary>
        private int responseTimeoutCount;

        /// <summary>
        /// When false, sendNextMessage still runs the queue, the events and the timer, but writes
        /// no bytes to the port.
        /// </summary>
        protected bool SendCommands;

        /// <summary>
        /// True while the interval is 0. While it is set, responseTimeoutTimerStart does nothing,
        /// so no timeout can fire.
        /// </summary>
        [XmlIgnore]
        protected bool ResponseTimeoutTimerDisabled { get; set; }


        /// <summary>
        /// Guards transmitQueue across caller threads, the data-received thread and the timer
        /// thread. Monitor locks are reentrant, so the nested calls made while it is held do not
        /// block themselves.
        /// </summary>
        private object transmitQueueLock;

        /// <summary>
        /// When true, a non-user command equal to one already queued behind the head is dropped
        /// rather than queued again.
        /// </summary>
        private bool discardDuplicateCommands;

        /// <summary>
        /// Non-null exactly while this object is subscribed to the port's DataReceived event. It
        /// keeps beginReceive and endReceive from subscribing or unsubscribing twice.
        /// </summary>
        private SerialDataReceivedEventHandler eventHandlerSerialDataReceived;

        /// <summary>
        /// Non-null exactly while the timeout timer is armed. Start checks it to avoid arming
        /// twice, and stop checks it to know there is something to detach.
        /// </summary>
        private ElapsedEventHandler eventHandlerResponseTimeoutTimerElapsed;

        /// <summary>
        /// Holds received bytes between StartIndex (first unparsed byte) and StopIndex (one past
        /// the last byte read).
        /// </summary>
        private CircularBuffer receiveBuffer;

        /// <summary>
        /// Index 0 is the command currently sent or about to be sent. Later entries wait their
        /// turn, and an entry leaves only after it has been sent and no longer waits for a
        /// response.
        /// </summary>
        private List<IDeviceCommand> transmitQueue;

        private System.Timers.Timer responseTimeoutTimer;

        /// <summary>
        /// 0 means the response timeout is switched off; see setResponseTimeoutTimerInterval.
        /// </summary>
        private double responseTimeoutTimerInterval;


        /// <summary>
        /// Raised from sendNextMessage when it finds the queue empty. Handlers receive null event
        /// args.
        /// </summary>
        public event EventHandler TransmitQueueEmpty;

        /// <summary>
        /// Raised just before the head command's bytes are written, and before the timer is
        /// re-armed.
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;

        /// <summary>
        /// Raised when a head command that was waiting for a response stops waiting after parsing
        /// received bytes.
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs> DeviceMessageReceived;

        /// <summary>
        /// Raised for a final timeout, for a failure inside timeout handling, and for read IO or
        /// timeout errors on the port.
        /// </summary>
        public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;

        /// <summary>
        /// Raised with the received range when no queued command is waiting for a response.
        /// </summary>
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        /// <summary>
        /// When it has a subscriber, a retry is handed entirely to that subscriber and the queue is
        /// left untouched.
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs> ResendCommand;


        /// <summary>
        /// Setting a different value goes through setResponseTimeoutTimerInterval, so 0 disables
        /// the timeout and any other value re-enables it. PropertyChanged is raised only when the
        /// value changes.
        /// </summary>
        [XmlElement(XML_ResponseTimeoutTimerInterval, IsNullable = false)]
        public double ResponseTimeoutTimerInterval
            {
            get
                {
                return this.responseTimeoutTimerInterval;
                }
            set
                {
                if (this.responseTimeoutTimerInterval != value)
                    {
                    this.setResponseTimeoutTimerInterval(value);
                    this.OnPropertyChanged();
                    }
                }
            }


        [XmlElement(XML_ResponseTimeoutRetries, IsNullable = false)]
        public int ResponseTimeoutRetries
            {
            get
                {
                return this.responseTimeoutRetries;
                }
            set
                {
                if (this.responseTimeoutRetries != value)
                    {
                    this.responseTimeoutRetries = value;
                    this.OnPropertyChanged();
                    }
                }
            }


        /// <summary>
        /// Not serialized. Writes raise PropertyChanged only on a real change, and the increment in
        /// the timeout handler goes through this setter.
        /// </summary>
        [XmlIgnore]
        public int ResponseTimeoutCount
            {
            get
                {
                return this.responseTimeoutCount;
                }
            set
                {
                if (this.responseTimeoutCount != value)
                    {
                    this.responseTimeoutCount = value;
                    this.OnPropertyChanged();
                    }
                }
            }

        [XmlIgnore]
        public bool DiscardDuplicateCommands
            {
            get
                {
                return this.discardDuplicateCommands;
                }
            set
                {
                if (this.discardDuplicateCommands != value)
                    {
                    this.discardDuplicateCommands = value;
                    this.OnPropertyChanged();
                    }
                }
            }

        /// <summary>
        /// Read without taking the queue lock, so the value can already be stale when the caller
        /// uses it.
        /// </summary>
        [XmlIgnore]
        public int TransmitQueueCount
            {
            get
                {
                if (this.transmitQueue == null)
                    {
                    return 0;
                    }
                else
                    {
                    return this.transmitQueue.Count;
                    }
                }
            }


        /// <summary>
        /// Property defaults come from InitializeProperties, which the base constructor is expected
        /// to invoke; this constructor only traces.
        /// </summary>
        public InterfaceSerialControl() : base()
            {
            string me = "::InterfaceSerialControl()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);
            }


        /// <summary>
        /// Copies the timeout settings through the public setters after the base copy, so the
        /// disabled flag and the timer interval follow the copied interval.
        /// </summary>
        public InterfaceSerialControl(IInterfaceSerialControl controlPort) : base(controlPort)
            {
            string me = "::InterfaceSerialControl(IInterfaceSerialControl)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            this.ResponseTimeoutTimerInterval = controlPort.ResponseTimeoutTimerInterval;
            this.ResponseTimeoutRetries       = controlPort.ResponseTimeoutRetries;
            }


        /// <summary>
        /// The timer is stopped and disposed first, so no timeout can fire while the base tears
        /// down the port.
        /// </summary>
        public override void Dispose()
            {
            string me = "::Dispose";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            this.responseTimeoutTimerDispose();

            base.Dispose();
            }


        /// <summary>
        /// Queues a command and starts sending only if the queue was empty before. Otherwise the
        /// command goes out once the ones ahead of it finish, through sendNextMessage or
        /// processReceiveBuffer.
        /// </summary>
        public void AddCommandToTransmitQueue(IDeviceCommand deviceCommand)
            {
            string me = "::AddCommandToTransmitQueue";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (deviceCommand == null ||
                deviceCommand.Data == null)
                {
                throw new ArgumentNullException(className + me + ": deviceCommand == null || deviceCommand.Data == null");
                }

            // A closed connection drops the command with a warning rather than an exception, so
            // callers cannot tell from the return that nothing was queued.
            if (this.Connected == false)
                {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": Connection is closed.");
                return;
                }

            int transmitQueueCount = 0;

            lock (this.transmitQueueLock)
                {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": locked");
                //
                // look for duplicates?
                //
                if (this.DiscardDuplicateCommands == true && deviceCommand.IsUserCommand == false)
                    {
                    //
                    // duplicates not allowed & user not issuing new command
                    //
                    try
                        {
                        // Scans from the tail down to index 1, so the head entry at index 0 is not
                        // compared. Equality is decided by the command's Equals, not by reference.
                        for (int i = this.transmitQueue.Count - 1; i > 0; i--)
                            {
                            //
                            // look for command match
                            //
                            if (this.transmitQueue[i].Equals(deviceCommand) == true)
                                {
                                //
                                // duplicate command found!  discard new command...
                                //
                                Debugging.TRACE_EVENT(TraceEventType.Information, 8, this.ToString() + ": InterfaceSerialControl" + me + ": Discarding duplicate command.");
                                return;
                                }
                            }
                        }
                    catch (Exception e)
                        {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, this.ToString() + ": InterfaceSerialControl" + me + ": " + e.Message);
                        }
                    }

                // Queued in arrival order; there is no priority other than ResendLastCommand
                // putting a command back at the head.
                this.transmitQueue.Add(deviceCommand);
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + me + ": message in queue: " + deviceCommand.ToString() + ": " + deviceCommand.Message);

                transmitQueueCount = this.transmitQueue.Count;
                // A count of 1 means nothing was in flight before, so this call starts the send
                // chain while still holding the lock. Example: queue [] → [A], count 1, A is
                // written now; queue [A] → [A, B], count 2, B waits for A.
                if (transmitQueueCount == 1)
                    {
                    //
                    // send first command
                    //
                    this.sendNextMessage();
                    }
                }
            }


        /// <summary>
        /// Removes every queued command except the head, which may already be on the wire awaiting
        /// a reply. The timer is not touched.
        /// </summary>
        public void ClearTransmitBuffer()
            {
            string me = "::ClearTransmitBuffer";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            lock (this.transmitQueueLock)
                {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": locked");

                if (this.transmitQueue == null) return;

                // Walks from the tail toward index 1 so removals never shift an index still to be
                // visited. Example: count 3 removes indexes 2 and 1 and keeps 0.
                int index = this.transmitQueue.Count - 1;
                while (index > 0)
                    {
                    //
                    // only remove upto the first item in queue
                    //
                    this.removeMessageFromTransmitQueue(index--);
                    }
                }
            }


        /// <summary>
        /// Removes every command, the head included, after disarming the timeout so a retry cannot
        /// fire for a command that is gone.
        /// </summary>
        public void ClearTransmitQueue()
            {
            string me = "::ClearTransmitQueue";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            // The timer is stopped before the lock is taken, so the stop does not wait on a holder
            // of the lock.
            this.responseTimeoutTimerStop();

            lock (this.transmitQueueLock)
                {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": locked");

                if (this.transmitQueue == null) return;

                // Uses >= 0, unlike ClearTransmitBuffer, so index 0 is removed too.
                int index = this.transmitQueue.Count - 1;
                while (index >= 0)
                    {
                    //
                    // remove all items in the queue
                    //
                    this.removeMessageFromTransmitQueue(index--);
                    }
                }
            }


        /// <summary>
        /// Same as ClearTransmitQueue but for callers that already hold transmitQueueLock, such as
        /// sendNextMessage when the object is disposed.
        /// </summary>
        public void ClearTransmitQueueNoLock()
            {
            string me = "::ClearTransmitQueueNoLock";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            this.responseTimeoutTimerStop();

            //
            // no lock
            //
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": locked");

            if (this.transmitQueue == null) return;

            int index = this.transmitQueue.Count - 1;
            while (index >= 0)
                {
                //
                // remove all items in the queue
                //
                this.removeMessageFromTransmitQueue(index--);
                }
            }


        /// <summary>
        /// Empties the buffer of received bytes, so bytes from a reply that timed out are not
        /// parsed against a resent command.
        /// </summary>
        public void ClearReceiveBuffer()
            {
            string me = "::ClearReceiveBuffer";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.receiveBuffer != null)
                {
                this.receiveBuffer.Clear();
                }
            }


        /// <summary>
        /// Writes the base elements first, then retries and interval. ParseXml and FromHashtable
        /// read the same names.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
            {
            string me = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            base.WriteXml(writer);

            WriteString(writer, XML_ResponseTimeoutRetries, this.ResponseTimeoutRetries.ToString());
            WriteString(writer, XML_ResponseTimeoutTimerInterval, this.ResponseTimeoutTimerInterval.ToString());
            }


        /// <summary>
        /// Resets per-instance state. The interval starts at 0, so the timeout stays disabled until
        /// an interval is set, and retries end up at the default because
        /// responseTimeoutTimerInitialize overwrites the 0.
        /// </summary>
        protected override void InitializeProperties()
            {
            string me = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            base.InitializeProperties();

            this.eventHandlerSerialDataReceived = null;

            // Commands are written to the port by default.
            this.SendCommands = true;

            this.receiveBuffer = new CircularBuffer();
            this.transmitQueue = new List<IDeviceCommand>();

            this.transmitQueueLock      = new object();
            // Duplicate suppression is on by default; user commands bypass it.
            this.DiscardDuplicateCommands = true;

            // The backing fields are set directly, so these resets raise no PropertyChanged events
            // and do not touch the timer.
            this.ResponseTimeoutTimerDisabled = true;
            this.responseTimeoutTimerInterval = 0;
            this.responseTimeoutCount  = 0;
            this.responseTimeoutRetries   = 0;
            // Creates the stopped timer and sets ResponseTimeoutRetries to
            // DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX, replacing the 0 just assigned.
            this.responseTimeoutTimerInitialize();

            // Tells the base XML reader which end element closes this object.
            this.ReadXmlEndElementName = className;
            }


        /// <summary>
        /// Subscribes to received data once the port is open, then empties the queue so a new
        /// connection starts with nothing in flight.
        /// </summary>
        protected override void OpenConnection()
            {
            string me = "::OpenConnection";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            base.OpenConnection();
            this.beginReceive();
            this.ClearTransmitQueue();
            }


        /// <summary>
        /// Unsubscribes from received data before anything else, so no parsing runs while the queue
        /// and timer are reset. The base then closes the port last.
        /// </summary>
        protected override void CloseConnection(string reason)
            {
            string me = "::CloseConnection";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            this.endReceive();
            this.ResponseTimeoutCount = 0;
            this.responseTimeoutTimerStop();
            this.ClearTransmitQueue();

            base.CloseConnection(reason);
            }


        /// <summary>
        /// Returns the head of the queue, which is the command sent most recently and still
        /// awaiting completion. Returns null when the queue is missing or empty.
        /// </summary>
        protected IDeviceCommand GetLastCommandTransmitted()
            {
            string me = "::GetLastCommandTransmitted";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.transmitQueue == null)
                {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": TransmitQueue == null");
                return null;
                }

            if (this.transmitQueue.Count <= 0)
                {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": TransmitQueue.Count <= 0");
                return null;
                }

            return this.transmitQueue[0];
            }


        /// <summary>
        /// Sends the head command again. Called by the timeout handler while it holds
        /// transmitQueueLock; this method takes no lock itself.
        /// </summary>
        protected void ResendLastCommand()
            {
            string me = "::ResendLastCommand";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            IDeviceCommand lastCommand = this.GetLastCommandTransmitted();
            // With a ResendCommand subscriber, only the event is raised, and lastCommand may be
            // null here. The checks, the reset and the re-send below are skipped.
            if (this.ResendCommand != null)
                {
                this.ResendCommand(this, new DeviceMessageEventArgs(lastCommand));
                }
            else
                {
                // Without a subscriber, a missing head command is an error the timeout handler
                // catches and reports as a timeout.
                if (lastCommand == null ||
                    lastCommand.Data == null)
                    {
                    throw new ArgumentNullException(className + me + ": lastCommand == null || lastCommand.Data == null");
                    }

                if (this.Connected == false)
                    {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": Connection is closed.");
                    return;
                    }

                // Reset is called so the command can take a fresh response; what it clears is up
                // to the command type.
                lastCommand.Reset();

                //
                // add command back to the start of the transmit queue
                //
                if (this.transmitQueue == null)
                    {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": TransmitQueue == null");
                    return;
                    }
                else if (this.transmitQueue.Count <= 0)
                    {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": TransmitQueue.Count <= 0");
                    // An empty queue gets the command back as its only entry.
                    this.transmitQueue.Add(lastCommand);
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": message in queue: " + lastCommand.ToString() + ": " + lastCommand.Message);
                    }
                else if (this.transmitQueue[0] == null)
                    {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": transmitQueue[0] == null");
                    // Puts the command in front of whatever now sits at the head, so it is the
                    // next one sent.
                    this.transmitQueue.Insert(0, lastCommand);
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": message in queue: " + lastCommand.ToString() + ": " + lastCommand.Message);
                    }
                else if (this.transmitQueue[0].Equals(lastCommand) == false)
                    {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": transmitQueue[0].Equals(lastCommand) == false");
                    // When the head is already this command (by Equals), nothing is inserted and
                    // the same entry is simply sent again.
                    this.transmitQueue.Insert(0, lastCommand);
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": message in queue: " + lastCommand.ToString() + ": " + lastCommand.Message);
                    }

                // sendNextMessage writes the head and re-arms the timeout for the new attempt.
                this.sendNextMessage();
                }
            }


        /// <summary>
        /// The indexes are passed on as given: a start index and a stop index into the buffer, not
        /// a start and a length.
        /// </summary>
        protected void OnUnsolicitedDataReceived(byte[] dataBuffer, int startIndex, int stopIndex)
            {
            string me = "::OnUnsolicitedDataReceived";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.UnsolicitedDataReceived != null)
                {
                this.UnsolicitedDataReceived(this, new UnsolicitedDataReceivedEventArgs(dataBuffer, startIndex, stopIndex));
                }
            }


        /// <summary>
        /// Called on a timer thread when no reply arrived in time. It increments the timeout count,
        /// then either resends the head or gives up. Example with ResponseTimeoutRetries 3: counts
        /// 1, 2 and 3 resend; count 4 clears the queue, resets the count to 0 and reports a
        /// TimeoutException.
        /// </summary>
        protected virtual void HandleResponseTimeoutTimerElapsed(ElapsedEventArgs e)
            {
            string me = "::HandleResponseTimeoutTimerElapsed";

            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me);

            // The timeout is raised after the lock is left, because its handlers may close the
            // port, and closing waits for a data-received thread that may be waiting on the lock.
            InterfaceTimeoutEventArgs timeoutEventArgs = null;
            // The lock's body is the whole try/catch, so the catch also runs under the lock and
            // the event below runs after it is released.
            lock (this.transmitQueueLock)
            try
                {
                IDeviceCommand lastCommand = this.GetLastCommandTransmitted();
                // Partial bytes of the missed reply are thrown away before anything is resent.
                this.ClearReceiveBuffer();
                // Stopping detaches the elapsed handler, so a resend can arm the timer again
                // through its reset.
                this.responseTimeoutTimerStop();

                // Builds the count text for messages: 1 gives "1 time" and 2 gives "2 times".
                string timeoutCountString = (++this.ResponseTimeoutCount).ToString() + " times";
                if (this.ResponseTimeoutCount == 1) timeoutCountString = this.ResponseTimeoutCount.ToString() + " time";

                // With no head command there is nothing to retry, so the queue is cleared and the
                // timeout is reported with a NullReferenceException carrying the message.
                if (lastCommand == null)
                    {
                    this.ClearTransmitQueue();
                    string timeoutMessage = this.PortName + " failed to respond to an unknown command " + timeoutCountString + ".";
                    timeoutEventArgs = new InterfaceTimeoutEventArgs(new NullReferenceException(timeoutMessage));
                    }
                else if (this.ResponseTimeoutCount > this.ResponseTimeoutRetries || lastCommand == null)
                    {
                    //
                    // clear transmit queue and report the timeout
                    //
                    this.ClearTransmitQueue();
                    // The count resets so the next command starts with a full set of retries.
                    this.ResponseTimeoutCount = 0;
                    string timeoutMessage = this.PortName + " failed to respond to " + lastCommand.ToString() + " command " + timeoutCountString + ".";
                    timeoutEventArgs = new InterfaceTimeoutEventArgs(new TimeoutException(timeoutMessage));
                    }
                else
                    {
                    //
                    // retry command
                    //
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, this.PortName + " failed to respond to " + lastCommand.ToString() + " command " + timeoutCountString + ". Retrying...");
                    // Retries go through ResendLastCommand, which can also raise ResendCommand
                    // instead of rewriting the queue.
                    this.ResendLastCommand();
                    }
                }
            catch (Exception exc)
                {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + me + ": " + this.PortName + ": " + exc.ToString());

                timeoutEventArgs = new InterfaceTimeoutEventArgs(exc);
                }

            // Any timeout arguments built above, including ones from a caught exception, are
            // reported here, outside the lock.
            if (timeoutEventArgs != null) this.OnResponseTimeout(timeoutEventArgs);
            }


        protected virtual void OnDeviceMessageReceived(IDeviceMessage message)
            {
            string me = "::OnDeviceMessageReceived";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.DeviceMessageReceived != null)
                {
                this.DeviceMessageReceived(this, new DeviceMessageEventArgs(message));
                }
            }


        protected virtual void OnDeviceMessageSent(IDeviceMessage message)
            {
            string me = "::OnDeviceMessageSent";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.DeviceMessageSent != null)
                {
                this.DeviceMessageSent(this, new DeviceMessageEventArgs(message));
                }
            }


        /// <summary>
        /// The argument is not forwarded; handlers always receive null event args.
        /// </summary>
        protected virtual void OnTransmitQueueEmpty(EventArgs e)
            {
            string me = "::OnTransmitQueueEmpty";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.TransmitQueueEmpty != null)
                {
                this.TransmitQueueEmpty(this, null);
                }
            }


        protected virtual void OnResponseTimeout(InterfaceTimeoutEventArgs e)
            {
            string me = "::OnResponseTimeout";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.ResponseTimeout != null)
                {
                this.ResponseTimeout(this, e);
                }
            }


        /// <summary>
        /// Handles this class's two elements and passes any other element to the base. Both values
        /// are parsed as integers, so an interval is read back only if its text parses as an int.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
            {
            string me = "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            string sValue = string.Empty;
            // Dispatches on the current element name; the setters raise PropertyChanged and apply
            // the interval to the timer.
            switch (reader.Name)
                {
                case XML_ResponseTimeoutRetries:
                    sValue = GetXmlText(reader);
                    this.ResponseTimeoutRetries = int.Parse(sValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + me + ": " + reader.Name + ": " + sValue);
                    break;

                case XML_ResponseTimeoutTimerInterval:
                    sValue = GetXmlText(reader);
                    this.ResponseTimeoutTimerInterval = int.Parse(sValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + me + ": " + reader.Name + ": " + sValue);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
                }
            }


        /// <summary>
        /// Adds the two settings under the same names used for XML. Hashtable.Add throws if either
        /// key is already present.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
            {
            string me = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            base.ToHashtable(hashtable);

            // The retries are stored as a boxed int and the interval as a boxed double.
            hashtable.Add(XML_ResponseTimeoutRetries,        this.ResponseTimeoutRetries);
            hashtable.Add(XML_ResponseTimeoutTimerInterval,  this.ResponseTimeoutTimerInterval);
            }


        /// <summary>
        /// Reads back one entry produced by ToHashtable or an equivalent source and passes unknown
        /// keys to the base.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
            {
            string me = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            switch ((string) entry.Key)
                {
                case XML_ResponseTimeoutRetries:
                    // Hashtable values may be boxed ints or boxed doubles; both are converted.
                    this.ResponseTimeoutRetries = (int) Convert.ToDouble(entry.Value);
                    break;

                case XML_ResponseTimeoutTimerInterval:
                    // The value is unboxed as a double and then truncated to a whole number of
                    // milliseconds before being assigned.
                    this.ResponseTimeoutTimerInterval = (int) (double) entry.Value;
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
                }
            }


        /// <summary>
        /// Applies a new interval. 0 marks the timeout disabled and stops a running timer; any
        /// other value clears the disabled flag and updates the existing timer's Interval.
        /// </summary>
        private void setResponseTimeoutTimerInterval(double value)
            {
            string me = "::setResponseTimeoutTimerInterval";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            this.responseTimeoutTimerInterval = value;

            if (this.responseTimeoutTimerInterval == 0)
                {
                //
                // timer disabled
                //
                this.ResponseTimeoutTimerDisabled = true;

                if (this.responseTimeoutTimer != null)
                    {
                    // Only Enabled is cleared here; the elapsed handler stays attached until
                    // responseTimeoutTimerStop runs.
                    this.responseTimeoutTimer.Enabled = false;
                    }

                }
            else
                {
                //
                // timer enabled
                //

                if (this.ResponseTimeoutTimerDisabled == true)
                    this.ResponseTimeoutTimerDisabled = false;

                // The timer may not exist yet during initialization; responseTimeoutTimerStart
                // copies the interval again when it arms.
                if (this.responseTimeoutTimer != null)
                    this.responseTimeoutTimer.Interval = this.responseTimeoutTimerInterval;
                }
            }


        /// <summary>
        /// Creates a single-shot timer in the stopped state. A 0 interval falls back to 1000 ms
        /// because the timer does not accept 0.
        /// </summary>
        private void responseTimeoutTimerInitialize()
            {
            string me = "::responseTimeoutTimerInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            double interval = this.ResponseTimeoutTimerInterval;

            if (interval == 0) interval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
            this.responseTimeoutTimer = new System.Timers.Timer(interval);
            // AutoReset false makes the timer fire once per arming; each send or receive has to
            // re-arm it.
            this.responseTimeoutTimer.AutoReset = false;
            this.responseTimeoutTimer.Enabled = true;
            // Enabled then Stop leaves the timer created and idle; only responseTimeoutTimerStart
            // arms it.
            this.responseTimeoutTimer.Stop();

            this.ResponseTimeoutCount  = 0;
            // Installs the default retry count through the setter, which raises PropertyChanged
            // when the value changes.
            this.ResponseTimeoutRetries = DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX;

            // Nothing is subscribed to Elapsed yet, so the field marking the timer as armed is
            // cleared.
            this.eventHandlerResponseTimeoutTimerElapsed = null;
            }


        /// <summary>
        /// Disarms and disposes the timer. Setting it to null lets responseTimeoutTimerStart create
        /// a new one if it is needed again.
        /// </summary>
        private void responseTimeoutTimerDispose()
            {
            string me = "::responseTimeoutTimerDispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.responseTimeoutTimer == null) return;

            //
            // stop timer
            //
            this.responseTimeoutTimerStop();

            //
            // dispose timer
            //
            this.responseTimeoutTimer.Dispose();
            this.responseTimeoutTimer = null;
            }


        /// <summary>
        /// Arms the single-shot timeout unless it is already armed or disabled. The elapsed handler
        /// is attached on every arming and detached on every stop, so at most one subscription
        /// exists at a time.
        /// </summary>
        private void responseTimeoutTimerStart()
            {
            string me = "::responseTimeoutTimerStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            // A non-null handler means the timer is already armed; re-arming then needs
            // responseTimeoutTimerReset, which stops first.
            if (this.eventHandlerResponseTimeoutTimerElapsed != null || this.ResponseTimeoutTimerDisabled == true) return;

            // Recreates a disposed timer; note that creation also resets the count and the
            // retries.
            if (this.responseTimeoutTimer == null) this.responseTimeoutTimerInitialize();

            this.responseTimeoutTimer.AutoReset = false;
            // The configured interval is copied on every arming, so a changed interval takes
            // effect at the next send or receive.
            this.responseTimeoutTimer.Interval = this.ResponseTimeoutTimerInterval;
            this.responseTimeoutTimer.Enabled  = true;

            this.eventHandlerResponseTimeoutTimerElapsed = new ElapsedEventHandler(responseTimeoutTimer_Elapsed);
            this.responseTimeoutTimer.Elapsed += this.eventHandlerResponseTimeoutTimerElapsed;

            this.responseTimeoutTimer.Start();
            }



        /// <summary>
        /// Disarms the timer and detaches the elapsed handler. A timer already missing just clears
        /// the handler field; an unarmed timer is left alone.
        /// </summary>
        private void responseTimeoutTimerStop()
            {
            string me = "::responseTimeoutTimerStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.responseTimeoutTimer == null)
                {
                this.eventHandlerResponseTimeoutTimerElapsed = null;
                return;
                }

            if (this.eventHandlerResponseTimeoutTimerElapsed == null) return;

            this.responseTimeoutTimer.Enabled = false;
            // Detaching the handler keeps an Elapsed call already queued by the timer from being
            // joined by a second subscription when the timer is re-armed.
            this.responseTimeoutTimer.Elapsed -= this.eventHandlerResponseTimeoutTimerElapsed;
            this.eventHandlerResponseTimeoutTimerElapsed = null;
            this.responseTimeoutTimer.Stop();
            }


        /// <summary>
        /// Restarts the full interval from now, because a running System.Timers.Timer is not
        /// restarted simply by starting it again.
        /// </summary>
        private void responseTimeoutTimerReset()
            {
            string me = "::responseTimeoutTimerReset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            this.responseTimeoutTimerStop();
            this.responseTimeoutTimerStart();
            }


        /// <summary>
        /// Runs on a thread-pool thread chosen by System.Timers.Timer. It forwards to the virtual
        /// handler so derived classes can change timeout handling.
        /// </summary>
        private void responseTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
            string me = "::responseTimeoutTimer_Elapsed";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            this.HandleResponseTimeoutTimerElapsed(e);
            }


        /// <summary>
        /// Removes the first entry that is the same object as command. This uses reference
        /// identity, unlike the duplicate check in AddCommandToTransmitQueue, which uses Equals.
        /// Callers hold transmitQueueLock.
        /// </summary>
        private void removeMessageFromTransmitQueue(IDeviceCommand command)
            {
            string me = "::removeMessageFromTransmitQueue";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            //
            // locked by transmitQueueLock
            //
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": locked");

            string sMessage = ": Removing from transmit queue: ";
            if (command == null)
                {
                sMessage += "command == null";
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, this.ToString() + ": InterfaceSerialControl" + me + sMessage);
                return;
                }

            sMessage += command.ToString() + ": " + command.Message;

            if (this.transmitQueue == null)
                {
                sMessage += ", transmitQueue == null";
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, this.ToString() + ": InterfaceSerialControl" + me + sMessage);
                return;
                }

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + me + sMessage);

            int count = this.transmitQueue.Count;
            // The loop stops at the first match, so a second reference to the same object later in
            // the queue stays.
            for (int i = 0; i < count; i++)
                {
                if (this.transmitQueue[i] == command)
                    {
                    this.removeMessageFromTransmitQueue(i);
                    return;
                    }
                }

            // Reached when the command is no longer queued, for example after the queue was
            // cleared while it was in flight; only a warning is traced.
            sMessage = ": could not find message in transmit queue: " + command.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, this.ToString() + ": InterfaceSerialControl" + me + sMessage);
            }


        /// <summary>
        /// Removes the entry at index. Callers hold transmitQueueLock, and callers walking the
        /// queue go from high to low indexes. Out-of-range indexes and exceptions are traced, not
        /// thrown.
        /// </summary>
        private void removeMessageFromTransmitQueue(int index)
            {
            string me = "::removeMessageFromTransmitQueue";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            //
            // locked by transmitQueueLock
            //
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": locked");

            try
                {
                // A null entry can still be removed; only its trace message is skipped.
                if ((index < 0 || this.transmitQueue == null || index >= this.transmitQueue.Count))
                    {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, this.ToString() + ": InterfaceSerialControl" + me + ": index < 0 || transmitQueue == null || index >= transmitQueue.Count");
                    return;
                    }

                IDeviceCommand command = this.transmitQueue[index];
                if (command != null)
                    {
                    string sMessage = ": Removed from transmit queue: " + command.ToString() + ": " + command.Message;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + me + sMessage);
                    }

                this.transmitQueue.RemoveAt(index);
                }
            catch (Exception e)
                {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, this.ToString() + ": InterfaceSerialControl" + me + ": " + e.ToString());
                }
            }


        /// <summary>
        /// Sends the head command, then either waits for its reply or removes it and recurses to
        /// the next one. Callers hold transmitQueueLock. Example: queue [A, B], A expects no reply
        /// and B does: A is written and removed, the thread sleeps DelayBetweenTransmits, then B is
        /// written and stays at the head with the timeout armed.
        /// </summary>
        private void sendNextMessage()
            {
            string me = "::sendNextMessage";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            //
            // locked by transmitQueueLock
            //

            if (this.Disposed == true)
                {
                // A disposed object drops all queued commands instead of writing; the NoLock
                // variant is used because the caller holds the lock.
                this.ClearTransmitQueueNoLock();
                return;
                }

            // An empty queue ends the send chain: the timeout is disarmed and listeners are told
            // the queue drained.
            if (this.transmitQueue.Count <= 0)
                {
                //
                // transmit queue is empty
                //
                this.responseTimeoutTimerStop();
                this.OnTransmitQueueEmpty(null);
                return;
                }

            // Throws from the base when the connection is not usable; the head command then stays
            // queued.
            this.AssertConnection();

            IDeviceCommand command = this.transmitQueue[0];
            // The flag is read before the write so a change made during the write can be detected
            // below.
            bool waitingForResponse = command.WaitingForResponse;

            // Listeners see the command before its bytes go out, and again on every resend.
            this.OnDeviceMessageSent(command);
            // The timeout is re-armed before writing, so the wait counts from just before the
            // first byte. It stays disarmed if the interval is 0.
            this.responseTimeoutTimerReset();

            // Only the first DataLength bytes of Data are written; Data may be longer.
            if (this.SendCommands)
                {
                int bytesSent = this.Write(command.Data, 0, command.DataLength);
                // A short write prints the sizes to the console and throws, leaving the command at
                // the head of the queue.
                if (bytesSent != command.DataLength)
                    {
                    System.Console.WriteLine(string.Format("Command.Data.Length: {0}\n",    command.Data.Length)
                                           + string.Format("Command.DataLength: {0}\n",     command.DataLength)
                                           + string.Format("bytesSent: {0}",                 bytesSent));
                    throw new Exception(className + me + ": bytesSent != command.DataLength");
                    }
                }

            // If WaitingForResponse changed while Write ran, the value read after the write
            // decides whether to wait or move on.
            bool waitingReturned = command.WaitingForResponse;
            if (waitingReturned != waitingForResponse)
                {
                System.Console.WriteLine("!!! RACE CONDITION !!!");
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": race condition!");
                waitingForResponse = command.WaitingForResponse;
                }

            if (waitingForResponse == true)
                {
                //
                // this command must wait for a response from the sender
                //
                return;
                }

            // Skipped when disposed, so nothing further is sent. Recursion depth grows by one for
            // each consecutive command that needs no reply.
            if (this.Disposed == false)
                {
                //
                // remove the message that was just sent, and send next message
                //
                this.removeMessageFromTransmitQueue(command);
                // The pause happens on the calling thread while transmitQueueLock is held, so
                // other queue operations wait for it too.
                Thread.Sleep(this.DelayBetweenTransmits);
                this.sendNextMessage();
                }
            }


        /// <summary>
        /// Parses buffered bytes in a loop under transmitQueueLock. Each pass gives the unparsed
        /// range to the head command if it waits for a reply, or raises it as unsolicited data
        /// otherwise. StartIndex advances by the bytes consumed. A completed reply removes the head
        /// and sends the next command within the same loop.
        /// </summary>
        private void processReceiveBuffer()
            {
            string me = "::processReceiveBuffer";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.receiveBuffer == null)
                {
                return;
                }

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me + ": StartIndex=" + this.receiveBuffer.StartIndex.ToString() + ", StopIndex=" + this.receiveBuffer.StopIndex.ToString());
            // Any arriving data counts as a sign of life. The retry count goes back to zero and,
            // when a command is queued, the timeout restarts before the bytes are parsed.
            this.ResponseTimeoutCount = 0;
            if (this.transmitQueue.Count > 0) this.responseTimeoutTimerReset();

            lock (this.transmitQueueLock)
                {
                //
                // locked by transmitQueueLock
                //
                int processed;
                // StartIndex moves forward by the bytes consumed in each pass. Example: 10 bytes
                // pending and a response that consumes 6 leaves StartIndex 6 bytes further on, and
                // the next pass sees the remaining 4 bytes.
                for (; receiveBuffer.StartIndex < receiveBuffer.StopIndex; receiveBuffer.StartIndex += processed)
                    {
                    string sMessage;

                    processed = 0;

                    bool   waitingResponse = false;
                    IDeviceCommand command = null;
                    // The head is re-read on every pass because a completed reply in the previous
                    // pass may have moved a new command to the front.
                    if (this.transmitQueue.Count > 0)
                        {
                        //
                        // get the last command
                        //
                        command = this.transmitQueue[0];
                        waitingResponse = command.WaitingForResponse;
                        }

                    // CreateResponse receives a start index and a length and returns the number of
                    // bytes it consumed; a return of 0 means it needs more bytes.
                    if (waitingResponse == true)
                        {
                        //
                        // if we are waiting for response, the data must be processed
                        //
                        try
                            {
                            //
                            // create response and pass data
                            //
                            processed += command.CreateResponse(receiveBuffer.Buffer, receiveBuffer.StartIndex, receiveBuffer.StopIndex - receiveBuffer.StartIndex);

                            // The command stops waiting once its reply is complete, which is the
                            // only point at which DeviceMessageReceived is raised.
                            if (command.WaitingForResponse == false)
                                {
                                //
                                // the message did wait for a response, 
                                // but now a response has arrived
                                //
                                this.OnDeviceMessageReceived(command);
                                }
                            }
                        catch (Exception e)
                            {
                            string sCommand = "unknown command";
                            string sMessageText = "unknown message";
                            if (command != null)
                                {
                                sCommand = command.ToString();
                                sMessageText = command.Message;
                                }

                            sMessage = ": An exception was thrown while processing the response to the following command: " + sCommand + ": " + sMessageText;
                            sMessage += Environment.NewLine + "Exception: " + e.ToString();
                            sMessage += Environment.NewLine + "Stack trace: " + e.StackTrace;
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + sMessage);

                            //
                            // clear the receive buffer
                            //
                            if (this.receiveBuffer != null) this.receiveBuffer.Clear();
                            }
                        finally
                            {
                            //
                            // at this point, the response for the current command has been processed, if there was one,
                            // so send the next message
                            //
                            if (command != null && command.WaitingForResponse == false)
                                {
                                // Runs after success or failure. A finished head is removed and
                                // the next command is written at once; a head still waiting stays
                                // for more bytes.
                                if (this.Disposed == false)
                                    {
                                    this.removeMessageFromTransmitQueue(command);
                                    this.sendNextMessage();
                                    }
                                }
                            }
                        }
                    else
                        {
                        //
                        // this message is unsolicited & just process it
                        //
                        this.OnUnsolicitedDataReceived(receiveBuffer.Buffer, receiveBuffer.StartIndex, receiveBuffer.StopIndex);
                        // Unsolicited data consumes the whole range at once, so one pass takes
                        // everything buffered.
                        processed = receiveBuffer.StopIndex - receiveBuffer.StartIndex;
                        }

                    // Zero bytes consumed means an incomplete reply, or a parse that threw. The
                    // loop stops and the bytes stay for the next DataReceived call.
                    if (processed == 0)
                        {
                        //
                        // no data was processed during this iteration, break and wait for more data
                        //
                        sMessage = ": " + this.PortName + ": partial response received";
                        Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + me + sMessage);
                        break;
                        }

                    sMessage = ": Bytes processed=" + processed.ToString() + ", StartIndex=" + this.receiveBuffer.StartIndex.ToString() + ", StopIndex=" + this.receiveBuffer.StopIndex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + me + sMessage);
                    }
                }

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + me + ": complete");
            }


        /// <summary>
        /// Renders the unparsed bytes for tracing. If the first byte is 0x03 or in 0x20–0x7F, every
        /// byte is shown as text with line breaks and control codes spelled out; otherwise each
        /// byte becomes two hex digits. Example: bytes 0x4F 0x4B 0x0D give "OK\r", and bytes 0x01
        /// 0xA0 give "01A0".
        /// </summary>
        private string receiveBufferToString()
            {
            string me = "::receiveBufferToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            string bufferString = string.Empty;
            int index = this.receiveBuffer.StartIndex;

            // Only the first byte decides the mode; later bytes of any value are cast to
            // characters unchanged in text mode.
            if (this.receiveBuffer.Buffer[index] == 0x03 || (this.receiveBuffer.Buffer[index] > 0x1F && this.receiveBuffer.Buffer[index] < 0x80))
                {
                while (index < this.receiveBuffer.StopIndex)
                    {
                    char c = (char) this.receiveBuffer.Buffer[index++];
                    if (c == '\r')
                        {
                        bufferString += "\\r";
                        }
                    else if (c == '\n')
                        {
                        bufferString += "\\n";
                        }
                    else if (c == 0x03)
                        {
                        // end of text 
                        bufferString += "\\EOT";
                        }
                    else if (c == 0x01)
                        {
                        // start of header
                        bufferString += "\\SOH";
                        }
                    else if (c == 0x02)
                        {
                        // start of text
                        bufferString += "\\SOT";
                        }
                    else if (c == 0X00)
                        {
                        // null
                        bufferString += "\\NULL";
                        }
                    else
                        {
                        bufferString += c.ToString();
                        }
                    }
                }
            else
                {
                while (index < this.receiveBuffer.StopIndex)
                    {
                    // X02 formats each byte as two uppercase hex digits, with no separator between
                    // bytes.
                    bufferString += this.receiveBuffer.Buffer[index++].ToString("X02");
                    }
                }

            return bufferString;
            }


        /// <summary>
        /// Runs on the serial port's event thread. It reads whatever is available into the buffer
        /// after StopIndex, up to the buffer's capacity, then parses.
        /// </summary>
        private void deviceSerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
            {
            string me = "::deviceSerialPort_DataReceived";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            // SerialPort.Read returns how many bytes it stored, so StopIndex grows by exactly that
            // amount.
            try
                {
                //
                // read available data
                //
                this.receiveBuffer.StopIndex += this.SerialPort.Read(
                    this.receiveBuffer.Buffer,
                    this.receiveBuffer.StopIndex,
                    this.receiveBuffer.BufferSize - this.receiveBuffer.StopIndex);
                }
            catch (IOException exc)
                {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": IOException: " + exc.ToString());

                // An IO or read-timeout error is reported as a response timeout and closes the
                // connection, but only once: a closed connection skips both steps. Other exception
                // types are not caught here.
                if (this.Connected == true)
                    {
                    this.OnResponseTimeout(new InterfaceTimeoutEventArgs(exc));
                    Close(className + me + ": " + exc.Message);
                    }

                return;
                }
            catch (TimeoutException exc)
                {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + me + ": Timeout=" + this.SerialPort.ReadTimeout.ToString() + ", TimeoutException: " + exc.ToString());

                if (this.Connected == true)
                    {
                    this.OnResponseTimeout(new InterfaceTimeoutEventArgs(exc));
                    Close(className + me + ": " + exc.Message);
                    }

                return;
                }
            
            // Reached only after a successful read.
            this.processReceiveBuffer();
            }


        /// <summary>
        /// Subscribes to DataReceived once per open. The stored delegate lets endReceive remove
        /// exactly this subscription.
        /// </summary>
        private void beginReceive()
            {
            string me = "::beginReceive";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.eventHandlerSerialDataReceived != null)
                {
                return;
                }

            // The delegate is stored even when there is no port yet, so later calls return early
            // until endReceive clears it.
            this.eventHandlerSerialDataReceived = new SerialDataReceivedEventHandler(this.deviceSerialPort_DataReceived);

            if (this.SerialPort != null)
                {
                this.SerialPort.DataReceived += this.eventHandlerSerialDataReceived;
                }
            }


        /// <summary>
        /// Removes the DataReceived subscription made by beginReceive and clears the field so the
        /// next open can subscribe again.
        /// </summary>
        private void endReceive()
            {
            string me = "::endReceive";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + me);

            if (this.eventHandlerSerialDataReceived == null)
                {
                return;
                }

            if (this.SerialPort != null)
                {
                this.SerialPort.DataReceived -= this.eventHandlerSerialDataReceived;
                }

            this.eventHandlerSerialDataReceived = null;
            }
        }
    }
