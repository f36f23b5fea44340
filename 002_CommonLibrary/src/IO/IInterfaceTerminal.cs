using System;
using System.Xml.Serialization;
using System.Net.Sockets;

using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for a socket control port (multiple discovery model driven unicast request/response endpoint) and requester on a open connection.
    /// Any number of control (discovery) and stream (listener) end points may be described this interface is symmetric in communications handles and disjoint in function, ports 30303 and 30341 are valid for ipControl compliant devices.
    /// </summary>
    public interface IInterfaceTerminal : IInterfacePort
    {
        /// <summary>
        /// Secure terminal data has been changed - used to update data in an attached terminal screen.
        /// </summary>
        event EventHandler<TerminalDataEventArgs> TerminalDataSent;

        /// <summary>
        /// Terminal data has been changed - used to update data in an attached terminal screen.
        /// </summary>
        event EventHandler<TerminalDataEventArgs> TerminalDataReceived;

        /// <summary>
        /// Interface response timeout event
        /// </summary>
        event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;

        /// <summary>
        /// Interface socket (normal) communications timer interval in milliseconds.
        /// This timer is used to detect communication errors (unless the connection is closed normally) and prevent the device from entering reset mode.
        /// Setting this value to zero disables the timer.
        /// </summary>
        double ResponseTimeoutTimerInterval { get; set; }

        /// <summary>
        /// Interface socket communications interval.
        /// This value is the number of iterations of the normal communication timer that must occur before a communication error event occurs.
        /// This value may be increased if timeout errors are repeatedly occurring.
        /// </summary>
        int ResponseTimeoutRetries { get; set; }

        /// <summary>
        /// Write a line of data followed by new line '\r\n'
        /// </summary>
        /// <param name="data">Data to write</param>
        void WriteLine(String data);
        
        /// <summary>
        /// Write data
        /// </summary>
        /// <param name="data">Data to write</param>
        void Write(String data);
        
        /// <summary>
        /// Write a byte to the data buffer
        /// </summary>
        /// <param name="value">Byte to write</param>
        void WriteByte(byte value);
    }
}
