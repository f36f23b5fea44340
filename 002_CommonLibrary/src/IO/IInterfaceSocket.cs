using System.Xml.Serialization;
using System.Net;
using System.Net.Sockets;

using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for a socket port
    /// </summary>
    public interface IInterfaceSocket : IInterfacePort
    {
        /// <summary>
        /// Socket property
        /// </summary>
        bool Loopback { get; set; }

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

        /// <summary>
        /// Property pass-through interface for the managed socket SendTimeout property.
        /// </summary>
        int SendTimeOut { get; set; }

        /// <summary>
        /// Property pass-through interface for the managed socket ReceiveBufferSize property.
        /// </summary>
        int ReceiveBufferSize { get; set; }

        /// <summary>
        /// Property pass-through interface for the managed socket ReceiveTimeout property.
        /// </summary>
        int ReceiveTimeOut { get; set; }

        /// <summary>
        /// Local endpoint - IP Address on the LocalEndPoint
        /// </summary>
        EndPoint LocalEndPoint { get; }

        /// <summary>
        /// Remote endpoint IP Address and port
        /// </summary>
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }

        /// <summary>
        /// IP Address (normally an IPv4 address)
        /// </summary>
        string RemoteIpAddress { get; set; }

        /// <summary>
        /// TCP/IP device port number
        /// </summary>
        int RemotePort { get; set; }

        /// <summary>
        /// Return the time to live value.
        /// This property applies to Internet Protocol (IP) packets only.
        /// </summary>
        int MulticastTimeToLive { get; set; }

        /// <summary>
        /// Return the multicast adapter network interface index
        /// </summary>
        int MulticastAdapterIndex { get; set; }

        /// <summary>
        /// Socket blocking mode
        /// </summary>
        bool Blocking { get; set; }

        /// <summary>
        /// Open a connection to the specified endpoint.
        /// The remote endpoint is defined with the RemoteEndPoint network device end point class object
        /// </summary>
        /// <param name="ipAddress">IP Address</param>
        /// <param name="port">TCP/IP device port number</param>
        void Connect(string ipAddress, int port);
    }
}
