/*
 * Runs a camera tour over the rows of a tour table. StartTour validates the rows, sets the cycle
 * counter and index, and moves the device to the first row through the abstract DoTourPoint(int).
 * While the tour runs and no dwell is pending, each PropertyChanged event from the communications
 * device starts a dwell timer sized from the current row's Dwell seconds. When the timer elapses,
 * DoNextTourPoint moves on to the next enabled row, wrapping and counting cycles, and moves the
 * device again. The controller also listens to the table's row events to validate and relay edits,
 * and it saves and loads the table as a JSON setting or as XML.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.Timers;
using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonLibrary.Tour
{
    /// <summary>
    /// Serialized under an element named by className, which initializeProperties also assigns to
    /// ReadXmlEndElementName.
    /// </summary>
    [XmlRoot(TourControllerBase.className)]
    public abstract class TourControllerBase : CommonLibrary.Protocol.JSON.JsonSerializableBase, ITourController, IDisposable
    {
        private const string className = "TourControllerBase";
        /// <summary>
        /// Used as both the element name and the hashtable key for MaximumCycleCount by WriteXml,
        /// ParseXml, ToHashtable and FromHashtable, so renaming it changes both the written and the
        /// expected format.
        /// </summary>
        protected const string XML_TotalCycleCount = "TotalCycleCountSaved";
        private const string XML_TourTable = "TourTable";
                
        /// <summary>
        /// Relays the table's TourPointChanged only for rows whose action is Change;
        /// tourTable_TourRowChanged filters out Add and every other action.
        /// </summary>
        public event System.EventHandler<TourPointChangeEventArgs> TourPointChanged;

        public abstract void AddNewTourTableRow();

        /// <summary>
        /// Moves the device to the row at index. It is called with TableIndex after IsRunning has
        /// been set, and the base then waits for a device PropertyChanged event to start the dwell
        /// timer.
        /// </summary>
        public abstract void DoTourPoint(int index);

        /// <summary>
        /// Holds the message of the last failed AssertTourPoint check; it is set just before each
        /// throw and later passing checks do not reset it.
        /// </summary>
        protected string tourErrorText;

        /// <summary>
        /// Created once in initializeProperties and kept in fields, so the TourTable setter removes
        /// exactly the delegate instances it added.
        /// </summary>
        private System.EventHandler<TourPointChangeEventArgs> eventHandlerTourPointChanged;
        private System.EventHandler<TourPointChangeEventArgs> eventHandlerTourPointChanging;

        private ITourTable tourTable;
        /// <summary>
        /// Set by StartTour; StopTour subtracts it from the stop time to log the tour duration.
        /// </summary>
        private DateTime tourStartDateTime;
        /// <summary>
        /// Backing field for IsRunning; it becomes true only in DoTourPoint() and false only in
        /// StopTour.
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// Created in initializeProperties with a 1000 ms default interval. Its Enabled flag is the
        /// dwelling state that StillDwelling reads, and Dispose sets the field to null.
        /// </summary>
        private System.Timers.Timer tourTimerDwell;
        private ElapsedEventHandler tourTimerDwellElapsed;
        private ICommunicationsDevice device;
        /// <summary>
        /// Kept in a field so that UnsubscribeDeviceEvents removes the same delegate that
        /// SubscribeDeviceEvents added.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;

        /// <summary>get and set the commmunications device for sending commands</summary>
        [XmlIgnore]
        public ICommunicationsDevice Device
        {
            get
            {
                return this.device;
            }
            set
            {
                // Assigning the current device again does nothing. A different device goes through
                // setDevice, which moves the event subscription and re-checks the dwell state.
                if (this.device != value)
                {
                    this.setDevice(value);
                }
            }
        }
        
        [XmlIgnore]
        protected bool DeviceConnected
        {
            get
            {
                
                // A missing device counts as not connected, so callers need no separate null
                // check.
                if (this.Device == null)
                {
                    return false;
                }

                return this.Device.ConnectionState == ConnectionStateType.Connected;
            }
        }
        
        /// <summary>get and set the number of cycles to run the tour</summary>
        /// <remarks>if total cycle count is 0, tour will run forever</remarks>
        [XmlElement(TourControllerBase.XML_TotalCycleCount, IsNullable = true)]
        public int MaximumCycleCount { get; set; }
                
        /// <summary>get the current number of tour cycles completed</summary>
        [XmlIgnore]
        public int CurrentCycleNumber { get; protected set; }
        
        /// <summary>get the current tour index</summary>
        [XmlIgnore]
        public int TableIndex { get; protected set; }

        /// <summary>get if the tour is currently running</summary>
        [XmlIgnore]
        public virtual bool IsRunning
        {
            get { return this.isRunning; }
            protected set { this.isRunning = value; }
        }

        /// <summary>get the number of rows in the tour table</summary>
        [XmlIgnore]
        public int Count
        {
            get
            {
                // A missing table reads as zero rows, so Clear, AssertTour and the index checks
                // treat it as empty.
                if (this.TourTable == null)
                {
                    return 0;
                }

                return this.TourTable.Count;
            }
        }
        
        [XmlElement(TourControllerBase.XML_TourTable, IsNullable = true)]
        public ITourTable TourTable
        {
            get
            {
                return this.tourTable;
            }
            protected set
            {
                // Detaches the old table's row events before replacing it, so a replaced table no
                // longer calls into this controller.
                if (this.tourTable != null)
                {
                    this.tourTable.TourPointChanged -= this.eventHandlerTourPointChanged;
                    this.tourTable.TourPointChanging -= this.eventHandlerTourPointChanging;
                    this.tourTable = null;
                }

                this.tourTable = value;

                // Null is accepted; in that case no events are attached and Count reads 0.
                if (this.tourTable != null)
                {
                    this.tourTable.TourPointChanged += this.eventHandlerTourPointChanged;
                    this.tourTable.TourPointChanging += this.eventHandlerTourPointChanging;
                }
            }
        }

        /// <summary>
        /// initializes a new instance of the TourControllerBase class
        /// <para>not to be referenced directly, this is an abstract class</para>
        /// <para>create an instance from a derived class instead</para>
        /// </summary>
        public TourControllerBase()
        {
            const string methodName = className + "::TourControllerBase";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Creates the timer and the handler delegates in the base constructor, so TourTable
            // and Device setters called afterwards find their delegates already set.
            this.initializeProperties();
        }

        /// <summary>
        /// stop and release the dwell timer
        /// </summary>
        public virtual void Dispose()
        {
            const string methodName = className + "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Releases only the dwell timer and leaves table and device event subscriptions in
            // place; afterwards the field is null, which TourTimerDwellStart and
            // TourTimerDwellStop check for.
            if (this.tourTimerDwell != null)
            {
                this.tourTimerDwell.Stop();

                if (this.tourTimerDwellElapsed != null)
                {
                    this.tourTimerDwell.Elapsed -= this.tourTimerDwellElapsed;
                }

                this.tourTimerDwell.Dispose();
                this.tourTimerDwell = null;
            }
        }

        public void Clear()
        {
            const string methodName = className + "::Clear";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                         
            // An empty or missing table only logs a warning; otherwise the table's own Clear
            // removes the rows.
            if (this.Count <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                return;
            }

            this.TourTable.Clear();
        }

        public void RemoveTourTableRow(int index)
        {
            const string methodName = className + "::RemoveTourTableRow";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                     
            // Out-of-range indexes, including any index on an empty table, are logged and ignored;
            // with 3 rows the valid indexes are 0 to 2.
            if ((index < 0) || (index >= this.Count))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                return;
            }

            this.TourTable.RemoveTourPoint(index);
        
        }

        /// <summary>begin the camera control tour</summary>
        public virtual void StartTour()
        {
            const string methodName = className + "::StartTour";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // A call while the tour is running returns without restarting, so the start time and
            // the cycle counter are kept.
            if (this.IsRunning)
            {
                return;
            }

            // Throws when the table is empty, when the device is missing or disconnected, or when
            // a row has a negative Dwell; in each case the tour does not start.
            this.AssertTour();

            this.tourStartDateTime = DateTime.Now;

            Debugging.TRACE_EVENT(
                TraceEventType.Start,
                CommonLibrary.ApplicationData.EventIdPanTiltStart,
                ": " + this.GetDeviceInformation() +
                ", tour start time: " + this.tourStartDateTime.ToLongDateString() + " " + this.tourStartDateTime.ToLongTimeString());

            // IsRunning is still false here, so StopTour returns at once and the call ends without
            // starting anything.
            if (this.DeviceConnected == false)
            {
                this.StopTour();
                return;
            }

            // A zero MaximumCycleCount counts cycles up from 1 with no limit, and a positive one
            // loads a countdown; e.g. 3 sets CurrentCycleNumber to 3, which DoNextTourPoint
            // decrements at each wrap. A negative value also takes the first branch, but
            // DoTourPoint then stops the tour.
            if (this.MaximumCycleCount <= 0)
            {
                CurrentCycleNumber = 1;
            }
            else
            {
                CurrentCycleNumber = MaximumCycleCount;
            }

            // The tour always starts at row 0, even when that row is disabled; only
            // DoNextTourPoint skips disabled rows.
            TableIndex = 0;

            // Calls the parameterless overload, which marks the tour as running and moves to the
            // first row; the dwell timer starts later, from a device property change.
            this.DoTourPoint();
        }

        /// <summary>stop the camera control tour</summary>
        public virtual void StopTour()
        {
            const string methodName = className + "::StopTour";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Does nothing unless the tour is running, so it can be called from any failure path.
            if (this.IsRunning == false)
            {
                return;
            }

            DateTime tourStopDateTime = DateTime.Now;

            TimeSpan duration = tourStopDateTime - this.tourStartDateTime;

            // With a positive MaximumCycleCount the logged value is the countdown; e.g. it is 2
            // during the second of 3 cycles.
            Debugging.TRACE_EVENT(
                TraceEventType.Stop,
                CommonLibrary.ApplicationData.EventIdPanTiltStop,
                ": " + this.GetDeviceInformation() +
                ", tour stop time: " + tourStopDateTime.ToLongDateString() + " " + tourStopDateTime.ToLongTimeString() +
                ", duration: " + duration.ToString() +
                ", total cycles: " + CurrentCycleNumber.ToString());

            // Disabling the timer also makes StillDwelling false. TableIndex returns to 0, while
            // CurrentCycleNumber keeps its value until the next StartTour resets it.
            this.tourTimerDwell.Stop();
            this.tourTimerDwell.Enabled = false;
            this.IsRunning = false;
            TableIndex = 0;
        }

        /// <summary>make sure the tour is valid</summary>
        /// <exception cref="System.Exception">thrown when the tour is not valid</exception>
        public void AssertTour()
        {
            const string methodName = className + "::AssertTour";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // An empty or missing table fails before any row is checked.
            if (this.Count <= 0)
            {
                throw new Exception("Invalid tour row count");
            }

            // Checks rows in order and stops at the first failure, rewrapping its message with a
            // 1-based row number; a failure at index 2 reads "Error in tour row 3". The rethrown
            // exception is a plain Exception, so the original argument exception types do not
            // reach the caller.
            for (int index = 0; index < this.Count; index++)
            {
                try
                {
                    this.AssertTourPoint(this.TourTable[index]);
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in tour row " + (index + 1).ToString() + ": " + Environment.NewLine + ex.Message);
                }
            }
        }

        /// <summary>load tour from saved settings</summary>
        public virtual void LoadTour()
        {
            const string methodName = className + "::LoadTour";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                     
            // Clears first because TourTableBase.ParseJson adds rows without removing existing
            // ones; an empty or missing setting therefore leaves an empty table.
            this.Clear();

            string settingData = DataManager.Instance.SettingDefaultTour;

            if (string.IsNullOrEmpty(settingData))
            {
                return;
            }

            if (this.TourTable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                return;
            }

            this.TourTable.ParseJson(settingData);
        }

        public virtual void SaveTour()
        {
            const string methodName = className + "::SaveTour";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                     
            if (TourTable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                return;
            }

            // Stores the table's JSON in the default-tour setting and persists the settings at
            // once. MaximumCycleCount is not included, so LoadTour restores only the rows.
            DataManager.Instance.SettingDefaultTour = this.TourTable.Stringify();
            DataManager.Instance.Save();
        }

        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            const string methodName = className + "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // TourTable is dereferenced without a check and must be set. The cycle count and the
            // table element names written here are the two names ParseXml switches on.
            this.WriteString(writer, TourControllerBase.XML_TotalCycleCount, this.MaximumCycleCount.ToString());

            writer.WriteStartElement(TourTableBase.className);
            this.TourTable.WriteXml(writer);
            writer.WriteFullEndElement();
        }

        /// <summary>handle device changed events</summary>
        protected virtual void HandleDeviceChanged()
        {
            const string methodName = className + "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Treats a device swap like an unnamed property change, so a running tour whose timer
            // is off starts dwelling on the current row.
            this.HandleDevicePropertyChanged(string.Empty);
        }
        
        /// <summary>handle device property change events</summary>
        protected virtual void HandleDevicePropertyChanged(string propertyName)
        {
            const string methodName = className + "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // The base does not read the property name, so any change event from a connected
            // device can start the dwell.
            if (this.DeviceConnected == false)
            {
                return;
            }

            // A stopped tour never starts the dwell timer.
            if (this.IsRunning == false)
            {
                return;
            }

            // Events that arrive during a dwell are ignored, because TourPointComplete returns
            // false while the timer is enabled.
            if (this.TourPointComplete() == false)
            {
                return;
            }

            this.TourTimerDwellStart();
        }

        protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
        {
            const string methodName = className + "::SubscribeDeviceEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // A null device is skipped, so setting Device to null only unsubscribes from the old
            // one.
            if (value != null)
            {
                value.PropertyChanged += this.eventHandlerDevicePropertyChanged;
            }
        }

        protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
        {
            const string methodName = className + "::UnsubscribeDeviceEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            if (value != null)
            {
                value.PropertyChanged -= this.eventHandlerDevicePropertyChanged;
            }
        }

        protected virtual bool TourPointComplete()
        {
            

            // Here a point counts as complete as soon as no dwell is pending; overrides can add
            // further conditions before the dwell starts.
            if (this.StillDwelling())
            {
                return false;
            }

            return true;
        }

        protected virtual void DoTourPoint()
        {
            const string methodName = className + "::DoNextTourPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Stops any pending dwell first, so an earlier timer does not fire for the new row.
            this.tourTimerDwell.Stop();
            this.tourTimerDwell.Enabled = false;
  
            if (this.DeviceConnected == false)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    ApplicationData.EventIdPanTiltError,
                    methodName + ": DeviceConnected == false");

                this.StopTour();
                return;
            }

            // A negative MaximumCycleCount ends the tour here, although StartTour set it up as
            // unlimited; zero passes.
            if ((this.TableIndex > this.Count) || (this.MaximumCycleCount < 0))
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    ApplicationData.EventIdPanTiltError,
                    methodName + ": TableIndex > this.Count || MaximumCycleCount < 0");

                this.StopTour();
                return;
            }

            // Marks the tour as running and moves the device to the current row; the dwell timer
            // starts in HandleDevicePropertyChanged when the device reports the move.
            IsRunning = true;

            this.DoTourPoint(this.TableIndex);
        }

        protected virtual void DoNextTourPoint()
        {
            const string methodName = className + "::DoNextTourPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Bounds the search to one full pass; e.g. with 3 rows all disabled, three advances
            // find nothing and the fourth calls StopTour.
            int steps = 0;
            do
            {
                // A full pass with no enabled row ends the tour.
                if (++steps > this.Count)
                {
                    this.StopTour();
                    return;
                }

                // The index advances before any check, so the current row is examined last; with
                // only row 1 enabled in a 3-row table, the loop comes back to it on the third
                // step.
                this.TableIndex++;

                // Each wrap past the last row ends a cycle, counting up when unlimited and down
                // otherwise; e.g. MaximumCycleCount 2 with 3 rows visits 0,1,2,0,1,2 and stops at
                // the second wrap, when the count reaches 0. Wraps made while skipping disabled
                // rows are counted too.
                if (this.TableIndex >= this.Count)
                {
                    if (this.MaximumCycleCount <= 0)
                    {
                        CurrentCycleNumber++;
                    }

                    else
                    {
                        CurrentCycleNumber--;

                        if (CurrentCycleNumber <= 0)
                        {
                            this.StopTour();
                            return;
                        }
                    }

                    this.TableIndex = 0;
                }
            }
            while (this.TourTable[this.TableIndex].Enabled == false);
            // Goes through the parameterless DoTourPoint, so the connection and range checks run
            // again before the device moves.
            this.DoTourPoint();
        }

        protected virtual void AssertTourPoint(ITourPoint tourPoint)
        {
            const string methodName = className + "::AssertTourPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Each failed check stores its message in tourErrorText before throwing;
            // tourTable_TourRowChanging uses this same method to refuse row edits.
            if (tourPoint == null)
            {
                this.tourErrorText = "Null tour row.";
                throw new ArgumentNullException(tourErrorText);
            }
             
            if (this.Device == null)
            {
                this.tourErrorText = "Invalid device.";
                throw new ArgumentOutOfRangeException(tourErrorText);

            }

            // A connected device is part of row validity, so no row passes while the device is
            // disconnected.
            if (this.Device.ConnectionState != ConnectionStateType.Connected)
            {
                this.tourErrorText = "Pan-Tilt controller not connected.";
                throw new ArgumentOutOfRangeException(tourErrorText);
            }
                        
            // A zero dwell passes; TourTimerDwellStart turns it into a 1 ms interval.
            if (tourPoint.Dwell < 0)
            {
                this.tourErrorText = "Dwell can't be less than zero.";
                throw new ArgumentOutOfRangeException(tourErrorText);
            }

        }

        /// <summary>checks if the tour is still dwelling at the current tour point</summary>
        /// <remarks>true if still dwelling, false otherwise</remarks>
        protected virtual bool WaitingForTourPoint()
        {
            const string methodName = className + "::WaitingForTourPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                                                         
            if (this.StillDwelling())
            {
                return true;
            }
            
            return false;
        }

        /// <summary>return a string of device information</summary>
        protected virtual string GetDeviceInformation()
        {
            const string methodName = className + "::GetDeviceInformation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                       
            // Device is dereferenced without a check; StartTour calls this only after AssertTour,
            // which throws when Device is null, and StopTour logs only after such a start.
            string deviceInformation = this.Device.DeviceName;

            // Falls back from DeviceName to the network endpoint or the serial port name, then to
            // "unknown". A device of neither kind with no name returns its empty or null name
            // unchanged.
            if (string.IsNullOrEmpty(deviceInformation))
            {
                if (this.Device is INetworkDevice)
                {
                    deviceInformation = ((INetworkDevice)this.Device).RemoteEndPoint.ToString();

                    if (string.IsNullOrEmpty(deviceInformation))
                    {
                        deviceInformation = "unknown";
                    }

                }

                else if (this.Device is ISerialDevice)
                {
                    deviceInformation = ((ISerialDevice)this.Device).PortName;

                    if (string.IsNullOrEmpty(deviceInformation))
                    {
                        deviceInformation = "unknown";
                    }
                }
            }

            return deviceInformation;
        }

        /// <summary>start a dwell timer for the current tour point</summary>
        protected void TourTimerDwellStart()
        {
            const string methodName = className + "::TourTimerDwellStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                     
            // Returns without starting when there is no timer or when TableIndex is past the last
            // row, e.g. index 3 in a 3-row table.
            if ((this.tourTimerDwell == null) || (this.Count <= this.TableIndex))
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    ApplicationData.EventIdPanTiltWarning,
                    methodName + ": tourTimerDwell == null || this.Count >= TableIndex");

                return;
            }
            
            // Dwell is in seconds, so 5 gives 5000 ms. A zero or negative result becomes 1 ms,
            // because System.Timers.Timer rejects an interval of zero or less.
            int dwellTime = this.TourTable[this.TableIndex].Dwell * 1000;

            if (dwellTime <= 0)
            {
                dwellTime = 1;
            }

            this.tourTimerDwell.Interval = dwellTime;

            // StillDwelling reads this Enabled flag, so further device events are ignored until
            // Elapsed runs.
            this.tourTimerDwell.Enabled = true;
            this.tourTimerDwell.Start();
        }

        /// <summary>stop the dwell timer for the current tour point</summary>
        protected void TourTimerDwellStop()
        {
            const string methodName = className + "::TourTimerDwellStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                        
            if (this.tourTimerDwell == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName + ": tourTimerDwell == null");
                return;
            }

            this.tourTimerDwell.Stop();
            this.tourTimerDwell.Enabled = false;
        }

        /// <summary>are we still waiting for the dwell timer to elapse</summary>
        protected bool StillDwelling()
        {
            const string methodName = className + "::StillDwelling";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // IsRunning is checked first, so a stopped tour reports false without touching the
            // timer; a running tour needs the timer to exist.
            if (this.IsRunning && this.tourTimerDwell.Enabled == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>handle dwell timer events</summary>
        protected virtual void TourTimerDwell_Elapsed(object sender, ElapsedEventArgs e)
        {
            const string methodName = className + "::TourTimerDwell_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Stops the timer before advancing, so StillDwelling reads false and the next device
            // event can start a new dwell. No SynchronizingObject is set, so Elapsed runs on a
            // thread-pool thread and the tour advances there.
            this.TourTimerDwellStop();

            this.DoNextTourPoint();
        }

        /// <summary>parse node from a serialized xml stream</summary>
        /// <param name="reader">serialized xml stream</param>
        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            const string methodName = className + "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                     
            string xmlData = string.Empty;

            // Handles one element per call, chosen by reader.Name. The cycle count goes through
            // int.Parse, which throws on non-numeric text; the table element is only logged, so no
            // rows are read here.
            switch (reader.Name)
            {
            case XML_TotalCycleCount:
                xmlData = GetXmlText(reader);
                this.MaximumCycleCount = int.Parse(xmlData);
                Debugging.TRACE_EVENT(TraceEventType.Information, ApplicationData.EventIdPanTilt, methodName + ": " + reader.Name + ": " + xmlData);
                break;

            case TourTableBase.className:
                Debugging.TRACE_EVENT(TraceEventType.Information, ApplicationData.EventIdPanTilt, methodName + ": " + reader.Name);
                break;

            default:
                // Unknown elements are logged with their text, which also moves the reader onto
                // that text.
                Debugging.TRACE_EVENT(TraceEventType.Information, ApplicationData.EventIdPanTilt, methodName + ": " + reader.Name + ": " + GetXmlText(reader));
                break;
            }

        }

        /// <summary>serialize node to a hash table</summary>
        /// <param name="hashtable">output hash table</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string methodName = className + "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            // Hashtable.Add throws if a key is already present, so the hashtable passed in must
            // not hold these keys; TourTable must be non-null.
            hashtable.Add(TourControllerBase.XML_TotalCycleCount, this.MaximumCycleCount);
            hashtable.Add(TourTable.GetType().ToString(), this.TourTable.ToHashtable());
        }

        /// <summary>parse node from a hash table</summary>
        /// <param name="entry">dictionary entry</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string methodName = className + "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                   
            switch((string)entry.Key)
            {
            case TourControllerBase.XML_TotalCycleCount:
                // The value must be a boxed double because it is unboxed directly; 3.0 becomes 3
                // and 2.7 is truncated to 2, and any other boxed type throws InvalidCastException.
                this.MaximumCycleCount = (int)((double)entry.Value);
                break;

            // Any other key is logged and ignored, so table rows are not restored through this
            // method.
            default:
                Debugging.TRACE_EVENT(TraceEventType.Error, ApplicationData.EventIdPanTiltError, methodName);
                break;
            }
        }

        private void initializeProperties()
        {
            const string methodName = className + "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            ReadXmlEndElementName = TourControllerBase.className;

            // Kept in a field so Dispose can detach the same delegate it attached here.
            this.tourTimerDwellElapsed = new ElapsedEventHandler(this.TourTimerDwell_Elapsed);
            this.tourTimerDwell = new System.Timers.Timer();
            this.tourTimerDwell.Interval = 1000;
            this.tourTimerDwell.Elapsed += this.tourTimerDwellElapsed;

            // A MaximumCycleCount of 0 makes a new controller tour without limit.
            this.MaximumCycleCount = 0;
            this.CurrentCycleNumber = 0;
            this.TableIndex = 0;

            this.tourErrorText = string.Empty;

            this.isRunning = false;
                       
            // These delegates must exist before TourTable or Device is assigned, because those
            // setters add these instances.
            this.eventHandlerTourPointChanged = new EventHandler<TourPointChangeEventArgs>(this.tourTable_TourRowChanged);
            this.eventHandlerTourPointChanging = new EventHandler<TourPointChangeEventArgs>(this.tourTable_TourRowChanging);

            this.eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(this.device_PropertyChanged);
        }
        
        /// <summary>occurs when a tour point row is changed in the tour table</summary>
        private void tourTable_TourRowChanged(object sender, TourPointChangeEventArgs args)
        {
            const string methodName = className + "::tourTable_TourRowChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                               
            if (args == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                return;
            }

            // Only edits of existing rows are relayed; Add, Delete, Commit and every other action
            // are dropped.
            if (args.Action != DataRowAction.Change)
            {
                return;
            }
                                              
            if (this.TourPointChanged != null)
            {
                // The sender is forwarded unchanged, so handlers see the table rather than this
                // controller.
                TourPointChanged(sender, args);
            }
        }

        /// <summary>occurs when a tour point row is in the process of changing in the tour table</summary>
        private void tourTable_TourRowChanging(object sender, TourPointChangeEventArgs args)
        {
            const string methodName = className + "::tourTable_TourRowChanging";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                     
            if (args == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                return;
            }

            if (args.Action != DataRowAction.Change)
            {
                return;
            }
                               
            // Validates the proposed row. A throw here propagates out of the row edit that raised
            // the event, so a negative Dwell or a disconnected device refuses the change.
            this.AssertTourPoint(args.TourPoint);
        }
        
        /// <summary>unsubscribe from device events</summary>
        private void dispose()
        {
            const string methodName = className + "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            this.UnsubscribeDeviceEvents(this.Device);
        }

        /// <summary>sets the communications device to <paramref name="value"/>.</summary>
        private void setDevice(ICommunicationsDevice value)
        {
            const string methodName = className + "::setDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // The order matters. The old device loses the subscription before the field changes,
            // the new one gains it, and then the dwell state is re-checked, so a running tour can
            // start dwelling without waiting for the new device's first event.
            this.UnsubscribeDeviceEvents(this.device);
            this.device = value;
            this.SubscribeDeviceEvents(this.device);
            this.HandleDeviceChanged();
        }

        /// <summary>handles device property changed events</summary>
        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string methodName = className + "::device_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            string propertyName = string.Empty;

            // Null event args are treated as an unnamed change.
            if (e != null)
            {
                propertyName = e.PropertyName;
            }

            this.HandleDevicePropertyChanged(propertyName);
        }
    }

    /// <summary>a custom application event argument class</summary>
    public class TourPointChangeEventArgs : EventArgs
    {
        private const string className = "TourPointChangeEventArgs";
        
        /// <summary>get the row action</summary>
        public System.Data.DataRowAction Action { get; protected set; }

        /// <summary>get the tour point</summary>
        public ITourPoint TourPoint { get; protected set; }

        /// <summary>Initializes a new instance of the TourPointChangeEventArgs class.</summary>
        /// <param name="action">tour point action</param>
        /// <param name="tourPoint">tour point</param>
        public TourPointChangeEventArgs(DataRowAction action, ITourPoint tourPoint)
        {
            const string methodName = className + "::TourPointChangeEventArgs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Both values are set only here; the protected setters leave them read-only to
            // handlers outside derived classes.
            this.Action = action;
            this.TourPoint = tourPoint;
        }
    }
    
}
