/*
 * Wraps a System.IO.Ports.SerialPort as a configurable port object. Its line settings are
 * properties that read and write straight through to the wrapped port, and a change made while the
 * port is open closes it, applies the value and opens it again. InitializeProperties builds the
 * wrapped port, the lock objects and the cached event delegates; until then the properties only
 * trace an error and return fallback values. OpenConnection applies the timeouts and restores
 * remembered RTS/DTR states, while CloseConnection saves those states, lowers the lines, flushes
 * the buffers and closes. Settings are persisted as XML elements or hashtable entries under one
 * set of names, and the port's error and pin-change events are raised again as this object's own
 * events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Serial port communication interface
    /// </summary>
    [XmlRootAttribute("InterfaceSerial")]
    public class InterfaceSerial :
            InterfacePort, IInterfaceSerial
    {
        #region Constants

        /// <summary>
        /// Prefix for every trace message here, and the end element name InitializeProperties hands
        /// to the XML reader; it matches the XmlRoot name on the class.
        /// </summary>
        private const string className = "InterfaceSerial";

        /// <summary>
        /// Used by InitializeProperties only when Description is still null or empty, so a
        /// description assigned earlier is kept.
        /// </summary>
        private const string DEFAULT_DESCRIPTION = "generic serial port";

        /// <summary>
        /// Default connection timeout.
        /// </summary>
        public const int DEFAULT_TIMEOUT = 9000;

        /// <summary>
        /// Default read timeout.
        /// </summary>
        public const int DEFAULT_READ_TIMEOUT = 3000;

        /// <summary>
        /// Default write timeout.
        /// </summary>
        public const int DEFAULT_WRITE_TIMEOUT = 3000;

        /// <summary>
        /// Default file transfer send buffer size.
        /// </summary>
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Default serial port speed.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 9600;

        /// <summary>
        /// Default serial port data bits.
        /// </summary>
        public const int DEFAULT_DATA_BITS = 8;

        /// <summary>
        /// Default serial port handshake.
        /// </summary>
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;

        /// <summary>
        /// Default serial port parity.
        /// </summary>
        public const Parity DEFAULT_PARITY = Parity.None;

        /// <summary>
        /// Default serial port stop bits.
        /// </summary>
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;

        /// <summary>
        /// Each of these seven names is used three ways: as the XML element name in
        /// WriteXml/ParseXml, as the key in ToHashtable/FromHashtable, and as the name given to
        /// OnPropertyChanged. Renaming one changes all three, and stored configuration that uses
        /// the old name falls through to the base handlers.
        /// </summary>
        private const string XML_BaudRate = "BaudRate";
        private const string XML_ConnectTimeout = "ConnectTimeout";
        private const string XML_DataBits = "DataBits";
        private const string XML_Handshake = "Handshake";
        private const string XML_Parity = "Parity";
        private const string XML_PortName = "PortName";
        private const string XML_StopBits = "StopBits";

        #endregion Constants

        #region Variables

        /// <summary>
        /// Remembered RTS and DTR states. The RtsEnable/DtrEnable setters write them,
        /// CloseConnection captures them just before it lowers the lines, and OpenConnection raises
        /// a line again only when its flag is true. Example: DTR is on and the baud rate changes
        /// while open; the close saves true and drops DTR, and the reopen turns DTR back on.
        /// </summary>
        bool rtsWasEnabled;
        bool dtrWasEnabled;
        /// <summary>
        /// Backing field for the SerialPort property; it is replaced only through setSerialPort, so
        /// the event subscriptions move with it.
        /// </summary>
        SerialPort serialPort;

        /// <summary>
        /// Data read lock.
        /// </summary>
        protected object ReceiveLock;

        /// <summary>
        /// Data write lock.
        /// </summary>
        protected object SendLock;

        /// <summary>
        /// Cached delegates for the wrapped port's events, created in InitializeProperties before
        /// the port itself, so setSerialPort attaches and later detaches these same instances. If
        /// they were still null when a port was attached, += would add nothing and no events would
        /// be forwarded.
        /// </summary>
        SerialErrorReceivedEventHandler
                serialErrorReceivedEventHandler;
        SerialPinChangedEventHandler
                serialPinChangedEventHandler;

        #endregion Variables

        #region Events

        /// <summary>
        /// Event to indicate
        /// the driver encountered an error.
        /// </summary>
        public event SerialErrorReceivedEventHandler
                ErrorReceived;

        /// <summary>
        /// Event to indicate
        /// the driver detected a non-data interface event.
        /// </summary>
        public event SerialPinChangedEventHandler
                PinChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Shared serial port.
        /// </summary>
        [XmlIgnore]
        protected SerialPort SerialPort
        {
            get
            {
                return serialPort;
            }
            set
            {
                // Goes through setSerialPort, which refuses while the port is open and disposes
                // the previous port object.
                setSerialPort(value);
            }
        }

        /// <summary>
        /// Serial port speed.
        /// </summary>
        [XmlElement("BaudRate", IsNullable = false)]
        public virtual int BaudRate
        {
            get
            {
                // With no wrapped port the getter traces an error and returns -1, which
                // OpenConnection would reject as not positive.
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::BaudRate.get: SerialPort == null");
                    return -1;
                }
                return SerialPort.BaudRate;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::BaudRate.set: SerialPort == null");
                    return;
                }
                // Only a real change reaches setBaudRate and raises PropertyChanged, so assigning
                // the current value neither reopens an open port nor notifies listeners. Example:
                // a fresh SerialPort already runs at 9600, so BaudRate = 9600 in
                // InitializeProperties stops here.
                if (SerialPort.BaudRate != value)
                {
                    setBaudRate(value);
                    // Raised only after setBaudRate returns. If reopening at the new rate throws,
                    // the exception skips this call, although the new rate is already on the port.
                    OnPropertyChanged(XML_BaudRate);
                }
            }
        }

        /// <summary>
        /// Indicates if the serial port is open.
        /// </summary>
        [XmlIgnore]
        public override bool Connected
        {
            get
            {
                // With no wrapped port (before InitializeProperties or after Dispose), the object
                // reports itself disconnected instead of throwing.
                if (SerialPort == null)
                {
                    return false;
                }
                return SerialPort.IsOpen;
            }
        }

        /// <summary>
        /// Serial port connect timeout (milliseconds).
        /// </summary>
        [XmlElement("ConnectTimeout", IsNullable = false)]
        public virtual int ConnectTimeout
        {
            // A stored value that SerialPort does not hold, so it survives a port replacement and
            // raises no PropertyChanged. OpenConnection copies it into both the read and write
            // timeouts of the port.
            get;
            set;
        }

        /// <summary>
        /// Serial port data bits.
        /// </summary>
        [XmlElement("DataBits", IsNullable = false)]
        public virtual int DataBits
        {
            get
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::DataBits.get: SerialPort == null");
                    return -1;
                }
                return SerialPort.DataBits;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::DataBits.set: SerialPort == null");
                    return;
                }
                // An unchanged value is ignored, as for BaudRate; a changed one goes to
                // setDataBits, which reopens an open port.
                if (SerialPort.DataBits != value)
                {
                    setDataBits(value);
                    OnPropertyChanged(XML_DataBits);
                }
            }
        }

        /// <summary>
        /// Serial port handshake.
        /// </summary>
        [XmlElement("Handshake", IsNullable = false)]
        public virtual Handshake Handshake
        {
            get
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::Handshake.get: SerialPort == null");
                    // None is also a real setting, so this value alone does not show whether a
                    // port is missing.
                    return Handshake.None;
                }
                return SerialPort.Handshake;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::Handshake.set: SerialPort == null");
                    return;
                }
                if (SerialPort.Handshake != value)
                {
                    setHandshake(value);
                    OnPropertyChanged(XML_Handshake);
                }
            }
        }

        /// <summary>
        /// Serial port parity.
        /// </summary>
        [XmlElement("Parity", IsNullable = false)]
        public virtual Parity Parity
        {
            get
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::Parity.get: SerialPort == null");
                    return Parity.None;
                }
                return SerialPort.Parity;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::Parity.set: SerialPort == null");
                    return;
                }
                if (SerialPort.Parity != value)
                {
                    setParity(value);
                    OnPropertyChanged(XML_Parity);
                }
            }
        }

        /// <summary>
        /// Serial port comm. port.
        /// </summary>
        [XmlElement("PortName", IsNullable = false)]
        public virtual string PortName
        {
            get
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::PortName.get: SerialPort == null");
                    // An empty name here makes OpenConnection throw ArgumentNullException and
                    // makes WriteXml write an empty PortName element.
                    return String.Empty;
                }
                return SerialPort.PortName;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::PortName.set: SerialPort == null");
                    return;
                }
                // Plain string comparison, so case counts: going from COM1 to com1 is a change
                // and, when the port is open, reopens it.
                if (SerialPort.PortName != value)
                {
                    setPortName(value);
                    OnPropertyChanged(XML_PortName);
                }
            }
        }

        /// <summary>
        /// Serial port stop bits.
        /// </summary>
        [XmlElement("StopBits", IsNullable = false)]
        public virtual StopBits StopBits
        {
            get
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::StopBits.get: SerialPort == null");
                    // StopBits.None is the no-port marker. The SerialPort StopBits setter rejects
                    // None with ArgumentOutOfRangeException, so this value cannot be written back
                    // to a port.
                    return StopBits.None;
                }
                return SerialPort.StopBits;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::StopBits.set: SerialPort == null");
                    return;
                }
                if (SerialPort.StopBits != value)
                {
                    setStopBits(value);
                    OnPropertyChanged(XML_StopBits);
                }
            }
        }

        /// <summary>
        /// Gets or sets the serial DTR signal.
        /// </summary>
        [XmlIgnore]
        public virtual bool DtrEnable
        {
            get
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::DtrEnable.get: SerialPort == null");
                    return false;
                }
                // DTR is not persisted (XmlIgnore); between sessions it lives only in
                // dtrWasEnabled and on the port.
                return SerialPort.DtrEnable;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        Debugging.TRACE_STATUS_PARAM_ERR,
                        className +
                        "::DtrEnable.set: SerialPort == null");
                    return;
                }
                if (SerialPort.DtrEnable != value)
                {
                    // OpenConnection reads this flag. CloseConnection forces the port's own DTR
                    // low, so without the flag a close and reopen would lose the state the caller
                    // asked for.
                    dtrWasEnabled = value;
                    SerialPort.DtrEnable = value;
                    OnPropertyChanged("DtrEnable");
                }
            }
        }


        /// <summary>
        /// Gets or sets the serial RTS signal.
        /// </summary>
        [XmlIgnore]
        public bool RtsEnable
        {
            get
            {
                if (SerialPort == null)
                {
                    Debugging.
                            TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                            Debugging.
                                    TRACE_STATUS_PARAM_ERR,
                        className +
                        "::RtsEnable.get: SerialPort == null");
                    return false;
                }
                // SerialPort throws InvalidOperationException on this read while Handshake is
                // RequestToSend or RequestToSendXOnXOff.
                return SerialPort.RtsEnable;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.
                            TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                            Debugging.
                                    TRACE_STATUS_PARAM_ERR,
                        className +
                        "::RtsEnable.set: SerialPort == null");
                    return;
                }
                if (SerialPort.RtsEnable != value)
                {
                    // Kept for OpenConnection, as with dtrWasEnabled. The port's RTS line is
                    // lowered on close unless an RTS handshake is driving it.
                    rtsWasEnabled = value;
                    SerialPort.RtsEnable = value;
                    OnPropertyChanged("RtsEnable");
                }
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Constructs a default serial port interface.
        /// </summary>
        public InterfaceSerial()
                : base()
        {
            // The wrapped port and the defaults come from InitializeProperties, not from this
            // body, which only traces.
            string mn = "::InterfaceSerial()";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);
        }

        /// <summary>
        /// Constructs a copy of an existing serial port interface object.
        /// </summary>
        public InterfaceSerial(
                IInterfaceSerial interfaceSerial)
                : base(interfaceSerial)
        {
            string mn = "::InterfaceSerial(IInterfaceSerial)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // These assignments go through the property setters, which need the wrapped port, so
            // they depend on InitializeProperties having created it before this body runs. The new
            // port is closed, so each changed value is written straight to it and raises
            // PropertyChanged. If the source has no port, it supplies -1, an empty name and
            // StopBits.None, which the SerialPort setters reject with exceptions.
            BaudRate = interfaceSerial.BaudRate;
            ConnectTimeout = interfaceSerial.ConnectTimeout;
            DataBits = interfaceSerial.DataBits;
            Description = interfaceSerial.Description;
            Handshake = interfaceSerial.Handshake;
            Parity = interfaceSerial.Parity;
            PortName = interfaceSerial.PortName;
            StopBits = interfaceSerial.StopBits;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Connects to the given serial port.
        /// Does not automatically reconnect if the connection is broken.
        /// </summary>
        /// <param name="portName">
        /// Serial port name such as COM1, COM2, etc.
        /// </param>
        /// <param name="baudRate">
        /// The serial port baud rate.
        /// </param>
        public virtual void
                Connect(
                string portName,
                int baudRate)
        {
            string mn = "::Connect(String, int)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Both arguments are checked before any property changes, so a call that fails here
            // leaves the current settings untouched.
            if (String.IsNullOrEmpty(portName))
            {
                throw new ArgumentNullException(
                        "Null or empty portName");
            }
            if (baudRate <= 0)
            {
                throw new ArgumentOutOfRangeException(
                        "Invalid baudRate: " +
                        baudRate.ToString());
            }

            // Set the properties
            PortName = portName;
            // The name is applied before the rate. If the port is already open, each of these
            // setters closes and reopens it before Connect runs.
            BaudRate = baudRate;

            // Open the connection
            Connect();
        }

        /// <summary>
        /// Closes and reopens the serial port connection.
        /// </summary>
        public override void Reconnect()
        {
            string mn = "::Reconnect";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // The reason passed to Close is the trace prefix "InterfaceSerial::Reconnect". Closing
            // first leaves the port in the state OpenConnection requires, not open.
            Close(className + mn);

            // Cleaning up.
            GC.Collect();

            // Reestablish the serial port connection.
            Connect();
        }

        /// <summary>
        /// Releases all resources used by the object.
        /// </summary>
        public override void Dispose()
        {
            string mn = "::Dispose";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Returns at once once Disposed is true, so later calls leave the already released
            // port alone.
            if (Disposed)
            {
                return;
            }
            // Base disposal runs first, while SerialPort is still assigned.
            base.Dispose();

            // Dispose managed code resources here.
            if (SerialPort != null)
            {
                // Assigning null afterwards goes through setSerialPort, which detaches the
                // ErrorReceived and PinChanged handlers before clearing the field. A disposed port
                // reports IsOpen false, so the Connected check there does not throw. From here on,
                // the property getters trace errors and return fallbacks.
                SerialPort.Dispose();
                SerialPort = null;
            }
        }

        /// <summary>
        /// Writes the specified number of bytes
        /// to the serial port using the data from the buffer.
        /// </summary>
        /// <param name="buffer">
        /// Contains the data to write to the port.
        /// </param>
        /// <param name="offset">
        /// The zero-based byte offset in the buffer
        /// parameter at which
        /// to begin copying bytes to the port.
        /// </param>
        /// <param name="count">
        /// The number of bytes to write.
        /// </param>
        /// <returns>
        /// The number of bytes actually written. Returns 0 if failed.
        /// </returns>
        public override int Write(
                Byte[] buffer,
                int offset,
                int count)
        {
            string mn = "::Write";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);
            // Writes are serialised on SendLock, so bytes from concurrent callers are not
            // interleaved. SendLock is created in InitializeProperties; a null lock object makes
            // lock throw ArgumentNullException before the try.
            lock (SendLock)
            {
                // SerialPort.Write returns nothing, so the requested count is reported unless the
                // call throws. Example: count 16 returns 16 on success, or 0 after a
                // TimeoutException once WriteTimeout (ConnectTimeout) has elapsed.
                int bytesSent = count;

                try
                {
                    SerialPort.Write(
                            buffer,
                            offset,
                            count);
                }
                catch (Exception ex)
                {
                    // Any failure, including a null port or a closed one
                    // (InvalidOperationException), becomes 0 and a warning trace instead of an
                    // exception, so callers must check the return value.
                    bytesSent = 0;

                    Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                        Debugging.TRACE_STATUS_ERROR,
                        className + mn + ": " +
                        ex.ToString());
                }

                return bytesSent;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            string mn = "::ToString";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Gives, for example, "COM1 (9600,8,N,1,0)". Parity is cut to the first letter of its
            // enum name (None N, Odd O, Even E, Mark M, Space S), while stop bits and handshake
            // show their numeric enum values, so StopBits.OnePointFive shows as 3 and
            // Handshake.RequestToSend as 2. With no port the getters' fallbacks give "
            // (-1,-1,N,0,0)".
            return PortName + " (" +
                       BaudRate + "," +
                       DataBits + "," +
                       Parity.ToString()[0] + "," +
                       ((int)(StopBits)).ToString() + "," +
                       ((int)(Handshake)).ToString() + ")";
        }

        /// <summary>
        /// Writes the XML fragment using the specified XML writer.
        /// </summary>
        /// <param name="writer">
        /// The XML writer.
        /// </param>
        public override void WriteXml(XmlWriter writer)
        {
            string mn = "::WriteXml";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Base elements are written first, then these seven in a fixed order.
            base.WriteXml(writer);
            WriteString(writer, XML_BaudRate, BaudRate.ToString());
            WriteString(writer, XML_ConnectTimeout, ConnectTimeout.ToString());
            WriteString(writer, XML_DataBits, DataBits.ToString());
            // Enums are written by name (for example "One" or "RequestToSend"), the form
            // Enum.Parse in ParseXml reads back.
            WriteString(writer, XML_Handshake, Handshake.ToString());
            WriteString(writer, XML_Parity, Parity.ToString());
            WriteString(writer, XML_PortName, PortName);
            WriteString(writer, XML_StopBits, StopBits.ToString());
        }

        /// <summary>
        /// Assigns default values
        /// to the configurable object member variables.
        /// </summary>
        protected override void InitializeProperties()
        {
            string mn = "::InitializeProperties";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Description is defaulted only when empty, and this happens before the base
            // initialisation runs.
            if (String.IsNullOrEmpty(Description))
            {
                Description = DEFAULT_DESCRIPTION;
            }
            base.InitializeProperties();

            // The handlers and locks are created before the port is assigned, because
            // setSerialPort attaches the handler fields at that moment; a null handler would leave
            // the port's events unforwarded.
            serialErrorReceivedEventHandler =
                    serialPort_ErrorReceived;
            serialPinChangedEventHandler =
                    serialPort_PinChanged;

            ReceiveLock = new object();
            SendLock = new object();

            // Both restore flags start false, so the first OpenConnection leaves RTS and DTR as
            // the port has them.
            rtsWasEnabled = false;
            dtrWasEnabled = false;
            // Goes through setSerialPort. An earlier, closed port object is detached and disposed
            // first; if it is open, the setter throws InvalidOperationException.
            SerialPort =
                    new SerialPort();

            // These are assigned after the port exists so the setters have somewhere to write. A
            // new SerialPort already has 9600 baud, 8 data bits, no handshake, no parity and one
            // stop bit, so these calls find no change and raise no PropertyChanged. ConnectTimeout
            // is stored as 9000, and PortName stays at the SerialPort default, COM1.
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;

            // Closing element name ("InterfaceSerial") used when reading this object back from
            // XML.
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Connects to the serial port.
        /// </summary>
        protected override void OpenConnection()
        {
            string mn = "::OpenConnection";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Check properties
            if (String.IsNullOrEmpty(PortName))
            {
                throw new ArgumentNullException(
                        "Invalid PortName");
            }
            // A zero or negative rate is rejected here before the port is touched.
            if (BaudRate <= 0)
            {
                throw new ArgumentOutOfRangeException(
                        "Invalid BaudRate: " +
                        BaudRate.ToString());
            }

            // Holds the message for whichever exception or trace follows.
            String em = null;

            // Check the object state
            if (Disposed)
            {
                em = "Object was previously disposed.";

                throw new ObjectDisposedException(em);
            }
            // Opening twice is refused; the port has to be closed first, as Reconnect and the
            // setters do.
            if (Connected)
            {
                em = "Connect cannot be called when serial port is open." +
                     " Call Reconnect().";

                throw new InvalidOperationException(em);
            }

            // Configure the serial port
            SerialPort.WriteTimeout = ConnectTimeout;
            // Read and write timeouts both come from ConnectTimeout (9000 ms by default), so they
            // also bound every later read and write on this port.
            SerialPort.ReadTimeout = ConnectTimeout;
            // Only lines remembered as on are raised. A false flag leaves the line as the port has
            // it, which is low after a CloseConnection.
            if (rtsWasEnabled)
            {
                SerialPort.RtsEnable = rtsWasEnabled;
            }
            if (dtrWasEnabled)
            {
                SerialPort.DtrEnable = dtrWasEnabled;
            }

            // Try to connect to the serial port
            SerialPort.Open();

            // SerialPort.Open throws on most failures (for example IOException or
            // UnauthorizedAccessException), and those propagate unchanged. This branch covers an
            // Open that returns without the port being open.
            if (!SerialPort.IsOpen)
            {
                // ctSec is used only in the message: 9000 ms becomes 9.0, which the "f02" format
                // prints as "9.00".
                float ctSec = ConnectTimeout / 1000f;

                // Tried, but could not connect.
                String reason =
                        "The connection attempt failed" +
                        " because the connected party did not properly respond after " +
                        ctSec.ToString("f02") +
                        " seconds.";

                // Cleanup
                CloseConnection(reason);

                // The failure is reported as a TimeoutException that carries the port name and the
                // reason. CloseConnection just above finds Connected false, so it only traces.
                em = "Failed to create a serial connection to " +
                     PortName + ". " +
                     reason;

                Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    Debugging.TRACE_STATUS_ERROR,
                    className + mn + ": " + em);
                throw new TimeoutException(em);
            }

            em = ": Successfully created a serial connection to " +
                 PortName + ". ";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Information,
                Debugging.TRACE_STATUS_NORMAL,
                className + mn + em);
        }

        /// <summary>
        /// Closes the serial port.
        /// </summary>
        /// <param name="reason">
        /// (Optional) The reason for closing the name port.
        /// </param>
        protected override void CloseConnection(
                string reason = null)
        {
            string mn = "::CloseConnection";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Check for previous disposal.
            if (Disposed)
            {
                // After disposal nothing is touched, since the wrapped port may already be
                // disposed and null.
                return;
            }

            // Close the serial port.
            if (Connected)
            {
                // SerialPort throws InvalidOperationException on reading or writing RtsEnable
                // while Handshake is RequestToSend or RequestToSendXOnXOff. In those modes RTS is
                // neither saved nor lowered, and rtsWasEnabled keeps its earlier value.
                bool rtsHandshake =
                        SerialPort.Handshake == Handshake.RequestToSend ||
                        SerialPort.Handshake == Handshake.RequestToSendXOnXOff;
                if (!rtsHandshake)
                {
                    rtsWasEnabled = SerialPort.RtsEnable;
                }
                // DTR is saved in every mode. For example, with DtrEnable true the flag becomes
                // true here, and OpenConnection raises DTR again after the reopen.
                dtrWasEnabled = SerialPort.DtrEnable;
                // RTS (unless the handshake drives it) and DTR are lowered and both buffers discarded before closing, so the peer
                // sees the lines drop and stale bytes are not carried into the next session.
                if (!rtsHandshake)
                {
                    SerialPort.RtsEnable = false;
                }
                SerialPort.DtrEnable = false;
                SerialPort.DiscardInBuffer();
                SerialPort.DiscardOutBuffer();

                // Cleanup wait
                Thread.Sleep(10);

                // The port object is kept, so its settings stay on it and the next open reuses
                // them.
                SerialPort.Close();

                String msg =
                        ": Closed the serial port connection at " +
                        PortName;
                Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Stop,
                    Debugging.TRACE_STATUS_CLOSE,
                    className + mn + msg);
            }
        }

        /// <summary>
        /// Event handler for serial port stat errors.
        /// </summary>
        /// <param name="sender">
        /// Object from where the call originated.
        /// </param>
        /// <param name="e">
        /// Arguments passed by the sender.
        /// </param>
        protected virtual void
                OnErrorReceived(
                object sender,
                SerialErrorReceivedEventArgs e)
        {
            // SerialPort raises its events on a worker thread, not the caller's thread, so
            // ErrorReceived subscribers run there too. The sender passed on is the wrapped
            // SerialPort, not this object.
            string mn = "::OnErrorReceived";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + e.ToString());

            // Call the event
            if (ErrorReceived != null)
            {
                ErrorReceived(sender, e);
            }
        }

        /// <summary>
        /// Event handler for changes in electrical state of serial port pins.
        /// </summary>
        /// <param name="sender">
        /// Object from where the call originated.
        /// </param>
        /// <param name="e">
        /// Arguments passed by the sender.
        /// </param>
        protected virtual void
                OnPinChanged(
                object sender,
                SerialPinChangedEventArgs e)
        {
            // Runs on the same SerialPort event thread as OnErrorReceived, and passes the
            // SerialPort through as sender.
            string mn = "::OnPinChanged";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + e.ToString());

            // Call the event
            if (PinChanged != null)
            {
                PinChanged(sender, e);
            }
        }

        /// <summary>
        /// Performs check on the serial port  state variable(s).
        /// </summary>
        protected override void AssertConnection()
        {
            string mn = "::AssertConnection";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Reports a missing or closed port as an IOException instead of returning a flag, so
            // callers handle it like any other I/O failure.
            if (SerialPort == null)
            {
                throw new IOException("Serial port null");
            }

            if (!SerialPort.IsOpen)
            {
                throw new IOException("Serial port closed.");
            }
        }

        /// <summary>
        /// Parses the XML fragment using the specified XML reader.
        /// </summary>
        /// <param name="reader">
        /// The XML reader.
        /// </param>
        protected override void ParseXml(
                XmlReader reader)
        {
            string mn = "::ParseXml";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            string s = String.Empty;

            // Dispatches on the current element's name. Each known element is read with GetXmlText
            // and assigned through its property, so a value read while the port is open reopens it
            // with that setting. Any other name goes to base.ParseXml.
            switch (reader.Name)
            {
                case XML_BaudRate:
                    {
                        s = GetXmlText(reader);
                        // Int32.Parse throws FormatException on non-numeric text and
                        // OverflowException outside the Int32 range, which aborts the parse.
                        BaudRate = Int32.Parse(s);
                        Debugging.TRACE_EVENT(
                            System.Diagnostics.TraceEventType.Information,
                            Debugging.TRACE_STATUS_ASSERTED,
                            className + mn + ": " +
                            reader.Name + ": " + s);
                    }
                    break;

                case XML_ConnectTimeout:
                    {
                        s = GetXmlText(reader);
                        // Stored as is; ConnectTimeout is not checked here or when it is used.
                        ConnectTimeout = Int32.Parse(s);
                        Debugging.TRACE_EVENT(
                            System.Diagnostics.TraceEventType.Information,
                            Debugging.TRACE_STATUS_ASSERTED,
                            className + mn + ": " +
                            reader.Name + ":" + s);
                    }
                    break;

                case XML_DataBits:
                    {
                        s = GetXmlText(reader);
                        // SerialPort accepts 5 to 8 data bits; any other value throws
                        // ArgumentOutOfRangeException from the port's setter.
                        DataBits = Int32.Parse(s);
                    }
                    break;

                case XML_Handshake:
                    {
                        s = GetXmlText(reader);
                        // Enum.Parse accepts the names WriteXml writes, with matching case, and
                        // also numeric text such as "2" (RequestToSend). An unknown name throws
                        // ArgumentException.
                        Handshake = (Handshake)Enum.Parse(typeof(Handshake), s);
                        Debugging.TRACE_EVENT(
                            System.Diagnostics.TraceEventType.Information,
                            Debugging.TRACE_STATUS_ASSERTED,
                            className + mn + ": " +
                            reader.Name + " " + s);
                    }
                    break;

                case XML_Parity:
                    {
                        s = GetXmlText(reader);
                        // Same parsing rules as the handshake, for example "Even" or "2".
                        Parity = (Parity)Enum.Parse(typeof(Parity), s);
                        Debugging.TRACE_EVENT(
                            System.Diagnostics.TraceEventType.Information,
                            Debugging.TRACE_STATUS_ASSERTED,
                            className + mn + ": " +
                            reader.Name + " " + s);
                    }
                    break;

                case XML_PortName:
                    {
                        // The raw element text is the port name. An empty element differs from the
                        // current name and reaches the SerialPort PortName setter, which throws
                        // ArgumentException.
                        PortName = GetXmlText(reader);
                        Debugging.TRACE_EVENT(
                            System.Diagnostics.TraceEventType.Information,
                            Debugging.TRACE_STATUS_ASSERTED,
                            className + mn + ": " +
                            reader.Name + " " + PortName);
                    }
                    break;

                case XML_StopBits:
                    {
                        s = GetXmlText(reader);
                        // "None" parses here, but the SerialPort StopBits setter then throws
                        // ArgumentOutOfRangeException.
                        StopBits = (StopBits)Enum.Parse(typeof(StopBits), s);
                        Debugging.TRACE_EVENT(
                            System.Diagnostics.TraceEventType.Information,
                            Debugging.TRACE_STATUS_ASSERTED,
                            className + mn + ": " +
                            reader.Name + " " + s);
                    }
                    break;

                default:
                    {
                        base.ParseXml(reader);
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the object to the provided hash table.
        /// </summary>
        /// <param name="hashtable">
        /// The hash table.
        /// </param>
        protected override void ToHashtable(
                Hashtable hashtable)
        {
            string mn = "::ToHashtable";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Entries are added after the base's. Hashtable.Add throws ArgumentException if a key
            // already exists, so the base must not use these names. Enum settings are stored as
            // enum values and the port name as a string.
            base.ToHashtable(hashtable);
            hashtable.Add(XML_BaudRate, BaudRate);
            hashtable.Add(XML_ConnectTimeout, ConnectTimeout);
            hashtable.Add(XML_DataBits, DataBits);
            hashtable.Add(XML_Handshake, Handshake);
            hashtable.Add(XML_Parity, Parity);
            hashtable.Add(XML_PortName, PortName);
            hashtable.Add(XML_StopBits, StopBits);
        }

        /// <summary>
        /// Assigns the appropriate value to the appropriate member variable.
        /// </summary>
        /// <param name="entry">
        /// The hash table entry.
        /// </param>
        protected override void FromHashtable(
                DictionaryEntry entry)
        {
            string mn = "::FromHashtable";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // The key must be a string, or the cast throws InvalidCastException; unknown keys go
            // to the base.
            switch ((string)entry.Key)
            {
                case XML_BaudRate:
                    // Numeric values are unboxed as double before the int conversion. For example
                    // 9600.0 becomes 9600, and 9600.7 is truncated to 9600; a value boxed as any
                    // other type makes the double unbox throw InvalidCastException.
                    BaudRate = (int)((double)entry.Value);
                    break;

                case XML_ConnectTimeout:
                    // Stored without checks, like in ParseXml.
                    ConnectTimeout = (int)((double)entry.Value);
                    break;

                case XML_DataBits:
                    DataBits = (int)((double)entry.Value);
                    break;

                case XML_Handshake:
                    // Enum values arrive as numbers: 2.0 becomes Handshake.RequestToSend (0 None,
                    // 1 XOnXOff, 3 RequestToSendXOnXOff). A number with no enum member is cast
                    // anyway and then rejected by the SerialPort setter with
                    // ArgumentOutOfRangeException.
                    Handshake = (Handshake)((int)((double)entry.Value));
                    break;

                case XML_Parity:
                    // 0 None, 1 Odd, 2 Even, 3 Mark, 4 Space.
                    Parity = (Parity)((int)((double)entry.Value));
                    break;

                case XML_PortName:
                    // A non-string value makes this cast throw InvalidCastException.
                    PortName = (String)entry.Value;
                    break;

                case XML_StopBits:
                    // 1 One, 2 Two, 3 OnePointFive; 0 (None) is rejected by SerialPort.
                    StopBits = (StopBits)((int)((double)entry.Value));
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion Methods

        #region Setter Methods

        // No setter args validation is to be performed in setter methods.

        private void setSerialPort(
                SerialPort value)
        {
            string mn = "::setSerialPort";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + value);

            // Check state
            if (Connected)
            {
                // Swapping port objects while open is refused, so an open port is never dropped by
                // replacing the object.
                throw new InvalidOperationException(
                        "Serial port object cannot be changed" +
                        " when connected." +
                        " Call Close() first.");
            }

            // The old port is unhooked before it is disposed, so its events can no longer reach
            // this object, and then the field is cleared.
            if (serialPort != null)
            {
                serialPort.ErrorReceived -= serialErrorReceivedEventHandler;
                serialPort.PinChanged -= serialPinChangedEventHandler;
                serialPort.Dispose();
                serialPort = null;
            }
            // Null is accepted (Dispose uses it) and leaves no port subscribed.
            serialPort = value;
            if (serialPort != null)
            {
                serialPort.ErrorReceived += serialErrorReceivedEventHandler;
                serialPort.PinChanged += serialPinChangedEventHandler;
            }
        }

        private void setBaudRate(int value)
        {
            string mn = "::setBaudRate";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + value);

            // With the port open, the rate changes through a full close and reopen; with it
            // closed, the value is just stored on the port for the next open.
            if (Connected)
            {
                Close("Closing to set serial port .");

                // Keep the current baud rate
                int originalBaudRate = SerialPort.BaudRate;

                // Try the new baud rate
                SerialPort.BaudRate = value;

                // Try to connect to new serial port
                try
                {
                    // A failure is logged with the old and new rates and rethrown. The port stays
                    // closed and keeps the new rate, since the original value is only used in the
                    // message.
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.
                            TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                            Debugging.
                                    TRACE_STATUS_ERROR,
                        className + mn +
                        ": Failed to connect to new serial port with the following baud rate: " +
                        value.ToString() +
                        ", old value: " +
                        originalBaudRate.ToString() +
                        ", because " + ex.ToString());
                    throw;
                }
            }
            else
            {
                SerialPort.BaudRate = value;
            }
        }

        private void setDataBits(int value)
        {
            string mn = "::setDataBits";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + value);

            // Same close, apply and reopen pattern as setBaudRate.
            if (Connected)
            {
                Close("Closing to set serial port data bits.");

                // Keep the current value
                int originalDataBits = SerialPort.DataBits;

                // Try the new value
                SerialPort.DataBits = value;

                // Try to connect to new serial port
                try
                {
                    // A failed reopen is logged with both values but not rethrown, so the setter
                    // returns normally with the port closed and the new data bits on it; only
                    // Connected shows the outcome.
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.
                            TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                            Debugging.
                                    TRACE_STATUS_ERROR,
                        className + mn +
                        ": Failed to connect to new serial port with the following data bits: " +
                        value.ToString() +
                        ", old value: " +
                        originalDataBits.ToString() +
                        ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.DataBits = value;
            }
        }

        private void setHandshake(Handshake value)
        {
            string mn = "::setHandshake";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + value);

            // Same pattern. Changing to or from an RTS handshake also changes whether
            // CloseConnection saves and lowers RTS on the next close.
            if (Connected)
            {
                Close("Closing to set serial port handshake.");

                // Keep the current value
                Handshake originalValue = SerialPort.Handshake;

                // Try the new value
                SerialPort.Handshake = value;

                // Try to connect to new serial port
                try
                {
                    // As in setDataBits, a failure leaves the new handshake on the closed port and
                    // no exception leaves this method.
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.
                            TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                            Debugging.
                                    TRACE_STATUS_ERROR,
                        className + mn +
                        ": Failed to connect to new serial port with the following hand shaking: " +
                        value.ToString() +
                        ", old value: " +
                        originalValue.ToString() +
                        ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.Handshake = value;
            }
        }

        private void setParity(Parity value)
        {
            string mn = "::setParity";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + value);

            if (Connected)
            {
                Close("Closing to set serial port parity.");

                // Keep the current value
                Parity originalValue = SerialPort.Parity;

                // Try the new value
                SerialPort.Parity = value;

                // Try to connect to new serial port
                try
                {
                    // As in setDataBits, a failure leaves the new parity on the closed port and is
                    // only logged.
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.
                            TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                            Debugging.
                                    TRACE_STATUS_ERROR,
                        className + mn +
                        ": Failed to connect to new serial port with the following parity: " +
                        value.ToString() +
                        ", old value: " +
                        originalValue.ToString() +
                        ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.Parity = value;
            }
        }

        private void setPortName(string value)
        {
            string mn = "::setPortName";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + value);

            // Not validating correct data type

            string originalValue = string.Empty;

            // originalValue is read inside the try, so even that read falls under the
            // log-and-rethrow below.
            try
            {
                originalValue = SerialPort.PortName;

                if (Connected)
                {
                    // The whole close, rename and reconnect sequence shares one catch, so any
                    // failure is logged and rethrown, and the port can end up closed under either
                    // name.
                    Close("Closing to set serial port name.");

                    // The rename has to happen between the close and the reopen, because
                    // SerialPort throws InvalidOperationException when PortName is changed on an
                    // open port.
                    SerialPort.PortName = value;

                    // Try to connect to new serial port
                    Connect();
                }
                else
                {
                    // On a closed port only the name changes, and the next open uses it.
                    SerialPort.PortName = value;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    Debugging.TRACE_STATUS_ERROR,
                    className + mn +
                    ": Failed to connect to new serial port with the following port name: " +
                    value.ToString() +
                    ", old value: " +
                    originalValue.ToString() +
                    ", because " + ex.ToString());
                // This setter rethrows, unlike the data bits, handshake, parity and stop bits
                // setters, so the PortName property setter then skips its PropertyChanged
                // notification.
                throw;
            }
        }

        private void setStopBits(StopBits value)
        {
            string mn = "::setStopBits";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn + ": " + value);

            if (Connected)
            {
                Close("Closing to set serial port stop bits.");
                // Keep the current value
                StopBits originalValue = SerialPort.StopBits;

                // Try the new value
                SerialPort.StopBits = value;

                // Try to connect to new serial port
                try
                {
                    // As in setDataBits, a failure leaves the new stop bits on the closed port and
                    // is only logged.
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.
                            TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                            Debugging.
                                    TRACE_STATUS_ERROR,
                        className + mn +
                        ": Failed to connect to new serial port with the following stop bits: " +
                        value.ToString() +
                        ", old value: " +
                        originalValue.ToString() +
                        ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.StopBits = value;
            }
        }

        #endregion Setter Methods

        #region Event Handlers

        private void serialPort_ErrorReceived(
            object sender,
            SerialErrorReceivedEventArgs e)
        {
            string mn = "::SerialPort_ErrorReceived";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Forwards through the overridable OnErrorReceived, so a subclass can act before the
            // public event fires.
            OnErrorReceived(sender, e);
        }

        private void serialPort_PinChanged(
                object sender,
                SerialPinChangedEventArgs e)
        {
            string mn = "::serialPort_PinChanged";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            // Forwards through the overridable OnPinChanged in the same way.
            OnPinChanged(sender, e);
        }

        #endregion Event Handlers

        #region Static Methods

        /// <summary>
        /// Compares the persisted settings field by field. Two nulls count as equal and one null as
        /// unequal; otherwise the first differing setting returns false. Description and PortName
        /// are compared with string ==, which is ordinal and case-sensitive, so "COM1" and "com1"
        /// differ.
        /// </summary>
        bool equals(InterfaceSerial a, IInterfaceSerial b)
        {
            string mn = "::equals";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                Debugging.TRACE_STATUS_ASSERTED,
                className + mn);

            if ((a == null) && (b == null))
            {
                return true;
            }
            if ((a == null) || (b == null))
            {
                return false;
            }

            if (a.BaudRate != b.BaudRate)
            {
                return false;
            }
            if (a.ConnectTimeout != b.ConnectTimeout)
            {
                return false;
            }
            if (a.DataBits != b.DataBits)
            {
                return false;
            }
            if (a.Description != b.Description)
            {
                return false;
            }
            if (a.Handshake != b.Handshake)
            {
                return false;
            }
            if (a.Parity != b.Parity)
            {
                return false;
            }
            if (a.PortName != b.PortName)
            {
                return false;
            }
            if (a.StopBits != b.StopBits)
            {
                return false;
            }

            // Reached only when all eight settings match. RTS/DTR state and the connection state
            // are not part of the comparison.
            return true;
        }

        #endregion Static Methods
    }
}
