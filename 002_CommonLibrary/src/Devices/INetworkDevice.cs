using System.Net;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a base class for network devices
    /// </summary>
    public interface INetworkDevice : ICommunicationsDevice
    {
        /// <summary>
        /// The device media access control address, this is the hardware address of an ethernet card.
        /// </summary>
        string MacAddress { get; set; }

        /// <summary>
        /// Web server - port number of (optional) web page
        /// </summary>
        int WebPagePort { get; set; }

        /// <summary>
        /// Local endpoint - valid only when the connected
        /// </summary>
        EndPoint LocalEndPoint { get; }

        /// <summary>
        /// Remote endpoint IP Address and port
        /// </summary>
        BaseTypes.NetworkDeviceEndPoint RemoteEndPoint { get; set; }

        /// <summary>
        /// IP Address (normally an IPv4 address)
        /// </summary>
        string RemoteIpAddress { get; set; }

        /// <summary>
        /// TCP/IP device port number
        /// </summary>
        int RemotePort { get; set; }

        /// <summary>
        /// Open a connection to the specified IP Address / port
        /// </summary>
        /// <param name="ipAddress">Remote IP Address</param>
        /// <param name="port">Remote remote socket</param>
        void Connect(string ipAddress, int port);

        /// <summary>
        /// Test for equality of interface device to another interface of the same type
        /// </summary>
        /// <param name="value">NetworkControlDevice interface to compare with class variables</param>
        /// <returns>True if the numerical class members are equal, otherwise false</returns>
        bool Equals(INetworkDevice value);

        /// <summary>
        /// Test for equality of interface device to another NetworkControlDevice interface
        /// </summary>
        /// <param name="value">IDiscoveryResponse interface to compare with INetworkDevice</param>
        /// <returns>True if the numerical class members are equal, otherwise false</returns>
        bool Equals(Protocol.IDiscoveryResponse value);
    }
}
