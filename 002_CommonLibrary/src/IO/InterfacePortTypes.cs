namespace CommonLibrary.IO
{
    /// <summary>
    /// Comunications port type enumeration
    /// </summary>
    public enum InterfacePortTypes
    {
        /// <summary>
        /// Interface is a socket or network interface (TCP or UDP)
        /// </summary>
        socket_interface = 0,
        
        /// <summary>
        /// Interface is a serial interface (RS232, COM or serial)
        /// </summary>
        serial_interface = 1,
        
        /// <summary>
        /// Interface is a telnet network interface (TCP)
        /// </summary>
        telnet_interface = 2
    }
}
