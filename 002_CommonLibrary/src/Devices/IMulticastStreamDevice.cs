namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a multicast stream device
    /// </summary>
    public interface IMulticastStreamDevice : IMulticaster, INetworkStreamInterfaceDevice
    {
        /// <summary>
        /// Broadcast enable state
        /// </summary>
        bool BroadcastEnabled { get; set; }

        /// <summary>
        /// Create a copy of the multicast stream device
        /// </summary>
        /// <returns>Copy of the multicast stream device</returns>
        IMulticastStreamDevice Clone();

        /// <summary>
        /// Save option settings
        /// </summary>
        void SaveOptionSettings();
    }
}
