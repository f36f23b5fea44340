using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a configurable network device
    /// </summary>
    public interface IConfigurableNetworkDevice : INetworkControlDevice
    {
        /// <summary>
        /// Internally assigned ip address
        /// </summary>
        string InternalIpAddress { get; }

        /// <summary>
        /// Subnet mask
        /// </summary>
        string SubnetMask { get; }

        /// <summary>
        /// Maximum number of characters allowed in device name
        /// </summary>
        int DeviceNameMaxLength { get; }

        /// <summary>
        /// Network gateway ip address
        /// </summary>
        string IpGatewayAddress { get; }

        /// <summary>
        /// IP Address verification
        /// </summary>
        AddressConfigurationType DhcpConfiguration { get; }

        /// <summary>
        /// Update devie configuration parameters
        /// </summary>
        /// <param name="internalIpAddress">Internal ip address - if device is not connected the ip address will be assigned after the connection</param>
        /// <param name="subnetMask">Subnet mask</param>
        /// <param name="deviceName">device name</param>
        /// <param name="ipGatewayAddress">ip gateway address</param>
        /// <param name="dhcpConfiguration">dhcom configuration</param>
        void UpdateConfiguration(string internalIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration);
    }
}
