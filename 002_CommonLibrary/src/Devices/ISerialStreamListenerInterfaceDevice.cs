using System;

using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Serial stream device interface
    /// </summary>
    public interface ISerialStreamListenerInterfaceDevice : ISerialDevice
    {
        /// <summary>
        /// Unsolicted data received from remote connection.
        /// </summary>
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        /// <summary>
        /// Data terminal ready enable state
        /// </summary>
        bool DtrEnable { get; set; }
        
        /// <summary>
        /// Request to send enable state
        /// </summary>
        bool RtsEnable { get; set; }

        /// <summary>
        /// Send data to a serial device
        /// </summary>
        /// <param name="dataToSend">Data to send</param>
        /// <param name="dataLength">Number of bytes to send</param>
        /// <returns>Number of bytes sent</returns>
        int Send(byte[] dataToSend, int dataLength);

        /// <summary>
        /// Test for equality of one serial interface to another
        /// </summary>
        /// <param name="value">Stream device to compare with class variables</param>
        /// <returns>True if port name, baud rate, data bits, and parity properties are equal, otherwise false</returns>
        bool Equals(ISerialStreamListenerInterfaceDevice value);
    }
}
