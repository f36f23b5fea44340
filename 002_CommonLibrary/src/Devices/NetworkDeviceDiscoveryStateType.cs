namespace CommonLibrary.Devices
{
    /// <summary>
    /// Nework device discovery state type
    /// </summary>
    public enum NetworkDeviceDiscoveryStateType
    {
        /// <summary>
        /// Discovery is inactive
        /// </summary>
        Waiting_For_Port = 0,
        
        /// <summary>
        /// Discovery detects an active port
        /// </summary>
        Searching = 1,
        
        /// <summary>
        /// Discovery has completed
        /// </summary>
        Stopped = 2
    }
}
