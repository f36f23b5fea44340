namespace CommonLibrary.IO
{
    /// <summary>
    /// Socket (IP Address) terminal connection type
    /// </summary>
    public enum SocketTerminalTypes
    {
        /// <summary>
        /// Device terminal (telnet) connection
        /// </summary>
        Telnet = 0,

        /// <summary>
        /// Device terminal (secure shell) connection
        /// </summary>
        SSH = 1,

        /// <summary>
        /// Device terminal connection is application specific
        /// </summary>
        Other = 2
    }
}
