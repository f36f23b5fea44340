namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Discovery response parameters enumeration
    /// </summary>
    public enum DiscoveryResponsePropertiesType
    {
        /// <summary>
        /// Discovery response - device name
        /// </summary>
        Device_Name = 0,
        
        /// <summary>
        /// Discovery response IP Address
        /// </summary>
        IP_Address = 1,
        
        /// <summary>
        /// Discovery response device control port 
        /// </summary>
        Control_Port = 2,
        
        /// <summary>
        /// Discovery response device stream port
        /// </summary>
        Stream_Port = 3,
        
        /// <summary>
        /// Discovery response ip (internal board) status
        /// </summary>
        Status = 4,
        
        /// <summary>
        /// Discovery response media access control address
        /// </summary>
        MAC_Address = 5,

        /// <summary>
        /// Discovery response a short descriptive string to describe the device type
        /// </summary>
        Device_Type = 6
    }
}
