namespace CommonLibrary.Devices
{
    /// <summary>
    /// Routing scheme type
    /// </summary>
    public enum RoutingSchemeType
    {
        /// <summary>
        /// Singlecast or unicast - a sender sends messages or data packets to a single destination with header information that specifies the address of that destination
        /// </summary>
        Unicast = 0,
        
        /// <summary>
        /// Multicast - a sender sends messages or data packets to a multicast address that identifies a set (or group) of interested receivers.
        /// </summary>   
        Multicast = 1,

        /// <summary>
        /// Broadcast - a sender sends messages or data packets to a broadcast address that identifies all (local area network) LAN receivers
        /// </summary>  
        Broadcast = 2,

        /// <summary>
        /// Geocast - a sender sends messages to a regional multicast address that identifies a set (or group) of interested receivers in a region of the network topology
        /// </summary>    
        Geocast = 3,

        /// <summary>
        /// Anycast - a sender sends messages or data packets to an anycast address that identifies a set (or group) of interested receivers – but only a single receiver from the group gets each message.
        /// </summary>
        Anycast = 4,

        /// <summary>
        /// Direct stream - each device streams straight to this host, without a multicaster
        /// </summary>
        DirectStream = 5
    }
}
