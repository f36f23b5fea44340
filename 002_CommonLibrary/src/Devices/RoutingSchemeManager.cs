/*
 * Holds one multicast stream device for a device manager. It keeps the device's broadcast flag in
 * step with the chosen routing scheme, passes endpoint-list calls and broadcast endpoint settings
 * through to the device, and opens or closes the device's connection as the managed devices
 * connect and disconnect. Property-change events from managed devices enter through
 * HandleDevicePropertyChanged. A busy flag and two parallel lists there hold back events that
 * arrive while one is being handled and replay them afterwards. The device's own property changes
 * are re-raised as MulticasterPropertyChanged, and UpdatePreferredNic points the device at the
 * network adapter that carries a connected device's local address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// This interface defines the parameters and api for a RoutingSchemeManager.
    /// This device manager manages a IRoutingSchemeDevice.
    /// </summary>
    public abstract class RoutingSchemeManager : DeviceManager, IRoutingSchemeManager
    {
        #region Private Constants

        /// <summary>
        /// Prefix for every trace message built here, and the category passed to WriteLine when the
        /// routing scheme changes.
        /// </summary>
        private const string className = "RoutingSchemeManager";

        #endregion

        #region Private Variables

        // for testing...
        private int maxCount;
        /// <summary>
        /// Re-entrancy flag for HandleDevicePropertyChanged. While it is true, newly arriving
        /// property changes are queued instead of handled, and it is cleared before the queue is
        /// drained.
        /// </summary>
        private bool devicePropertyChanged;
        /// <summary>
        /// Parallel queues: entry i of the property-name list belongs to entry i of the sender
        /// list. They are always added to and removed from together, at the same end, so the pairs
        /// stay aligned.
        /// </summary>
        private List<string> devicePropertiesChangedArgs;
        private List<object> devicePropertiesChangedSenders;

        /// <summary>
        /// Lock object created in initializeProperties. It serialises UpdatePreferredNic, so two
        /// adapter searches never write MulticastAdapterIndex at the same time.
        /// </summary>
        private object updateNicLock;

        /// <summary>
        /// Backing field for RoutingScheme. It is marked XmlIgnore on the property, so it starts at
        /// the enum default on each run rather than being loaded from settings.
        /// </summary>
        private RoutingSchemeType routingScheme;

        // devices
        private IMulticastStreamDevice multicaster;

        // cached event handlers
        private PropertyChangedEventHandler eventHandlerMulticasterPropertyChanged;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised from OnMulticasterPropertyChanged with the multicaster as sender and its original
        /// event args, so subscribers see the device's own property names.
        /// </summary>
        public event PropertyChangedEventHandler MulticasterPropertyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// This property specifies the current RoutingScheme in use. This property is not saved in the option settings.
        /// </summary>
        [XmlIgnore]
        public RoutingSchemeType RoutingScheme
        {
            get { return this.routingScheme; }
            // Does nothing when the value is unchanged, so setting the same scheme twice neither
            // touches BroadcastEnabled nor raises PropertyChanged nor logs.
            set
            {
                if (this.routingScheme != value)
                {
                    this.setRoutingScheme(value);

                    string name = "RoutingScheme";
                    // RoutingScheme has already been updated by setRoutingScheme here, so the
                    // logged text carries the new value, e.g. "RoutingScheme" + delimiter +
                    // "Broadcast".
                    string reason = name + DeviceEventLoggerDelimiter + RoutingScheme.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, "RoutingSchemeManager::" + reason);
                    WriteLine(reason, className);
                }
            }
        }

        /// <summary>
        /// This device fires various events and bubbles up ToDeviceManager internal events.
        /// This device requires that the RoutingScheme property be set.
        /// This device supports being saved and loaded as part of the Settings.
        /// </summary>
        [XmlIgnore]
        public IMulticastStreamDevice Multicaster
        {
            get { return this.multicaster; }
            // Only a different reference goes through setMulticaster. That call rewires event
            // subscriptions and realigns the routing scheme, so a repeated assignment of the same
            // device has no side effects.
            protected set
            {
                if (this.multicaster != value)
                {
                    this.setMulticaster(value);
                }
            }
        }

        [XmlIgnore]
        /// <summary>
        /// This property returns a synclock for the MulticastEndPoints collection.
        /// </summary>
        public object EndPointLock
        {
            // Returns null when no multicaster is set, and locking on null throws, so callers must
            // check the result before using it in a lock statement.
            get
            {
                if (this.Multicaster == null) return null;

                return this.Multicaster.EndPointLock;
            }
        }

        [XmlIgnore]
        /// <summary>
        /// This property returns the MulticastEndpoints collection.
        /// </summary>
        public ReadOnlyCollection<MulticastEndPoint> MulticastEndPoints
        {
            // Returns null, not an empty collection, when no multicaster is set. Loops over it
            // need a null check or an EndPointCount test first.
            get
            {
                if (this.Multicaster == null) return null;

                return this.Multicaster.MulticastEndPoints;
            }
        }

        /// <summary>
        /// This property returns the number of MulticastEndPoints (group & port combos).
        /// It can be used to optimize the number of unnecessary loops against an empty list of endpoints.
        /// </summary>
        public int EndPointCount
        {
            get
            {
                // Reports 0 when no multicaster exists, which makes it the safe guard to test
                // before touching MulticastEndPoints or an index-based accessor.
                if (this.Multicaster == null) return 0;

                return this.Multicaster.EndPointCount;
            }
        }

        /// <summary>
        /// This property indicates the connection state of the device.
        /// </summary>
        [XmlIgnore]
        public override bool Connected
        {
            get
            {
                // Either connection counts: an open multicaster makes the manager report connected
                // even when the base class, which tracks the managed devices, reports otherwise.
                if ((this.Multicaster != null) && (this.Multicaster.ConnectionState == ConnectionStateType.Connected)) return true;

                return base.Connected;
            }
        }

        /// <summary>
        /// This property returns the BroadcastEndPoint.
        /// </summary>
        [XmlIgnore]
        public NetworkDeviceEndPoint BroadcastEndPoint
        {
            get
            {
                // This property and the two below share one pattern. Without a multicaster the
                // getter returns null, "" or -1 respectively, and the setter traces a warning and
                // discards the value, so a value set before the device exists is lost.
                if (this.Multicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "RoutingSchemeManager::BroadcastRemoteEndPoint.get: Multicaster == null");
                    return null;
                }

                return this.Multicaster.RemoteEndPoint;
            }
            set
            {
                if (this.Multicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "RoutingSchemeManager::BroadcastEndPointPort.set: Multicaster == null");
                    return;
                }

                this.Multicaster.RemoteEndPoint = value;
            }
        }

        /// <summary>
        /// This property controls the broadcast endpoint ip address within a Device Manager.
        /// </summary>
        [XmlIgnore]
        public string BroadcastEndPointIpAddress
        {
            get
            {
                if (this.Multicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "RoutingSchemeManager::BroadcastEndPointIpAddress.get: Multicaster == null");
                    return string.Empty;
                }

                return this.Multicaster.RemoteIpAddress;
            }
            set
            {
                if (this.Multicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "RoutingSchemeManager::BroadcastEndPointIpAddress.set: Multicaster == null");
                    return;
                }

                this.Multicaster.RemoteIpAddress = value;
            }
        }

        /// <summary>
        /// This property controls the broadcast endpoint port within a Device Manager.
        /// </summary>
        [XmlIgnore]
        public int BroadcastEndPointPort
        {
            get
            {
                if (this.Multicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "RoutingSchemeManager::BroadcastEndPointPort.get: Multicaster == null");
                    return -1;
                }

                return this.Multicaster.RemotePort;
            }
            set
            {
                if (this.Multicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "RoutingSchemeManager::BroadcastEndPointPort.set: Multicaster == null");
                    return;
                }

                this.Multicaster.RemotePort = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// initializeProperties must run here, before any event can arrive, because
        /// HandleDevicePropertyChanged and UpdatePreferredNic use the lists and lock it creates.
        /// </summary>
        public RoutingSchemeManager() : base()
        {
            string methodName = "::RoutingSchemeManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            this.initializeProperties();
        }

        #endregion

        #region IDisposable Interface

        public override void Dispose()
        {
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Events are detached before disposing so the disposed device no longer calls back
            // into this manager. Assigning null afterwards goes through the setter, which also
            // drops the routing scheme back to Unicast through HandleMulticasterChanged.
            if (this.Multicaster != null)
            {
                this.OnUnsubscribeMulticasterEvents(this.Multicaster);
                this.Multicaster.Dispose();
                this.Multicaster = null;
            }

            base.Dispose();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method is used to Load the option settings for this device from a file.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            base.LoadOptionSettings();

            if (this.multicaster != null)
            {
                // Records whether the device was open before the reload. Only a device that was
                // connected is reopened afterwards, so a closed device stays closed.
                bool reconnect = !this.multicaster.NotConnected;

                string ip = this.multicaster.RemoteIpAddress;
                int port = this.multicaster.RemotePort;

                this.CloseMulticasterConnection(className + methodName);
                this.multicaster.LoadOptionSettings();
                this.multicaster.RemoteIpAddress = ip;
                this.multicaster.RemotePort = port;

                if (reconnect)
                {
                    this.OpenMulticasterConnection(className + methodName);
                }
            }
        }

        /// <summary>
        /// This method is used to Save the option settings for this device from a file.
        /// </summary>
        public override void SaveOptionSettings()
        {
            string methodName = "::SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // A failure while the device saves is traced and swallowed, so the manager's own
            // settings are still written by base.SaveOptionSettings below.
            try
            {
                if (this.multicaster != null)
                {
                    this.multicaster.SaveOptionSettings();
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": " + e.ToString());
            }

            base.SaveOptionSettings();
        }

        /// <summary>
        /// This method sets the current endpoints to be the endpoints saved in file.
        /// </summary>
        public void LoadMulticastList()
        {
            string methodName = "::LoadMulticastList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // This method and SaveMulticastList only forward to the device. Without one they trace
            // a warning and return without reading or writing anything.
            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            this.Multicaster.LoadMulticastList();
        }

        /// <summary>
        /// This method saves the current endpoints to the endpoints file.
        /// </summary>
        public void SaveMulticastList()
        {
            string methodName = "::SaveMulticastList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            this.Multicaster.SaveMulticastList();
        }

        /// <summary>
        /// Subclasses decide where the new endpoint list comes from. The overload below applies a
        /// given list to the device.
        /// </summary>
        abstract public void UpdateMulticastList();
        
        /// <summary>
        /// This method sets the current endpoints to be the endpoints in the list.
        /// </summary>
        /// <param name="mulicastList"></param>
        public void UpdateMulticastList(List<NetworkDeviceEndPoint> mulicastList)
        {
            string methodName = "::UpdateMulticastList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            // The list is handed on as-is, so nulls in it and its contents are left for the device
            // to deal with.
            this.Multicaster.UpdateMulticastList(mulicastList);
        }

        /// <summary>
        /// This method adds a MulticastEndPoint to the collection.
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public virtual int AddEndPoint(MulticastEndPoint endPoint)
        {
            string methodName = "::AddEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return -1;
            }

            // -1 is the sentinel for "not added" here and in the NetworkDeviceEndPoint overload.
            // Otherwise the result is whatever index or count the device returns.
            return this.Multicaster.AddEndPoint(endPoint);
        }

        /// <summary>
        /// This method adds an NetworkDeviceEndPoint converted to a MulticastEndPoint to the collection.
        /// </summary>
        /// <param name="endPoint"></param>
        public int AddEndPoint(NetworkDeviceEndPoint endPoint)
        {
            string methodName = "::AddEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // A null endpoint gives the same -1 as a missing multicaster, so the caller cannot
            // tell the two cases apart from the return value.
            if (endPoint == null)
            {
                return -1;
            }

            // Converts to a MulticastEndPoint using only address and port, then calls the virtual
            // overload, so a subclass override of AddEndPoint(MulticastEndPoint) also applies to
            // this path.
            return this.AddEndPoint(new MulticastEndPoint(endPoint.Address, endPoint.Port));
        }

        /// <summary>
        /// This method inserts an MulticastEndPoint into the collection.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="endPoint"></param>
        public virtual void InsertEndPoint(int index, MulticastEndPoint endPoint)
        {
            string methodName = "::InsertEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            this.Multicaster.InsertEndPoint(index, endPoint);
        }

        /// <summary>
        /// This method inserts an NetworkDeviceEndPoint converted to an MulticastEndPoint into the collection.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="endPoint"></param>
        public void InsertEndPoint(int index, NetworkDeviceEndPoint endPoint)
        {
            string methodName = "::InsertEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (endPoint == null)
            {
                return;
            }

            // Like AddEndPoint, this routes through the virtual overload, and a null endpoint is
            // ignored without a trace.
            this.InsertEndPoint(index, new MulticastEndPoint(endPoint.Address, endPoint.Port));
        }

        /// <summary>
        /// This method removes a MulticastEndPoint from the collection of MulticastEndPoints.
        /// </summary>
        /// <param name="index"></param>
        public virtual void RemoveEndPoint(int index)
        {
            string methodName = "::RemoveEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            this.Multicaster.RemoveEndPoint(index);
        }

        /// <summary>
        /// This method returns the IpAddress & Port of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public MulticastEndPoint GetEndPoint(int index)
        {
            string methodName = "::GetEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return null;
            }

            // Unlike the other index-based accessors, this one checks the range itself, so an
            // index of -1 or EndPointCount returns null instead of reaching the collection
            // indexer.
            if ((index < 0) || (index >= this.Multicaster.EndPointCount))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": index < 0 || index >= this.Multicaster.EndPointCount");
                return null;
            }

            return this.Multicaster.MulticastEndPoints[index];
        }

        /// <summary>
        /// This method returns the enable state of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual bool GetEndPointEnableState(int index)
        {
            string methodName = "::GetEndPointEnableState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return false;
            }

            // This and the remaining per-index accessors leave range checking to the device.
            // Without a device they return false, "", -1 or nothing.
            return this.Multicaster.GetEndPointEnableState(index);
        }

        /// <summary>
        /// This method sets the enable state of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public virtual void SetEndPointEnableState(int index, bool value)
        {
            string methodName = "::SetEndPointEnableState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            this.Multicaster.SetEndPointEnableState(index, value);
        }

        /// <summary>
        /// This method returns the groupName of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual string GetEndPointGroupName(int index)
        {
            string methodName = "::GetEndPointGroupName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return string.Empty;
            }

            return this.Multicaster.GetEndPointGroupName(index);
        }

        /// <summary>
        /// This method sets the groupName of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public virtual void SetEndPointGroupName(int index, string value)
        {
            string methodName = "::SetEndPointGroupName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            this.Multicaster.SetEndPointGroupName(index, value);
        }

        /// <summary>
        /// This method returns the IpAddress of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual string GetEndPointIpAddress(int index)
        {
            string methodName = "::GetEndPointIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return string.Empty;
            }

            return this.Multicaster.GetEndPointIpAddress(index);
        }

        /// <summary>
        /// This method sets the IpAddress of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public virtual void SetEndPointIpAddress(int index, string value)
        {
            string methodName = "::SetEndPointIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            this.Multicaster.SetEndPointIpAddress(index, value);
        }

        /// <summary>
        /// This method returns the port of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual int GetEndPointPort(int index)
        {
            string methodName = "::GetEndPointPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return -1;
            }

            return this.Multicaster.GetEndPointPort(index);
        }

        /// <summary>
        /// This method sets the port of a specific MulticastEndPoint in the collection identified by the index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public virtual void SetEndPointPort(int index, int value)
        {
            string methodName = "::SetEndPointPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return;
            }

            this.Multicaster.SetEndPointPort(index, value);
        }

        /// <summary>
        /// This method determines if a given NetworkDeviceEndPoint exists in the collection.
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public virtual bool ContainsEndPoint(NetworkDeviceEndPoint endPoint)
        {
            string methodName = "::ContainsEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
                return false;
            }

            return this.Multicaster.ContainsEndPoint(endPoint);
        }

        /// <summary>
        /// This method causes a device to Open its connection.
        /// </summary>
        protected override void OpenConnection()
        {
            string methodName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            base.OpenConnection();
        }

        /// <summary>
        /// This method causes a device to Close its connection.
        /// </summary>
        protected override void CloseConnection()
        {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // The base connection is closed first, then the multicaster. The latter also calls
            // UpdateState, so State reflects both closures when this returns.
            base.CloseConnection();

            this.CloseMulticasterConnection();
        }

        /// <summary>
        /// This method causes a device to Open its connection.
        /// </summary>
        protected void OpenMulticasterConnection()
        {
            string methodName = "::OpenMulticasterConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            this.OpenMulticasterConnection(methodName + className);
        }

        /// <summary>
        /// This method causes a device to Open its connection.
        /// </summary>
        protected void OpenMulticasterConnection(string reason)
        {
            string methodName = "::OpenMulticasterConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Three outcomes: no device (error trace), already connected (nothing done), or not
            // connected, in which case Connect is attempted. A missing device and an already-open
            // device both return quietly.
            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": Multicaster == null");
            }
            else if (this.Multicaster.NotConnected == false)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": Multicaster.NotConnected == false");
            }
            else
            {
                try
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, className + methodName + ": Multicaster.Connect: " + reason);

                    // Connect failures of any kind are traced as warnings and not rethrown.
                    // Callers learn the result only from Connected or State afterwards.
                    this.Multicaster.Connect();
                }
                catch (TimeoutException e)
                {
                    // A timeout is traced exactly like any other exception. It is caught
                    // separately only to keep the two cases distinct in the code.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + e.ToString());
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + e.ToString());
                }
            }
        }

        /// <summary>
        /// This method causes a device to Close its connection.
        /// </summary>
        protected void CloseMulticasterConnection()
        {
            string methodName = "::CloseMulticasterConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            this.CloseMulticasterConnection(methodName + className);
        }

        /// <summary>
        /// This method causes a device to Close its connection with a reason.
        /// </summary>
        protected void CloseMulticasterConnection(string reason)
        {
            string methodName = "::CloseMulticasterConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (this.Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": Multicaster == null");
            }
            else
            {
                // The reason string is passed to the device's Close. Callers pass texts such as
                // "No devices connected" or the caller's class and method name.
                this.Multicaster.Close(reason);
                // State is recomputed after each close, so the reported state drops from Connected
                // once neither the base connection nor the multicaster is open.
                this.UpdateState();
            }
        }

        /// <summary>
        /// This method updates the DeviceState property based on the Discovery.State and the connected property.
        /// </summary>
        protected override void UpdateState()
        {
            string methodName = "::UpdateState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
            
            // A busy discovery takes priority over connection status. While it runs, State mirrors
            // the discovery phase even if a device or the multicaster is already connected.
            if (this.Discovery != null && this.Discovery.IsBusy)
            {
                switch (this.Discovery.State)
                {
                    case NetworkDeviceDiscoveryStateType.Waiting_For_Port:
                        this.State = DeviceManagerStateType.Waiting_For_Port;
                        break;

                    case NetworkDeviceDiscoveryStateType.Searching:
                        this.State = DeviceManagerStateType.Searching;
                        break;

                    case NetworkDeviceDiscoveryStateType.Stopped:
                        this.State = DeviceManagerStateType.Not_Connected;
                        break;

                    // An unrecognised discovery state leaves State unchanged and only traces an
                    // error.
                    default:
                        Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": unknown NetworkDiscoveryDeviceStateType");
                        break;
                }
            }
            else if (this.Connected)
            {
                // Connected here is the override above, so an open multicaster alone is enough to
                // report Connected.
                this.State = DeviceManagerStateType.Connected;
            }
            else if (this.State != DeviceManagerStateType.Connecting)
            {
                // Not connected moves the state to Not_Connected unless a connect attempt is in
                // progress. Connecting is left untouched so it is not overwritten before that
                // attempt finishes.
                this.State = DeviceManagerStateType.Not_Connected;
            }
        }

        /// <summary>
        /// This method updates the preferred NIC. This method is called when NetworkDevices connect & disconnect.
        /// </summary>
        protected void UpdatePreferredNic()
        {
            string methodName = "::UpdatePreferredNic";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // The null check sits inside the lock, so a search already under way finishes with the
            // device it started with.
            lock (this.updateNicLock)
            {
                if (this.Multicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
                    return;
                }

                // The loop below does not stop at the first match. When several connected network
                // devices qualify, the last one in DeviceList supplies the address.
                IPAddress localIpAddress = null;

                #region Get the IP address from an existing INetworkDevice.

                // try to get the local ip address using a network device on the device list
                foreach (ICommunicationsDevice device in this.DeviceList)
                {
                    if (device.ConnectionState != ConnectionStateType.Connected)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
                        continue;
                    }
                    INetworkDevice networkDevice = device as INetworkDevice;
                    if (networkDevice == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
                        continue;
                    }
                    IPEndPoint localEndPoint = networkDevice.LocalEndPoint as IPEndPoint;
                    if (localEndPoint == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
                        continue;
                    }
                    // Skipped devices (not connected, not an INetworkDevice, or with no IPEndPoint
                    // as local endpoint) leave any earlier address in place.
                    localIpAddress = localEndPoint.Address;
                }

                // With no usable local address, the index is reset to -1, which clears any earlier
                // choice of adapter.
                if (localIpAddress == null)
                {
                    this.Multicaster.MulticastAdapterIndex = -1;
                    return;
                }

                #endregion

                #region Search all the NICs for the matching index

                // An adapter is a candidate only if it has multicast addresses, is not loopback,
                // supports multicast and is operationally up. Any failing test moves on to the
                // next adapter.
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface ni in adapters)
                {
                    IPInterfaceProperties prop = ni.GetIPProperties();
                    if (prop == null)
                    {
                        continue;
                    }

                    // must support multicast
                    if (!prop.MulticastAddresses.Any())
                    {
                        continue;
                    }

                    // exclude loopback from our ip address search
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }

                    // must support multicast
                    if (!ni.SupportsMulticast)
                    {
                        continue;
                    }

                    // must be up
                    if (OperationalStatus.Up != ni.OperationalStatus)
                    {
                        continue;
                    }

                    // search addresses
                    foreach (UnicastIPAddressInformation unicast in prop.UnicastAddresses)
                    {
                        if (unicast.Address == null)
                        {
                            continue;
                        }

                        if (unicast.Address.ToString() == localIpAddress.ToString())
                        {
                            // set the index of the prefered nic adapter in our multicast object
                            IPv4InterfaceProperties p = prop.GetIPv4Properties();
                            if (p == null)
                            {
                                continue;
                            }
                            // The IPv4 interface index of the matching adapter is stored and the
                            // search ends at this first match. If no adapter matches, the code
                            // after the loop stores -1.
                            this.Multicaster.MulticastAdapterIndex = p.Index;
                            Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Verbose, className + methodName + ": " + ni.Description + ", index: " + p.Index.ToString());
                            return;
                        }
                    }
                }

                // default adapter
                this.Multicaster.MulticastAdapterIndex = -1;
                #endregion
            }
        }

        /// <summary>
        /// This method handles the routing scheme changing.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnRoutingSchemeChanged(EventArgs e)
        {
            string methodName = "::OnRoutingSchemeChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Raised from setRoutingScheme after BroadcastEnabled has been updated, so listeners
            // reading the multicaster see a flag that already matches the new scheme.
            this.OnPropertyChanged("RoutingScheme");
        }

        /// <summary>
        /// This method handles the multicaster object changing. It sets the BroadcastEnabled property to match the RoutingScheme.
        /// </summary>
        protected virtual void HandleMulticasterChanged()
        {
            string methodName = "::HandleMulticasterChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // null multicaster sets the routing scheme back to unicast.
            if (this.Multicaster == null)
            {
                // Removing the device forces Unicast through the property setter, which raises the
                // change event and logs only if the scheme was something else.
                this.RoutingScheme = RoutingSchemeType.Unicast;
            }
            else
            {
                // set the multicaster broadcast property to match the routing scheme
                if (this.RoutingScheme == RoutingSchemeType.Broadcast)
                {
                    // Here Unicast leaves BroadcastEnabled as it was. setRoutingScheme, by
                    // contrast, clears it for every scheme other than Broadcast.
                    this.Multicaster.BroadcastEnabled = true;
                }
                else if (this.RoutingScheme == RoutingSchemeType.Multicast)
                {
                    this.Multicaster.BroadcastEnabled = false;
                }
            }
        }

        /// <summary>
        /// This method determines if the given value is a valid multicast IP address.
        /// Input:
        ///		IP address
        /// Output:
        ///		true - valid
        ///     false - invalid
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected bool IsMulticastIpAddressValid(string value)
        {
            string methodName = "::IsMulticastIpAddressValid";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            if (!value.Contains("."))
            {
                return false;
            }

            // Split keeps empty parts, so "1..2.3" has four parts, but the empty one fails
            // int.TryParse below, and "1.2.3" fails the length check.
            string[] values = value.Split('.');
            if (values.Length != 4)
            {
                return false;
            }

            foreach (string v in values)
            {
                int x = 0;
                bool result = int.TryParse(v, out x);
                if (!result || x < 0 || x > 255)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This method determines if the given value is a valid multicast port.
        /// Input:
        ///		port string
        /// Output:
        ///		true - valid
        ///     false - invalid
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected bool IsMulticastPortValid(string value)
        {
            string methodName = "::IsMulticastPortValid";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            int x = 0;
            bool result = int.TryParse(value, out x);
            // The range is 0..65535 inclusive. "65535" passes, while "65536", "abc" and null
            // return false because TryParse fails or the value is out of range.
            if (!result || x < 0 || x > 65535)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method validates a multicast endpoint; every endpoint is currently accepted.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        protected bool IsMulticastEndPointValid(string ipAddress, string port)
        {
            string methodName = "::IsMulticastEndPointValid";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            return true;
        }

        /// <summary>
        /// This method calculates the broadcast ip address.
        /// </summary>
        /// <param name="subnetMask"></param>
        /// <returns></returns>
        protected string CalculateBroadcastIpAddress(string subnetMask)
        {
            string methodName = "::CalculateBroadcastIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            string retVal = string.Empty;

            try
            {
                List<IPAddress> addressList = new List<IPAddress>();
                addressList.Clear();

                // Takes the first address of the local host name that passes the IPv4 check. That
                // address is the one combined with the mask below.
                string hostName = Dns.GetHostName();
                addressList.AddRange(Dns.GetHostAddresses(hostName));

                string ipAddress = IPAddress.Broadcast.ToString();

                foreach (IPAddress address in addressList)
                {
                    if (CommonUtilities.IsValidIpVersion4Address(address.ToString()))
                    {
                        ipAddress = address.ToString();
                        break;
                    }
                }

                // Both strings are split on dots and processed part by part. A mask with fewer
                // parts than the address makes mask[i] run out of range in the second loop, and
                // the catch then leaves the result empty.
                string[] smask = subnetMask.Split('.');
                string[] addr = ipAddress.Split('.');
                string[] networkIP = new string[addr.Length];
                byte[] mask = new byte[smask.Length];
                byte[] network = new byte[networkIP.Length];

                for (int i = 0; i < smask.Length; i++)
                {
                    mask[i] = byte.Parse(smask[i]);
                    mask[i] = (byte)~mask[i];
                }
                for (int i = 0; i < network.Length; i++)
                {
                    network[i] = byte.Parse(addr[i]);
                    network[i] = (byte)(network[i] | mask[i]);
                    networkIP[i] = network[i].ToString();
                }

                // set string
                retVal = string.Join(".", networkIP);
            }
            catch (Exception e)
            {
                // Any failure, such as a null mask, a non-numeric part or a DNS error, is traced
                // and yields string.Empty. Callers should treat an empty result as no broadcast
                // address.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": " + e.ToString());
            }

            return retVal;
        }

        #endregion

        #region Protected Event Bubbling Handler Methods

        /// <summary>
        /// This method subscribes to multicasterevents.
        /// </summary>
        /// <param name="value"></param>
        protected virtual void OnSubscribeMulticasterDeviceEvents(IMulticastStreamDevice value)
        {
            string methodName = "::OnSubscribeMulticasterDeviceEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (value != null)
            {
                // The cached delegate is used here and in the unsubscribe method, so -= removes
                // exactly the handler that += added.
                value.PropertyChanged += this.eventHandlerMulticasterPropertyChanged;
            }

            // The logger is subscribed to the device regardless of whether it is null, and the
            // matching unsubscribe call follows the same rule.
            if (this.DeviceEventLogger != null)
            {
                this.DeviceEventLogger.SubscribeDeviceEvents(value);
            }
        }

        /// <summary>
        /// This method unsubscribes from multicaster events.
        /// </summary>
        /// <param name="value"></param>
        protected virtual void OnUnsubscribeMulticasterEvents(IMulticastStreamDevice value)
        {
            string methodName = "::OnUnsubscribeMulticasterEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (value != null)
            {
                // Removing a handler that was never added is harmless for a C# event, so this can
                // be called on a device that was not subscribed.
                value.PropertyChanged -= this.eventHandlerMulticasterPropertyChanged;
            }

            if (this.DeviceEventLogger != null)
            {
                this.DeviceEventLogger.UnsubscribeDeviceEvents(value);
            }
        }

        protected virtual void OnMulticasterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::OnMulticasterPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // With no subscribers, the device's change is dropped here.
            if (this.MulticasterPropertyChanged != null)
            {
                this.MulticasterPropertyChanged(sender, e);
            }
        }

        #endregion

        #region Protected DeviceManager Event Handling Overrides

        /// <summary>
        /// This method handles property changed events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void HandleDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // The base class sees every event first, including those ignored below before startup
            // or without a multicaster.
            base.HandleDevicePropertyChanged(sender, e);

            // Before startup completes, or while no multicaster is set, device changes do not open
            // or close the multicaster.
            if (!this.StartupComplete)
            {
                return;
            }

            if (this.Multicaster == null)
            {
                return;
            }

            // A null event or an empty property name is traced and otherwise ignored.
            if (e == null || string.IsNullOrEmpty(e.PropertyName))
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Verbose, className + methodName + ": e == null || String.IsNullOrEmpty(e.PropertyName)");
                return;
            }

            // ignore datastats messages
            if (e.PropertyName == "DataStats" || e.PropertyName == "StreamDataStats" || e.PropertyName == "ControlDataStats")
            {
                // Traffic-statistics changes are frequent and do not affect connection state, so
                // they never trigger a connect or disconnect check.
                return;
            }

            try
            {
                // A change arriving while another is being handled, for example one raised by
                // opening the multicaster, is queued with its sender instead of running nested.
                if (this.devicePropertyChanged)
                {
                    this.devicePropertiesChangedArgs.Add(e.PropertyName);
                    this.devicePropertiesChangedSenders.Add(sender);
                    // maxCount records the deepest queue seen, and a trace is written only when
                    // that depth grows. For example, the first queued event takes the count to 1,
                    // which is greater than 0, so maxCount becomes 1 and "Name,maxCount,1" is
                    // traced.
                    if (this.devicePropertiesChangedArgs.Count > this.maxCount)
                    {
                        this.maxCount = this.devicePropertiesChangedArgs.Count;

                        string reasons = string.Empty;
                        foreach (string reason in this.devicePropertiesChangedArgs)
                        {
                            reasons = reasons + reason + ",";
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": " + reasons + "maxCount," + this.maxCount.ToString());
                    }
                    return;
                }
                // The flag is set before handling so that changes raised during
                // handleDevicePropertyChanged land in the queue.
                this.devicePropertyChanged = true;

                this.handleDevicePropertyChanged(sender, e.PropertyName);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": " + ex.Message);
            }
            try
            {
                // The flag is cleared before draining. A change raised from a replayed handler
                // therefore runs the whole path itself, including its own drain of these shared
                // lists.
                this.devicePropertyChanged = false;
                while (this.devicePropertiesChangedArgs.Count > 0)
                {
                    // Entries are taken from the end, so queued changes replay last-in first-out.
                    // With queued A then B, B is handled before A.
                    object s = this.devicePropertiesChangedSenders[this.devicePropertiesChangedSenders.Count - 1];
                    string p = this.devicePropertiesChangedArgs[this.devicePropertiesChangedArgs.Count - 1];
                    this.devicePropertiesChangedSenders.RemoveAt(this.devicePropertiesChangedSenders.Count - 1);
                    this.devicePropertiesChangedArgs.RemoveAt(this.devicePropertiesChangedArgs.Count - 1);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": Count: " + this.devicePropertiesChangedArgs.Count.ToString());
                    // Replays call the private handler directly, which only re-checks device
                    // connection state, so the stored property name does not change what happens.
                    this.handleDevicePropertyChanged(s, p);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": " + ex.Message);

                // On failure both queues are emptied together to keep them aligned, and the flag
                // is reset so the next event is handled normally.
                this.devicePropertiesChangedSenders.Clear();
                this.devicePropertiesChangedArgs.Clear();
                this.devicePropertyChanged = false;
            }
        }

        /// <summary>
        /// This method subscribes to Device Events for logging.
        /// </summary>
        protected override void SubscribeDeviceEventLoggerEvents(IDeviceEventLogger value)
        {
            string methodName = "::SubscribeWebInformationServerEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (value != null)
            {
                // Only the multicaster is passed to the logger here. The same call is made when
                // the multicaster itself is replaced, in OnSubscribeMulticasterDeviceEvents.
                value.SubscribeDeviceEvents(this.Multicaster);
            }
        }

        /// <summary>
        /// This method unsubscribes from Device Events for logging.
        /// </summary>
        protected override void UnsubscribeDeviceEventLoggerEvents(IDeviceEventLogger value)
        {
            string methodName = "::UnsubscribeDeviceEventLoggerEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (value != null)
            {
                value.UnsubscribeDeviceEvents(this.Multicaster);
            }
        }

        #endregion

        #region Private Methods

        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Creates the queues, counter and lock that HandleDevicePropertyChanged and
            // UpdatePreferredNic rely on. No multicaster is present after construction.
            this.maxCount = 0;
            this.devicePropertyChanged = false;
            this.devicePropertiesChangedArgs = new List<string>();
            this.devicePropertiesChangedSenders = new List<object>();
            this.updateNicLock = new object();

            // One delegate instance is built and kept so subscribe and unsubscribe use the same
            // object.
            this.eventHandlerMulticasterPropertyChanged = new PropertyChangedEventHandler(multicaster_PropertyChanged);

            this.multicaster = null;
        }

        private void setRoutingScheme(RoutingSchemeType value)
        {
            string methodName = "::setRoutingScheme";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // The field is stored before the flag is updated and the event is raised, so handlers
            // reading RoutingScheme get the new value.
            this.routingScheme = value;

            // set the multicaster broadcast property to match the routing scheme
            if (this.Multicaster != null)
            {
                // Only Broadcast enables broadcasting. Unicast and Multicast both clear the flag.
                if (value == RoutingSchemeType.Broadcast)
                {
                    this.Multicaster.BroadcastEnabled = true;
                }
                else
                {
                    this.Multicaster.BroadcastEnabled = false;
                }
            }

            // Passing null is acceptable because OnRoutingSchemeChanged ignores its argument and
            // raises PropertyChanged("RoutingScheme").
            this.OnRoutingSchemeChanged(null);
        }

        private void setMulticaster(IMulticastStreamDevice value)
        {
            string methodName = "::setMulticaster";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            this.OnUnsubscribeMulticasterEvents(value);
            multicaster = value;
            this.OnSubscribeMulticasterDeviceEvents(value);

            // Runs after the field is assigned, so HandleMulticasterChanged sees the new device.
            // With null it resets the scheme to Unicast.
            this.HandleMulticasterChanged();
        }

        #endregion

        #region Private Event Handlers

        private void multicaster_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::multicaster_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Forwarded through the virtual method so subclasses can react to device property
            // changes before or instead of raising MulticasterPropertyChanged.
            this.OnMulticasterPropertyChanged(sender, e);
        }

        private void handleDevicePropertyChanged(object sender, string propertyName)
        {
            string methodName = "::handleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            try
            {
                // When any managed device is connected and the multicaster is closed, the
                // multicaster is opened. An open multicaster is left alone.
                if (this.IsDeviceConnected())
                {
                    if (this.Multicaster.NotConnected)
                    {
                        this.OpenMulticasterConnection("Device connected");
                    }
                }
                else
                {
                    // When no device is connected, the multicaster is closed only if
                    // ExternalConnect is false. That setting keeps it open independently of the
                    // devices.
                    if ((this.ExternalConnect == false) && (this.Multicaster.NotConnected == false))
                    {
                        this.CloseMulticasterConnection("No devices connected");
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": " + ex.Message);
            }
        }

        #endregion 
   }
}
