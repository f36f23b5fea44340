using System;
using System.ComponentModel;
using System.Data;

using System.Windows.Forms;
using System.Windows.Forms.Design;


using CommonLibrary;
using CommonLibrary.Devices;

using CommonControls.UserControls;

namespace CommonControls.MenuStrips
{
    /// <summary>
    /// Class that inherits from MenuStripBase and provides auto-enabling of a menu strip based upon the device connectivity
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.MenuStrip)]
    public class DeviceMenuStrip : MenuStripBase, IDeviceUserControl
    {
        #region Constants
        private const string className = "DeviceMenuStrip";
        #endregion

        #region Privates
        private ICommunicationsDevice device;
        #endregion

        #region Fields
        /// <summary>
        /// Variable that contains the event handler for the observe device's property change
        /// </summary>
        protected PropertyChangedEventHandler EventHandlerDevicePropertyChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Gets/sets the device the form is attached to
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public ICommunicationsDevice Device
        {
            get { return this.device; }
            set
            {
                // A null value always goes through setDevice, even when the field is already null,
                // so assigning null forces a re-evaluation that leaves the strip disabled.
                if ((this.device != value) || (value == null))
                    this.setDevice(value);
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Default constructor
        /// </summary>
        public DeviceMenuStrip()
            : base()
        {
            string MethodName = "::DeviceMenuStrip";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            InitializeComponent();
            this.initializeProperties();
        }

        /// <summary>
        /// Constructor with conatiner
        /// </summary>
        /// <param name="container"></param>
        public DeviceMenuStrip(IContainer container)
            : base()
        {
            string MethodName = "::DeviceMenuStrip(IContainer)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            // Automatic code
            container.Add(this);
            // The container disposes this strip along with itself.
            InitializeComponent();
            this.initializeProperties();
        }
        #endregion

        #region Destruction
        private void dispose()
        {
            string MethodName = "::dispose";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            // The unsubscribe runs after base.Dispose, so the device stops calling into a disposed
            // control; the handler's IsDisposed check covers events already in flight.
            this.UnsubscribeDeviceEvents(Device);
        }

        /// <summary>
        /// Dispose of resources being used
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Clean up any resources being used
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
            this.dispose();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Method called when the device has changed. Once this is called, it will automatically call the device property changed with nothing passed in.
        /// </summary>
        protected virtual void HandleDeviceChanged()
        {
            string MethodName = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            // Call device updated handler
            this.HandleDevicePropertyChanged();
        }

        /// <summary>
        /// Handles a device's state change
        /// </summary>
        protected virtual void HandleDevicePropertyChanged()
        {
            string MethodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            // The strip is usable only when a device is attached and its state is exactly
            // Connected; every other state, including no device, disables it.
            if ((this.Device == null) || (this.Device.ConnectionState != ConnectionStateType.Connected))
                this.Disable();
            else
                this.Enable();
        }

        /// <summary>
        /// Virtual method called to allow subclasses to subscribe to the device's events
        /// </summary>
        protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
        {
            string MethodName = "::SubscribeDeviceEvents";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            if (value != null)
            {
                // Subclasses that override this should call the base, or the strip never hears of
                // connection changes.
                value.PropertyChanged += this.EventHandlerDevicePropertyChanged;
            }
        }

        /// <summary>
        /// Virtual method called to allow subclasses to unsubscribe from the device's events
        /// </summary>
        protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
        {
            string MethodName = "::UnsubscribeDeviceEvents";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            if (value != null)
            {
                value.PropertyChanged -= this.EventHandlerDevicePropertyChanged;
            }
        }

        #region Event Methods
        /// <summary>
        /// Event for when the control becomes visible
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            string MethodName = "::OnVisibleChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            base.OnVisibleChanged(e);

            // If the control has become visible, invoke a property change to initialize it
            if (this.Visible)
            {
                // Events raised while the strip was hidden are ignored by device_PropertyChanged,
                // so becoming visible replays one with an empty property name to bring the enabled
                // state up to date.
                this.device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
            }
        }
        #endregion

        #region Initialization
        private void initializeProperties()
        {
            string MethodName = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            // One delegate instance is kept so the same reference is used for subscribe,
            // unsubscribe and BeginInvoke; removing a delegate that was never added has no effect.
            this.EventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(this.device_PropertyChanged);
        }
        #endregion

        #region Set Methods
        private void setDevice(ICommunicationsDevice value)
        {
            string MethodName = "::setDevice";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            // Unsubscribe last device
            this.UnsubscribeDeviceEvents(this.device);

            // Store new device
            this.device = value;

            // Subscribe new device
            this.SubscribeDeviceEvents(this.device);

            // Handle change events
            this.HandleDeviceChanged();
        }
        #endregion

        #region Event Handlers
        #region Property Changed
        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string MethodName = "::device_PropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + MethodName);

            // Sanity
            try
            {
                // The checks stop updates once the strip is disposing, disposed, hidden or has no
                // handle; a failure while reading them is only traced, and processing continues.
                if (this.Disposing) return;
                if (this.IsDisposed) return;
                if (!this.Visible) return;
                if (!this.Created) return;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + MethodName + ": " + ex.Message);
            }

            // Device events may arrive on a non-UI thread, so the handler is re-posted to the UI
            // thread with BeginInvoke; the queued call runs this method again and passes the
            // sanity checks a second time.
            if (this.InvokeRequired)
            {
                try
                {
                    // BeginInvoke can throw when the handle is gone between the checks and the
                    // post; the exception is traced and the update is dropped.
                    this.BeginInvoke(this.EventHandlerDevicePropertyChanged, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    string Params = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + MethodName + Params);
                }
            }
            else
                this.HandleDevicePropertyChanged();
        }
        #endregion

        #endregion

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion
    }
}
