using CommonLibrary.BaseTypes;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a network routing scheme manager
    /// </summary>
    public interface IRoutingSchemeManager : IMulticaster
    {
        /// <summary>
        /// Routing scheme property changed event
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler MulticasterPropertyChanged;

        /// <summary>
        /// Network communication scheme to broadcast, multicast, geocast, routecast, anycast, manycast, sender group broadcast and directed asynchronous and synchronous packets.
        /// This is a broadcast routing scheme Broadcast, and Multicast routing scheme using End Point list, or a Geocast Routing Scheme using a media access control list are currently supported.
        /// </summary>
        RoutingSchemeType RoutingScheme { get; set; }

        /// <summary>
        /// Stream device routing scheme interface
        /// </summary>
        IMulticastStreamDevice Multicaster { get; }

        /// <summary>
        /// Broadcast IP Address information for send operations.
        /// </summary>
        NetworkDeviceEndPoint BroadcastEndPoint { get; set; }

        /// <summary>
        /// Host (normally broadcast), IP Address (a.b.c.d format string)
        /// </summary>
        string BroadcastEndPointIpAddress { get; set; }

        /// <summary>
        /// TCP or UDP Port (normally a value between 1024 and 49151)
        /// </summary>
        int BroadcastEndPointPort { get; set; }

        /// <summary>
        /// Reset and re-inite the multicast EndPoints list
        /// </summary>
        void UpdateMulticastList();
    }
}
