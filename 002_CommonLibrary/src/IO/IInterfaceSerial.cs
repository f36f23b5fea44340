using System;
using System.Xml.Serialization;
using System.IO.Ports;

using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for an port serial IO
    /// </summary>
    public interface IInterfaceSerial : IInterfacePort
    {
        // Serial defined events
        
        /// <summary>
        /// Serial port user defined error received event
        /// </summary>
        event SerialErrorReceivedEventHandler ErrorReceived;
        
        /// <summary>
        /// Serial port pin changed event
        /// </summary>
        event SerialPinChangedEventHandler PinChanged;

        /// <summary>
        /// Port baudrate (115200) - Type ConnectionBaudRateType, dfault = _115200
        /// Chip manufacturers support one or more baud rates or as little as 115200 or as high as 230400 (chip consumers many rely on one or two to be safe).
        /// </summary>
        int BaudRate { get; set; }

        /// <summary>
        /// Time in milliseconds to wait for a serial port connection, this value is used by Connect and Reconnect event.
        /// This should be a positive integer value.
        /// If ConnectTimeout is zero, then the operating system defined timeout will be used.
        /// If ConnectTimeout is non-zero, then both the managed and operating system timeouts will be used with the lesser of the two values being used. 
        /// </summary>
        int ConnectTimeout { get; set; }

        /// <summary>
        /// Port data bits (5) - Type ConnectionDataBitsType, dfault = _8
        /// </summary>
        int DataBits { get; set; }

        /// <summary>
        /// Serial port handshake - default = None
        /// </summary>
        Handshake Handshake { get; set; }

        /// <summary>
        /// Port parity - Type ConnectionParityType, default = None
        /// </summary>
        Parity Parity { get; set; }

        /// <summary>
        /// Port name (port3): Serial interfaces (String, ex: "COM1"); Must be a valid serial COM port to establish serial connection. default = Null (String); Windows registry lookup: HKEY_LOCAL_MACHINE/Hardware/DeviceMap/SerialComm.
        /// </summary>
        String PortName { get; set; }

        /// <summary>
        /// Port stop bits - Type CommonLibraryStopBitsType, dfault: One
        /// </summary>
        StopBits StopBits { get; set; }

        /// <summary>
        /// Use the data terminal ready line to handshake flow control
        /// </summary>
        bool DtrEnable { get; set; }

        /// <summary>
        /// Use request to send line to handshake flow control
        /// </summary>
        bool RtsEnable { get; set; }
        
        /// <summary>
        /// Open a connection to the specified port name and baud rate.
        /// </summary>
        /// <param name="portName">Serial port name</param>
        /// <param name="baudRate">Absolute value specified in baud (bits per second)</param>
        void Connect(string portName, int baudRate);
    }
}
