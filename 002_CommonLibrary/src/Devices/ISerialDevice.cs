using System.IO.Ports;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a control device serial interface
    /// </summary>
    public interface ISerialDevice : ICommunicationsDevice
    {
        /// <summary>
        /// Port baudrate (maximum value depends on hardware manufacturer - a value of 230400 will work on most systems)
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
        /// Port data bits (There are no standard values for this property, any value from 5 to the maxium allowed value can be used).
        /// </summary>
        int DataBits { get; set; }

        /// <summary>
        /// Serial port handshake (enum SerialHandshake)
        /// </summary>
        Handshake Handshake { get; set; }

        /// <summary>
        /// Port parity (enum SerialParity)
        /// </summary>
        Parity Parity { get; set; }

        /// <summary>
        /// Port name (a valid serial COM port to establish a serial connection)
        /// </summary>
        string PortName { get; set; }

        /// <summary>
        /// Port stop bits (enum SerialStopBit)
        /// </summary>
        StopBits StopBits { get; set; }

        /// <summary>
        /// Open a connection to the serial port
        /// </summary>
        void Connect(string portName, int baudRate);
    }
}
