/*
 * A Windows Forms base control that binds to an IDeviceManager and turns its events into calls to
 * protected virtual hooks. Setting DeviceManager detaches the old manager and every device it was
 * watching, attaches the new manager, and rebuilds the display through HandleDeviceListChanged,
 * which clears the controls, adds and subscribes each device, then refreshes the selection.
 * Manager and device callbacks may arrive on other threads, so each private handler re-posts
 * itself with BeginInvoke and only dispatches once it runs on the UI thread. Most hooks here only
 * trace, so derived controls override AddDeviceToControl, ClearControls and the selection and
 * discovery hooks to draw the GUI; HandleStateChanged is the only hook that changes what is shown,
 * by switching the cursor.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using CommonLibrary.Protocol;
using CommonLibrary.Devices;
using CommonLibrary;

namespace CommonControls.UserControls.DeviceManagers
    {
    /// <summary>A user control to manage the IDeviceManager object. A
    /// IDeviceManager object is a collection of ICommunicationsDevice objects.
    /// The primary use of the IDeviceManager object it provide searching 
    /// and discovery to ICommunicationsDevice objects.
    /// The DeviceManager property allows the user to associate a DeviceManager
    /// object with user control. The user control provides a GUI for the 
    /// DeviceManager object.</summary> 
    public class DeviceManagerUserControl : UserControlBase, IDeviceManagerUserControl
        {
        #region Definitions
        private const string className = "DeviceManagerUserControl"; 
        /// <summary>
        /// Snapshot of the manager's DeviceList as last displayed. It is kept so that device
        /// handlers can be detached from exactly the devices that were subscribed, even after the
        /// manager hands out a new list. It starts as an empty collection and becomes null when the
        /// manager is detached or set to null.
        /// </summary>
        protected ReadOnlyCollection<ICommunicationsDevice> deviceList;
        private IDeviceManager deviceManager;
        /// <summary>
        /// Handler delegates are built once and held in fields so that the same instances are used
        /// for += and -=; the unsubscribe calls only remove a handler when given the instance that
        /// was added.
        /// </summary>
        private RunWorkerCompletedEventHandler eventHandlerDiscoveryCompleted;
        private ProgressChangedEventHandler eventHandlerDiscoveryProgressChanged;
        /// <summary>Event handler for the DeviceManager's PropertyChanged event.</summary>
        protected PropertyChangedEventHandler EventHandlerPropertyChanged;
        private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;
        #endregion

        #region Properties
        /// <summary>The IDeviceManager object. The IDeviceManager object 
        /// manages the devices shown by this control.</summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDeviceManager DeviceManager
            {
            get { return deviceManager; }
            set 
                {
                // Reference comparison: assigning the manager already held does nothing, so the
                // list is not rebuilt. Assigning null to a control that has a manager detaches it
                // and empties the display.
                if (deviceManager != value)
                    setDeviceManager(value);
                }
            }
        #endregion

        #region Constructors
        /// <summary>The default constructor for DeviceManagerUserControl class.
        /// </summary>
        public DeviceManagerUserControl()
            {
            string thisMethod = "::DeviceManagerUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            InitializeComponent();
            // Runs after InitializeComponent and builds the handler delegates. DeviceManager stays
            // null until the property is set, so no events are wired at construction.
            initializeProperties();
            }
        #endregion

        #region Methods
        /// <summary>Given a IDiscoveryResponse, add the IDiscoveryResponse object
        /// to the GUI.</summary>
        protected virtual void AddDeviceToControl(IDiscoveryResponse discoveryResponse)
            {
            string thisMethod = "::AddDeviceToControl(IDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // Builds a network device from the discovery reply and hands it to the device overload
            // for display. The device is not added to DeviceManager here, so it is only shown and
            // not managed.
            NetworkStreamInterfaceDevice device = new NetworkStreamInterfaceDevice();
            device.RemoteIpAddress = discoveryResponse.IpAddress;
            device.MacAddress = discoveryResponse.MacAddress;
            device.RemotePort = discoveryResponse.ControlPort;
            ((InterfaceDevice)device).DeviceName = discoveryResponse.DeviceName;
            ((InterfaceDevice)device).DeviceDescription = discoveryResponse.DeviceDescription;

            AddDeviceToControl(device);
            }
        /// <summary>Display the ICommunicationsDevice object in the GUI.</summary>
        protected virtual void AddDeviceToControl(CommonLibrary.Devices.ICommunicationsDevice device)
            {
            string thisMethod = "::AddDeviceToControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  
            }
        /// <summary>Remove the ICommunicationsDevice object from the device list</summary>
        protected virtual void RemoveDevice(ICommunicationsDevice device)
            {
            string thisMethod = "::RemoveDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // A null manager or device is ignored without logging.
            if (DeviceManager == null || device == null) return;

            // Looks up the device in the manager's current list, not in the deviceList snapshot. A
            // device the manager does not hold gives -1 and nothing is removed.
            int index = DeviceManager.DeviceList.IndexOf(device);

            if (index < 0) return;

            // Only asks the manager to remove the device. The display changes only if the manager
            // then raises PropertyChanged with "DeviceList".
            DeviceManager.RemoveDevice(index);
            }
        /// <summary>Select the device whose index matches the index argument</summary>
        protected virtual void SelectDevice(int index)
            {
            string thisMethod = "::SelectDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // The index is not range-checked here; it is passed to the manager unchanged.
            if (DeviceManager == null)
                {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.NULLPOINTER, className + thisMethod + ": DeviceManager == null");  
                return;
                }

            DeviceManager.SelectedDeviceIndex = index;
            }
        /// <summary>Handle a device property change.
        /// </summary> 
        protected virtual void HandleDevicePropertyChanged(DevicePropertyChangedEventArgs e)
            {
            string thisMethod = "::HandleDevicePropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  
            }
        /// <summary>Handle a DiscoveryCompleted event from the Discovery Worker Thread.
        /// </summary> 
        protected virtual void HandleDiscoveryCompleted()
            {
            string thisMethod = "::HandleDiscoveryCompleted";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  
            }
        /// <summary>Handle a DiscoveryProgressChanged event.
        /// </summary> 
        protected virtual void HandleDiscoveryProgressChanged()
            {
            string thisMethod = "::HandleDiscoveryProgressChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  
            }
        /// <summary>Handle DeviceManager change by updating the device list</summary> 
        protected virtual void HandleDeviceManagerChanged()
            {
            string thisMethod = "::HandleDeviceManagerChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // A new manager, or none, is treated as a full device-list change.
            HandleDeviceListChanged();
            }
        /// <summary>Handle a DeviceManager property change. The default implementation
        /// calls HandleDeviceManagerPropertyChanged(sender, propertyName).
        /// </summary> 
        protected virtual void HandleDeviceManagerPropertyChanged(string propertyName)
            {
            string thisMethod = "::HandleDeviceManagerPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // Forwards with a null sender, so overrides of the two-argument form must not rely on
            // sender.
            HandleDeviceManagerPropertyChanged(null, propertyName);
            }
        /// <summary>Handle a DeviceManager property change. The default implementation
        /// filters according to the propertyName and calls the appropriate
        /// virtual handler function.
        /// </summary> 
        protected virtual void HandleDeviceManagerPropertyChanged(
            object sender, string propertyName)
            {
            string thisMethod = "::HandleDeviceManagerPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // Exact, case-sensitive match on the property name. Any other name, including an empty
            // one, is ignored.
            if (propertyName == "DeviceList")
                HandleDeviceListChanged();
            else if (propertyName == "SelectedDevice")
                HandleSelectedDeviceChanged();
            else if (propertyName == "State")
                HandleStateChanged();
            }
        /// <summary>Handle a device list change</summary> 
        protected virtual void HandleDeviceListChanged()
            {
            string thisMethod = "::HandleDeviceListChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // Layout is suspended on both the panel and the control while devices are added one at
            // a time, so each addition does not trigger its own layout pass. Every exit from this
            // method resumes both.
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();

            // Runs before the null check, so a null manager still leaves the GUI empty.
            ClearControls();

            if (DeviceManager == null)
                {
                // When this branch is reached through the setter, UnsubscribeDeviceManagerEvents
                // has already detached the old devices.
                deviceList = null;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.NULLPOINTER, className + thisMethod + ":DeviceManager == null");
                this.PanelMain.ResumeLayout();
                this.ResumeLayout();
                return;
                }

            // The old devices are detached before the new snapshot is taken. A device in both
            // lists therefore ends up with one handler, not two.
            if (deviceList != null)
                {
                for (int i = deviceList.Count - 1; i >= 0; i--)
                    UnsubscribeDeviceEvents(deviceList[i]);
                }

            // Keeps the manager's collection reference. Later index lookups in
            // device_DevicePropertyChanged use this snapshot.
            deviceList = DeviceManager.DeviceList;

            foreach (CommonLibrary.Devices.ICommunicationsDevice device in deviceList)
                {
                AddDeviceToControl(device);
                SubscribeDeviceEvents(device);
                }

            // The selection is refreshed only after every device control exists, so an override
            // can find the control for the selected index.
            HandleSelectedDeviceChanged();

            this.PanelMain.ResumeLayout();
            this.ResumeLayout();
            }
        /// <summary>Handle a new device selection</summary> 
        protected virtual void HandleSelectedDeviceChanged()
            {
            string thisMethod = "::HandleSelectedDeviceChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  
            }
        /// <summary>Handle DeviceManager state event</summary> 
        protected virtual void HandleStateChanged()
            {
            string thisMethod = "::HandleStateChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // A queued State event may run after the manager was set to null; it is then ignored.
            if (DeviceManager == null)
                return;

            // Searching and Discovering both show the wait cursor, and any other state restores
            // the default. The inequality checks skip assignments that would not change the
            // cursor.
            switch ((DeviceManagerStateType) DeviceManager.State) 
                {
                case DeviceManagerStateType.Searching:
                     if (Cursor != Cursors.WaitCursor)
                         Cursor = Cursors.WaitCursor;
                     break;
                case DeviceManagerStateType.Discovering:
                     if (Cursor != Cursors.WaitCursor)
                         Cursor = Cursors.WaitCursor;
                     break;
                default:
                     if (Cursor != Cursors.Default)
                         Cursor = Cursors.Default;
                     break;
                }
            }
        /// <summary>Clear GUI control.</summary> 
        protected virtual void ClearControls()
            {
            string thisMethod = "::ClearControls";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  
            }
        /// <summary>Subscribe to IDeviceManager events.</summary> 
        protected virtual void SubscribeDeviceManagerEvents(IDeviceManager value)
            {
            string thisMethod = "::SubscribeDeviceManagerEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // A null manager subscribes nothing, so detaching a control by assigning null needs no
            // special case.
            if (value != null)
                {
                value.ProgressCompleted += eventHandlerDiscoveryCompleted;
                value.ProgressChanged += eventHandlerDiscoveryProgressChanged;
                value.PropertyChanged += EventHandlerPropertyChanged;
                }
            }
        /// <summary>Unsubscribe from IDeviceManager events. Be sure to call
        /// the base class.</summary> 
        protected virtual void UnsubscribeDeviceManagerEvents(IDeviceManager value)
            {
            string thisMethod = "::UnsubscribeDeviceManagerEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // Device handlers are removed first and deviceList is set to null. The
            // HandleDeviceListChanged call that follows in setDeviceManager then finds no old
            // devices to detach again.
            if (deviceList != null) 
                {
                for(int i = deviceList.Count - 1; i >= 0; i--)
                    UnsubscribeDeviceEvents(deviceList[i]);
                
                deviceList = null;
                }
            if (value != null)
                {
                value.ProgressCompleted -= eventHandlerDiscoveryCompleted;
                value.ProgressChanged -= eventHandlerDiscoveryProgressChanged;
                value.PropertyChanged -= EventHandlerPropertyChanged;
                }
            }
        /// <summary>Subscribe to device events. </summary> 
        protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
            {
            string thisMethod = "::SubscribeDeviceEvents";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            if (value != null)
                {
                value.PropertyChanged += eventHandlerDevicePropertyChanged;
                }
            }
        /// <summary>Unsubscribe from device events. </summary> 
        protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
            {
            string thisMethod = "::UnsubscribeDeviceEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            if (value != null)
                {
                value.PropertyChanged -= eventHandlerDevicePropertyChanged;
                }
            }
        #endregion

        #region Private Methods
        private void initializeProperties()
            {
            string thisMethod = "::initializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // Starts as an empty collection rather than null, so code that iterates deviceList
            // before any manager is set sees zero devices.
            deviceList = new ReadOnlyCollection<ICommunicationsDevice>(
                new System.Collections.Generic.List<ICommunicationsDevice>());
            // Each delegate wraps a private handler below. These exact instances are what the
            // subscribe, unsubscribe and BeginInvoke calls use.
            eventHandlerDiscoveryCompleted = new RunWorkerCompletedEventHandler(
                deviceManager_DiscoveryCompleted);
            eventHandlerDiscoveryProgressChanged = new ProgressChangedEventHandler(
                deviceManager_DiscoveryProgressChanged);
            eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(
                device_DevicePropertyChanged);
            EventHandlerPropertyChanged = new PropertyChangedEventHandler(
                deviceManager_PropertyChanged);
            }
        /// <summary>
        /// Detaches from the current manager so that its events no longer hold delegates into this
        /// control or call into it after disposal.
        /// </summary>
        private void dispose()       
            {
            string thisMethod = "::dispose";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            UnsubscribeDeviceManagerEvents(this.DeviceManager);
            }
        private void setDeviceManager(IDeviceManager value)
            {
            string thisMethod = "::setDeviceManager";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // The order matters: detach from the old manager while the field still holds it, store
            // the new one, attach, then rebuild the display from the new list.
            UnsubscribeDeviceManagerEvents(this.deviceManager);
            this.deviceManager = value;
            SubscribeDeviceManagerEvents(this.deviceManager);

            HandleDeviceManagerChanged();
            }
        private void device_DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
            string thisMethod = "::device_DevicePropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // When called off the UI thread, the handler queues itself through BeginInvoke with
            // the same arguments. On that second run InvokeRequired is false and it falls through.
            // If BeginInvoke throws, for example before the window handle exists, the error is
            // logged and the event is dropped.
            if (InvokeRequired)
                {
                try 
                    {
                    BeginInvoke(eventHandlerDevicePropertyChanged, new object[] {sender, e});
                    }
                catch (Exception ex)
                    {
                    string args = ": BeginInvoke Exception: " + ex.ToString() ; 
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.EXCEPTION, className + thisMethod + args);  
                    }
                return;
                }
            // The index is -1 when deviceList is null, when the sender is not in the snapshot, or
            // when it is not an ICommunicationsDevice, since "as" then yields null. For example, a
            // sender third in the snapshot gives 2.
            int deviceIndex = -1;
            if (deviceList != null)
                deviceIndex = deviceList.IndexOf(sender as CommonLibrary.Devices.ICommunicationsDevice);

            // A null EventArgs produces an empty property name instead of throwing.
            string propertyName = string.Empty;
            if (e != null)
                propertyName = e.PropertyName;

            DevicePropertyChangedEventArgs args2 = new DevicePropertyChangedEventArgs(
                deviceIndex, propertyName);

            HandleDevicePropertyChanged(args2);
            }
        private void deviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
            string thisMethod = "::deviceManager_PropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // Same marshalling pattern as device_DevicePropertyChanged: re-post to the UI thread,
            // log and drop on failure.
            if (InvokeRequired)
                {
                try 
                    {
                    BeginInvoke(EventHandlerPropertyChanged, new object[] {sender, e});
                    }
                catch (Exception ex)
                    {
                    string args = ": BeginInvoke Exception: " + ex.ToString() ; 
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.EXCEPTION, className + thisMethod + args);  
                    }
                return;
                }
            string propertyName = string.Empty;
            if (e != null)
                propertyName = e.PropertyName;
            // Passes the real sender through, unlike the single-argument overload, which passes
            // null.
            HandleDeviceManagerPropertyChanged(sender, propertyName);
            }
        private void deviceManager_DiscoveryCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
            string thisMethod = "::deviceManager_DiscoveryCompleted";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  
            
            // Same marshalling pattern: re-post to the UI thread, log and drop on failure.
            if (InvokeRequired)
                {
                try 
                    {
                    BeginInvoke(eventHandlerDiscoveryCompleted, new object[] {sender, e});
                    }
                catch (Exception ex)
                    {
                    string args = ": BeginInvoke Exception: " + ex.ToString() ; 
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.EXCEPTION, className + thisMethod + args);  
                    }
                return;
                }
            // The RunWorkerCompletedEventArgs is not forwarded, so overrides cannot see the
            // result, the error or whether the work was cancelled.
            HandleDiscoveryCompleted();
            }
        private void deviceManager_DiscoveryProgressChanged(object sender, ProgressChangedEventArgs e)
            {
            string thisMethod = "::deviceManager_DiscoveryProgressChanged";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.CONSTRUCTOR, className + thisMethod);  

            // Same marshalling pattern: re-post to the UI thread, log and drop on failure.
            if (InvokeRequired)
                {
                try 
                    {
                    BeginInvoke(eventHandlerDiscoveryProgressChanged, new object[] {sender, e});
                    }
                catch (Exception ex)
                    {
                    string args = ": BeginInvoke Exception: " + ex.ToString() ; 
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.EXCEPTION, className + thisMethod + args);  
                    }
                return;
                }
            // The ProgressChangedEventArgs is discarded, so the percentage and user state do not
            // reach HandleDiscoveryProgressChanged.
            HandleDiscoveryProgressChanged();
            }
        #endregion

        #region Designer generated code.
        /// <summary>
        /// Disposes the designer components, then the base control, and finally detaches the
        /// manager's events through the private dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            dispose();
            }
        /// <summary>
        /// Layout for the inherited PanelMain: it fills the 350 by 276 control and scrolls when the
        /// device controls overflow it. The control's Name is set from className.
        /// </summary>
        private void InitializeComponent()
            {
            this.SuspendLayout();

            this.PanelMain.AutoScroll = true;
            this.PanelMain.Dock = DockStyle.Fill;
            this.PanelMain.Size = new Size(350, 276);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = className;
            this.Size = new System.Drawing.Size(350, 276);

            this.ResumeLayout(false);
            }
        #endregion

        #region Fields
        /// <summary>
        /// Stays null here because the designer adds no components; Dispose checks for null before
        /// disposing it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion      
        }
    }
