using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Specialized;

using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for an interface port
    /// </summary>
    public interface IInterfacePort : IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Port timeout event
        /// </summary>
        event EventHandler<InterfaceTimeoutEventArgs> UnknownTimeout;

        /// <summary>
        /// The interface connection state
        /// </summary>
        bool Connected { get; }
        
        /// <summary>
        /// The interface dispose state, true = interface closed events will be suppressed and events will not occur
        /// </summary>
        bool Disposed { get; }

        /// <summary>
        /// Port connection description
        /// </summary>
        string Description { get; }
        
        /// <summary>
        /// Interface parent reference - either the device the interface is created on the managed interfaces in the list behind the interface, otherwise null
        /// </summary>
        ICommunicationsDevice Parent { get; set; }
        
        /// <summary>
        /// Device interface (combinded Rx and Tx) transceiver statistics object
        /// </summary>
        IVpnTranscieverStatistics DataStats { get; }

        /// <summary>
        /// Interface data statistics update interval time in milliseconds.
        /// </summary>
        double DataStatsTimerInterval { get; set; }

        /// <summary>
        /// Inter transmit packet transfer delay to reduce the risk of a receiver buffer "flushing"
        /// </summary>
        int DelayBetweenTransmits { get; set; }
        
        /// <summary>
        /// Open a connection to the interface
        /// </summary>
        void Connect();
        
        /// <summary>
        /// Attempt to reconnect the communication link
        /// </summary>
        void Reconnect();

        /// <summary>
        /// Close the interface and define a reason for the event
        /// </summary>
        /// <param name="reason">Any string to indicate the reason for closing</param>
        void Close(string reason);
        
        /// <summary>
        /// Initialize control properties the parameter string value with the specified device property strings
        /// </summary>
        /// <param name="propertiesList">String collcection array of property fields</param>
        /// <param name="startIndex">Begin initialization at the specified list index</param>
        /// <returns>End (last processed) index in the string collection</returns>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        int InitializeProperties(StringCollection propertiesList, int startIndex);

        /// <summary>
        /// Write data to the interface
        /// </summary>
        /// <param name="buffer">Byte array to write from</param>
        /// <param name="offset">Zero based byte offset in buffer to start reading</param>
        /// <param name="length">Zero based byte offset in buffer to stop reading</param>
        /// <returns>Number of packet bytes sent</returns>
        int Write(byte[] buffer, int offset, int length);
    }
}
