using System.Xml.Serialization;

using CommonLibrary.IO;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a network (IP Address) stream socket device
    /// </summary>
    public interface INetworkStreamDevice : INetworkSocketDevice
    {
        /// <summary>
        /// Send data to the specified network endpoint
        /// </summary>
        /// <param name="dataToSend">Bytes to send</param>
        /// <param name="dataLength">Length of data to send</param>
        /// <returns>Number of bytes sent</returns>
        int Send(byte[] dataToSend, int dataLength);
    }
}
