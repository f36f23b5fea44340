namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Device operational status enumeration
    /// </summary>
    public enum OperationalStatusType : byte
    {
        /// <summary>
        /// Device operating state is inactive
        /// </summary>
        INACTIVE = 0,
        
        /// <summary>
        /// Device operating state is active
        /// </summary>
        ACTIVE = 1,
        
        /// <summary>
        /// Device operating state is in low power mode
        /// </summary>
        LOWPOWER = 2,
        
        /// <summary>
        /// Device operating state is faulted - May be due to temporarly loss of network connectivity
        /// </summary>
        FAULTED = 3,
        
        /// <summary>
        /// Device operating state is fatally faulted - Device requires service, may be due to excessive temperature, etc.
        /// </summary>
        FATALLY_FAULTED = 4,

        /// <summary>
        /// Device operating state is in diagnostics acive mode - Device requires service, may be due to excessive temperature, etc.
        /// </summary>
        DIAGNOSTICS_ACTIVE = 5
    }
}
