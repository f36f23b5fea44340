using CommonLibrary.IO;
using CommonLibrary.Utilities;
using CommonLibrary.BaseTypes;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface NetworkStreamDevice
    /// </summary>
    public interface IStreamNetworkInterfaceDevice : ICommunicationsDevice
    {
        /// <summary>
        /// Remote end point to connect to using Connect()
        /// </summary>
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }

        /// <summary>
        /// Ip address
        /// </summary>
        string RemoteIpAddress { get; set; }

        /// <summary>
        /// Remote port number
        /// </summary>
        int RemotePort { get; set; }

        /// <summary>
        /// Stream protocol (TCP, UDP or RTP)
        /// </summary>
        NetworkProtocolType NetworkProtocol { get; set; }

        /// <summary>
        /// Property pass-through interface for managed socket SocketTimeOut property.
        /// </summary>
        int SocketTimeOut { get; set; }

        /// <summary>
        /// Property pass-through interface for managed socket SendBufferSize property.
        /// </summary>
        int SendBufferSize { get; set; }

        /// <summary>
        /// Media access control address - this is the hardware address of an ethernet card.
        /// </summary>
        string MacAddress { get; set; }

        /// <summary>
        /// Http server port number
        /// </summary>
        int WebPagePort { get; set; }

        /// <summary>
        /// Open a connection to the specified network endpoint.
        /// </summary>
        /// <param name="ipAddress">Ip Address to connect to</param>
        /// <param name="port">Endpoint port number</param>
        void Connect(string ipAddress, int port);

        /// <summary>
        /// Send data to the specified network endpoint
        /// </summary>
        /// <param name="dataToSend">Bytes to send</param>
        /// <param name="dataLength">Length of data to send</param>
        /// <returns>Number of bytes sent</returns>
        int Send(byte[] dataToSend, int dataLength);

        /// <summary>
        /// Test for equality of interface device to another interface of the same type
        /// </summary>
        /// <param name="value">control device to compare with class variables</param>
        /// <returns>true if the numerical class members are equal, otherwise false</returns>
        bool Equals(IStreamNetworkInterfaceDevice value);
    }
}
