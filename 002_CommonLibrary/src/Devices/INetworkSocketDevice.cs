using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a network socket device
    /// </summary>
    public interface INetworkSocketDevice : INetworkDevice
    {
        /// <summary>
        /// Network transport protocol (TCP, UDP or RTP)
        /// </summary>
        NetworkProtocolType NetworkProtocol { get; set; }

        /// <summary>
        /// Property pass-through interface for the managed socket SocketTimeOut property.
        /// </summary>
        int SocketTimeOut { get; set; }

        /// <summary>
        /// Property pass-through interface for the managed socket SendBufferSize property.
        /// </summary>
        int SendBufferSize { get; set; }

    }
}
