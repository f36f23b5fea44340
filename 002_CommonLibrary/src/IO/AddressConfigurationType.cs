namespace CommonLibrary.IO
{
    /// <summary>
    /// Network address DHCP and/or Static address assignment
    /// </summary>
    public enum AddressConfigurationType
    {
        /// <summary>
        /// Device address is unknown
        /// </summary>
        unknown = -1,
        
        /// <summary>
        /// Device address is static
        /// </summary>
        Static = 0,
        
        /// <summary>
        /// Device address is dynamically configured by DHCP
        /// </summary>
        DHCP = 1
    }
}
