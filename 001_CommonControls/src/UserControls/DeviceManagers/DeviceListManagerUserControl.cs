/*
 * Edits the device list held by a DeviceManager: one side lists network discovery responses, the
 * other lists the configured devices, each with a read-only properties panel beside it. Button
 * clicks, double clicks and drag-and-drop call methods on DeviceManager, and the Handle* overrides
 * rebuild the list boxes and panels from the manager's state. Every path ends in setButtonState,
 * which enables or disables the controls. The two list boxes are filled in the same order as
 * DeviceList and DiscoveryResponseList, so a list box index is used directly as an index into the
 * manager's lists. LoadDeviceList takes a snapshot of the devices, and DeviceListModified and
 * disposal compare against that snapshot.
 */
namespace CommonControls.UserControls.DeviceManagers
{
    /// <summary>
    /// Default device manager user control.
    /// </summary>
    public partial class DeviceListManagerUserControl : DeviceManagerUserControl
    {
        /// <summary>
        /// Prefix for every trace message here; the designer also uses it as the control's Name.
        /// </summary>
        private const string className = "DeviceListManagerUserControl";
        
        #region Member Variables
        /// <summary>
        /// Contains a copy of the initial device list for comparison when ok button is pressed
        /// </summary>
        protected System.Collections.Generic.List<CommonLibrary.Devices.ICommunicationsDevice> InitialDeviceList;
        /// <summary>
        /// Drag arm flag: MouseDown sets it only when the selection is valid; MouseUp, the first
        /// MouseMove and DragDrop each clear it. A drag therefore starts at most once per press.
        /// </summary>
        bool doDragDrop;
        #endregion

        #region Events
        /// <summary>
        /// One delegate instance, created in initializeProperties. SubscribeDeviceManagerEvents
        /// attaches it and UnsubscribeDeviceManagerEvents detaches it. The handler also passes it
        /// to BeginInvoke to run itself again on the UI thread.
        /// </summary>
        private System.EventHandler eventHandlerDeviceManagerDiscoveryPortAccessError;
        #endregion

        #region Properties
        /// <summary>
        /// Gets whether the device list has been modified (not the names).
        /// </summary>
        public bool DeviceListModified
        {
            // Computed fresh on each read by comparing the manager's current list with the
            // snapshot. It only makes sense after LoadDeviceList; before that the snapshot is
            // empty, so any non-empty device list reports true.
            get { return this.checkForDeviceListModified(); }
        }
        #endregion

        #region Construction and Destruction
        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceListManagerUserControl()
        {
            string message = "::DeviceListManagerUserControl";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Must come before initializeProperties, because setButtonState there reads the
            // buttons and property panels that InitializeComponent creates. PanelMain exists
            // already because the base constructor runs first.
            this.InitializeComponent();

            this.initializeProperties();
        }
        #endregion

        #region Public Methods
        /// <summary>
        ///  Start discovery.
        /// </summary>
        public virtual void StartDiscovery()
        {
            string message = "::StartDiscovery";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // The list box and panel are cleared only after StartDiscovery is called, so any
            // earlier results stay visible until then.
            this.DeviceManager.StartDiscovery();
            this.networkDevicePropertiesDiscoveryResponse.Clear();
            this.listBoxDiscoveryResponses.Items.Clear();
            // Checks the state after the call: if discovery is starting or running, the search
            // button becomes a Cancel button. In any other state the button text is left
            // unchanged.
            if ((this.DeviceManager.State == CommonLibrary.Devices.DeviceManagerStateType.StartingDiscovery) ||
                (this.DeviceManager.State == CommonLibrary.Devices.DeviceManagerStateType.Discovering))
            {
                this.SetControlText(this.buttonSearchForDevices, CommonControls.StringResourceManager.Instance.Cancel);
                return;
            }
        }

        /// <summary>
        /// End discovery.
        /// </summary>
        public virtual void CancelDiscovery()
        {
            string message = "::CancelDiscovery";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // The mirror of StartDiscovery: the button reads Search again only if the manager has
            // left both discovery states once the call returns.
            this.DeviceManager.CancelDiscovery();
            if ((this.DeviceManager.State != CommonLibrary.Devices.DeviceManagerStateType.StartingDiscovery) &&
                (this.DeviceManager.State != CommonLibrary.Devices.DeviceManagerStateType.Discovering))
            {
                this.SetControlText(this.buttonSearchForDevices, CommonControls.StringResourceManager.Instance.Search);
                return;
            }
        }

        /// <summary>
        /// Load the list of network devices from the device manager.
        /// </summary>
        public void LoadDeviceList()
        {
            string message = "::LoadDeviceList";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // Device and option settings are loaded into the manager first, so the snapshot below
            // sees the freshly loaded list.
            this.DeviceManager.LoadDeviceList();
            this.DeviceManager.LoadOptionSettings();

            // Snapshot: an array sized to DeviceCount receives the current devices, and it
            // replaces the previous contents of InitialDeviceList. For example, loading 3 devices
            // and then removing one gives DeviceCount 2 against a snapshot of 3, so
            // DeviceListModified returns true.
            CommonLibrary.Devices.ICommunicationsDevice[] temp = new CommonLibrary.Devices.ICommunicationsDevice[this.DeviceManager.DeviceCount];
            this.DeviceManager.DeviceList.CopyTo(temp, 0);
            this.InitialDeviceList.Clear();
            this.InitialDeviceList.AddRange(temp);
        }

        /// <summary>
        /// Save the list of network devices to the device manager.
        /// </summary>
        public virtual void SaveDeviceList()
        {
            string message = "::SaveDeviceList";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // Only the manager persists the list; the snapshot is not refreshed here, so
            // DeviceListModified still compares against the state from the last load.
            this.DeviceManager.SaveDeviceList();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Handles the DeviceManagerChanged event.
        /// </summary>
        protected override void HandleDeviceManagerChanged()
        {
            string message = "::HandleDeviceManagerChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Without a manager, every list, panel and the snapshot is emptied and the whole panel
            // is disabled. Clearing the snapshot drops its references without disposing the
            // devices.
            if (this.DeviceManager == null)
            {
                this.InitialDeviceList.Clear();
                this.listBoxDiscoveryResponses.Items.Clear();
                this.listBoxDeviceList.Items.Clear();
                this.networkDevicePropertiesDeviceList.Clear();
                this.networkDevicePropertiesDiscoveryResponse.Clear();
                this.SetControlEnableState(this.PanelMain, false);
            }
            else
            {
                // The panel is enabled before the base handler runs, so any refresh it triggers
                // acts on enabled controls.
                this.SetControlEnableState(this.PanelMain, true);
                base.HandleDeviceManagerChanged();
            }
        }

        /// <summary>
        /// Handles the DeviceListChanged event.
        /// </summary>
        protected override void HandleDeviceListChanged()
        {
            string message = "::HandleDeviceListChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // The selection position is saved before Items.Clear resets it; it is compared below
            // to decide whether the properties panel must be refilled by hand.
            int index = this.listBoxDeviceList.SelectedIndex;
            this.listBoxDeviceList.Items.Clear();
            this.networkDevicePropertiesDeviceList.Clear();

            if (this.DeviceManager == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_WARNING, className + message + ": DeviceManager == null");
                this.setButtonState();
                return;
            }

            if (this.DeviceManager.DeviceList == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_WARNING, className + message + ": DeviceManager.DeviceList == null");
                this.setButtonState();
                return;
            }

            // foreach casts each entry to INetworkDevice, so every device in DeviceList must
            // implement it or the loop throws InvalidCastException. Entries are added in
            // DeviceList order, keeping list box indexes equal to device indexes.
            foreach (CommonLibrary.Devices.INetworkDevice networkDevice in this.DeviceManager.DeviceList)
            {
                string name = networkDevice.DeviceName;
                if (string.IsNullOrEmpty(name))
                {
                    name = networkDevice.RemoteIpAddress;
                }

                this.listBoxDeviceList.Items.Add(name);
            }

            // The manager's selected index is clamped to the last row. For example, index 4 with 3
            // rows becomes 2. A negative index, or an empty list, leaves nothing selected.
            int selectedIndex = this.DeviceManager.SelectedDeviceIndex;
            if (selectedIndex >= this.listBoxDeviceList.Items.Count)
            {
                selectedIndex = this.listBoxDeviceList.Items.Count - 1;
            }

            if ((this.listBoxDeviceList.Items.Count > 0) &&
                (selectedIndex >= 0))
            {
                this.listBoxDeviceList.SelectedIndex = selectedIndex;
            }

            // If the selection ends up at the same position as before, the properties panel
            // cleared above is refilled by calling HandleSelectedDeviceChanged directly. A
            // different position goes through the list box's SelectedIndexChanged handler instead.
            if (index == this.listBoxDeviceList.SelectedIndex)
            {
                this.HandleSelectedDeviceChanged();
            }

            this.setButtonState();
        }

        /// <summary>
        /// Handles the SelectedDeviceChanged event.
        /// </summary>
        protected override void HandleSelectedDeviceChanged()
        {
            string message = "::HandleSelectedDeviceChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Base handling and button states are updated first, even when there is no device to
            // show.
            base.HandleSelectedDeviceChanged();
            this.setButtonState();

            if ((this.DeviceManager == null) ||
                (this.DeviceManager.DeviceCount <= 0))
            {
                return;
            }

            // A selected device that does not implement INetworkDevice is only traced, and the
            // panel keeps whatever it last showed.
            CommonLibrary.Devices.INetworkDevice networkDevice = this.DeviceManager.SelectedDevice as CommonLibrary.Devices.INetworkDevice;
            if (networkDevice == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_WARNING, className + message + ": networkDevice == null");
                return;
            }

            // Keeps the list box row in step with the manager's selection before the panel is
            // filled with that device's name, MAC, IP address and port.
            this.listBoxDeviceList.SelectedIndex = this.DeviceManager.SelectedDeviceIndex;
            this.networkDevicePropertiesDeviceList.DeviceName = networkDevice.DeviceName;
            this.networkDevicePropertiesDeviceList.MacAddress = networkDevice.MacAddress;
            this.networkDevicePropertiesDeviceList.IpAddress = networkDevice.RemoteIpAddress;
            this.networkDevicePropertiesDeviceList.ControlPort = networkDevice.RemotePort;
        }

        /// <summary>
        /// Handles the DiscoveryCompleted event.
        /// </summary>
        protected override void HandleDiscoveryCompleted()
        {
            string message = "::HandleDiscoveryCompleted";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Completion always resets the button to Search, because discovery is no longer
            // running at this point.
            this.buttonSearchForDevices.Text = CommonControls.StringResourceManager.Instance.Search;
            // The selection is saved before the list is cleared so it can be restored after the
            // rebuild.
            int index = this.listBoxDiscoveryResponses.SelectedIndex;
            this.listBoxDiscoveryResponses.Items.Clear();

            if (this.DeviceManager == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_WARNING, className + message + ": DeviceManager == null");
                this.setButtonState();
                return;
            }

            // With no responses the list stays empty and setButtonState disables Add.
            if (this.DeviceManager.DiscoveryResponseCount <= 0)
            {
                this.setButtonState();
                return;
            }

            // Rows are added in DiscoveryResponseList order, so a row index is also a response
            // index for AddDiscoveredDevice and the selection handler.
            foreach (CommonLibrary.Protocol.IDiscoveryResponse discoveryResponse in this.DeviceManager.DiscoveryResponseList)
            {
                // A null or empty name falls back to the IP address here.
                string name = discoveryResponse.DeviceName;
                if (string.IsNullOrEmpty(name))
                {
                    name = discoveryResponse.IpAddress;
                }

                this.listBoxDiscoveryResponses.Items.Add(name);
            }

            // A saved selection above 0 is restored. A saved selection of 0, or none (-1), selects
            // the first row. For example, with 5 responses and row 3 selected before, row 3 is
            // selected again.
            if (index > 0)
            {
                this.listBoxDiscoveryResponses.SelectedIndex = index;
            }
            else
            {
                this.listBoxDiscoveryResponses.SelectedIndex = 0;
            }
            
            this.setButtonState();
        }

        /// <summary>
        /// Handles the StateChanged event.
        /// </summary>
        protected override void HandleStateChanged()
        {
            string message = "::HandleStateChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            base.HandleStateChanged();

            if (this.DeviceManager == null)
            {
                return;
            }

            // Maps the manager state to the shared search button: Cancel while discovery is
            // starting or running, Search in every other state.
            switch (this.DeviceManager.State)
            {
                case CommonLibrary.Devices.DeviceManagerStateType.StartingDiscovery:
                    this.SetControlText(this.buttonSearchForDevices, CommonControls.StringResourceManager.Instance.Cancel);
                    break;
                case CommonLibrary.Devices.DeviceManagerStateType.Discovering:
                    this.SetControlText(this.buttonSearchForDevices, CommonControls.StringResourceManager.Instance.Cancel);
                    break;
                default:
                    this.SetControlText(this.buttonSearchForDevices, CommonControls.StringResourceManager.Instance.Search);
                    break;
            }
        }

        /// <summary>
        /// Add new device.
        /// </summary>
        protected virtual void AddNewDevice()
        {
            string message = "::AddNewDevice";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // The dialog is modal. Only an OK result adds the dialog's device to the manager; any
            // other result leaves the list untouched.
            CommonControls.Forms.DialogAddNewNetworkDevice dialog = new CommonControls.Forms.DialogAddNewNetworkDevice();
            System.Windows.Forms.DialogResult dr = dialog.ShowDialog();
            if (dr != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            this.DeviceManager.AddDevice(dialog.NetworkDevice);
        }

        /// <summary>
        /// Add a discovered device to the device list.
        /// </summary>
        protected virtual void AddDiscoveredDevice()
        {
            string message = "::AddDiscoveredDevice";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Uses the discovery list box row as an index into DiscoveryResponseList, so a
            // discovery row must be selected; setButtonState enables Add only when one is.
            this.DeviceManager.AddDevice(this.DeviceManager.DiscoveryResponseList[this.listBoxDiscoveryResponses.SelectedIndex]);
            // The device just added is appended, so the last index selects it.
            this.DeviceManager.SelectedDeviceIndex = this.DeviceManager.DeviceCount - 1;

            // Moves the discovery selection to the next row and wraps to the first. For example,
            // with 3 responses and row 2 selected, 3 is not below 3, so row 0 is selected. This
            // lets repeated Add clicks walk through the responses.
            int index = this.listBoxDiscoveryResponses.SelectedIndex + 1;
            if (index >= this.listBoxDiscoveryResponses.Items.Count)
            {
                index = 0;
            }

            this.listBoxDiscoveryResponses.SelectedIndex = index;
        }

        /// <summary>
        /// Subscribe to the DeviceManager's events.
        /// </summary>
        protected override void SubscribeDeviceManagerEvents(CommonLibrary.Devices.IDeviceManager value)
        {
            string message = "::SubscribeDeviceManagerEvents";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // The base class subscribes its own events first; this class adds only the discovery
            // port error event. A null manager is skipped.
            base.SubscribeDeviceManagerEvents(value);

            if (value != null)
            {
                value.DiscoveryPortAccessError += this.eventHandlerDeviceManagerDiscoveryPortAccessError;
            }
        }

        /// <summary>
        /// Unsubscribe from the DeviceManager's events.
        /// </summary>
        protected override void UnsubscribeDeviceManagerEvents(CommonLibrary.Devices.IDeviceManager value)
        {
            string message = "::UnsubscribeDeviceManagerEvents";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Detaches the same delegate instance that SubscribeDeviceManagerEvents attached,
            // after the base class detaches its own events.
            base.UnsubscribeDeviceManagerEvents(value);

            if (value != null)
            {
                value.DiscoveryPortAccessError -= this.eventHandlerDeviceManagerDiscoveryPortAccessError;
            }
        }
        #endregion

        #region Private Methods
        private void initializeProperties()
        {
            string message = "::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);
            
            // Runs before the snapshot list and delegate exist; setButtonState does not touch
            // either of them.
            this.setButtonState();
            this.InitialDeviceList = new System.Collections.Generic.List<CommonLibrary.Devices.ICommunicationsDevice>();
            this.doDragDrop = false;
            // The delegate must exist before SubscribeDeviceManagerEvents runs, or the error event
            // would be given a null handler.
            this.eventHandlerDeviceManagerDiscoveryPortAccessError = new System.EventHandler(deviceManager_DiscoveryPortAccessError);
        }

        /// <summary>
        /// Ownership rule: snapshot devices that the manager still holds belong to the manager.
        /// Devices that are only in the snapshot, for example ones removed while editing, are
        /// disposed here. With no manager, every snapshot device is disposed.
        /// </summary>
        private void dispose()
        {
            string message = "::dispose";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.InitialDeviceList != null)
            {
                foreach (CommonLibrary.Devices.ICommunicationsDevice d in this.InitialDeviceList)
                {
                    if (!this.isHeldByDeviceManager(d))
                    {
                        d.Dispose();
                    }
                }
                this.InitialDeviceList.Clear();
            }
        }

        /// <summary>
        /// Compares by reference rather than Equals, because ownership depends on the exact object.
        /// An equal but separate device object in the manager must not keep this one from being
        /// disposed.
        /// </summary>
        private bool isHeldByDeviceManager(CommonLibrary.Devices.ICommunicationsDevice device)
        {
            if ((this.DeviceManager == null) || (this.DeviceManager.DeviceList == null))
            {
                return false;
            }

            foreach (CommonLibrary.Devices.ICommunicationsDevice d in this.DeviceManager.DeviceList)
            {
                if (object.ReferenceEquals(d, device))
                {
                    return true;
                }
            }

            return false;
        }

        private void setButtonState()
        {
            string message = "::setButtonState";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // With no manager, everything is disabled and the method returns early, before the Add
            // button and discovery checks below.
            if (this.DeviceManager == null)
            {
                this.SetControlEnableState(this.buttonRemove, false);
                this.SetControlEnableState(this.buttonDown, false);
                this.SetControlEnableState(this.buttonUp, false);
                if (this.networkDevicePropertiesDeviceList != null)
                {
                    this.networkDevicePropertiesDeviceList.DisableStreamPort();
                    this.networkDevicePropertiesDeviceList.Disable();
                }
                if (this.networkDevicePropertiesDiscoveryResponse != null)
                {
                    this.networkDevicePropertiesDiscoveryResponse.DisableStreamPort();
                    this.networkDevicePropertiesDiscoveryResponse.Disable();
                }
                return;
            }

            if (this.DeviceManager.DeviceCount <= 0)
            {
                this.SetControlEnableState(this.buttonRemove, false);
                this.SetControlEnableState(this.buttonDown, false);
                this.SetControlEnableState(this.buttonUp, false);
                if (this.networkDevicePropertiesDeviceList != null)
                {
                    this.networkDevicePropertiesDeviceList.DisableStreamPort();
                    this.networkDevicePropertiesDeviceList.Disable();
                }
            }
            else
            {
                this.networkDevicePropertiesDeviceList.Enable();
                this.SetControlEnableState(this.buttonRemove, true);
                if (this.listBoxDeviceList.Items.Count == 1)
                {
                    this.SetControlEnableState(this.buttonUp, false);
                    this.SetControlEnableState(this.buttonDown, false);
                }

                // Up is disabled on the first row and Down on the last. For example, with 3 rows:
                // row 0 enables only Down, row 1 enables both, row 2 enables only Up.
                if (this.listBoxDeviceList.SelectedIndex == 0)
                {
                    this.SetControlEnableState(this.buttonUp, false);
                }
                else
                {
                    this.SetControlEnableState(this.buttonUp, true);
                }

                if (this.listBoxDeviceList.SelectedIndex == (this.listBoxDeviceList.Items.Count - 1))
                {
                    this.SetControlEnableState(this.buttonDown, false);
                }
                else
                {
                    this.SetControlEnableState(this.buttonDown, true);
                }
            }

            // Add needs at least one response and a selected discovery row; otherwise both Add and
            // the discovery properties panel are disabled.
            if ((this.DeviceManager.DiscoveryResponseCount <= 0) ||
                (this.listBoxDiscoveryResponses.SelectedIndex < 0))
            {
                this.SetControlEnableState(this.buttonAdd, false);
                if (this.networkDevicePropertiesDiscoveryResponse != null)
                {
                    this.networkDevicePropertiesDiscoveryResponse.DisableStreamPort();
                    this.networkDevicePropertiesDiscoveryResponse.Disable();
                }
            }
            else
            {
                this.networkDevicePropertiesDiscoveryResponse.Enable();
                bool allowAdd = true;

                //this can happen if the same IP is used for multiple devices (physical/virt leftover/restored.. ) at same time
                if (listBoxDiscoveryResponses.Items.Count != DeviceManager.DiscoveryResponseCount)
                {
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);
                }

                // Add is disabled when the selected response Equals any configured device, so the
                // same device is not added twice. This relies on the device's Equals recognizing a
                // discovery response.
                CommonLibrary.Protocol.IDiscoveryResponse d = this.DeviceManager.DiscoveryResponseList[this.listBoxDiscoveryResponses.SelectedIndex];
                foreach (CommonLibrary.Devices.INetworkDevice nd in this.DeviceManager.DeviceList)
                {
                    if(nd.Equals(d))
                    {
                        allowAdd = false;
                        break;
                    }
                }

                this.SetControlEnableState(this.buttonAdd, allowAdd);
            }
        }

        private bool checkForDeviceListModified()
        {
            string message = "::checkForDeviceListModified";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if ((this.InitialDeviceList == null) ||
                (this.DeviceManager == null))
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_ERROR, className + message + ": InitialDeviceList == null || this.DeviceManager == null");
                return false;
            }

            // A different count means modified, without comparing items.
            if (this.DeviceManager.DeviceCount != this.InitialDeviceList.Count)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_INFORMATION, className + message + ": DeviceList changed.");
                return true;
            }

            // Compares position by position with Equals, so reordering counts as a change. For
            // example, a snapshot [A, B] against a current [B, A] fails at index 0 and returns
            // true.
            for (int i = 0; i < this.DeviceManager.DeviceCount; i++)
            {
                if (!this.DeviceManager.DeviceList[i].Equals(this.InitialDeviceList[i]))
                {
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_INFORMATION, className + message + ": DeviceList changed.");
                    return true;
                }
            }

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_INFORMATION, className + message + ": DeviceList unchanged.");
            return false;
        }
        #endregion

        #region Event Methods
        private void listBoxDiscoveryResponses_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string message = "::listBoxDiscoveryResponses_SelectedIndexChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Clearing the list also raises this event with no selected item; the guard turns that
            // into a traced no-op.
            if ((this.listBoxDiscoveryResponses.SelectedItem == null) ||
                (this.DeviceManager == null) ||
                (this.DeviceManager.DiscoveryResponseList == null))
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_WARNING, className + message + ": listBoxDiscoveryResponses.SelectedItem == null || this.DeviceManager == null || this.DeviceManager.DiscoveryResponseList == null");
                return;
            }

            // Button states are recomputed first because Add depends on which response is
            // selected.
            this.setButtonState();

            // Fills the panel from the response at the same index as the selected row, which
            // matches the order used when the list was built.
            this.networkDevicePropertiesDiscoveryResponse.DeviceName = this.DeviceManager.DiscoveryResponseList[this.listBoxDiscoveryResponses.SelectedIndex].DeviceName;
            this.networkDevicePropertiesDiscoveryResponse.MacAddress = this.DeviceManager.DiscoveryResponseList[this.listBoxDiscoveryResponses.SelectedIndex].MacAddress;
            this.networkDevicePropertiesDiscoveryResponse.IpAddress = this.DeviceManager.DiscoveryResponseList[this.listBoxDiscoveryResponses.SelectedIndex].IpAddress;
            this.networkDevicePropertiesDiscoveryResponse.ControlPort = this.DeviceManager.DiscoveryResponseList[this.listBoxDiscoveryResponses.SelectedIndex].ControlPort;
        }

        /// <summary>
        /// The designer wires this to both Click and SelectedIndexChanged, so clicking an already
        /// selected row also pushes the index to the manager.
        /// </summary>
        private void listBoxDeviceList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string message = "::listBoxDeviceList_SelectedIndexChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if ((this.listBoxDeviceList.SelectedItem == null) ||
                (this.DeviceManager == null))
            {
                return;
            }
            // The manager's SelectedDeviceIndex is what Remove and drag-and-drop act on, so it
            // must follow the list box.
            this.DeviceManager.SelectedDeviceIndex = this.listBoxDeviceList.SelectedIndex;
        }

        private void buttonAdd_Click(object sender, System.EventArgs e)
        {
            string message = "::buttonAdd_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            this.AddDiscoveredDevice();
        }

        private void buttonUp_Click(object sender, System.EventArgs e)
        {
            string message = "::buttonUp_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // After the manager moves the device, the row above is selected, and the rebuild below
            // redraws the names in the new order with that selection.
            this.DeviceManager.MoveDeviceDown(this.listBoxDeviceList.SelectedIndex);
            this.listBoxDeviceList.SelectedIndex = this.listBoxDeviceList.SelectedIndex - 1;
            this.HandleDeviceListChanged();
        }

        private void buttonDown_Click(object sender, System.EventArgs e)
        {
            string message = "::buttonDown_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // After the move, the row below is selected, and the list is rebuilt so the names and
            // selection match the manager's new order.
            this.DeviceManager.MoveDeviceUp(this.listBoxDeviceList.SelectedIndex);
            this.listBoxDeviceList.SelectedIndex = this.listBoxDeviceList.SelectedIndex + 1;
            this.HandleDeviceListChanged();
        }

        private void buttonSearchForDevices_Click(object sender, System.EventArgs e)
        {
            string message = "::buttonSearchForDevices_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // One button serves two uses: while discovery is starting or running a click cancels
            // it, in any other state a click starts it.
            if ((this.DeviceManager.State == CommonLibrary.Devices.DeviceManagerStateType.StartingDiscovery) ||
                (this.DeviceManager.State == CommonLibrary.Devices.DeviceManagerStateType.Discovering))
            {
                this.CancelDiscovery();
            }
            else
            {
                this.StartDiscovery();
            }
        }

        private void buttonAddNewDevice_Click(object sender, System.EventArgs e)
        {
            string message = "::buttonAddNewDevice_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            this.AddNewDevice();
        }

        private void buttonRemove_Click(object sender, System.EventArgs e)
        {
            string message = "::buttonRemove_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceManager == null)
            {
                return;
            }

            // Removes the manager's selected device, not the list box row; the
            // SelectedIndexChanged handler keeps the two equal.
            this.DeviceManager.RemoveDevice(this.DeviceManager.SelectedDeviceIndex);
        }

        private void buttonOk_Click(object sender, System.EventArgs e)
        {
            string message = "::buttonOk_Click";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            if (this.DeviceListModified)
            {
                return;
            }
        }

        private void listBoxDiscoveryResponses_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            string message = "::listBoxDiscoveryResponses_MouseDoubleClick";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Double-clicking a discovered device adds it only when Add is enabled, so a duplicate
            // or missing selection is refused here as well.
            if (!this.buttonAdd.Enabled)
            {
                return;
            }

            // A double click on empty space below the last row returns NoMatches and does nothing.
            int index = this.listBoxDiscoveryResponses.IndexFromPoint(e.Location);
            if (index == System.Windows.Forms.ListBox.NoMatches)
            {
                return;
            }

            // do not require the index to match the selected index

            this.buttonAdd_Click(sender, e);
        }

        private void listBoxDeviceList_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            string message = "::listBoxDeviceList_MouseDoubleClick";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Double clicks outside any row are ignored.
            int index = this.listBoxDeviceList.IndexFromPoint(e.Location);
            if (index == System.Windows.Forms.ListBox.NoMatches)
            {
                return;
            }
        }

        private void listBoxDeviceList_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            string message = "::listBoxDeviceList_MouseDoubleClick";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // The drag is armed only for a selected row that is inside the manager's device range.
            // The row is recorded as the manager's selection, and DragDrop uses it as the source
            // index.
            if ((this.listBoxDeviceList.SelectedItem == null) ||
                (this.listBoxDeviceList.SelectedIndex < 0) ||
                (this.listBoxDeviceList.SelectedIndex >= this.DeviceManager.DeviceCount))
            {
                return;
            }

            this.doDragDrop = true;
            this.DeviceManager.SelectedDeviceIndex = this.listBoxDeviceList.SelectedIndex;
        }

        private void listBoxDeviceList_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            string message = "::listBoxDeviceList_MouseUp";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Releasing the button without moving cancels the armed drag.
            this.doDragDrop = false;
        }

        private void listBoxDeviceList_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            string message = "::listBoxDeviceList_MouseMove";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // The flag is cleared before DoDragDrop, which runs until the drop ends, so no further
            // MouseMove can start a second drag. The row's name string is the drag data.
            if (this.doDragDrop)
            {
                this.doDragDrop = false;
                this.listBoxDeviceList.DoDragDrop(this.listBoxDeviceList.SelectedItem, System.Windows.Forms.DragDropEffects.Move);
            }
        }

        private void listBoxDeviceList_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            string message = "::listBoxDeviceList_DragOver";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // Only text data is accepted. Rows are name strings, so a drag from this list
            // qualifies; anything else shows the no-drop cursor.
            if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.Text) == false)
            {
                e.Effect = System.Windows.Forms.DragDropEffects.None;
                return;
            }

            e.Effect = System.Windows.Forms.DragDropEffects.Move;
        }

        private void listBoxDeviceList_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            string message = "::listBoxDeviceList_DragDrop";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            this.doDragDrop = false;
            // Drop coordinates arrive in screen space and are converted to list box coordinates
            // before the row lookup.
            System.Drawing.Point p = this.listBoxDeviceList.PointToClient(new System.Drawing.Point(e.X, e.Y));
            int index = this.listBoxDeviceList.IndexFromPoint(p);
            // Dropping a row on itself changes nothing.
            if (index == this.DeviceManager.SelectedDeviceIndex)
            {
                return;
            }

            // A drop below the last row, where IndexFromPoint gives NoMatches (-1), moves the
            // device to the end. For example, with 4 devices, dragging row 1 onto empty space
            // becomes MoveDevice(1, 3).
            if ((index < 0) ||
                (index >= this.DeviceManager.DeviceCount))
            {
                index = this.listBoxDeviceList.Items.Count - 1;
            }

            this.DeviceManager.MoveDevice(this.DeviceManager.SelectedDeviceIndex, index);

            // The target row is selected and the list rebuilt so the names show the manager's new
            // order.
            this.listBoxDeviceList.SelectedIndex = index;
            this.HandleDeviceListChanged();
        }

        /// <summary>
        /// Handle the event when the device manager encounters a socket exception for the discovery port.
        /// </summary>
        private void deviceManager_DiscoveryPortAccessError(object sender, System.EventArgs e)
        {
            string message = "::deviceManager_DiscoveryPortAccessError";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_METHODS_START_STOP, className + message);

            // The event may arrive on a thread other than the UI thread. In that case the handler
            // posts itself to the UI thread with the same arguments and returns without waiting; a
            // failure to post is only traced.
            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(this.eventHandlerDeviceManagerDiscoveryPortAccessError, new object[] { sender, e });
                }
                catch (System.Exception ex)
                {
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)CommonLibrary.Debugging.peTRACE_MESSAGE_TYPES.MSG_ERROR, className + message + ": BeginInvoke Exception: " + ex.ToString());
                }
            }
            else
            {
                // The port number comes from the event args when they are
                // DiscoveryPortAccessErrorEventArgs; other args show "unknown" in the message.
                CommonLibrary.Devices.DiscoveryPortAccessErrorEventArgs dpaee = e as CommonLibrary.Devices.DiscoveryPortAccessErrorEventArgs;
                string discoveryPortString = "unknown";
                if (dpaee != null)
                {
                    discoveryPortString = dpaee.LocalEndpoint.Port.ToString();
                }

                string text = "Unable to access port " + discoveryPortString + ". Please stop any applications that may be using this port or disable this port in the Discovery Options and Settings.";
                string caption = "Error";
                System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
                System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
                System.Windows.Forms.DialogResult result = this.ShowMessageDialog(text, caption, buttons, icon);
            }
        }
        #endregion

        #region Base Method Overrides
        /// <summary>
        /// Releases the resources used by the DeviceManagerUserControl.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Runs after base.Dispose. It disposes each device in InitialDeviceList that the
            // manager no longer holds and then empties the list, so nothing may use that snapshot
            // after disposal.
            this.dispose();
        }
        #endregion
    }
}
