/*
 * Sends text and bytes to a serial device, turns incoming bytes into text events, and can resend
 * the last command when no reply arrives in time. Every write goes through the byte-array Write.
 * That method stops the response timer, writes to the port, raises TerminalDataSent, keeps a copy
 * of the bytes and restarts the timer. Arriving data is handled under receiveLock: the retry count
 * is cleared, the timer is stopped, and the bytes are read into a circular buffer and raised as
 * TerminalDataReceived. If the one-shot timer fires first, the kept bytes are resent until the
 * retry count is used up, and then ResponseTimeout is raised.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Serialized under the element name InterfaceSerialTerminal, the same name
    /// InitializeProperties sets as ReadXmlEndElementName.
    /// </summary>
    [XmlRoot("InterfaceSerialTerminal")]
    public class InterfaceSerialTerminal : InterfaceSerial, IInterfaceTerminal
    {
        /// <summary>
        /// Prefix for every trace message here, and also the end element name that XML reading
        /// stops at.
        /// </summary>
        private const string className = "InterfaceSerialTerminal";

        private const string DEFAULT_DESCRIPTION = "generic serial terminal connection";

        /// <summary>
        /// Used only to construct the timer when the configured interval is 0, because a
        /// System.Timers.Timer cannot be built with a zero interval; the timeout itself stays
        /// disabled until a nonzero interval is set.
        /// </summary>
        public const Double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 5000.0;
        /// <summary>
        /// Written into ResponseTimeoutRetries every time the timer is initialized, which replaces
        /// any value set before.
        /// </summary>
        public const int DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX = 3;

        /// <summary>
        /// Element and key names shared by WriteXml, ParseXml, ToHashtable and FromHashtable, so
        /// renaming one changes the stored format in all four.
        /// </summary>
        private const string XML_ResponseTimeoutRetries = "Retries";
        private const string XML_ResponseTimeoutTimerInterval = "Timeout";

        #region Public Events

        /// <summary>
        /// Raised on the serial port's event thread while receiveLock is held, carrying the bytes
        /// of one read as text with zero bytes removed.
        /// </summary>
        public event EventHandler<TerminalDataEventArgs> TerminalDataReceived;
        /// <summary>
        /// Raised after every successful write, automatic resends included, with the written bytes
        /// decoded as ASCII.
        /// </summary>
        public event EventHandler<TerminalDataEventArgs> TerminalDataSent;

        /// <summary>
        /// Raised when the resend limit is passed, when there is no kept data to resend, or when a
        /// resend throws something other than an IOException.
        /// </summary>
        public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// True whenever the interval is 0; Write then keeps no copy of the data and the timer is
        /// never started.
        /// </summary>
        [XmlIgnore]
        protected bool ResponseTimeoutTimerDisabled
        {
            get;
            set;
        }

        /// <summary>
        /// Milliseconds to wait for any received data after a write, with 0 turning the timeout
        /// off. The setter ignores an unchanged value, so assigning the current value never touches
        /// the timer.
        /// </summary>
        [XmlElement(XML_ResponseTimeoutTimerInterval, IsNullable = false)]
        public Double ResponseTimeoutTimerInterval
        {
            get
            {
                return responseTimeoutTimerInterval;
            }
            set
            {
                if (responseTimeoutTimerInterval != value)
                {
                    setResponseTimeoutTimerInterval(value);
                }
            }
        }

        /// <summary>
        /// Number of resends allowed before ResponseTimeout is raised. With 3, timeouts one to
        /// three each resend and the fourth raises the event, because the check is count greater
        /// than retries.
        /// </summary>
        [XmlElement(XML_ResponseTimeoutRetries, IsNullable = false)]
        public int ResponseTimeoutRetries { get; set; }

        #endregion Public Properties

        #region Constructors

        public InterfaceSerialTerminal() : base()
        {
            String MethodName = "::InterfaceSerialTerminal()";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);
        }   // end of method

        public InterfaceSerialTerminal(IInterfaceSerial interfaceSerial) : base(interfaceSerial)
        {
            String MethodName = "::InterfaceSerialTerminal(IInterfaceSerial)";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);
        }   // end of constructor

        /// <summary>
        /// Stops and releases the response timer first, then hands off to the base disposal.
        /// </summary>
        public override void Dispose()
        {
            String MethodName = "::Dispose";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            responseTimeoutTimerDispose();

            base.Dispose();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Appends a single line feed and sends through Write(string), so the same checks and
        /// timeout handling apply.
        /// </summary>
        public void WriteLine(string data)
        {
            String MethodName = "::WriteLine";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            Write(data + "\n");
        }   // end of method

        public void Write(string data)
        {
            String MethodName = "::Write(String)";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            // The connection is checked before the null test, so a closed connection is reported
            // ahead of a null argument.
            AssertConnection();

            if (data == null)
            {
                throw new ArgumentNullException(className + MethodName);
            }

            Debugging.TRACE_EVENT(
                TraceEventType.Information,
                8,
                className + MethodName + ">> "
                + data);

            // The text is encoded as ASCII, so characters outside ASCII become question marks, and
            // then sent through the byte overload.
            byte[] buffer = Encoding.ASCII.GetBytes(data.Replace("\0xFF", "\0xFF\0xFF"));

            Write(buffer, 0, buffer.Length);
        }   // end of method

        /// <summary>
        /// Returns the byte count written, or 0 when the arguments are rejected or the port raises
        /// an IOException. Other exceptions from the port reach the caller after the timer has
        /// already been stopped.
        /// </summary>
        public override int Write(Byte[] buffer, int offset, int length)
        {
            String MethodName = "::Write(byte[])";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            AssertConnection();

            // Rejects the call without writing or raising any event. Example: a 10-byte buffer
            // with offset 8 and length 3 needs 11 bytes, so 0 is returned.
            if ((buffer == null) || (length <= 0) || (buffer.Length < (offset + length)))
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className + MethodName);
                return 0;
            }

            try
            {
                // Do this all the time so that we can be sure (barring an error of some kind
                // that we clean up whether or not ResponseTimeoutTimerDisabled is true.
                //
                responseTimeoutTimerStop();

                SerialPort.Write(buffer, offset, length);

                // Every write is reported as sent, whether or not the response timeout is on.
                OnTerminalDataSent(buffer, offset, length);

                if (!ResponseTimeoutTimerDisabled)
                {
                    // The copy is taken only while the timeout is on and holds just the requested
                    // slice, so a later resend does not read the caller's buffer again.
                    lastTerminalData = new byte[length];
                    Array.Copy(buffer, offset, lastTerminalData, 0, length);

                    // Once we're sure the data has been written, we can start the
                    // response timeout timer.
                    //
                    responseTimeoutTimerStart();
                }
            }
            catch (System.IO.IOException ee)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className + MethodName +
                    ": write failed: " + ee.ToString());

                // A write IOException is reported as an unknown timeout and the timer is left
                // stopped, so no resend follows it.
                OnUnknownTimeout(new InterfaceTimeoutEventArgs(ee));

                return 0;
            }

            Debugging.TRACE_EVENT(
                TraceEventType.Information,
                8,
                className + MethodName +
                ": wrote " + length.ToString() + " bytes.");

            // this sleep puts the context back with the message pump of the calling thread.
            // this allows the Exception to be bubbled-up from the context of the message pump,
            // if the device is in error.
            //
            Thread.Sleep(1);

            return length;
        }   // end of method

        /// <summary>
        /// Wraps the byte in a one-element array; it takes the same path, so it also becomes the
        /// data a timeout resends.
        /// </summary>
        public void WriteByte(byte value)
        {
            String MethodName = "::WriteByte";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            byte[] buffer = new byte[1];
            buffer[0] = value;

            Write(buffer, 0, 1);
        }   // end of method

        /// <summary>
        /// Writes the two settings after the base elements. Both use ToString with the current
        /// culture, and ParseXml reads the interval as an integer, so only a whole-number interval
        /// reads back.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            String MethodName = "::WriteXml";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            base.WriteXml(writer);

            WriteString(writer, XML_ResponseTimeoutRetries, ResponseTimeoutRetries.ToString());
            WriteString(writer, XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval.ToString());
        }   // end of method

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Base settings come first, then receive state, then the timer, then the interval, and
        /// last the lock the receive handler uses.
        /// </summary>
        protected override void InitializeProperties()
        {
            String MethodName = "::InitializeProperties";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            base.InitializeProperties();

            // Null marks the receive handler as not attached, so the next OpenConnection attaches
            // it.
            eventHandlerSerialDataReceived = null;

            // A fresh buffer drops any bytes left from earlier use.
            receiveBuffer = new BaseTypes.CircularBuffer();

            // The timer must exist before the interval is assigned below, because the setter
            // pushes new values into it. The setter method is called directly: the property skips
            // an unchanged 0 and would leave the timeout enabled with no interval.
            responseTimeoutTimerInitialize();
            setResponseTimeoutTimerInterval(0.0);

            ReadXmlEndElementName = className;

            // The receive handler locks on this object, and a lock on null throws, so it has to be
            // set before data can arrive.
            receiveLock = new object();
        }   // end of method

        /// <summary>
        /// Opens the port through the base class first, then attaches the receive handler to the
        /// opened port.
        /// </summary>
        protected override void OpenConnection()
        {
            String MethodName = "::OpenConnection";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            base.OpenConnection();

            beginReceive();
        }   // end of method

        /// <summary>
        /// Detaches the receive handler and stops the timer while the port is still open, then lets
        /// the base class close it.
        /// </summary>
        protected override void CloseConnection(String reason)
        {
            String MethodName = "::CloseConnection";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            endReceive();

            base.CloseConnection(reason);
        }

        /// <summary>
        /// Does nothing when no buffer exists.
        /// </summary>
        protected void ClearReceiveBuffer()
        {
            String MethodName = "::ClearReceiveBuffer";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if (receiveBuffer != null)
            {
                receiveBuffer.Clear();
            }
        }   // end of method

        protected virtual void OnTerminalDataReceived(TerminalDataEventArgs e)
        {
            String MethodName = "::OnTerminalDataReceived";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if (TerminalDataReceived != null)
            {
                TerminalDataReceived.Invoke(this, e);
            }
        }   // end of method

        /// <summary>
        /// Decoding happens only when there are subscribers, so writes with no listeners skip the
        /// conversion; bytes above 0x7F decode as question marks.
        /// </summary>
        protected virtual void OnTerminalDataSent(byte[] buffer, int offset, int length)
        {
            String MethodName = "::OnTerminalDataSent";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if (TerminalDataSent != null)
            {
                String data = Encoding.ASCII.GetString(buffer, offset, length);

                Debugging.TRACE_EVENT(
                    TraceEventType.Verbose,
                    16,
                    className + MethodName + ": "
                    + data);

                TerminalDataSent.Invoke(this, new TerminalDataEventArgs(data));
            }
        }   // end of method

        protected virtual void OnResponseTimeout(InterfaceTimeoutEventArgs e)
        {
            String MethodName = "::OnResponseTimeout";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if (ResponseTimeout != null)
            {
                ResponseTimeout.Invoke(this, e);
            }
        }   // end of method

        /// <summary>
        /// Runs from the timer's Elapsed event on a thread-pool thread, not under receiveLock. Each
        /// firing counts one timeout, and while the count stays at or below ResponseTimeoutRetries
        /// the kept data is resent, which rearms the timer through Write.
        /// </summary>
        protected virtual void HandleResponseTimeoutTimerElapsed(ElapsedEventArgs e)
        {
            String MethodName = "::HandleResponseTimeoutTimerElapsed";

            Debugging.TRACE_EVENT(
                TraceEventType.Warning,
                4,
                className + MethodName);

            try
            {
                // Stopping first detaches the Elapsed handler, so the start inside the resending
                // Write can attach it again.
                responseTimeoutTimerStop();

                // Within this class the count returns to 0 only when data is received or the timer
                // is initialized, so a run of resends with no reply keeps counting up.
                ResponseTimeoutCount++;

                Debugging.TRACE_EVENT(
                    TraceEventType.Critical,
                    8,
                    className + MethodName + ":ResponseTimeoutCount=" + ResponseTimeoutCount
                    + ", ResponseTimeoutRetries=" + ResponseTimeoutRetries);

                // With retries 3, counts one to three resend and count four raises
                // ResponseTimeout, after which the timer stays stopped. A null copy leaves nothing
                // to resend, so the event is raised at once.
                if ((ResponseTimeoutCount > ResponseTimeoutRetries) ||
                    (lastTerminalData == null))
                {
                    String message = " failed to respond to last command, " + ResponseTimeoutCount.ToString() + " times.";
                    // The message carries the count, so with retries 3 it reports 4 times.
                    OnResponseTimeout(new InterfaceTimeoutEventArgs(new TimeoutException(message)));
                }
                else
                {
                    Write(lastTerminalData, 0, lastTerminalData.Length);
                }
            }
            catch (Exception ee)
            {
                // Any resend failure other than an IOException, which Write reports itself, goes
                // to ResponseTimeout instead of escaping on the timer thread.
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    2,
                    className + MethodName + ": "
                    + ee.ToString());

                OnResponseTimeout(new InterfaceTimeoutEventArgs(ee));
            }
        }   // end of method

        /// <summary>
        /// Handles the two timeout elements and passes every other element to the base class.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            String MethodName = "::ParseXml";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            String value = String.Empty;

            switch (reader.Name)
            {
                case XML_ResponseTimeoutRetries:
                    value = GetXmlText(reader);
                    ResponseTimeoutRetries = Int32.Parse(value);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className + MethodName + ": "
                        + reader.Name + ": " + value);
                    break;

                case XML_ResponseTimeoutTimerInterval:
                    value = GetXmlText(reader);
                    // Parsed as an integer, so text such as 2500.5 throws a FormatException. The
                    // value goes through the property setter, so an unchanged value leaves the
                    // timer alone.
                    ResponseTimeoutTimerInterval = Int32.Parse(value);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className + MethodName + ": "
                        + reader.Name + ": " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }   // end of method

        /// <summary>
        /// Adds the retries as a boxed int and the interval as a boxed Double, which is the form
        /// FromHashtable unboxes; Hashtable.Add throws if either key is already present.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable) 
        {
            String MethodName = "::ToHashtable";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            base.ToHashtable(hashtable);

            hashtable.Add(XML_ResponseTimeoutRetries, ResponseTimeoutRetries);
            hashtable.Add(XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval);
        }   // end of method

        /// <summary>
        /// Keys other than the two timeout keys are handed to the base class.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry) 
        {
            String MethodName = "::FromHashtable";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            switch ((String)entry.Key)
            {
                case XML_ResponseTimeoutRetries:
                    // The retry count may be a boxed int or Double, so it is converted; the
                    // interval must be a boxed Double. The fraction is dropped, so 2500.7 becomes 2500.
                    ResponseTimeoutRetries = (int)Convert.ToDouble(entry.Value);
                    break;

                case XML_ResponseTimeoutTimerInterval:
                    ResponseTimeoutTimerInterval = (int)(Double)(entry.Value);
                    break;
                
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }   // end of method

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Runs on the serial port's event thread. All the work happens under receiveLock, so two
        /// receive events never interleave their buffer updates.
        /// </summary>
        private void deviceSerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            const String MethodName = "::deviceSerialPort_DataReceived";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            // because another thread could be servicing the responseTimeoutTimer inside the lock below
            // we want to make sure we stop the timer first so that we don't get into some race
            // condition between DataRead and ResponseTimeoutCount
            //
            lock (receiveLock)
            {
                // Any received data counts as a response: the retry count restarts and the pending
                // timeout is cancelled, even when nothing turns out to be readable.
                ResponseTimeoutCount = 0;
                responseTimeoutTimerStop();

                // Returns early when the sender is not a SerialPort or nothing is waiting; the
                // timer has already been stopped in either case.
                SerialPort sp = sender as SerialPort;
                if ((sp == null) || (sp.BytesToRead <= 0))
                {
                    return;
                }

                try
                {
                    // Reads at most the free space from StopIndex to the end of the buffer and
                    // advances StopIndex by the count actually read. Any bytes beyond that space
                    // stay in the port's input buffer.
                    receiveBuffer.StopIndex +=
                        sp.Read(receiveBuffer.Buffer, receiveBuffer.StopIndex, receiveBuffer.BufferSize - receiveBuffer.StopIndex);
                }
                catch (System.IO.IOException ee)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        4,
                        className + MethodName + ": "
                        + "IOException: "
                        + ee.ToString());

                    // Reports the error and closes the port only while Connected; otherwise the
                    // error is only traced.
                    if (this.Connected)
                    {
                        OnUnknownTimeout(new InterfaceTimeoutEventArgs(ee));

                        Close(className + MethodName +": "+ ee.Message);
                    }
                    return;
                }
                catch (System.TimeoutException ee)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        4,
                        className + MethodName + ": "
                        + "Timeout="
                        + sp.ReadTimeout.ToString() + ", "
                        + "TimeoutException: "
                        + ee.ToString());

                    if (this.Connected)
                    {
                        OnUnknownTimeout(new InterfaceTimeoutEventArgs(ee));

                        Close(className + MethodName + ": " + ee.Message);
                    }
                    return;
                }

                String line = String.Empty;
                // Turns each byte into the character of the same value and skips zero bytes.
                // Example: bytes 0x4F, 0x4B, 0x00 and 0x0A give the three-character string O, K,
                // line feed.
                while (receiveBuffer.StartIndex < receiveBuffer.StopIndex)
                {
                    char c = (char)(receiveBuffer.Buffer[receiveBuffer.StartIndex++]);
                    if (c > 0x00)
                    {
                        line += c;
                    }
                }

                // A read made only of zero bytes raises no event.
                if (!String.IsNullOrEmpty(line))
                {
                    OnTerminalDataReceived(new TerminalDataEventArgs(line));
                }

                // Clearing after every read means each TerminalDataReceived carries only the bytes
                // from this read, so a reply split across reads arrives as several events.
                receiveBuffer.Clear();
            }
        }   // end of method

        /// <summary>
        /// Attaches the receive handler only once, since the handler field also serves as the
        /// attached flag.
        /// </summary>
        private void beginReceive()
        {
            const String MethodName = "::beginReceive";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if (eventHandlerSerialDataReceived != null)
            {
                // already attached, may have been through a timeout and not detached
                return;
            }

            eventHandlerSerialDataReceived = new SerialDataReceivedEventHandler(deviceSerialPort_DataReceived);

            // The buffer is emptied before the handler is attached, so the first read fills it
            // from index 0.
            ClearReceiveBuffer();

            if (SerialPort != null)
            {
                SerialPort.DataReceived += eventHandlerSerialDataReceived;
            }
        }   // end of method

        /// <summary>
        /// Undoes beginReceive: it detaches the handler, clears the flag so a later open can attach
        /// again, empties the buffer and cancels any pending timeout.
        /// </summary>
        private void endReceive()
        {
            const String MethodName = "::endReceive";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if (eventHandlerSerialDataReceived == null)
            {
                return;
            }

            if (SerialPort != null)
            {
                SerialPort.DataReceived -= eventHandlerSerialDataReceived;
            }
            eventHandlerSerialDataReceived = null;

            if (receiveBuffer != null)
            {
                receiveBuffer.Clear();
            }

            responseTimeoutTimerStop();

        }   // end of method

        /// <summary>
        /// Stores the value and derives the disabled flag from it. A value of 0 disables the
        /// timeout and stops the timer; any other value enables it and is pushed into an existing
        /// timer.
        /// </summary>
        private void setResponseTimeoutTimerInterval(Double value)
        {
            String MethodName = "::setResponseTimeoutTimerInterval";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            responseTimeoutTimerInterval = value;

            if (responseTimeoutTimerInterval == 0.0)
            {
                ResponseTimeoutTimerDisabled = true;
                if (responseTimeoutTimer != null)
                {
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
                    responseTimeoutTimer.Interval = responseTimeoutTimerInterval;
                }
            }
        }

        #region Response Timeout Timer

        /// <summary>
        /// Builds a one-shot timer that is left stopped and has no Elapsed handler; only
        /// responseTimeoutTimerStart attaches the handler.
        /// </summary>
        private void responseTimeoutTimerInitialize()
        {
            String MethodName = "::responseTimeoutTimerInitialize";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            double interval = ResponseTimeoutTimerInterval;
            // A zero interval is replaced by the default only for construction, and
            // ResponseTimeoutTimerInterval itself stays 0.
            if (interval == 0.0)
            {
                interval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
            }

            responseTimeoutTimer = new System.Timers.Timer(interval);
            // With AutoReset off, each start fires at most once, and the next write or resend
            // rearms it.
            responseTimeoutTimer.AutoReset = false;
            responseTimeoutTimer.Enabled = true;
            responseTimeoutTimer.Stop();

            ResponseTimeoutCount = 0;

            ResponseTimeoutRetries = DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX;

            eventHandlerResponseTimeoutTimerElapsed = null;
        }

        /// <summary>
        /// A second call returns at the null check. Stopping first detaches the Elapsed handler
        /// before the timer is released.
        /// </summary>
        private void responseTimeoutTimerDispose()
        {
            String MethodName = "::responseTimeoutTimerDispose";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if (responseTimeoutTimer == null)
            {
                // already disposed
                return;
            }

            responseTimeoutTimerStop();

            responseTimeoutTimer.Dispose();
            responseTimeoutTimer = null;
        }

        /// <summary>
        /// The Elapsed handler field marks a running timer, so a start while one is pending does
        /// nothing and does not restart the countdown.
        /// </summary>
        private void responseTimeoutTimerStart()
        {
            String MethodName = "::responseTimeoutTimerStart";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if ((eventHandlerResponseTimeoutTimerElapsed != null) || (ResponseTimeoutTimerDisabled))
            {
                // already started, or disabled
                return;
            }

            // After Dispose the timer is rebuilt here, which also resets the timeout count and
            // puts the retries back to the default.
            if (responseTimeoutTimer == null)
            {
                responseTimeoutTimerInitialize();
            }

            responseTimeoutTimer.AutoReset = false;
            // The interval is reapplied on every start, so a changed setting takes effect on the
            // next write.
            responseTimeoutTimer.Interval = ResponseTimeoutTimerInterval;
            responseTimeoutTimer.Enabled = true;
            eventHandlerResponseTimeoutTimerElapsed = new ElapsedEventHandler(responseTimeoutTimer_Elapsed);
            responseTimeoutTimer.Elapsed += eventHandlerResponseTimeoutTimerElapsed;
            responseTimeoutTimer.Start();
        }

        /// <summary>
        /// Detaches the handler and clears its field, which is what allows the next start to attach
        /// it again; when the timer is null only the field is cleared.
        /// </summary>
        private void responseTimeoutTimerStop()
        {
            String MethodName = "::responseTimeoutTimerStop";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            if (responseTimeoutTimer == null)
            {
                // already stopped
                eventHandlerResponseTimeoutTimerElapsed = null;
                return;
            }

            if (eventHandlerResponseTimeoutTimerElapsed == null)
            {
                // already stopped
                return;
            }

            responseTimeoutTimer.Enabled = false;
            responseTimeoutTimer.Elapsed -= eventHandlerResponseTimeoutTimerElapsed;
            eventHandlerResponseTimeoutTimerElapsed = null;

            responseTimeoutTimer.Stop();
        }

        /// <summary>
        /// Restarts the countdown at its full interval; when the timeout is disabled it only stops
        /// the timer.
        /// </summary>
        private void responseTimeoutTimerReset()
        {
            String MethodName = "::responseTimeoutTimerReset";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            responseTimeoutTimerStop();
            responseTimeoutTimerStart();
        }   // end of method

        /// <summary>
        /// Forwards to the virtual HandleResponseTimeoutTimerElapsed, which derived classes can
        /// override.
        /// </summary>
        private void responseTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            String MethodName = "::responseTimeoutTimer_Elapsed";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className + MethodName);

            HandleResponseTimeoutTimerElapsed(e);
        }   // end of method

        #endregion Response Timeout Timer

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// Serializes the receive handler, and because it is protected, derived classes can lock on
        /// it to keep their own work from interleaving with a receive.
        /// </summary>
        protected object receiveLock;

        /// <summary>
        /// Non-null while the receive handler is attached to the port.
        /// </summary>
        SerialDataReceivedEventHandler eventHandlerSerialDataReceived;

        /// <summary>
        /// Non-null while the timer is armed with its Elapsed handler.
        /// </summary>
        ElapsedEventHandler eventHandlerResponseTimeoutTimerElapsed;

        // If we try to detect a timeout, we may need to write back to the terminal to ensure that we submit a command
        // and haven't missed a response.  In order to prevent potential race conditions in which the state changes between
        // the timeout detection and the send of the command, we will have to buffer the last command.
        //
        // We will also add a retry counter, so that after a ResponseTimeoutAttempts, we stop trying to resend.
        //
        byte[] lastTerminalData;
        /// <summary>
        /// Filled from StopIndex by each read and cleared after each event, so it holds no more
        /// than one read at a time.
        /// </summary>
        CommonLibrary.BaseTypes.CircularBuffer receiveBuffer;

        /// <summary>
        /// Null until initialized and null again after Dispose.
        /// </summary>
        System.Timers.Timer responseTimeoutTimer;
        /// <summary>
        /// Consecutive timeouts since data was last received, compared against
        /// ResponseTimeoutRetries.
        /// </summary>
        protected int ResponseTimeoutCount;

        /// <summary>
        /// Backing value in milliseconds, with 0 meaning the timeout is disabled.
        /// </summary>
        Double responseTimeoutTimerInterval;

        #endregion Private Fields
    }   // end of class
}   // end of namespace
