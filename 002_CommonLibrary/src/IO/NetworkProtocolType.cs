namespace CommonLibrary.IO
{
    /// <summary>
    /// Network transport protocol type enumeration
    /// </summary>
    public enum NetworkProtocolType
    {
        /// <summary>
        /// Network protocol type TCP
        /// </summary>
        TCP = 0,
        
        /// <summary>
        /// Network protocol type UDP
        /// </summary>
        UDP = 1,
        
        /// <summary>
        /// Network protocol type RTP
        /// </summary>
        RTP = 2,

        /// <summary>
        /// Network protocol type unknown
        /// </summary>
        unknown = 3
    }
}
