namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Defines the request result state and file transfer completion
    /// </summary>
	public enum FileTransferResultType
	{
        /// <summary>
        /// No file transfer results are available
        /// </summary>
        Null = 0,

        /// <summary>
        /// File transfer was successful
        /// </summary>
        Success = 1,

        /// <summary>
        /// File transfer has failed
        /// </summary>
        File_transfer_failure,

        /// <summary>
        /// File not found failure
        /// </summary>
        File_not_found_failure,

        /// <summary>
        /// Failure to login to the (telnet) server
        /// </summary>
        Login_failure,

        /// <summary>
        /// Failure to connect to the (ip or telnet) server
        /// </summary>
        Connect_failure,

        /// <summary>
        /// Generic telnet error
        /// </summary>
        Telnet_failure,

        /// <summary>
        /// Reconnect error
        /// </summary>
        Reconnect_failure,

        /// <summary>
        /// Unknown failure
        /// </summary>
        Unknown_failure,
	}
}
