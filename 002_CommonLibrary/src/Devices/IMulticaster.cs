using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using CommonLibrary.BaseTypes;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a multicaster
    /// </summary>
    public interface IMulticaster : IDisposable
    {
        // create a thread lock object to lock multicast list inserts and resets
        object EndPointLock { get; }
    
        /// <summary>
        /// Return the multicast list. 
        /// If the multicast list is enabled, multicast commands (other than the broadcast list) are sent to devices in the multicast list.
        /// </summary>
        ReadOnlyCollection<MulticastEndPoint> MulticastEndPoints { get; }

        /// <summary>
        /// Number of multicast end points for this object
        /// </summary>
        int EndPointCount { get; }

        /// <summary>
        /// Updates the device multicast list with the provided device list.
        /// The lists should be  a combination of the IP Control device list and the discovered device list combined by the device manager.
        /// </summary>
        /// <param name="mulicastList">List of network end points to update a multicast list</param>
        void UpdateMulticastList(List<NetworkDeviceEndPoint> mulicastList);

        /// <summary>
        /// Add a device to the multicast list
        /// </summary>
        /// <param name="endPoint">Device to add to the list</param>
        /// <returns>Zero based index for the multicast device, duplicate devices are ignored and the index of the duplicated device is returned - if List Lock failed -1 is returned</returns>
        int AddEndPoint(MulticastEndPoint endPoint);

        /// <summary>
        /// Add a device to the multicast list
        /// </summary>
        /// <param name="endPoint">Device to add to the list</param>
        /// <returns>Zero based index for the multicast device, duplicate devices are ignored and the index of the duplicated device is returned - if List Lock failed -1 is returned</returns>
        int AddEndPoint(NetworkDeviceEndPoint endPoint);

        /// <summary>
        /// Add a device to the specified list index to extend the list, duplicates are not added to the list
        /// </summary>
        /// <param name="index">Device list insert index</param>
        /// <param name="endPoint">Device to add to the list</param>
        void InsertEndPoint(int index, MulticastEndPoint endPoint);

        /// <summary>
        /// Add a device to the specified list index to extend the list, duplicates are not added to the list
        /// </summary>
        /// <param name="index">Device list insert index</param>
        /// <param name="endPoint">Device to add to the list</param>
        void InsertEndPoint(int index, NetworkDeviceEndPoint endPoint);

        /// <summary>
        /// Remove a device from the multicast list at the given index
        /// </summary>
        /// <param name="index">Zero based index of the device to remove</param>
        void RemoveEndPoint(int index);

        /// <summary>
        /// Get endpoint enable state at the specified list index position
        /// </summary>
        /// <param name="index">End point list index</param>
        /// <returns>True if the end point is enabled otherwise false</returns>
        bool GetEndPointEnableState(int index);

        /// <summary>
        /// Set endpoint enable state at the specified list index position
        /// </summary>
        /// <param name="index">End point list index</param>
        /// <param name="value">True if the endpoint is to be enabled otherwise false</param>
        void SetEndPointEnableState(int index, bool value);

        /// <summary>
        /// Get endpoint group name property at the specified list index position
        /// </summary>
        /// <param name="index">End point list index</param>
        /// <returns>Group Name associated with end point</returns>
        string GetEndPointGroupName(int index);

        /// <summary>
        /// Set endpoint group name at the specified list index position
        /// </summary>
        /// <param name="index">End point list index</param>
        /// <param name="value">Descriptive group name associated with end points</param>
        void SetEndPointGroupName(int index, string value);

        /// <summary>
        /// Get endpoint IP Address at the specified list index position
        /// </summary>
        /// <param name="index">End point list index</param>
        /// <returns>End point IP Address</returns>
        string GetEndPointIpAddress(int index);

        /// <summary>
        /// Set endpoint IP Address at the specified list index position
        /// </summary>
        /// <param name="index">End point list index</param>
        /// <param name="value">Endpoint IP Address associated with a valid interface object</param>
        void SetEndPointIpAddress(int index, string value);

        /// <summary>
        /// Get endpoint port at the specified list index position
        /// </summary>
        /// <param name="index">End point list index</param>
        /// <returns>End point (socket) port associated with endpoint IP Address</returns>
        int GetEndPointPort(int index);

        /// <summary>
        /// Set endpoint port at the specified list index position
        /// </summary>
        /// <param name="index">End point list index</param>
        /// <param name="value">End point (socket) port associated with endpoint IP Address</param>
        void SetEndPointPort(int index, int value);

        /// <summary>
        /// Check if device is already in the device list.
        /// </summary>
        /// <param name="endPoint">End point to look for</param>
        /// <returns>True if the device is found in the device list otherwise false</returns>
        bool ContainsEndPoint(NetworkDeviceEndPoint endPoint);

        /// <summary>
        /// Load the multicast (IP Address) list from xml file
        /// </summary>
        void LoadMulticastList();

        /// <summary>
        /// Save multicast (IP Address) to xml file
        /// </summary>
        void SaveMulticastList();
    }
}
