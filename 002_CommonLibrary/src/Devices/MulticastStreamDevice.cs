/*
 * Sends one byte stream either through the device's own network connection or, when broadcast is
 * off, to a list of multicast end points, each paired with its own RTP socket. EndPointList and
 * multicastSocketList are kept parallel, so entry x of one always belongs to entry x of the other;
 * every add, insert and remove changes both under EndPointLock, and the per-index setters write
 * each value to the end point and to its socket. Send runs under sendLock and connects the
 * multicast sockets lazily on the first multicast send after any close. The state is saved and
 * restored through XML and through a hashtable. Loading first disposes the sockets and clears the
 * end points, then rebuilds each one through AddEndPoint. SuspendEvents mutes change notifications
 * during bulk edits, and InitializeProperties creates both lock objects, so it must have run
 * before any locked member is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices {
    /// <summary>
    /// MulticastStreamDevice supports the IMulticastStreamDevice interface.
    /// </summary>
    [XmlRoot("MulticastStreamDevice")]
    public abstract class MulticastStreamDevice : NetworkStreamInterfaceDevice, IMulticastStreamDevice {
        #region Fields

#pragma warning disable 0414
        /// <summary>
        /// Prefix for every trace message in this class; InitializeProperties also uses it as the
        /// end element name that ReadXml expects, matching the XmlRoot name.
        /// </summary>
        private const string className = "MulticastStreamDevice";
#pragma warning restore 0414
        public const bool DEFAULT_MULTICAST_ENABLED_STATE = false;
        /// <summary>
        /// InsertEndPoint treats an end point carrying exactly this name as unnamed and replaces
        /// the name with the one already remembered in groupNames for that address and port.
        /// </summary>
        public const string DEFAULT_MULTICAST_GROUP_NAME = "Multicast Group";
        /// <summary>
        /// Used with DEFAULT_MULTICAST_PORT by the string-list InitializeProperties to add one
        /// enabled default group when the list has no group entries.
        /// </summary>
        public const string DEFAULT_MULTICAST_IP_ADDRESS = "229.1.1.1";
        public const int DEFAULT_MULTICAST_PORT = 3030;
        private const string DEFAULT_DEVICE_DESCRIPTION = "multicast streamer";

        /// <summary>
        /// These XML element names also serve as hashtable keys in ToHashtable and FromHashtable,
        /// and as the property names passed to OnPropertyChanged.
        /// </summary>
        private const string XML_BroadcastEnabled = "BroadcastEnabled";
        private const string XML_RtpStreamPort = "RtpStreamPort";
        private const string XML_UdpStreamPort = "UdpStreamPort";

        private const string XML_MulticastEndPoint = "MulticastEndPoint";
        private const string XML_MulticastGroupNames = "GroupNames";

        /// <summary>
        /// Maps an end point's ToString() text to a group name, so a name given once for an
        /// address/port pair is reused by later end points that arrive unnamed. The first name
        /// stored for a key is kept; later names for that key do not overwrite it.
        /// </summary>
        private Dictionary<string, string> groupNames;
        /// <summary>
        /// Serializes whole Send calls so that two sends never interleave on the same sockets;
        /// created in InitializeProperties.
        /// </summary>
        private object sendLock;
        /// <summary>
        /// One RTP socket per end point, stored at the same index as its end point in EndPointList.
        /// disposeMulticastStream sets it to null, and AddEndPoint or InsertEndPoint recreate it.
        /// </summary>
        private List<INetworkStreamInterfaceDevice> multicastSocketList;

        private int rtpStreamPort;
        private int udpStreamPort;
        private bool broadcastEnabled;

        #endregion //Fields

        #region Protected Fields

        /// <summary>
        /// While true, OnPropertyChanged and OnListChanged do nothing. Bulk operations set it, make
        /// many changes, then clear it and usually raise a single list event.
        /// </summary>
        protected bool SuspendEvents;
        /// <summary>
        /// Parallel to multicastSocketList and guarded by EndPointLock; Send skips entries whose
        /// Enabled flag is false.
        /// </summary>
        protected List<MulticastEndPoint> EndPointList;

        #endregion //Protected Fields

        #region Abstract Methods

        /// <summary>
        /// Loads the multicast list.
        /// </summary>
        public abstract void LoadMulticastList();

        /// <summary>
        /// Saves the multicast list.
        /// </summary>
        public abstract void SaveMulticastList();

        /// <summary>
        /// Creates a copy of this device.
        /// </summary>
        /// <returns>The copy.</returns>
        public abstract IMulticastStreamDevice Clone();

        #endregion //Abstract Methods

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the device is not connected.
        /// </summary>
        [XmlIgnore]
        public override bool NotConnected {
            get { return base.NotConnected; }
        }

        /// <summary>
        /// Gets the number of multicast end points.
        /// </summary>
        [XmlIgnore]
        public int EndPointCount {
            // Creates an empty list on first use instead of failing. It takes no lock itself;
            // Send, the index setters and RemoveEndPoint read it while already holding
            // EndPointLock.
            get {
                if (EndPointList == null) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General,
                        className + "::EndPointCount.get EndPointList == null");
                    EndPointList = new List<MulticastEndPoint>();
                }
                return EndPointList.Count;
            }
        }

        /// <summary>
        /// Gets the lock object guarding the end point collection.
        /// </summary>
        [XmlIgnore]
        public object EndPointLock { get; private set; }

        /// <summary>
        /// Gets a read only view of the multicast end points.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<MulticastEndPoint> MulticastEndPoints {
            get {
                // The lock only guards the lazy creation. AsReadOnly wraps the live list, so
                // callers see later adds and removes through the same view without holding the
                // lock.
                lock (EndPointLock) {
                    if (EndPointList == null) {
                        EndPointList = new List<MulticastEndPoint>();
                    }
                    return EndPointList.AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether broadcast is enabled.
        /// </summary>
        [XmlElement(XML_BroadcastEnabled, IsNullable = false)]
        public bool BroadcastEnabled {
            get { return broadcastEnabled; }
            set {
                // setBroadcastEnabled only stores the flag; no connection is opened or closed,
                // because Send chooses its path from this flag on each call.
                if (broadcastEnabled != value) {
                    setBroadcastEnabled(value);
                    OnPropertyChanged(XML_BroadcastEnabled);
                }
            }
        }

        /// <summary>
        /// Gets a read only view of the multicast sockets.
        /// </summary>
        [XmlIgnore]
        protected ReadOnlyCollection<INetworkStreamInterfaceDevice> MulticastSocketList {
            get {
                // Returns null rather than an empty view when disposeMulticastStream has dropped
                // the sockets, so derived classes must check for null.
                if (multicastSocketList == null) {
                    return null;
                }
                return multicastSocketList.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the multicast streams are connected.
        /// </summary>
        [XmlIgnore]
        protected bool MulticastConnected { get; private set; }

        /// <summary>
        /// Gets or sets the remote end point.
        /// </summary>
        [XmlIgnore]
        public override NetworkDeviceEndPoint RemoteEndPoint {
            get { return base.RemoteEndPoint; }
            set {
                // The comparison is by reference, so a different object holding the same address
                // and port still goes through setRemoteEndPoint and its close/reopen cycle.
                if (!object.ReferenceEquals(base.RemoteEndPoint, value)) {
                    setRemoteEndPoint(value);
                    // The change is announced under the name RemoteIpAddress, and only when both
                    // the new value and the resulting base end point are non-null.
                    if (value != null && base.RemoteEndPoint != null) {
                        OnPropertyChanged("RemoteIpAddress");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the remote IP address.
        /// </summary>
        [XmlIgnore]
        public override string RemoteIpAddress {
            get { return base.RemoteIpAddress; }
            set {
                // setRemoteIpAddress closes the base connection first if it is open, writes the
                // address, then reopens it.
                if (base.RemoteIpAddress != value) {
                    setRemoteIpAddress(value);
                    OnPropertyChanged("RemoteIpAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the remote port.
        /// </summary>
        [XmlIgnore]
        public override int RemotePort {
            get { return base.RemotePort; }
            set {
                if (base.RemotePort != value) {
                    setRemotePort(value);
                    OnPropertyChanged("RemotePort");
                }
            }
        }

        /// <summary>
        /// Gets or sets the network protocol.
        /// </summary>
        [XmlIgnore]
        public override NetworkProtocolType NetworkProtocol {
            get { return base.NetworkProtocol; }
            set {
                // setNetworkProtocol uses this class's CloseConnection, so the multicast sockets
                // are closed together with the base connection before the protocol changes.
                if (base.NetworkProtocol != value) {
                    setNetworkProtocol(value);
                    OnPropertyChanged("NetworkProtocol");
                }
            }
        }

        /// <summary>
        /// Gets or sets the RTP stream port.
        /// </summary>
        [XmlElement(XML_RtpStreamPort, IsNullable = false)]
        public int RtpStreamPort {
            get { return rtpStreamPort; }
            set {
                if (rtpStreamPort != value) {
                    setRtpStreamPort(value);
                    OnPropertyChanged(XML_RtpStreamPort);
                }
            }
        }

        /// <summary>
        /// Gets or sets the UDP stream port.
        /// </summary>
        [XmlElement(XML_UdpStreamPort, IsNullable = false)]
        public int UdpStreamPort {
            get { return udpStreamPort; }
            set {
                if (udpStreamPort != value) {
                    setUdpStreamPort(value);
                    OnPropertyChanged(XML_UdpStreamPort);
                }
            }
        }

        /// <summary>
        /// Gets or sets the multicast time to live, applied to every multicast socket.
        /// </summary>
        [XmlIgnore]
        public override int MulticastTimeToLive {
            get { return base.MulticastTimeToLive; }
            set {
                // Existing sockets get the new time to live here; sockets created later copy it in
                // AddEndPoint or InsertEndPoint, so every socket ends up with the same value.
                if (base.MulticastTimeToLive != value) {
                    base.MulticastTimeToLive = value;
                    if ((multicastSocketList != null) && (multicastSocketList.Count > 0)) {
                        foreach (INetworkStreamInterfaceDevice socket in multicastSocketList) {
                            socket.MulticastTimeToLive = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the multicast adapter index, applied to every multicast socket.
        /// </summary>
        [XmlIgnore]
        public override int MulticastAdapterIndex {
            get { return base.MulticastAdapterIndex; }
            set {
                // Unlike MulticastTimeToLive, there is no change check: every assignment writes
                // the index to the base and to every existing socket again.
                base.MulticastAdapterIndex = value;
                if ((multicastSocketList != null) && (multicastSocketList.Count > 0)) {
                    foreach (INetworkStreamInterfaceDevice socket in multicastSocketList) {
                        socket.MulticastAdapterIndex = value;
                    }
                }
            }
        }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MulticastStreamDevice"/> class.
        /// </summary>
        public MulticastStreamDevice() {
#pragma warning disable 0219
            // The constructor only traces; the fields and both locks are set up in
            // InitializeProperties.
            string mn = "::MulticastStreamDevice";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Load the option settings for the communications device.
        /// </summary>
        public override void LoadOptionSettings() {
#pragma warning disable 0219
            string mn = "::LoadOptionSettings";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            try {
                // Assigning through the property rather than the base pushes the stored time to
                // live to any sockets that already exist. A failure is traced, not rethrown.
                MulticastTimeToLive = DataManager.Instance.SettingMulticastTimeToLive;
            } catch (Exception ex) {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevels.Properties,
                    className + mn + ": Error loading option settings: " + ex.ToString());
            }
        } //end LoadSettings

        /// <summary>
        /// Save the current settings for the communications device.
        /// </summary>
        public virtual void SaveOptionSettings() {
#pragma warning disable 0219
            string mn = "::SaveOptionSettings";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            try {
                // The value is written to the settings store and then persisted with Save; any
                // exception from either step is traced and swallowed.
                DataManager.Instance.SettingMulticastTimeToLive = MulticastTimeToLive;
                DataManager.Instance.Save();
            } catch (Exception ex) {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevels.Properties,
                    className + mn + ": Error loading option settings: " + ex.ToString());
            }
        } //end SaveOptionSettings

        /// <summary>
        /// Shutdown the multicast interface.
        /// </summary>
        public override void Dispose() {
#pragma warning disable 0219
            string mn = "::Shutdown";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // A second Dispose returns at once. Otherwise the multicast sockets are disposed
            // before the base connection is torn down.
            if (Disposed) {
                return;
            }
            disposeMulticastStream();

            base.Dispose();
        } //end Shutdown

        /// <summary>
        /// Send the specified data over the current communcations interface.
        /// </summary>
        /// <param name="dataToSend">The data to send.</param>
        /// <param name="dataLength">The number of bytes to send.</param>
        /// <returns>The number of bytes sent.</returns>
        public override int Send(byte[] dataToSend, int dataLength) {
#pragma warning disable 0219
            string mn = "::Send";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The whole method runs under sendLock, and the multicast branch also takes
            // EndPointLock. Any other code that takes both locks must take sendLock first.
            lock (sendLock) {
                int basesent = 0;
                if (BroadcastEnabled) {
                    basesent = base.Send(dataToSend, dataLength);
                } else {
                    // After any close, MulticastConnected is false, so the first multicast send
                    // connects every socket again through ConnectMulticastStream.
                    if (!MulticastConnected) {
                        ConnectMulticastStream();
                    }

                    // Counts the end points that actually received the data; the loop total is
                    // divided by this count further down.
                    int i = 0;
                    lock (EndPointLock) {
                        // The loop relies on socket x belonging to end point x, which AddEndPoint,
                        // InsertEndPoint and RemoveEndPoint maintain.
                        for (int x = 0; x < EndPointCount; x++) {
                            if (EndPointList[x].Enabled) {
                                try {
                                    // A socket that is not connected, for example one re-enabled
                                    // after an earlier failure, is connected here before it is
                                    // used.
                                    if (multicastSocketList[x].NotConnected) {
                                        ((ICommunicationsDevice)multicastSocketList[x]).Connect();
                                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevels.Network,
                                            className + mn +": multicast socket connected: " +multicastSocketList[x].RemoteEndPoint.ToString());
                                    }
                                } catch (Exception ex) {
                                    // A socket that cannot connect is closed and its end point
                                    // disabled, so later sends skip it until
                                    // SetEndPointEnableState turns it back on. The event with an
                                    // empty property name tells listeners the device's state
                                    // changed.
                                    string msg = className + mn +": " +Environment.NewLine +ex.Message;
                                    multicastSocketList[x].Close(msg);
                                    EndPointList[x].Enabled = false;
                                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, msg);
                                    OnPropertyChanged(string.Empty);
                                }
                            }

                            // Enabled is checked a second time because the catch block above may
                            // have just disabled this end point.
                            if (EndPointList[x].Enabled) {
                                basesent += multicastSocketList[x].Send(dataToSend, dataLength);
                                i++;
                            }
                        }
                    }

                    // The result is the average byte count per enabled end point, using integer
                    // division. For example, three sockets sending 100, 100 and 0 bytes give 200 /
                    // 3 = 66. With no enabled end points, i stays 0 and the result stays 0.
                    if (i != 0) {
                        basesent /= i;
                    }
                }


                // A zero or negative total is only traced as a warning; the value is still
                // returned to the caller.
                if (basesent <= 0) {
                    string msg = ": No bytes sent during socket write";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className +mn +msg);
                }

                return basesent;
            }
        } //end Send

        /// <summary>
        /// Return an array of strings to us in an object list view control.
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public override string[] ToStringArray() {
#pragma warning disable 0219
            string mn = "::ToStringArray";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The layout is the device name, the IP address and the port, followed by each end
            // point's own strings. The string-list InitializeProperties reads this layout back.
            List<string> items = new List<string>();
            items.Add(DeviceName);

            items.Add(RemoteIpAddress);
            items.Add(RemotePort.ToString());

            int i = 0;
            while (i < EndPointCount) {
                string[] multicastGroupInfo = EndPointList[i++].ToStringArray();
                items.AddRange(multicastGroupInfo);
            }
            return items.ToArray();
        } //end ToStringArray

        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex) {
#pragma warning disable 0219
            string mn = "::InitializeProperties";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Events stay suppressed for the whole parse. When the flag is cleared at the end, no
            // list event is raised.
            SuspendEvents = true;
            int i = startIndex;
            DeviceName = propertiesList[i++];

            string ip = propertiesList[i++];
            // int.TryParse sets port to 0 when the text is not a number, so the RemotePort value
            // assigned just before is overwritten; for example, "abc" gives port 0.
            int port = RemotePort;
            int.TryParse(propertiesList[i++], out port);

            NetworkDeviceEndPoint ep = new NetworkDeviceEndPoint(ip, port);
            RemoteEndPoint = ep;

            // Removing from the last index down keeps the remaining indices valid while both
            // parallel lists shrink.
            if (EndPointList != null && EndPointList.Count > 0) {
                for (int j = (EndPointList.Count -1); j >= 0; j--) {
                    RemoveEndPoint(j);
                }
            }

            // Each pass consumes four strings: the enabled flag, the group name, the IP address
            // and the port. The strings after the device fields must therefore come in groups of
            // four.
            while (i < propertiesList.Count) {
                bool b = false;
                // Text that does not parse as a bool leaves b false, so that end point is added
                // disabled. A port that does not parse becomes 0.
                bool.TryParse(propertiesList[i++], out b);

                string groupName = propertiesList[i++];
                string groupIp = propertiesList[i++];
                int groupPort = 0;

                bool status = false;
                status = int.TryParse(propertiesList[i++], out groupPort);

                MulticastEndPoint mcep =
                    new MulticastEndPoint(b, groupName, groupIp, groupPort);
                AddEndPoint(mcep);
            }

            // The test compares the absolute index with 3, so the default group is added only when
            // startIndex is 0 and no group strings followed. For example, a three-string list
            // starting at 0 ends with i = 3 and gets the default group.
            if (i == 3) {
                AddEndPoint(new MulticastEndPoint(true,"Multicast Group 1",
                    MulticastStreamDevice.DEFAULT_MULTICAST_IP_ADDRESS, MulticastStreamDevice.DEFAULT_MULTICAST_PORT));
            }

            SuspendEvents = false;

            // Returns the number of strings consumed, counted from startIndex.
            return (i - startIndex);
        } //end InitializeProperties

        /// <summary>
        /// Used to initialize the device using the specified multicast list.
        /// </summary>
        /// <param name="multicastList">A list of multicast end points.</param>
        public virtual void UpdateMulticastList(List<NetworkDeviceEndPoint> multicastList) {
#pragma warning disable 0219
            string mn = "::UpdateMulticastList";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // Everything happens under EndPointLock. status records whether the device was
            // disconnected before the update, so the connection is reopened only if it was open.
            lock (EndPointLock) {
                bool status = this.NotConnected;
                SuspendEvents = true;
                // Closing also closes the multicast sockets and clears MulticastConnected, so the
                // rebuilt sockets are connected on the next multicast Send. OpenConnection below
                // opens only the base connection.
                CloseConnection("update multicast list");
                for (int i = (EndPointCount - 1); i >= 0; i--) {
                    RemoveEndPoint(i);
                }

                // multicastList must not be null. Null entries are skipped, because the
                // NetworkDeviceEndPoint overload returns -1 for them, and entries that fail
                // validation are traced and dropped.
                foreach (NetworkDeviceEndPoint ep in multicastList) {
                    AddEndPoint(ep);
                }

                if (!status) {
                    OpenConnection();
                }

                // Events are re-enabled before the single list event is raised, so listeners see
                // one change for the whole update.
                SuspendEvents = false;
                OnListChanged(null);
            }
        } //end UpdateMulticastList

        /// <summary>
        /// Adds the specified end point to the end point collection
        /// </summary>
        /// <param name="endPoint">The end point to add.</param>
        /// <returns>zero based index which identifies the end point, -1 on failure</returns>
        public virtual int AddEndPoint(MulticastEndPoint endPoint) {
#pragma warning disable 0219
            string mn = "::AddEndPoint";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // Runs in three steps under EndPointLock: validate, resolve the group name, then
            // append the end point and its new socket at the same index.
            lock (EndPointLock) {
                if (EndPointList == null) {
                    EndPointList = new List<MulticastEndPoint>();
                }

                // Validation failures (null, duplicate, or equal to the device's own remote end
                // point) become a trace and a -1 return instead of an exception.
                try {
                    validateNewEndPoint(endPoint);
                }
                catch (Exception ex) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn +": " +ex.Message);
                    return -1;
                }

                //handle multicastGroupNames so that group name is only 
                //loaded once for each multicast address/port combination
                string key = endPoint.ToString();
                // An end point named exactly "group" takes the name remembered for its
                // address/port key, if there is one. Any other name is remembered only when the
                // key is new, so the first name given for a key is kept.
                if (endPoint.GroupName == "group") {
                    if (groupNames.ContainsKey(key)) {
                        endPoint.GroupName = groupNames[key];
                    }
                } else if (!groupNames.ContainsKey(key)) {
                    groupNames.Add(key, endPoint.GroupName);
                }

                EndPointList.Add(endPoint);

                // Each end point gets its own RTP socket, described by the group name and copying
                // the device's current time to live and adapter index. Later changes to either
                // property reach this socket through the property setters.
                NetworkStreamInterfaceDevice nssocket = new NetworkStreamInterfaceDevice();
                nssocket.RemoteEndPoint = endPoint;
                nssocket.DeviceDescription = endPoint.GroupName;
                nssocket.NetworkProtocol = NetworkProtocolType.RTP;
                nssocket.MulticastTimeToLive = MulticastTimeToLive;
                nssocket.MulticastAdapterIndex = this.MulticastAdapterIndex;

                // The list is recreated here after disposeMulticastStream has set it to null
                // during a load or dispose.
                if (multicastSocketList == null) {
                    multicastSocketList = new List<INetworkStreamInterfaceDevice>();
                }

                multicastSocketList.Add(nssocket);
            } //end locked.endpointlock
            // The event is raised after EndPointLock is released, so handlers run without the lock
            // held. The new end point sits at the last index, which is the value returned.
            OnListChanged(null);
            return (EndPointCount - 1);
        } //end AddEndPoint

        /// <summary>
        /// Adds the specified end point to the end point collection
        /// </summary>
        /// <param name="endPoint">The end point to add.</param>
        /// <returns>zero based index which identifies the end point, -1 on failure</returns>
        public int AddEndPoint(NetworkDeviceEndPoint endPoint) {
#pragma warning disable 0219
            string mn = "::AddEndPoint";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // A null end point returns -1 before anything is created; otherwise its address and
            // port are wrapped in a new MulticastEndPoint and passed to the overload above.
            if (endPoint == null) {
                return -1;
            }

            return AddEndPoint(new MulticastEndPoint(endPoint.Address, endPoint.Port));
        } //end AddEndPoint

        /// <summary>
        /// Inserts the specified end point to the end point collection at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="endPoint">The end point to insert.</param>
        public virtual void InsertEndPoint(int index, MulticastEndPoint endPoint) {
#pragma warning disable 0219
            string mn = "::InsertEndPoint";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // Follows the same steps as AddEndPoint, but at a given position. index must be
            // between 0 and the current count; a bad index makes List.Insert throw after the group
            // name has already been recorded.
            lock (EndPointLock) {
                if (EndPointList == null) {
                    EndPointList = new List<MulticastEndPoint>();
                }

                try {
                    validateNewEndPoint(endPoint);
                }
                catch (Exception ex) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn +": " + ex.Message);
                    return;
                }

                //handle multicastGroupNames so that group name is only 
                //loaded once for each multicast address/port combination
                string key = endPoint.ToString();
                // Here the unnamed placeholder is DEFAULT_MULTICAST_GROUP_NAME, whereas
                // AddEndPoint and FromHashtable compare against the literal "group".
                if (endPoint.GroupName == MulticastStreamDevice.DEFAULT_MULTICAST_GROUP_NAME) {
                    if (groupNames.ContainsKey(key)) {
                        endPoint.GroupName = groupNames[key];
                    }
                } else if (!groupNames.ContainsKey(key)) {
                    groupNames.Add(key, endPoint.GroupName);
                }

                // The end point and its socket are inserted at the same index so the two lists
                // stay paired.
                EndPointList.Insert(index, endPoint);

                NetworkStreamInterfaceDevice nssocket = new NetworkStreamInterfaceDevice();
                nssocket.RemoteEndPoint = endPoint;
                nssocket.DeviceDescription = endPoint.GroupName;
                // As in AddEndPoint, this socket copies the device's time to live and adapter
                // index.
                nssocket.NetworkProtocol = NetworkProtocolType.RTP;
                nssocket.MulticastTimeToLive = MulticastTimeToLive;
                nssocket.MulticastAdapterIndex = this.MulticastAdapterIndex;

                if (multicastSocketList == null) {
                    multicastSocketList = new List<INetworkStreamInterfaceDevice>();
                }

                multicastSocketList.Insert(index, nssocket);
            }
            OnListChanged(null);
        } //end InsertEndPoint
        public void InsertEndPoint(int index, NetworkDeviceEndPoint endPoint) {
#pragma warning disable 0219
            string mn = "::InsertEndPoint";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // Unlike AddEndPoint, a null end point is ignored silently, since this method has no
            // return value to report it.
            if (endPoint == null) {
                return;
            }

            InsertEndPoint(index, new MulticastEndPoint(endPoint.Address, endPoint.Port));
        } //end InsertEndPoint

        /// <summary>
        /// Removes the specified end point from the end point collection.
        /// </summary>
        /// <param name="index">The index to remove.</param>
        public virtual void RemoveEndPoint(int index) {
#pragma warning disable 0219
            string mn = "::RemoveEndPoint";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // Only an empty list or an index at or past the end is rejected with a trace; index
            // must also be non-negative.
            lock (EndPointLock) {
                if ((EndPointCount <= 0) || (index >= EndPointCount)) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                // The end point is removed before the socket list is checked. If no socket exists
                // at that index, the method returns without raising the list event.
                EndPointList.RemoveAt(index);

                if ((multicastSocketList == null) || (index >= multicastSocketList.Count)) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                // The socket is disposed before it is removed, so its network resources are
                // released and not just dropped from the list.
                multicastSocketList[index].Dispose();
                multicastSocketList.RemoveAt(index);
            }
            OnListChanged(null);
        } //end RemoveEndPoint

        /// <summary>
        /// Removes the specified end point from the end point collection.
        /// </summary>
        /// <param name="endPoint">The end point to remove.</param>
        public virtual void RemoveEndPoint(NetworkDeviceEndPoint endPoint) {
#pragma warning disable 0219
            string mn = "::RemoveEndPoint";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            if (endPoint == null) {
                return;
            }

            // Matches on address string and port rather than on object equality, and removes only
            // the first match. MulticastEndPoints locks only to create its view, and
            // RemoveEndPoint takes the lock again itself.
            int idx = 0;
            foreach (MulticastEndPoint ep in MulticastEndPoints) {
                if ((ep.AddressString == endPoint.AddressString) && (ep.Port == endPoint.Port)) {
                    RemoveEndPoint(idx);
                    return;
                }
                idx++;
            }

            Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.Network,
                className +mn +": " +endPoint.ToString());
        } //end RemoveEndpoint

        /// <summary>
        /// Gets the EndpointEnableState property value of the Endpoint at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The Endpoint EndpointEnableState property value.</returns>
        public bool GetEndPointEnableState(int index) {
#pragma warning disable 0219
            string mn = "::GetEndPointEnableState";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Returns false when the list is empty; otherwise it reads the entry at index
            // directly.
            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return false;
                }

                return EndPointList[index].Enabled;
            }
        } //end GetEndPointEnableState
        /// <summary>
        /// Gets the EndpointEnableState property value of the Endpoint with the specified endpoint string.
        /// </summary>
        /// <param name="endpoint">The endpoint string.</param>
        /// <returns></returns>
        public bool GetEndPointEnableState(string endpoint) {
#pragma warning disable 0219
            string mn = "::GetEndPointEnableState";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            lock (EndPointLock) {
                // A null argument throws before the empty-list check, so it throws even when there
                // are no end points.
                if (endpoint == null) {
                    throw new ArgumentNullException(className +mn);
                }

                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return false;
                }

                // Compares the caller's string with each end point's ToString() text. false is
                // returned both when the match is disabled and when there is no match.
                for (int idx = 0; idx < EndPointList.Count; idx++) {
                    NetworkDeviceEndPoint mcep = (NetworkDeviceEndPoint)EndPointList[idx];
                    string mcepStr = mcep.ToString();
                    if (endpoint == mcepStr) {
                        return EndPointList[idx].Enabled;
                    }
                }

                return false;
            }
        } //end GetEndPointEnableState
        /// <summary>
        /// Sets the EndpointEnableState property of the Endpoint with the specified endpoint.
        /// </summary>
        /// <param name="endpoint">The Endpoint object.</param>
        /// <param name="value">The Endpoint communications object.</param>
        public void SetEndPointEnableState(MulticastEndPoint endpoint, bool value) {
#pragma warning disable 0219
            string mn = "::SetEndPointEnableState";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // IndexOf uses the list's equality test. An end point that is not in the list gives
            // -1, which the index overload passes to the list indexer, so the call throws unless
            // the list is empty.
            SetEndPointEnableState(this.EndPointList.IndexOf(endpoint), value);
        } //end SetEndPointEnableState
        /// <summary>
        /// Sets the EndpointEnableState property of the Endpoint at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void SetEndPointEnableState(int index, bool value) {
#pragma warning disable 0219
            string mn = "::SetEndPointEnableState";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The flag lets the change event be raised after EndPointLock is released, and only
            // when the value actually changed.
            bool raiseListChanged = false;
            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                // Only the end point's flag changes; its socket stays as it is. Send reads Enabled
                // on every call, so the change takes effect on the next send.
                if (EndPointList[index].Enabled != value) {
                    EndPointList[index].Enabled = value;
                    raiseListChanged = true;
                }
            }

            if (raiseListChanged) {
                OnPropertyChanged("MulticastEndPoints");
            }
        } //end SetEndPointEnableState
        /// <summary>
        /// Sets the EndpointEnableState property of the Endpoint with the specified value.
        /// </summary>
        /// <param name="endpoint">The Endpoint object.</param>
        /// <param name="value">The value.</param>
        public void SetEndPointEnableState(NetworkDeviceEndPoint endpoint, bool value) {
#pragma warning disable 0219
            string mn = "::SetEndPointEnableState";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            if (endpoint == null) {
                throw new ArgumentNullException(className +mn);
            }

            bool found = false;
            // Matches by address string and port, the same test RemoveEndPoint uses. Unlike
            // RemoveEndPoint, a missing end point throws here instead of being traced.
            foreach (MulticastEndPoint ep in EndPointList) {
                if ((ep.AddressString == endpoint.AddressString) && (ep.Port == endpoint.Port)) {
                    SetEndPointEnableState(EndPointList.IndexOf(ep), value);
                    found = true;
                    break;
                }
            }

            // An end point that does not match throws ArgumentException; a null argument was
            // already rejected above with ArgumentNullException.
            if (!found) {
                throw new ArgumentException(className +mn +": endpoint not found: " +endpoint.ToString());
            }
        } //end SetEndpointEnableState

        /// <summary>
        /// Gets the group name property value of the Endpoint at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The Endpoint Group property value.</returns>
        public string GetEndPointGroupName(int index) {
#pragma warning disable 0219
            string mn = "::GetEndPointGroupName";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // An empty list gives string.Empty; otherwise the entry at index is read directly.
            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return (string.Empty);
                }

                return EndPointList[index].GroupName;
            }
        } //end GetEndPointGroupName
        /// <summary>
        /// Sets the group name property of the Endpoint at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void SetEndPointGroupName(int index, string value) {
#pragma warning disable 0219
            string mn = "::SetEndPointGroupName";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The name is always stored on the end point, but the event is raised only when the
            // socket's description changes. groupNames is left as it was, so the name remembered
            // for this address and port does not change.
            bool raiseListChanged = false;
            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                EndPointList[index].GroupName = value;

                // When there is no socket at this index, the method returns after renaming the end
                // point and raises no event.
                if ((multicastSocketList == null) || (index >= multicastSocketList.Count)) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                if (multicastSocketList[index].DeviceDescription != value) {
                    multicastSocketList[index].DeviceDescription = value;
                    raiseListChanged = true;
                }
            }
            // Raised outside EndPointLock, under the MulticastEndPoints name that list listeners
            // use.
            if (raiseListChanged) {
                OnPropertyChanged("MulticastEndPoints");
            }
        } //end SetEndPointGroupName

        /// <summary>
        /// Gets the IP address property of the Endpoint at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The Endpoint IP address property value.</returns>
        public string GetEndPointIpAddress(int index) {
#pragma warning disable 0219
            string mn = "::GetEndPointIpAddress";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return (string.Empty);
                }

                return EndPointList[index].AddressString;
            }
        } //end GetEndPointIpAddress
        /// <summary>
        /// Sets the IP address property of the Endpoint at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public virtual void SetEndPointIpAddress(int index, string value) {
#pragma warning disable 0219
            string mn = "::SetEndPointIpAddress";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            bool raiseListChanged = false;
            // The new address is written to the end point and then to its socket's
            // RemoteIpAddress. The validation run by AddEndPoint is not repeated here.
            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                EndPointList[index].AddressString = value;

                if ((multicastSocketList == null) || (index >= multicastSocketList.Count)) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                // The event depends on the socket's value changing, not on the end point's.
                if (multicastSocketList[index].RemoteIpAddress != value) {
                    multicastSocketList[index].RemoteIpAddress = value;
                    raiseListChanged = true;
                }
            }
            if (raiseListChanged) {
                OnPropertyChanged("MulticastEndPoints");
            }
        } //end SetEndPointIpAddress

        /// <summary>
        /// Gets the port property of the Endpoint at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The Endpoint port property value.</returns>
        public int GetEndPointPort(int index) {
#pragma warning disable 0219
            string mn = "::GetEndPointPort";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // -1 marks an empty list, a value no real port can have.
            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return (-1);
                }

                return EndPointList[index].Port;
            }
        } //end GetEndPointPort
        /// <summary>
        /// Sets the port property of the Endpoint at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public virtual void SetEndPointPort(int index, int value) {
#pragma warning disable 0219
            string mn = "::SetEndPointPort";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            bool raiseListChanged = false;
            // Follows the same pattern as SetEndPointIpAddress: the end point is updated first,
            // the socket second, and the event only fires when the socket's port changes.
            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                EndPointList[index].Port = value;

                if ((multicastSocketList == null) || (index >= multicastSocketList.Count)) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, className + mn);
                    return;
                }

                if (multicastSocketList[index].RemotePort != value) {
                    multicastSocketList[index].RemotePort = value;
                    raiseListChanged = true;
                }
            }
            if (raiseListChanged) {
                OnPropertyChanged("MulticastEndPoints");
            }
        } //end SetEndPointPort

        /// <summary>
        /// Searches for an end point with the same address and port in the end point list.
        /// </summary>
        /// <param name="endPoint">The end point to match.</param>
        /// <returns>true if the match is found, otherwise false</returns>
        public bool ContainsEndPoint(NetworkDeviceEndPoint endPoint) {
#pragma warning disable 0219
            string mn = "::ContainsEndPoint";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // Returns false for a missing or empty list. Otherwise the argument must be non-null,
            // because its own Equals is called on each entry.
            lock (EndPointLock) {
                if ((EndPointList == null) || (EndPointList.Count <= 0)) {
                    return false;
                }

                // Equality here is defined by the argument's Equals, not by the address and port
                // test that RemoveEndPoint and SetEndPointEnableState use.
                foreach (NetworkDeviceEndPoint ep in EndPointList) {
                    if (endPoint.Equals(ep)) {
                        return true;
                    }
                }
                return false;
            }
        } //end ContainsEndPoint

        /// <summary>
        /// Converts an object into its canonical XML representation.
        /// </summary>
        /// <param name="writer">the XmlWriter stream from which the object is serialized</param> 
        public override void WriteXml(XmlWriter writer) {
#pragma warning disable 0219
            string mn = "::WriteXml";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The base fields are written first, then the three scalar elements, then one
            // MulticastEndPoint element per end point; ParseXml accepts the same element names.
            // groupNames is not written to XML; only ToHashtable saves it.
            base.WriteXml(writer);

            WriteString(writer, XML_BroadcastEnabled, BroadcastEnabled.ToString());

            WriteString(writer, XML_RtpStreamPort, RtpStreamPort.ToString());
            WriteString(writer, XML_UdpStreamPort, UdpStreamPort.ToString());

            // The end points are written under EndPointLock so the list cannot change while it is
            // being serialized.
            lock (EndPointLock) {
                if ((EndPointList != null) && (EndPointList.Count > 0)) {
                    foreach (MulticastEndPoint ep in EndPointList) {
                        writer.WriteStartElement(XML_MulticastEndPoint);
                        ep.WriteXml(writer);
                        writer.WriteEndElement();
                    }
                }
            }
        } //end WriteXml

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">the XmlReader stream from which the object is deserialized</param>
        public override void ReadXml(XmlReader reader, string endElementName) {
#pragma warning disable 0219
            string mn = "::ReadXml";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The sockets are disposed and the socket list set to null before reading. When
            // ParseXml meets a MulticastEndPoint element, it adds it through AddEndPoint, which
            // recreates the socket list.
            disposeMulticastStream();

            // EndPointList must already exist (InitializeProperties creates it). groupNames is
            // kept across an XML load, unlike FromHashtable.
            EndPointList.Clear();

            base.ReadXml(reader, endElementName);
        } //end ReadXml

        public override void FromHashtable(Hashtable hashtable) {
#pragma warning disable 0219
            string mn = "::FromHashtable";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The sockets are disposed and the end point list cleared before the base reads the
            // entries, so the end points are rebuilt only from the hashtable.
            disposeMulticastStream();

            if (EndPointList != null) {
                EndPointList.Clear();
            }

            // groupNames is cleared as well, because the hashtable carries its own GroupNames
            // entry.
            if (groupNames != null) {
                groupNames.Clear();
            }

            base.FromHashtable(hashtable);
        } //end FromHashtable

        /// <summary>
        /// Perform object initializations.
        /// </summary>
        protected override void InitializeProperties() {
#pragma warning disable 0219
            string mn = "::InitializeProperties";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // A default description is set only when none is present.
            if (String.IsNullOrEmpty(DeviceDescription)) {
                DeviceDescription = MulticastStreamDevice.DEFAULT_DEVICE_DESCRIPTION;
            }

            // The maps and lists are created only if missing, but the socket list below is always
            // replaced with a new empty list.
            base.InitializeProperties();

            if (groupNames == null) {
                groupNames = new Dictionary<string, string>();
            }

            if (EndPointList == null) {
                EndPointList = new List<MulticastEndPoint>();
            }
            multicastSocketList = new List<INetworkStreamInterfaceDevice>();

            this.RemoteIpAddress = IPAddress.Broadcast.ToString();
            this.broadcastEnabled = false;

            MulticastConnected = false;
            SuspendEvents = false;
            ReadXmlEndElementName = className;

            // Both locks are created last, so nothing that locks sendLock or EndPointLock may run
            // before this method.
            sendLock = new Object();
            EndPointLock = new Object();
        } //end InitializeProperties
        #endregion //Methods

        #region INetworkInterfaceEndPoint Methods

        /// <summary>
        /// Open the multicast connection.
        /// </summary>
        protected override void OpenConnection() {
#pragma warning disable 0219
            string mn = "::OpenConnection";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // TCP and an unknown protocol are rejected before anything opens, because this device
            // streams over connectionless protocols.
            if ((NetworkProtocol == NetworkProtocolType.TCP) ||
                (NetworkProtocol == NetworkProtocolType.unknown)) {
                throw new ArgumentException("Invalid NetworkProtocol: " + NetworkProtocol.ToString());
            }

            base.OpenConnection();
            // The state is set to Connected once the base connection opens. The multicast sockets
            // stay closed here and are connected on the first multicast Send.
            ConnectionState = ConnectionStateType.Connected;

            Debugging.TRACE_EVENT(TraceEventType.Critical, TraceLevels.Critical,
                EndpointDescription + ": " + className +mn + ": Opened connection to remote end point.");
        } //end OpenConnection

        /// <summary>
        /// Close the multicast connection.
        /// </summary>
        protected override void CloseConnection(string reason) {
#pragma warning disable 0219
            string mn = "::CloseConnection";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // After Dispose nothing is closed. Otherwise the multicast sockets are closed before
            // the base connection.
            if (Disposed) {
                return;
            }

            // The sockets are closed but not disposed, so they stay paired with their end points
            // and can reconnect on the next Send.
            CloseMulticastStream();
            base.CloseConnection(reason);
        } //end CloseConnection

        #endregion //INetworkInterfaceEndPoint Methods

        #region Multicast Connection Methods

        /// <summary>
        /// Connects the multicast streams.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        protected void ConnectMulticastStream() {
#pragma warning disable 0219
            string mn = "::ConnectMulticastStream";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Send calls this only when MulticastConnected is false; a second call without a close
            // in between throws.
            if (MulticastConnected) {
                throw new Exception(className + mn + ": MulticastConnected == true");
            }

            lock (EndPointLock) {
                // A null socket list counts as zero sockets. Any other mismatch between the two
                // counts means the lists are out of step, and the method throws.
                if (EndPointCount != ((multicastSocketList == null) ? 0 : multicastSocketList.Count)) {
                    throw new Exception(className + mn + ": EndPointCount == null || MulticastSocketList == null || EndPointCount != MulticastSocketList.Count");
                }

                // Every socket is connected, whether or not its end point is enabled. One failure
                // does not stop the loop.
                for (int x = 0; x < EndPointCount; x++) {
                    try {
                        if (multicastSocketList[x].NotConnected) {
                            ((ICommunicationsDevice)multicastSocketList[x]).Connect();
                            Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevels.Network,
                                className +mn +": multicast socket connected: " +multicastSocketList[x].RemoteEndPoint.ToString());
                        }
                   } catch (Exception ex) {
                        // A socket that cannot connect is closed and its end point disabled.
                        // Unlike the failure path in Send, no event is raised here.
                        string msg = className + mn + ": " + Environment.NewLine + ex.Message;
                        multicastSocketList[x].Close(msg);
                        EndPointList[x].Enabled = false;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevels.General, msg);
                    }
                }
            }

            // Set even when some sockets failed; those end points are now disabled, so Send skips
            // them until they are re-enabled.
            MulticastConnected = true;
        } //end ConnectMulticastStream

        /// <summary>
        /// Disconnects the multicast streams.
        /// </summary>
        protected void CloseMulticastStream() {
#pragma warning disable 0219
            string mn = "::CloseMulticastStream";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            //This method can be called before the constructor has completed, an exception will
            //result if we attempt to access the sockets as the sockets will not have been created yet.
            MulticastConnected = false;
            if ((multicastSocketList == null) || (multicastSocketList.Count <= 0)) {
                return;
            }

            // Null slots are skipped, and each socket is only closed, not disposed.
            foreach (INetworkStreamInterfaceDevice socket in multicastSocketList) {
                if (socket != null) {
                    socket.Close("Closing multicast stream.");
                }
            }
        } //end CloseMulticastStream

        /// <summary>
        /// Gets the multicast endpoint list.
        /// </summary>
        /// <returns></returns>
        protected string GetMulticastEndpointList() {
#pragma warning disable 0219
            string mn = "::GetMulticastEndpointList";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // An empty list returns string.Empty before the comma trimming below is reached.
            lock (EndPointLock) {
                if (EndPointCount <= 0) {
                    return string.Empty;
                }

                string epl = string.Empty;
                foreach (MulticastEndPoint mcep in EndPointList) {
                    epl += (mcep.ToString() + ",");
                }

                // Each end point's text is followed by a comma, and the trailing comma is cut off;
                // for example, end points with text A and B build "A,B," and return "A,B".
                return epl.Remove(epl.LastIndexOf(','));
            }
        } //end GetEndpointList

        /// <summary>
        /// Called when list changed.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnListChanged(EventArgs e) {
#pragma warning disable 0219
            string mn = "::OnListChanged";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The event arguments are ignored; list changes are reported as a property change
            // named MulticastEndPoints.
            if (!SuspendEvents) {
                OnPropertyChanged("MulticastEndPoints");
            }
        } //end OnListChanged

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged(string propertyName) {
#pragma warning disable 0219
            string mn = "::OnPropertyChanged";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            // Every notification in this class goes through here, so SuspendEvents mutes both
            // property and list events.
            if (!SuspendEvents) {
                base.OnPropertyChanged(propertyName);
            }
        } //end OnPropertyChanged

        /// <summary>
        /// Converts the canonical XML into an object representation.
        /// </summary>
        /// <param name="reader">The XML reader stream.</param>
        protected override void ParseXml(XmlReader reader) {
#pragma warning disable 0219
            string mn = "::ParseXml";
#pragma warning restore 0219

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);
            string value = string.Empty;

            // Dispatches on the current element name. bool.Parse and int.Parse throw
            // FormatException on bad text, and the setters they feed may close and reopen
            // connections.
            switch (reader.Name) {
                case XML_BroadcastEnabled:
                    value = GetXmlText(reader);
                    BroadcastEnabled = Boolean.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevels.Methods,
                        className +mn +": " +reader.Name +": " +value);
                break;

                case XML_RtpStreamPort:
                    value = GetXmlText(reader);
                    RtpStreamPort = int.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevels.Methods,
                        className +mn +": " +reader.Name +": " +value);
                break;

                case XML_UdpStreamPort:
                    value = GetXmlText(reader);
                    UdpStreamPort = int.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevels.Methods,
                        className +mn +": " +reader.Name +": " +value);
                break;

                // Each end point element is read into a new object and added through AddEndPoint,
                // so a duplicate or invalid end point is traced and dropped rather than failing
                // the load.
                case XML_MulticastEndPoint:
                    MulticastEndPoint ep = new MulticastEndPoint();
                    ep.ReadXml(reader);
                    AddEndPoint(ep);
                break;

                default:
                    base.ParseXml(reader);
                break;
            }
        } //end ParseXml

        /// <summary>
        /// Uses the same keys as the XML elements. The end point and group name entries are added
        /// only when their collections are non-empty.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable) {
#pragma warning disable 0219
            string mn = "::ToHashtable";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            base.ToHashtable(hashtable);

            hashtable.Add(XML_BroadcastEnabled, BroadcastEnabled);
            hashtable.Add(XML_RtpStreamPort, RtpStreamPort);
            hashtable.Add(XML_UdpStreamPort, UdpStreamPort);

            lock (EndPointLock) {
                if ((EndPointList != null) && (EndPointList.Count > 0)) {
                    ArrayList endpoints = new ArrayList();
                    foreach (MulticastEndPoint ep in EndPointList) {
                        endpoints.Add(ep.ToHashtable());
                    }
                    hashtable.Add(XML_MulticastEndPoint, endpoints);
                }

                // Each remembered name becomes its own single-entry hashtable; for example, two
                // names give a list of two one-key tables.
                if ((groupNames != null) && (groupNames.Count > 0)) {
                    ArrayList mgnHash = new ArrayList();
                    foreach (KeyValuePair<string, string> kvp in groupNames)
                    {
                        Hashtable nameHash = new Hashtable();
                        nameHash.Add(kvp.Key, kvp.Value);
                        mgnHash.Add(nameHash);
                    }
                    hashtable.Add(XML_MulticastGroupNames, mgnHash);
                }
            }
        } //end ToHashtable

        /// <summary>
        /// Each key handled here returns without calling the base; any other key falls through to
        /// base.FromHashtable.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry) {
#pragma warning disable 0219
            string mn = "::FromHashtable";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            switch ((string)entry.Key) {
                case XML_BroadcastEnabled:
                    BroadcastEnabled = (bool)entry.Value;
                    return;

                case XML_RtpStreamPort:
                    // The value must be a boxed double, and its fraction is cut off; for example,
                    // 4000.0 gives 4000. A boxed int would make the unbox throw
                    // InvalidCastException.
                    RtpStreamPort = (int)(double)entry.Value;
                    return;

                case XML_UdpStreamPort:
                    UdpStreamPort = (int)(double)entry.Value;
                    return;

                case XML_MulticastEndPoint:
                    // An entry that is not an ArrayList throws on the cast; a null value is traced
                    // and ignored.
                    ArrayList ml = (ArrayList)entry.Value;
                    if (ml == null) {
                        Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevels.Properties, className + mn);
                        return;
                    }

                    // Events are suspended only when there are items, so one list event replaces
                    // one event per end point. Items that are not hashtables are traced and
                    // skipped.
                    if (ml.Count > 0) {
                        SuspendEvents = true;
                    }

                    foreach (object item in ml) {
                        if (!(item is Hashtable)) {
                            Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevels.Properties, className + mn);
                            continue;
                        }

                        MulticastEndPoint ep = new MulticastEndPoint();
                        ep.FromHashtable((Hashtable)item);
                        AddEndPoint(ep);
                    } //end foreach

                    // Clears the suspension set above and raises the single list event.
                    if (SuspendEvents) {
                        SuspendEvents = false;
                        OnListChanged(null);
                    }
                return;

                case XML_MulticastGroupNames:
                    // The names may be read before or after the end points, because Hashtable
                    // enumeration order is not defined, so both orders are handled: names are
                    // merged first, then applied to end points already loaded.
                    ArrayList mgnHash = (ArrayList)entry.Value;
                    if (mgnHash == null) {
                        Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevels.Properties, className + mn);
                        return;
                    }

                    lock (EndPointLock) {
                        foreach (object hashItem in mgnHash)
                        {
                            if (!(hashItem is Hashtable)) {
                                Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevels.Properties, className + mn);
                                continue;
                            }

                            foreach (DictionaryEntry de in (Hashtable)hashItem)
                            {
                                // A key that already has a name keeps it; the first name stored
                                // wins.
                                if (groupNames.ContainsKey((string)de.Key)) {
                                    continue;
                                }

                                groupNames.Add((string)de.Key, (string)de.Value);
                            }
                        }

                        //iterate over the multicast endpoints assigning the correct group name from the hashtable
                        foreach (MulticastEndPoint ep in EndPointList)
                        {
                            // Only end points still carrying the placeholder name "group" take a
                            // remembered name; named end points stay as they are.
                            if (ep.GroupName != "group") {
                                continue;
                            }

                            string key = ep.ToString();
                            if (groupNames.ContainsKey(key)) {
                                ep.GroupName = groupNames[key];
                            }
                        }
                    }
                return;
            }

            // Keys this class does not handle go to the base class.
            base.FromHashtable(entry);
        } //end FromHashtable

        //------------------------------------------
        private void disposeMulticastStream() {
#pragma warning disable 0219
            string mn = "::disposeMulticastStream";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // The sockets are disposed and the socket list set to null, but the end points stay;
            // callers that need a clean state clear EndPointList themselves.
            MulticastConnected = false;
            if ((multicastSocketList == null) || (multicastSocketList.Count <= 0)) {
                return;
            }

            foreach(INetworkStreamInterfaceDevice socket in multicastSocketList) {
                if (socket != null) {
                    socket.Dispose();
                }
            }

            // Setting the list to null lets AddEndPoint and InsertEndPoint create a fresh list
            // when end points are added again.
            multicastSocketList.Clear();
            multicastSocketList = null;
        } //end disposeMulticastSocket

        //------------------------
        private void validateNewEndPoint(MulticastEndPoint endPoint) {
#pragma warning disable 0219
            string mn = "::validateNewEndPoint";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Each of the three rules throws; AddEndPoint and InsertEndPoint catch the exception
            // and turn it into a trace.
            if (endPoint == null) {
                throw new Exception("Multicast end point is null.");
            }

            // Duplicates are found with the list's equality test on MulticastEndPoint.
            if (EndPointList.Contains(endPoint)) {
                throw new Exception("Duplicate multicast end point.");
            }

            // An end point is rejected when it has the same address and port as the device's own
            // remote end point, which Send uses in broadcast mode.
            if ((endPoint.AddressString == RemoteIpAddress) && (endPoint.Port == RemotePort)) {
                throw new Exception("Multicast end point equal to broadcast end point.");
            }
        } //end validateNewEndPoint

        private bool equals(IMulticastStreamDevice a, IMulticastStreamDevice b) {
#pragma warning disable 0219
            string mn = "::equals";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Two nulls are equal; otherwise the remote address, the broadcast flag and the end
            // points are compared, and the end points must match position by position, so the same
            // set in a different order is not equal.
            if (a == null && b == null) {
                return true;
            }

            if (a == null || b == null) {
                return false;
            }

            if (a.RemoteIpAddress != b.RemoteIpAddress) {
                return false;
            }

            if (a.BroadcastEnabled != b.BroadcastEnabled) {
                return false;
            }

            if ((a.MulticastEndPoints == null && b.MulticastEndPoints != null) ||
                (a.MulticastEndPoints != null && b.MulticastEndPoints == null)) {
                return false;
            }

            if (a.MulticastEndPoints.Count != b.MulticastEndPoints.Count) {
                return false;
            }

            // Each pair of end points is compared with MulticastEndPoint.Equals.
            for (int i = 0; i < a.MulticastEndPoints.Count; i++) {
                if (!a.MulticastEndPoints[i].Equals(b.MulticastEndPoints[i])) {
                    return false;
                }
            }

            return true;
        } //end equals

        //-------------------------
        // Property accessor helpers
        //--------------------------------
        private void setBroadcastEnabled(bool value) {
#pragma warning disable 0219
            string mn = "::setMulticastEnabled";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Only the field changes; no connection is opened or closed.
            broadcastEnabled = value;
        } //end setBroadcastEnabled

        private void setRemoteEndPoint(NetworkDeviceEndPoint value) {
#pragma warning disable 0219
            string mn = "::setRemoteEndPoint";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // With either side null the reference is simply replaced. Otherwise the address and
            // port are copied into the existing base end point object, which stays the same
            // instance.
            if (value == null || base.RemoteEndPoint == null) {
                base.RemoteEndPoint = value;
                return;
            }

            // Uses the base CloseConnection and OpenConnection, so only the base connection
            // cycles; the multicast sockets are left as they were.
            bool reconnect = false;
            if (!NotConnected) {
                reconnect = true;
                base.CloseConnection("setting remote end point");
            }

            // Relies on the getter returning the base end point, so these writes change the object
            // held by the base class.
            RemoteEndPoint.AddressString = value.AddressString;
            RemoteEndPoint.Port = value.Port;

            if (reconnect) {
                base.OpenConnection();
            }
        } //end setRemoteEndPoint

        private void setRemoteIpAddress(string value) {
#pragma warning disable 0219
            string mn = "::setRemoteIpAddress";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Closes and reopens only the base connection, and requires RemoteEndPoint to be
            // non-null.
            bool reconnect = false;
            if (!NotConnected) {
                reconnect = true;
                base.CloseConnection("setting remote ip address");
            }

            // setRemotePort below follows the same close, write, reopen order for the port.
            RemoteEndPoint.AddressString = value;

            if (reconnect) {
                base.OpenConnection();
            }
        } //end setRemoteIpAddress

        private void setRemotePort(int value) {
#pragma warning disable 0219
            string mn = "::setRemotePort";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            bool reconnect = false;
            if (!NotConnected) {
                reconnect = true;
                base.CloseConnection("setting remote port");
            }

            RemoteEndPoint.Port = value;

            if (reconnect) {
                base.OpenConnection();
            }
        } //end setRemotePort

        private void setRtpStreamPort(int value) {
#pragma warning disable 0219
            string mn = "::setRtpStreamPort";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Uses this class's CloseConnection, which also closes the multicast sockets, and
            // reconnects with Connect rather than OpenConnection; setUdpStreamPort follows the
            // same pattern.
            bool reconnect = false;
            if (!NotConnected) {
                reconnect = true;
                CloseConnection("setting RTP port");
            }

            rtpStreamPort = value;

            if (reconnect) {
                // Reconnects only if the device was connected before the port changed.
                Connect();
            }
        } //end setRtpPort

        private void setUdpStreamPort(int value) {
#pragma warning disable 0219
            string mn = "::setUdpStreamPort";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            bool reconnect = false;
            if (!NotConnected) {
                reconnect = true;
                CloseConnection("setting UDP port");
            }

            udpStreamPort = value;

            if (reconnect) {
                Connect();
            }
        } //end setUdpPort

        private void setNetworkProtocol(NetworkProtocolType value) {
#pragma warning disable 0219
            string mn = "::setNetworkProtocol";
#pragma warning restore 0219
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevels.Methods, className + mn);

            // Closes and reconnects in the same way; if the new protocol is TCP or unknown, this
            // class's OpenConnection rejects it with an ArgumentException.
            bool reconnect = false;
            if (!NotConnected) {
                reconnect = true;
                CloseConnection("setting network protocol");
            }

            base.NetworkProtocol = value;

            if (reconnect) {
                Connect();
            }
        } //end setNetworkProtocol
        #endregion //Multicast Connection Methods

    } //end class MulticastStreamDevice
} //end namespace CommonLibrary.Devices
