using CommonLibrary.Devices;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Interface for discovery response base class
    /// </summary>
    public interface IDiscoveryResponse
    {
        // Class members
        
        /// <summary>
        /// Device name
        /// </summary>
        string DeviceName { get; set; }

        /// <summary>
        /// IP Address
        /// </summary>
        string IpAddress { get; set; }

        /// <summary>
        /// Port number
        /// </summary>
        int ControlPort { get; set; }

        /// <summary>
        /// Stream port number
        /// </summary>
        int StreamPort { get; set; }

        /// <summary>
        /// Device status
        /// </summary>
        ConnectionStateType ConnectionState { get; set; }

        // Linked class members
        
        /// <summary>
        /// Media access control address - MAC Address
        /// </summary>
        string MacAddress { get; }

        /// <summary>
        /// Descriptive device string - this string should describe the device model
        /// </summary>
        string DeviceDescription { get; }
        
        /// <summary>
        /// Parameters types
        /// </summary>
        string[] Params { get; }
        
        /// <summary>
        /// Response message
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Test for equality of discovery property data with a socket interface.
        /// </summary>
        /// <param name="value">NetworkControlDevice to compare with discovery properties</param>
        /// <returns>True if the IP Address, endpoints are equal, otherwise false</returns>
        bool Equals(INetworkDevice value);
        
        /// <summary>
        /// Test for equality of discovery responses
        /// </summary>
        /// <param name="value">Discovery response object</param>
        /// <returns>True if the device names and endpoints are equal False if any are not equal</returns>
        bool Equals(IDiscoveryResponse value);
    }
}
