using System;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a control device IP address (Telnet) interface with a timer resource
    /// </summary>
    public interface INetworkTelnetDevice : INetworkDevice
    {
        /// <summary>
        /// Communication timeout event
        /// </summary>
        event EventHandler<DeviceCommunicationTimeoutEventArgs> CommunicationTimeout;

        /// <summary>
        /// Interval in milliseconds since the last data Rx/Tx 
        /// </summary>
        double DeviceResetTimerInterval { get; }

        /// <summary>
        /// Device IP Address configuration - Static or DHCP
        /// </summary>
        AddressConfigurationType DhcpConfiguration { get; }

        /// <summary>
        /// Property pass-through interface for the managed socket SocketTimeOut property.
        /// </summary>
        int SocketTimeOut { get; set; }

        /// <summary>
        /// Property pass-through interface for the managed socket SendBufferSize property.
        /// </summary>
        int SendBufferSize { get; set; }

        /// <summary>
        /// Interface socket (normal) communications timer interval in milliseconds.
        /// This timer is used to detect communication errors (unless the connection is closed normally) and prevent the device from entering reset mode.  
        /// Setting this value to zero disables the timer.
        /// </summary>
        double StatusTimerInterval { get; set; }

        /// <summary>
        /// Login to the telnet device
        /// </summary>
        /// <param name="Username">Username</param>
        /// <param name="Password">Password</param>
        /// <returns>Login results, empty string indicates login failure</returns>
        string Login(string Username, string Password);

        /// <summary>
        /// Write a line of data followed by new line '\r\n'
        /// </summary>
        /// <param name="data">Data to write</param>
        void WriteLine(string data);

        /// <summary>
        /// Write data
        /// </summary>
        /// <param name="data">Data to write</param>
        void Write(string data);

        /// <summary>
        /// Write bytes to the telnet device
        /// </summary>
        /// <param name="buffer">Bytes to write</param>
        void Write(byte[] buffer);

        /// <summary>
        /// Write a byte to the data buffer
        /// </summary>
        /// <param name="value">Byte to write</param>
        void WriteByte(byte value);

        /// <summary>
        /// Read string from the buffer - read up to but not including \r = new line or \n = carriage return
        /// </summary>
        string Read();

        /// <summary>
        /// Read the next byte from the input stream
        /// </summary>
        /// <returns>Byte read</returns>
        int ReadByte();

        /// <summary>
        /// Reboot the device
        /// </summary>
        void Reboot();
    }
}
