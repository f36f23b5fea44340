/*
 * Sends queued device messages out of a serial port and hands every chunk of received bytes to
 * subscribers as a start/stop window over a receive buffer. AddMessageToTransmitQueue feeds
 * sendNextMessage, which raises DeviceMessageSent, restarts the one-shot response timer, writes
 * the bytes and then drops the message from the queue. The DataReceived handler appends each read
 * at StopIndex, restarts the timer and raises UnsolicitedDataReceived. Subscribers call
 * ConsumeUnsolicitedData to advance StartIndex. If the timer runs out, the queue and receive
 * buffer are cleared and ResponseTimeout is raised. The timeout interval is persisted under the
 * "Timeout" name through both XML and hashtable serialization.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Listens/handles unsolicited data received from a serial or network port.
    /// </summary>
    [XmlRoot(className)]
    public class InterfaceSerialListener : InterfaceSerial,
                                          IInterfaceSerialListener, IListenerPort
    {
        #region Private, Protected, Internal Methods and Properties

        private const string   className = "InterfaceSerialListener";

        private const string   DEFAULT_DESCRIPTION = "serial listener";
        private const int      DELAY_BETWEEN_TRANSMITS = 2;   // mS
        /// <summary>
        /// Fallback interval used by responseTimeoutTimerInitialize only when
        /// ResponseTimeoutTimerInterval is still 0 at construction.
        /// </summary>
        protected const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1000;  // mS
        private const int      DEFAULT_DEVICE_RESET_TIMER_INTERVAL = 10000;  // mS
        private const int      RETRIES_DURING_STARTUP = 1;

        /// <summary>
        /// Guards transmitQueue; the methods that hold it call each other, and Monitor locks are
        /// re-entrant, so the nested locks in removeMessageFromTransmitQueue do not deadlock.
        /// </summary>
        private object                  transmitQueueLock;
        private bool                    receiving;
        /// <summary>
        /// Set by ClearReceiveBuffer to ask the next DataReceived call to clear the buffer under
        /// ReceiveLock before it reads.
        /// </summary>
        private bool                    clearReceiveBuffer;
        /// <summary>
        /// Non-null exactly while beginReceive has done its work; beginReceive and endReceive test
        /// it to avoid attaching or detaching the handler twice.
        /// </summary>
        private SerialDataReceivedEventHandler       eventHandlerSerialDataReceived;
        /// <summary>
        /// Doubles as the "timer running" marker; responseTimeoutTimerStart refuses to start while
        /// it is set, and responseTimeoutTimerStop clears it.
        /// </summary>
        private ElapsedEventHandler                  eventHandlerResponseTimeoutTimerElapsed;

        /// <summary>
        /// StartIndex is the first byte not yet consumed and StopIndex is one past the last byte
        /// read; the bytes between them are what UnsolicitedDataReceived reports.
        /// </summary>
        private CircularBuffer          receiveBuffer;
        private List<IDeviceMessage>    transmitQueue;

        /// <summary>
        /// One-shot System.Timers.Timer, so Elapsed runs on a thread-pool thread, not on the
        /// caller's thread.
        /// </summary>
        private Timer                   responseTimeoutTimer;
        /// <summary>
        /// When true, queued messages still raise DeviceMessageSent, restart the timer and leave
        /// the queue, but no bytes are written to the port.
        /// </summary>
        protected bool                  DontSendCommands = false;

        #endregion  // Private, Protected, Internal Methods and Properties

        #region Events

        /// <summary>
        /// Raised by sendNextMessage just before the message bytes are written.
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs>    DeviceMessageSent;
        /// <summary>
        /// Raised on timer expiry, on a zero-byte read, and on IO, timeout or socket exceptions in
        /// the receive handler.
        /// </summary>
        public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
        /// <summary>
        /// Raised once per successful read, with the whole unconsumed window and not just the new
        /// bytes.
        /// </summary>
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        #endregion  // Events


        #region Public Methods and Properties

        private const string    XML_ResponseTimeoutTimerInterval = "Timeout";
        /// <summary>
        /// True whenever the interval is 0; while it is true, responseTimeoutTimerStart does
        /// nothing, so no response timeout can fire.
        /// </summary>
        [XmlIgnore]
        protected bool          ResponseTimeoutTimerDisabled { get; set; }

        private double  responseTimeoutTimerInterval;
        /// <summary>
        /// Milliseconds, as System.Timers.Timer uses; 0 turns the response timeout off.
        /// </summary>
        [XmlElement(XML_ResponseTimeoutTimerInterval, IsNullable = false)]
        public double ResponseTimeoutTimerInterval
        {
            get { return responseTimeoutTimerInterval;  }
            set
            {
                // Only a changed value is applied, so assigning the current value neither touches
                // the timer nor raises PropertyChanged.
                if (responseTimeoutTimerInterval != value)
                {
                    setResponseTimeoutTimerInterval(value);

                    OnPropertyChanged("ResponseTimeoutTimerInterval");
                }
            }
        }

        public InterfaceSerialListener()
            : base()
        {
            string  mn = "::InterfaceSerialListener()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="interfaceSerial"></param>
        public InterfaceSerialListener(IInterfaceSerialListener interfaceSerial)
            : base(interfaceSerial)
        {
            string  mn = "::InterfaceSerialListener(IInterfaceSerialListener)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);
            // Assigning through the property, rather than the field, also updates
            // ResponseTimeoutTimerDisabled and the live timer interval.
            this.ResponseTimeoutTimerInterval = interfaceSerial.ResponseTimeoutTimerInterval;
        }

        /// <summary>
        /// IDisposable
        /// </summary>
        public override void Dispose()
        {
            string  mn = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // The timer is stopped and disposed first, so no Elapsed callback can run
            // HandleResponseTimeoutTimerElapsed while the base class tears down the port.
            this.responseTimeoutTimerDispose();

            base.Dispose();
        }

        public void AddMessageToTransmitQueue(IDeviceMessage deviceMessage)
        {
            string  mn = "::AddMessageToTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // A null message or one without Data is an argument error, while a closed connection
            // only logs a warning and drops the message.
            if ((deviceMessage == null) || (deviceMessage.Data == null))
            {
                throw new ArgumentNullException(className + mn + ": deviceMessage == null || deviceMessage.Data == null");
            }

            if (this.Connected == false)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": Connection is closed.");
                return;
            }

            // The duplicate scan, the Add and the send of a first entry happen under one lock, so
            // two callers cannot both see Count == 1 and send twice.
            lock (this.transmitQueueLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn + ": locked");

                // Check for duplicates?
                try
                {
                    // Walks backwards from the tail and compares with Equals, a value comparison,
                    // unlike the reference comparison used when removing.
                    for (int i = this.transmitQueue.Count - 1; i > 0; i--)
                    {
                        if (this.transmitQueue[i].Equals(deviceMessage) == true)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical, (int)Traces.IO_DUMP, className + mn + ": Discarding duplicate command.");
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while comparing is only logged; the message is still queued below.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Traces.IO_EXCEPTIONS, className + mn + ": " + ex.Message);
                }

                this.transmitQueue.Add(deviceMessage);
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn + ": message in queue: " + deviceMessage.ToString() + ": " + deviceMessage.Message);

                // A message that makes the queue length 1 is sent at once. sendNextMessage removes
                // it after writing, so for example adding A to an empty queue gives Count 1, A is
                // written, and Count returns to 0.
                if (this.transmitQueue.Count == 1)
                {   // This is the first entry in the transmit queue
                    this.sendNextMessage();
                }
            }
        }

        /// <summary>
        /// Clear queued transmit messages except the current transmit.
        /// So once the current transmit is complete, the next message will not be transmitted.
        /// </summary>
        public void ClearTransmitBuffer()
        {
            string  mn = "::ClearTransmitBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            lock (this.transmitQueueLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn + ": locked");

                // The queue can be null only before InitializeProperties has run.
                if (this.transmitQueue == null)
                {
                    return;
                }
                
                // Counts down from the tail to index 1, so removals never shift an index still to
                // be visited; with Count 4 it removes 3, 2 and 1 and keeps entry 0.
                for (int i = this.transmitQueue.Count - 1; i > 0; this.removeMessageFromTransmitQueue(i--))
                {   // Clears the entire list except for the first item in the list which is the active command for remote device.
                }
            }
        }

        public void ClearTransmitQueue()
        {
            string  mn = "::ClearTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // The timer is stopped outside the queue lock; with nothing queued there is no
            // response left to wait for.
            this.responseTimeoutTimerStop();

            lock (this.transmitQueueLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn + ": locked");

                if (this.transmitQueue == null)
                {
                    return;
                }

                // Same countdown as ClearTransmitBuffer but includes index 0, so with Count 4 it
                // removes 3, 2, 1 and 0.
                for (int i = this.transmitQueue.Count - 1; i >= 0; this.removeMessageFromTransmitQueue(i--))
                {   // Clears the entire list including the first item in the list which is the active command for remote device.
                }
            }
        }

        public void ClearReceiveBuffer()
        {
            string  mn = "::ClearReceiveBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // While a receive is in progress and data is pending, it only marks the data as
            // consumed by moving StartIndex up to StopIndex, and leaves the real clear to the
            // DataReceived handler under ReceiveLock.
            if (this.receiving == true && this.receiveBuffer.StartIndex != this.receiveBuffer.StopIndex)
            {   // Wait until next cycle to clear the receive buffer.
                this.receiveBuffer.StartIndex = this.receiveBuffer.StopIndex;
                this.clearReceiveBuffer = true;
            }
            else if (this.receiveBuffer != null)
            {
                // Otherwise the buffer is cleared right away.
                this.receiveBuffer.Clear(500);
            }
        }

        public void ConsumeUnsolicitedData()
        {
            string  mn = "::ConsumeUnsolicitedData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            if (this.receiveBuffer == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": receiveBuffer == null");
                return;
            }

            // Number of unconsumed bytes; for example StartIndex 10 and StopIndex 25 give 15,
            // which the overload below consumes in one step.
            int bytesProcessed = this.receiveBuffer.StopIndex - this.receiveBuffer.StartIndex;
            if (bytesProcessed <= 0)
            {
                return;
            }

            // A count larger than the buffer means the indices are inconsistent, so nothing is
            // consumed.
            if (bytesProcessed > this.receiveBuffer.Buffer.Length)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Traces.IO_EXCEPTIONS, className + mn + ": too many bytes: " + bytesProcessed.ToString());
                return;
            }

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_DUMP, className + mn + ": clearing data: " + bytesProcessed.ToString());

            this.ConsumeUnsolicitedData(bytesProcessed);
        }

        /// <param name="bytesProcessed"></param>
        public void ConsumeUnsolicitedData(int bytesProcessed)
        {
            string  mn = "::ConsumeUnsolicitedData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            if (this.receiveBuffer == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)Traces.IO_DUMP, className + mn + ": receiveBuffer == null");
                return;
            }

            // Zero or negative counts leave the indices unchanged.
            if (bytesProcessed <= 0)
            {
                return;
            }
            //Since the unsolicited message listener does not know what binary
            //or char strings indicate an end-of-message delimiter to remove,
            //only remove guard paddings and try to clear the cell til the next frame.
            if (this.receiveBuffer.StopIndex < this.receiveBuffer.StartIndex)
            {
                // Inverted indices are left alone here; processReceiveBuffer puts StartIndex back
                // to 0 on the next read.
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": StopIndex < StartIndex");
                return;
            }

            // Partial consumption keeps the remaining bytes, and they are reported again together
            // with the next read. For example, Start 0 and Stop 12 with 5 consumed gives Start 5.
            this.receiveBuffer.StartIndex += bytesProcessed;
            // Once everything is consumed, both indices go back to 0. The next read then starts at
            // the beginning of the buffer instead of offering BufferSize - StopIndex, a space that
            // keeps shrinking.
            if (this.receiveBuffer.StartIndex == this.receiveBuffer.StopIndex)
            {
                this.receiveBuffer.Clear(bytesProcessed);
                this.receiveBuffer.StartIndex = 0;
                this.receiveBuffer.StopIndex = 0;
            }

            string  text = ": " + this.PortName + ": Bytes processed=" + bytesProcessed.ToString()
                         + ", StartIndex=" + this.receiveBuffer.StartIndex.ToString()
                         + ", StopIndex="  + this.receiveBuffer.StopIndex.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)Traces.IO_DUMP, className + mn + text);
        }

        /// <param name="writer"></param>
        public override void WriteXml(XmlWriter writer)
        {
            string  mn = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            base.WriteXml(writer);

            // Written after the base content, so on reading the element arrives through ParseXml's
            // XML_ResponseTimeoutTimerInterval case.
            WriteString(writer, XML_ResponseTimeoutTimerInterval, this.ResponseTimeoutTimerInterval.ToString());
        }

        #endregion  // Public Methods and Properties


        #region Private, Protected, Internal Methods and Properties
        
        protected override void InitializeProperties()
        {
            string  mn = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // The default description is set before base.InitializeProperties runs, so the base
            // class sees a non-empty Description.
            if (String.IsNullOrEmpty(this.Description) == true)
            {
                this.Description = DEFAULT_DESCRIPTION;
            }

            base.InitializeProperties();

            this.eventHandlerSerialDataReceived = null;
            this.receiving = false;
            this.clearReceiveBuffer = false;
            
            this.receiveBuffer = new AsyncReceiveBuffer();

            // Fresh lock, buffer and queue for each initialization; no earlier queue contents
            // survive.
            this.transmitQueueLock = new object();
            this.receiveBuffer = new CircularBuffer();
            this.transmitQueue = new List<IDeviceMessage>();
            // The timer starts out disabled; only a non-zero interval assigned through
            // ResponseTimeoutTimerInterval turns it on.
            this.ResponseTimeoutTimerDisabled = true;
            // Creates the timer in a stopped state and with no Elapsed handler attached.
            this.responseTimeoutTimerInitialize();

            // Serialization variables
            ReadXmlEndElementName = className;
        }

        protected override void OpenConnection()
        {
            string  mn = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // The base class opens the port first, so SerialPort exists when beginReceive attaches
            // the DataReceived handler.
            base.OpenConnection();
            
            // Starting with an empty queue lets the first AddMessageToTransmitQueue send
            // immediately, because it sees Count == 1.
            ClearTransmitQueue();

            this.beginReceive();
        }

        /// <param name="reason"></param>
        protected override void CloseConnection(string reason)
        {
            string  mn = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // The timer is stopped before the queue is emptied, so a pending expiry cannot report
            // a command that is being discarded.
            this.responseTimeoutTimerStop();

            ClearTransmitQueue();

            this.receiving = false;

            // The DataReceived handler is not detached here. deviceSerialPort_DataReceived calls
            // endReceive itself when it finds Connected false.
            base.CloseConnection(reason);
        }

        protected IDeviceMessage GetLastMessageTransmitted()
        {
            string  mn = "::GetLastMessageTransmitted";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // Takes the queue lock so the head cannot be removed between the Count check and the
            // index.
            lock (this.transmitQueueLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn + ": locked");

                if (this.transmitQueue == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": TransmitQueue == null");
                    return null;
                }

                if (this.transmitQueue.Count <= 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": TransmitQueue.Count <= 0");
                    return null;
                }

                // Returns the head entry without removing it.
                return this.transmitQueue[0];
            }
        }

        /// <param name="dataBuffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="stopIndex"></param>
        protected void OnUnsolicitedDataReceived(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string  mn = "::OnUnsolicitedDataReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // Runs on the thread that called processReceiveBuffer, which is the serial port's
            // event thread, while ReceiveLock is held.
            if (UnsolicitedDataReceived != null)
            {
                UnsolicitedDataReceived(this, new UnsolicitedDataReceivedEventArgs(dataBuffer, startIndex, stopIndex));
            }
        }

        /// <param name="e"></param>
        protected virtual void HandleResponseTimeoutTimerElapsed(ElapsedEventArgs e)
        {
            string  mn = "::HandleResponseTimeoutTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": " + this.PortName);

            try
            {
                // The head is read before ClearTransmitQueue empties the queue; otherwise it would
                // always be null.
                IDeviceMessage command = this.GetLastMessageTransmitted();
                // The queue and receive buffer are dropped so a late reply is not matched to a
                // later command.
                this.ClearTransmitQueue();
                this.ClearReceiveBuffer();
                this.responseTimeoutTimerStop();

                // With no queued command, a NullReferenceException carries the message; otherwise
                // a TimeoutException names the command.
                if (command == null)
                {
                    string  sample = this.PortName + " failed to respond to an unknown command.";
                    this.OnResponseTimeout(new InterfaceTimeoutEventArgs(new NullReferenceException(sample)));
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, sample);
                }
                else
                {
                    string  sample = this.PortName + " failed to respond to " + command.ToString() + " command.";
                    this.OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException(sample)));
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, this.PortName + " failed to respond after " + command.ToString() + " command.");
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Traces.IO_EXCEPTIONS, className + mn + ": " + this.PortName + ": " + ex.ToString());
                // A failure during cleanup is still reported to ResponseTimeout subscribers, with
                // the caught exception in place of a timeout.
                this.OnResponseTimeout(new InterfaceTimeoutEventArgs(ex));
            }
        }
        
        /// <param name="message"></param>
        protected virtual void OnDeviceMessageSent(IDeviceMessage message)
        {
            string  mn = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // Handlers run synchronously, before the bytes are written.
            if (this.DeviceMessageSent != null)
            {
                this.DeviceMessageSent(this, new DeviceMessageEventArgs(message));
            }
        }

        /// <param name="e"></param>
        protected virtual void OnResponseTimeout(InterfaceTimeoutEventArgs e)
        {
            string  mn = "::OnResponseTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            if (ResponseTimeout != null)
            {
                ResponseTimeout(this, e);
            }

        }
        
        /// <param name="reader"></param>
        protected override void ParseXml(XmlReader reader)
        {
            string  mn = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            string  value = String.Empty;
            switch(reader.Name)
            {
                case XML_ResponseTimeoutTimerInterval:
                    value = GetXmlText(reader);
                    // The text must be an integer, because Int32.Parse throws FormatException on
                    // "1500.5"; the value then goes through the property setter and reconfigures
                    // the timer.
                    ResponseTimeoutTimerInterval = Int32.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Traces.IO_EVENTS, className + mn + ": " + reader.Name + ": " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        /// <param name="hashtable"></param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string  mn = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            base.ToHashtable(hashtable);

            // Stored as a boxed double; Hashtable.Add throws ArgumentException if the base class
            // already added the "Timeout" key.
            hashtable.Add(XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval);
        }
        
        /// <param name="entry"></param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string  mn = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            switch((string)entry.Key)
            {
                case XML_ResponseTimeoutTimerInterval:
                    // The value must unbox as a double (as ToHashtable stores it) and is
                    // truncated, so 1500.9 becomes 1500.
                    ResponseTimeoutTimerInterval = (int)((double)entry.Value);
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }

        }

        /// <param name="value"></param>
        private void setResponseTimeoutTimerInterval(double value)
        {
            string  mn = "::setResponseTimeoutTimerInterval";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            this.responseTimeoutTimerInterval = value;
            
            // A value of 0 disables the timer and stops it; any other value enables it and applies
            // the new interval.
            if (this.responseTimeoutTimerInterval == 0)
            {
                this.ResponseTimeoutTimerDisabled = true;
                if (this.responseTimeoutTimer != null)
                {
                    this.responseTimeoutTimer.Enabled = false;
                }
            }
            else
            {
                if (this.ResponseTimeoutTimerDisabled == true)
                {
                    this.ResponseTimeoutTimerDisabled = false;
                }

                if (this.responseTimeoutTimer != null)
                {
                    // Setting Interval on System.Timers.Timer throws ArgumentException for values
                    // ≤ 0, so a negative value fails here.
                    this.responseTimeoutTimer.Interval = this.responseTimeoutTimerInterval;
                }
            }
        }

        private void responseTimeoutTimerInitialize()
        {
            string  mn = "::responseTimeoutTimerInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            Double value = this.ResponseTimeoutTimerInterval;
            if (value == 0)
            {
                value = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
            }

            // Uses the configured interval, or the 1000 ms default if it is still 0.
            this.responseTimeoutTimer = new Timer(value);
            // One-shot: each start gives exactly one expiry unless the timer is stopped or reset
            // first.
            this.responseTimeoutTimer.AutoReset = false;
            this.responseTimeoutTimer.Enabled = true;
            // Enabled = true followed by Stop leaves the timer stopped and with no pending expiry.
            this.responseTimeoutTimer.Stop();
            // Clearing the marker lets the next responseTimeoutTimerStart attach the handler.
            this.eventHandlerResponseTimeoutTimerElapsed = null;
        }

        private void responseTimeoutTimerDispose()
        {
            string  mn = "::responseTimeoutTimerDispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            if (this.responseTimeoutTimer == null)
            {
                return;
            }

            // The handler is detached before disposal, so a late Elapsed cannot reach this object.
            this.responseTimeoutTimerStop();
            this.responseTimeoutTimer.Dispose();
            this.responseTimeoutTimer = null;
        }

        private void responseTimeoutTimerStart()
        {
            string  mn = "::responseTimeoutTimerStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // Returns early if the timer is already running or is disabled. Because of the
            // disabled check, a 0 interval never reaches the Interval assignment below.
            if (this.eventHandlerResponseTimeoutTimerElapsed != null || this.ResponseTimeoutTimerDisabled == true)
            {
                return;
            }

            // Recreates the timer if Dispose has already released it.
            if (this.responseTimeoutTimer == null)
            {
                this.responseTimeoutTimerInitialize();
            }

            this.responseTimeoutTimer.AutoReset = false;
            // Applied on each start, so a changed interval takes effect on the next send or
            // receive.
            this.responseTimeoutTimer.Interval = this.ResponseTimeoutTimerInterval;
            this.responseTimeoutTimer.Enabled = true;

            // The handler is attached only when starting and detached on every stop. Without this
            // pairing, repeated starts would stack handlers and run
            // HandleResponseTimeoutTimerElapsed several times per expiry.
            this.eventHandlerResponseTimeoutTimerElapsed = new ElapsedEventHandler(this.responseTimeoutTimer_Elapsed);
            this.responseTimeoutTimer.Elapsed += this.eventHandlerResponseTimeoutTimerElapsed;
            this.responseTimeoutTimer.Start();
        }

        private void responseTimeoutTimerStop()
        {
            string  mn = "::responseTimeoutTimerStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // Without a timer there is nothing to detach, so only the marker is cleared.
            if (this.responseTimeoutTimer == null)
            {
                this.eventHandlerResponseTimeoutTimerElapsed = null;
                return;
            }

            // Not running, so there is no handler to remove; this makes repeated stops harmless.
            if (this.eventHandlerResponseTimeoutTimerElapsed == null)
            {
                return;
            }
            this.responseTimeoutTimer.Enabled = false;
            // Detaching the handler means a tick already queued on the thread pool finds no
            // handler.
            this.responseTimeoutTimer.Elapsed -= this.eventHandlerResponseTimeoutTimerElapsed;
            this.eventHandlerResponseTimeoutTimerElapsed = null;
            this.responseTimeoutTimer.Stop();
        }

        private void responseTimeoutTimerReset()
        {
            string  mn = "::responseTimeoutTimerReset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // Restarts the countdown at the full interval. With 1000 ms and bytes arriving every
            // 400 ms it never fires; a 1000 ms gap fires it. When the timer is enabled, this also
            // starts a countdown after receiving unsolicited data.
            this.responseTimeoutTimerStop();
            this.responseTimeoutTimerStart();
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void responseTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string  mn = "::responseTimeoutTimer_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            this.HandleResponseTimeoutTimerElapsed(e);
        }

        /// <param name="command"></param>
        private void removeMessageFromTransmitQueue(IDeviceMessage command)
        {
            string  mn = "::removeMessageFromTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            lock (this.transmitQueueLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn + ": locked");
                string  text = ": Removing from transmit queue: ";

                if (command == null)
                {
                    text += "command == null";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + text);
                    return;
                }
                text += command.ToString() + ": " + command.Message;

                if (this.transmitQueue == null)
                {
                    text += ", transmitQueue == null";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + text);
                    return;
                }

                Debugging.TRACE_EVENT(TraceEventType.Information, (int)Traces.IO_DUMP, className + mn + text);
                // Compares with ==, which on an interface type is reference identity, so only this
                // exact instance is removed, even if an equal message is queued.
                for (int i = 0; i < this.transmitQueue.Count; i++)
                {
                    if (this.transmitQueue[i] == command)
                    {
                        this.removeMessageFromTransmitQueue(i);
                        return;
                    }
                }

                text = ": could not find message in transmit queue: " + command.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + text);
            }

        }

        /// <param name="index"></param>
        private void removeMessageFromTransmitQueue(int index)
        {
            string  mn = "::removeMessageFromTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            lock (this.transmitQueueLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn + ": locked");

                try
                {
                    // An out-of-range index or a missing queue is logged and ignored instead of
                    // throwing.
                    if ((index < 0) || (this.transmitQueue == null) || (index >= this.transmitQueue.Count))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": index < 0 || transmitQueue == null || index >= transmitQueue.Count");
                        return;
                    }

                    IDeviceMessage command = this.transmitQueue[index];
                    if (command != null)
                    {
                        string  text = ": Removed from transmit queue: " + command.ToString() + ": " + command.Message;
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)Traces.IO_DUMP, className + mn + text);
                    }

                    // Later entries shift down by one, which is why the clear loops count
                    // downwards.
                    this.transmitQueue.RemoveAt(index);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Transmit the message at the head of the queue, remove it from the queue and restart the receiver.
        /// If the queue is empty, stop the response timer and restart the receiver.
        /// </summary>
        private void sendNextMessage()
        {
            string  mn = "::sendNextMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // After disposal, pending messages are discarded instead of sent.
            if (this.Disposed == true)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)Traces.IO_DUMP, className + mn + ": this.Disposed == true");
                this.ClearTransmitQueue();
                return;
            }

            // An empty queue stops the timer and only makes sure the receiver is attached.
            if (this.transmitQueue.Count <= 0)
            {   // Don't transmit yet. Start or continue to listen to determine response for the first command.
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)Traces.IO_DUMP, className + mn + ": transmitQueue.Count <= 0");
                this.responseTimeoutTimerStop();
                this.beginReceive();
                return;
            }

            // The connection check comes before the event, the timer restart and the write.
            this.AssertConnection();
            IDeviceMessage command2transmit = this.transmitQueue[0];
            this.OnDeviceMessageSent(command2transmit);
            // The countdown starts before the write, so the time the write takes counts toward the
            // response timeout.
            this.responseTimeoutTimerReset();

            if (this.DontSendCommands == false)
            {
                int bytesSent = this.Write(command2transmit.Data, 0, command2transmit.DataLength);
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)Traces.IO_DUMP, className + mn + ": wrote message: " + command2transmit.ToString());
                // A short write throws before the removal below, so the message is still at the
                // head of the queue when the exception leaves AddMessageToTransmitQueue.
                if (bytesSent != command2transmit.DataLength)
                {
                    throw new Exception(className + mn + ": bytesSent != deviceMessage.DataLength");
                }
            }

            // Removes by reference. From here on, GetLastMessageTransmitted returns the next
            // queued entry, not the message that was just written.
            this.removeMessageFromTransmitQueue(command2transmit);
            if (this.transmitQueue.Count > 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)Traces.IO_DUMP, className + mn + ": transmitQueue.Count > 0");
            }
            // No-op if the DataReceived handler is already attached.
            this.beginReceive();
        }

        private void processReceiveBuffer()
        {
            string  mn = "::processReceiveBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // Any received bytes restart the response countdown, whether or not a command is
            // outstanding.
            this.responseTimeoutTimerReset();

            if (this.receiveBuffer == null)
            {
                return;
            }

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn + ": StartIndex=" + this.receiveBuffer.StartIndex.ToString() + ", StopIndex=" + this.receiveBuffer.StopIndex.ToString());

            // The handler advances StopIndex before calling this, so equal indices mean the read
            // added nothing.
            if (this.receiveBuffer.StartIndex == this.receiveBuffer.StopIndex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": StartIndex == StopIndex");
                return;
            }
            if (this.receiveBuffer.StopIndex < this.receiveBuffer.StartIndex)
            {   // The startIndex got messed up, so correct the problem.
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": StartIndex > StopIndex");
                // Inverted indices are corrected by reporting from the start of the buffer, so the
                // event covers 0..StopIndex.
                this.receiveBuffer.StartIndex = 0;
            }

            // The window covers every unconsumed byte, including any tail a subscriber left
            // unconsumed after an earlier event.
            this.OnUnsolicitedDataReceived(this.receiveBuffer.Buffer, this.receiveBuffer.StartIndex, this.receiveBuffer.StopIndex);
        }

        /// <param name="count"></param>
        private string receiveBufferToString(int count)
        {
            string  mn = "::receiveBufferToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            StringBuilder   builder = new StringBuilder();
            // Formats count bytes from StartIndex, clamped to BufferSize; for example StartIndex
            // 1020 with count 10 in a 1024-byte buffer formats only 4 bytes.
            int             i = this.receiveBuffer.StartIndex;
            int             stopIndex = i + count;

            if (stopIndex > this.receiveBuffer.BufferSize)
            {
                stopIndex = this.receiveBuffer.BufferSize;
            }

            // If first character is ETX or printable, print string.
            if (this.receiveBuffer.Buffer[i] == 3 ||
                this.receiveBuffer.Buffer[i] > 31 && this.receiveBuffer.Buffer[i] < 128)
            {
                // The mode is chosen from the first byte only: text if it is 3 or in 32..127,
                // otherwise hex.
                while (i < stopIndex)
                {
                    // CR, LF and bytes 0 to 3 are shown as escape labels; any other byte is
                    // appended as its char value.
                    char    ch = (char)this.receiveBuffer.Buffer[i++];
                    if (ch == '\r')
                    {
                        builder.Append("\\r");
                    }
                    else if (ch == '\n')
                    {
                        builder.Append("\\n");
                    }
                    else if (ch == 3)
                    {
                        builder.Append("\\EOT");
                    }
                    else if (ch == 1)
                    {
                        builder.Append("\\SOH");
                    }
                    else if (ch == 2)
                    {
                        builder.Append("\\SOT");
                    }
                    else if (ch == 0)
                    {
                        builder.Append("\\NULL");
                    }
                    else
                    {
                        builder.Append(ch);
                    }
                }
            }
            else // Otherwise binary, print hex.
            {
                while (i < stopIndex)
                {
                    // Two uppercase hex digits per byte with no separator, so byte 10 becomes
                    // "0A".
                    builder.Append(this.receiveBuffer.Buffer[i++].ToString("X02"));
                }
            }

            return builder.ToString();
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deviceSerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string  mn = "::deviceSerialPort_DataReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // ReceiveLock serializes this handler with other users of that lock while the buffer
            // indices change.
            lock (this.ReceiveLock)
            {
                try
                {
                    // Carries out a clear requested by ClearReceiveBuffer, before new bytes land
                    // in the buffer.
                    if (this.clearReceiveBuffer == true)
                    {
                        this.clearReceiveBuffer = false;
                        this.receiveBuffer.Clear(500);
                    }

                    // Appends at StopIndex into the space left. For example, with BufferSize 1024
                    // and StopIndex 100 it asks for up to 924 bytes, and a 20-byte read moves
                    // StopIndex to 120.
                    int bytesRead = SerialPort.Read(this.receiveBuffer.Buffer,
                                                    this.receiveBuffer.StopIndex,
                                                    this.receiveBuffer.BufferSize - this.receiveBuffer.StopIndex);
                    // A zero-byte read is reported through ResponseTimeout as a remote shutdown,
                    // and processReceiveBuffer is not called.
                    if (bytesRead <= 0)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": read <= 0");
                        this.OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException("remote shutdown")));
                        return;
                    }
                    // StopIndex must move before processReceiveBuffer, which reports the range
                    // StartIndex..StopIndex.
                    this.receiveBuffer.StopIndex += bytesRead;
                    this.processReceiveBuffer();
                }
                catch (IOException ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": IOException: " + ex.ToString());
                    // Read errors are reported only while connected, so errors raised by closing
                    // the port stay quiet.
                    if (this.Connected == true)
                    {
                        this.OnResponseTimeout(new InterfaceTimeoutEventArgs(ex));
                    }
                    return;
                }
                catch (TimeoutException ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": Timeout=" + SerialPort.ReadTimeout.ToString() + ", TimeoutException: " + ex.ToString());
                    if (this.Connected == true)
                    {
                        this.OnResponseTimeout(new InterfaceTimeoutEventArgs(ex));
                    }
                    return;
                }
            }

            try
            {
                // beginReceive does nothing while the handler is attached, so the real effect of
                // this block is to detach the handler once the connection is gone.
                if (this.Connected == false)
                {
                   this.endReceive();
                   return;
                }

                // Restart the receiver after bytesRead are assembled.
                this.beginReceive();
            }
            catch (System.Net.Sockets.SocketException ex)
            {   // Shutting down.
                // A socket exception while re-arming is reported as a response timeout; any other
                // exception is only logged.
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": " + this.PortName + ": Exception caught - " + ex.Message);
                this.OnResponseTimeout(new InterfaceTimeoutEventArgs(ex));
            }
            catch (Exception ex)
            {   // Shutting down.
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Traces.IO_ERRORS, className + mn + ": " + this.PortName + ": Exception caught - " + ex.Message);
            }
        }

        private void beginReceive()
        {
            string  mn = "::beginReceive";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // The marker field, not the port subscription, decides whether to attach, so each
            // endReceive allows at most one later attachment.
            if (this.eventHandlerSerialDataReceived != null)
            {   // The port is already active.
                return;
            }

            // The marker is set even when SerialPort is null; later calls then return early until
            // endReceive clears it.
            this.eventHandlerSerialDataReceived = new SerialDataReceivedEventHandler(this.deviceSerialPort_DataReceived);

            if (this.SerialPort != null)
            {
                this.SerialPort.DataReceived += this.eventHandlerSerialDataReceived;
            }
        }

        private void endReceive()
        {
            string  mn = "::endReceive";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            // Detaching is skipped when nothing was attached, so calling endReceive twice is
            // harmless.
            if (this.eventHandlerSerialDataReceived == null)
            {   // Port is not capturing data anyway.
                return;
            }

            if (this.SerialPort != null)
            {
                this.SerialPort.DataReceived -= this.eventHandlerSerialDataReceived;
            }
            // Clearing the marker lets the next beginReceive attach a fresh handler.
            this.eventHandlerSerialDataReceived = null;
        }

        #endregion  // Private, Protected, Internal Methods and Properties
    }


}
