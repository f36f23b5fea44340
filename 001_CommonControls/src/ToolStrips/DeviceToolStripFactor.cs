using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.Properties;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonControls.ToolStrips
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class DeviceToolStripFactor : ToolStrip, IDeviceUserControl
    {
        #region Constants

        /// <summary>
        /// The class name.
        /// </summary>
        private const string className = "DeviceToolStripFactor";

        #endregion Constants

        #region Private Fields

        private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;
        private ICommunicationsDevice device;

        private ToolStripSizeType toolStripSize;
        protected Font ToolStriplFont;
        private bool initialized;

        private ToolStripButton toolStripButtonDecrement;
        private ToolStripButton toolStripButtonIncrement;
        private ToolStripTextBox toolStripTextBoxFactor;
        private Timer timerButtonIncrementClickHold;
        private Timer timerButtonDecrementClickHold;

        protected ToolStripControlHostAsynchronousTrackBar toolStripControlHostAsynchronousTrackBar;
        protected internal ToolStripLabel toolStripLabelFactorName;
        protected internal ToolStripLabel toolStripLabelUnits;
        private System.ComponentModel.IContainer components = null;

        #endregion Private Fields

        #region UserControl Properties

        /// <summary>
        /// The communications device.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICommunicationsDevice Device
        {
            get 
            { 
                return device; 
            }
            set 
            { 
                setDevice(value);
            }
        }

        #endregion UserControl Properties

        #region Public Properties

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int Minimum
        {
            get 
            {
                if (toolStripControlHostAsynchronousTrackBar != null)
                {
                    return toolStripControlHostAsynchronousTrackBar.Minimum;
                }
                return 0;
            }
            set 
            {
                if ((toolStripControlHostAsynchronousTrackBar != null) &&
                    (toolStripControlHostAsynchronousTrackBar.Minimum != value))
                {
                    toolStripControlHostAsynchronousTrackBar.Minimum = value;
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int Maximum
        {
            get 
            {
                if (toolStripControlHostAsynchronousTrackBar != null)
                {
                    return toolStripControlHostAsynchronousTrackBar.Maximum;
                }
                return 0;
            }
            set 
            {
                if ((toolStripControlHostAsynchronousTrackBar != null) &&
                    (toolStripControlHostAsynchronousTrackBar.Maximum != value))
                {
                    toolStripControlHostAsynchronousTrackBar.Maximum = value;
                }
            }
        }

        /// <summary>
        /// Custom Text property to coordinate the update
        /// of both the ToolStripLabelFactorName and ToolStripControlHostAsynchronousTrackBar members.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                if ((toolStripLabelFactorName != null) && 
                    (toolStripLabelFactorName.Text != value))
                {
                    toolStripLabelFactorName.Text = value;
                }
                if ((toolStripControlHostAsynchronousTrackBar != null) &&
                    (toolStripControlHostAsynchronousTrackBar.Text != value))
                {
                    toolStripControlHostAsynchronousTrackBar.Text = value;
                }

                // Updates the base class.
                base.Text = value;
            }
        }
        /// <summary>
        /// Search for all the tool strip items and assign the ToolStripSize property.
        /// This class assumes that ToolStripItems members are the only one which
        /// has the ToolStripSize as a property.
        /// </summary>
        public ToolStripSizeType ToolStripSize
        {
            get 
            { 
                return toolStripSize; 
            }
            set
            {
                // Setting the same size again is skipped, so items are resized and fonts recreated
                // only on a real change.
                if (toolStripSize != value)
                {
                    setToolStripSize(value);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string Units
        {
            get
            {
                if (toolStripLabelUnits != null)
                { 
                    return toolStripLabelUnits.Text;
                }
                return string.Empty;
            }
            set
            {
                if ((toolStripLabelUnits != null) &&
                    (toolStripLabelUnits.Text != value))
                {
                    toolStripLabelUnits.Text = value;
                }
                if ((toolStripControlHostAsynchronousTrackBar != null) &&
                    (toolStripControlHostAsynchronousTrackBar.Units != value))
                {
                    toolStripControlHostAsynchronousTrackBar.Units = value;
                }
            }
        }

        #endregion Public Properties

        #region UserControl Functions

        /// <summary>
        /// The Constructor.
        /// </summary>
        public DeviceToolStripFactor()
        {
            const string methodName = "::DeviceToolStripFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            InitializeComponent();

            // Initialize the properties.
            initializeProperties();
        }

        /// <summary>
        /// Close this UserControl.
        /// </summary>
        public virtual void Close()
        {
            const string methodName = "::Close";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Disassociate the device.
            UnsubscribeDeviceEvents(Device);
        }

        /// <summary>
        /// Enable this UserControl.
        /// </summary>
        public void Enable()
        {
            const string methodName = "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Enable all Control.
            foreach (ToolStripItem item in Items)
            {
                SetEnableState(item, true);
            }
        }

        /// <summary>
        /// Disable this UserControl.
        /// </summary>
        public void Disable()
        {
            const string methodName = "::Disable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Disable all Control.
            foreach (ToolStripItem item in Items)
            {
                // except the name
                if (item == toolStripLabelFactorName)
                {
                    SetEnableState(item, true);
                }
                else
                {
                    SetEnableState(item, false);
                }
            }

            // Stop both timer allowing the mouse down to decrement or increment the value.
            if (timerButtonDecrementClickHold != null)
            {
                timerButtonDecrementClickHold.Stop();
            }
            if (timerButtonIncrementClickHold != null)
            {
                timerButtonIncrementClickHold.Stop();
            }
        }

        /// <summary>
        /// Load the user control setting from the settings class:
        /// Settings.Default.
        /// </summary>
        public virtual void LoadSettings()
        {
            const string methodName = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            try
            {
                // Set Tool Strip Size
                ToolStripSize = (ToolStripSizeType)Settings.Default.SettingToolStripSize;
            }
            catch (Exception exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.MEDIUM_VERBOSITY, className + methodName + ": " + exc.ToString());
            }
        }

        /// <summary>
        /// Save the user control setting to the settings class:
        /// Settings.Default.
        /// Note that the setting will not be saved to disk.  To do so will require
        /// a call to Settings.Default.Save elsewhere (after this user control call).
        /// This allows for only the setting to be saved once rather than the N user
        /// controls calling Save.
        /// </summary>
        public virtual void SaveSettings()
        {
            const string methodName = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            throw new NotImplementedException(className + methodName);
        }

        #endregion UserControl Functions

        #region Event Handling Functions

        /// <summary>
        /// Derived classes can override this to react to a device being swapped in. By default it
        /// treats the swap as a property change.
        /// </summary>
        protected virtual void HandleDeviceChanged()
        {
            const string methodName = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            HandleDevicePropertyChanged();

            // derived classes need to change this functionality
        }
        protected virtual void HandleDevicePropertyChanged()
        {
            const string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // The control is enabled only for a non-null device whose ConnectionState is
            // Connected. Any other state, including no device, disables every item except the name
            // label.
            if ((Device == null) ||
                (Device.ConnectionState != ConnectionStateType.Connected))
            {
                Disable();
            }
            else
            {
                Enable();
                // SetButtonStates runs first because it may write a clamped value back to the
                // device. The text box and track bar then read it back with GetValue.
                setButtonStates(GetValue());
                setToolStripTextBoxFactorText();
                setToolStripControlHostAsynchronousTrackBarValue();
            }

            // derived classes need to change this functionality
        }

        /// <summary>
        /// Subscribe to the new device property changed event if non-null.
        /// </summary>
        protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
        {
            const string methodName = "::SubscribeDeviceEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            if (value != null)
            {
                value.PropertyChanged += eventHandlerDevicePropertyChanged;
            }
        }
        /// <summary>
        /// Unsubscribe from the old device property changed event if non-null.
        /// </summary>
        protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
        {
            const string methodName = "::UnsubscribeDeviceEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            if (value != null)
            {
                value.PropertyChanged -= eventHandlerDevicePropertyChanged;
            }
        }

        #endregion Event Handling Functions

        #region Helper Functions

        protected void SetEnableState(ToolStripItem item, bool enabled)
        {
            const string methodName = "::SetEnableState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            if (item.Enabled != enabled)
            {
                item.Enabled = enabled;
            }
        }

        /// <summary>
        /// Intialize ToolStripButtonIncrement.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="toolTipText"></param>
        protected void InitializeButtonIncrement(Image image, string toolTipText)
        {
            const string methodName = "::InitializeButtonIncrement";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Tool Tip Text
            toolStripButtonIncrement.Image = image;
            toolStripButtonIncrement.ToolTipText = toolTipText;
            // An empty tooltip turns AutoToolTip off, so the button text is not shown as a tooltip
            // in its place.
            if (toolTipText == string.Empty)
            {
                toolStripButtonIncrement.AutoToolTip = false;
            }
            else
            {
                toolStripButtonIncrement.AutoToolTip = true;
            }
        }
        /// <summary>
        /// Initialize ToolStripButtonDecrement.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="toolTipText"></param>
        protected void InitializeButtonDecrement(Image image, string toolTipText)
        {
            const string methodName = "::InitializeButtonDecrement";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Tool Tip Text
            toolStripButtonDecrement.Image = image;
            toolStripButtonDecrement.ToolTipText = toolTipText;
            if (toolTipText == string.Empty)
            {
                toolStripButtonDecrement.AutoToolTip = false;
            }
            else
            {
                toolStripButtonDecrement.AutoToolTip = true;
            }
        }
        /// <summary>
        /// Intialize ToolStripTextBoxFactor.
        /// </summary>
        /// <param name="width"></param>
        protected void SetFactorTextBoxWidth(int width, bool center)
        {
            const string methodName = "::SetFactorTextBoxWidth";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // The height is fixed at 21 and only the width follows the argument. Left uncentred,
            // the text keeps its current alignment, which the designer sets to Right.
            toolStripTextBoxFactor.Size = new Size(width, 21);
            if (center)
            {
                toolStripTextBoxFactor.TextBoxTextAlign = HorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// Get the value from the device.
        /// NOTE: Virtual method to be overriden.
        /// </summary>
        protected virtual double GetValue()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Set the value from the device.
        /// NOTE: Virtual method to be overriden.
        /// </summary>
        protected virtual void SetValue(double value)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Clear the device command queue.
        /// NOTE: Virtual method to be overriden.
        /// </summary>
        protected virtual void ClearCommandQueue()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Virtual method that set the format of the value to text.
        /// NOTE: Virtual method to be overriden.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetValueString(double value)
        {
            const string methodName = "::GetValueString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // The default format is the plain ToString of the double. Derived classes can override
            // this for fixed decimals.
            return value.ToString();
        }

        /// <summary>
        /// Virtual method to set the item properties.
        /// By default all the items are visible.  However, this can
        /// be overriden for specific behaviors.
        /// </summary>
        /// <param name="item"></param>
        protected virtual void SetToolStripItemProperties(ToolStripItem item)
        {
            const string methodName = "::SetToolStripItemProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            if (item == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.HIGH_VERBOSITY, className + methodName + ": item == null");
            }
            else
            {
                item.AutoSize = true;
                item.Anchor = AnchorStyles.Left;
                item.Font = ToolStriplFont;

                // The margin grows with the tool strip size.
                int margin = 1 + (int)ToolStripSize / 28; // 100 / 28 = 3, 75 / 28 = 2, 50 / 28 = 1, 28 / 28 = 1
                if (item is JalnotixPictureBoxButton)
                {
                    JalnotixPictureBoxButton button = item as JalnotixPictureBoxButton;
                    button.AutoSize = false;
                    button.Margin = new Padding(margin, margin, 0, margin);
                    button.Padding = new Padding(0);
                    // The image is square and fills the strip height minus the top and bottom
                    // margins. Example: size 50 with margin 2 gives 50 - 4 = 46.
                    int imageSize = (int)ToolStripSize - button.Margin.Vertical;
                    button.Size = new Size(imageSize, imageSize);
                    button.SizeMode = PictureBoxSizeMode.StretchImage;
                }
                else if (item is ToolStripControlHostPictureBoxBinaryState)
                {
                    // Set the Auto Size to false.
                    ToolStripControlHostPictureBoxBinaryState button = item as ToolStripControlHostPictureBoxBinaryState;
                    button.AutoSize = false;

                    // Set the margins and padding.
                    button.Margin = new Padding(margin, margin, 0, margin);
                    button.Padding = new Padding(0);

                    // Set the square dimension
                    int imageSize = (int)ToolStripSize - button.Margin.Vertical;
                    button.Size = new Size(imageSize, imageSize);

                    // Set the size to stretch the image.
                    button.SizeMode = PictureBoxSizeMode.StretchImage;

                }
                else if (item is ToolStripControlHostAsynchronousTrackBar)
                {
                    // Set the Auto Size to false.
                    ToolStripControlHostAsynchronousTrackBar trackbar = item as ToolStripControlHostAsynchronousTrackBar;
                    trackbar.AutoSize = false;

                    // Set the margins and padding.
                    trackbar.Margin = new Padding(margin, margin, 0, margin);
                    trackbar.Padding = new Padding(0);

                    // Set the size
                    trackbar.Size = new Size(4 * (int)ToolStripSize, (int)ToolStripSize - trackbar.Margin.Vertical);
                }
                else if (item is ToolStripControlHostProgressBar)
                {
                    // Set the Auto Size to false.
                    ToolStripControlHostProgressBar progressBar = item as ToolStripControlHostProgressBar;
                    progressBar.AutoSize = false;

                    // Set the margins and padding.
                    progressBar.Margin = new Padding(margin, (int)ToolStripSize / 8, 0, (int)ToolStripSize / 8);
                    progressBar.Padding = new Padding(0);

                    // Set the size of the display
                    progressBar.Size = new Size(3 * (int)ToolStripSize, (int)ToolStripSize - progressBar.Margin.Vertical);

                }
                else if (item is TschProgressBarFastResponse)
                {
                    // Set the Auto Size to false.
                    TschProgressBarFastResponse progressBar = item as TschProgressBarFastResponse;
                    progressBar.AutoSize = false;

                    // Set the margins and padding.
                    progressBar.Margin = new Padding(margin, (int)ToolStripSize / 8, 0, (int)ToolStripSize / 8);
                    progressBar.Padding = new Padding(0);

                    // Set the size of the display
                    progressBar.Size = new Size(3 * (int)ToolStripSize, (int)ToolStripSize - progressBar.Margin.Vertical);

                }
                else if (item is ToolStripControlHostComboBox)
                {
                    // Set the Auto Size to true.
                    ToolStripControlHostComboBox comboBox = item as ToolStripControlHostComboBox;
                    comboBox.AutoSize = true;

                    // Set the margins and padding.
                    // The height of a combo box is static and unchangeable.
                    int comboMargin = (int)ToolStripSize - comboBox.Height + 1;
                    comboBox.Margin = new Padding(margin, comboMargin / 2, 0, comboMargin / 2);
                    comboBox.Padding = new Padding(0);
                }

                else if (item is ToolStripControlHostBase)
                {
                    ToolStripControlHostBase itemBase = item as ToolStripControlHostBase;
                    itemBase.ToolStripSize = ToolStripSize;
                }
                else if (item is ToolStripButton)
                {
                    ToolStripButton button = item as ToolStripButton;
                    button.AutoSize = false;
                    button.Margin = new Padding(margin, margin, 0, margin);
                    button.Padding = new Padding(0);
                    int imageSize = (int)ToolStripSize - button.Margin.Vertical;
                    button.Size = new Size(imageSize, imageSize);
                    button.BackgroundImageLayout = ImageLayout.Stretch;
                }

                else
                {
                    item.AutoSize = true;
                    item.Margin = new Padding(margin, margin, 0, margin);
                    item.Padding = new Padding(0);
                }
            }
        }

        protected override void OnCreateControl()
        {
            const string methodName = "::OnCreateControl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            base.OnCreateControl();

            // The size is applied only once, on first creation, because the Items collection is
            // complete only after InitializeComponent. Later changes go through the ToolStripSize
            // setter.
            if (!initialized)
            {
                initialized = true;

                // Apply the current tool strip size once the control is created.
                setToolStripSize(ToolStripSize);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            const string methodName = "::OnEnabledChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            base.OnEnabledChanged(e);

            // Stop both timer allowing the mouse down to decrement or increment the value.
            if (timerButtonDecrementClickHold != null)
            {
                timerButtonDecrementClickHold.Stop();
            }
            if (timerButtonIncrementClickHold != null)
            {
                timerButtonIncrementClickHold.Stop();
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            const string methodName = "::OnVisibleChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            base.OnVisibleChanged(e);

            if (this.Visible)
            {
                // Update the ratio value in the textbox when
                // the user control is set to visible as this 
                // will update the state of the object prior to 
                // it being displayed.
                device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
            }
        }

        private void initializeProperties()
        {
            const string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Disable
            Disable();

            // Setup Thread Event handlers.
            eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(device_PropertyChanged);

            // The tool strip size is applied once the control is created.
            initialized = false;
        }
        private void setDevice(ICommunicationsDevice value)
        {
            const string methodName = "::setDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Only a new value matters
            if (device == value)
            {
                // Do nothing
                return;
            }

            // Unsubscribe from the old device.
            UnsubscribeDeviceEvents(device);

            // Set the member.
            device = value;

            // Subscribe to the new device.
            SubscribeDeviceEvents(device);

            // Device was changed
            // Force a property update
            HandleDeviceChanged();
        }
        private void setToolStripSize(ToolStripSizeType value)
        {
            const string methodName = "::setToolStripSize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Set the tool strip size
            toolStripSize = value;

            // Set the font.
            switch (toolStripSize)
            {
                case ToolStripSizeType.small:
                    ToolStriplFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.MOST_VERBOSITY, className + methodName + ": font = small");
                    break;
                case ToolStripSizeType.medium:
                    ToolStriplFont = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.MOST_VERBOSITY, className + methodName + ": font = medium");
                    break;
                case ToolStripSizeType.large:
                    ToolStriplFont = new Font("Microsoft Sans Serif", 12.0F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.MOST_VERBOSITY, className + methodName + ": font = large");
                    break;
                case ToolStripSizeType.extra_large:
                    ToolStriplFont = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.MOST_VERBOSITY, className + methodName + ": font = extra large");
                    break;
            }

            // Update the setting for all the ToolStripItem items
            // This may or may not be desireable and will need to be changed for a custom behavior.
            foreach (ToolStripItem item in Items)
            {
                SetToolStripItemProperties(item);
            }
        }

        /// <summary>
        /// The device has fired a property change event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string methodName = "::device_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Skip this event handler if closing/disposing or updates are unnecessary.
            try
            {
                if (this.Disposing) { return; }
                if (this.IsDisposed) { return; }
                if (!this.Visible)   { return; }
                if (!this.Created)   { return; }
            }
            catch (Exception exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.HIGH_VERBOSITY, className + methodName + ": " + exc.Message);
            }

            // ThreadEvent
            if (this.InvokeRequired)
            {
                try
                {
                    // BeginInvoke fails if the window handle is gone during shutdown. The
                    // exception is logged and the event is dropped, because the control is closing
                    // anyway.
                    this.BeginInvoke(eventHandlerDevicePropertyChanged, new object[] { sender, e });
                }
                catch (Exception exc)
                {
                    string err = ": BeginInvoke Exception: " + exc.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.HIGH_VERBOSITY, className + methodName + err);
                }
            }
            else
                HandleDevicePropertyChanged();
        }

        private void setButtonStates(double value)
        {
            const string methodName = "::setButtonStates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // An out-of-range value is pushed back to the nearest limit on the device with
            // SetValue, and the button that would move it further is disabled. Example: with
            // Minimum 0 and Maximum 100, a value of 105 sends 100 and disables the increment
            // button.
            if (value > Maximum)
            {
                // Set to the value.
                SetValue(Maximum);

                // Disable the Increment Button
                SetEnableState(toolStripButtonIncrement, false);

                // Log the warning.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.MEDIUM_VERBOSITY, className + methodName);
            }
            else if (value < Minimum)
            {
                // Set to the value.
                SetValue(Minimum);

                // Disable the Decrement Button
                SetEnableState(toolStripButtonDecrement, false);

                // Log the warning.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.MEDIUM_VERBOSITY, className + methodName);
            }
            else
            {
                // value is between the two.

                # region Enable the Increment Button
                if (value >= Maximum)
                {
                    SetEnableState(toolStripButtonIncrement, false);
                }
                else
                {
                    SetEnableState(toolStripButtonIncrement, true);
                }
                #endregion Enable the Increment Button

                #region Enable the Decrement Button
                if (value <= Minimum)
                {
                    SetEnableState(toolStripButtonDecrement, false);
                }
                else
                {
                    SetEnableState(toolStripButtonDecrement, true);
                }
                #endregion Enable the Decrement Button
            }
        }

        /// <summary>
        /// Update the toolStripTextBoxFactor textbox with the ratio value.
        /// </summary>
        private void setToolStripTextBoxFactorText()
        {
            const string methodName = "::setToolStripTextBoxFactorText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Get the ratio from the device
            double ratio = GetValue();

            // Update the text box.
            string ratioText = GetValueString(ratio);

            toolStripTextBoxFactor.Text = ratioText;
        }
        /// <summary>
        /// Update the track bar with the value from the device.
        /// </summary>
        private void setToolStripControlHostAsynchronousTrackBarValue()
        {
            const string methodName = "::setAttenuationUpTrackBar(String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            if (toolStripControlHostAsynchronousTrackBar == null)
            {
                // Handle the should not be event.
            }
            else
            {
                // Get the value from the device
                double value = GetValue();

                // Update the track bar.
                toolStripControlHostAsynchronousTrackBar.Value = (int)value;
                string unitsString = string.Empty;
                // A non-empty Units value is appended after a space. Example: value 12 with units
                // "dB" gives "12 dB". Empty units add nothing.
                if (Units != string.Empty)
                {
                    unitsString = " " + Units;
                }
                toolStripControlHostAsynchronousTrackBar.Text = GetValueString(value) + unitsString;
            }
        }

        /// <summary>
        /// Decrement the value.
        /// </summary>
        private void toolStripButtonDecrement_MouseDown(object sender, MouseEventArgs e)
        {
            const string methodName = "::toolStripButtonDecrement_MouseDown";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Enable the timer to decrement the value.
            timerButtonDecrementClickHold.Stop();
            timerButtonDecrementClickHold.Interval = 500; // This sets the initial delay before ramping starts.
            timerButtonDecrementClickHold.Start();
            // Start already sets Enabled to true, so this assignment changes nothing and only
            // restates that the timer is running.
            timerButtonDecrementClickHold.Enabled = true;
        }

        /// <summary>
        /// Decerement the value.
        /// </summary>
        private void toolStripButtonDecrement_MouseUp(object sender, MouseEventArgs e)
        {
            const string methodName = "::toolStripButtonDecrement_MouseUp";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Stop the timer from decrementing the value.
            timerButtonDecrementClickHold.Stop();

            // Flush the command queue as to avoid too many command be sent at once.
            ClearCommandQueue();

            // Decrement the value
            double value = GetValue() - 1;

            // Set the value.
            SetValue(value);
        }
        private void timerButtonDecrementClickHold_Tick(object sender, EventArgs e)
        {
            const string methodName = "::timerButtonDecrementClickHold_Tick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Decrement the value
            double value = GetValue() - 1;

            if (value < Minimum)
            {
                // Stop decrementing
                timerButtonDecrementClickHold.Stop();
            }
            else
            {
                // Set the value.
                SetValue(value);

                // Increment the ramping speed if past the threshold.
                const int fastRampingThreshold = 100;
                const int fastRampingDelta = 50;
                // The interval shrinks by 50 ms per tick while it is above 100 ms, so it goes 500,
                // 450, and so on down to 100 ms. That floor is reached after eight ticks and then
                // stays fixed.
                if (timerButtonDecrementClickHold.Interval > fastRampingThreshold)
                    timerButtonDecrementClickHold.Interval -= fastRampingDelta;
            }
        }

        /// <summary>
        /// Increment the value.
        /// </summary>
        private void toolStripButtonIncrement_MouseDown(object sender, MouseEventArgs e)
        {
            const string methodName = "::toolStripButtonIncrement_MouseDown";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Enable the timer to increment the value.
            timerButtonIncrementClickHold.Stop();
            timerButtonIncrementClickHold.Interval = 500; // This sets the initial delay before ramping starts.
            timerButtonIncrementClickHold.Start();
            timerButtonIncrementClickHold.Enabled = true;
        }

        /// <summary>
        /// Increment the value.
        /// </summary>
        private void toolStripButtonIncrement_MouseUp(object sender, MouseEventArgs e)
        {
            const string methodName = "::toolStripButtonIncrement_MouseUp";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Stop the timer from incrementing the value.
            timerButtonIncrementClickHold.Stop();

            // Flush the command queue as to avoid too many command be sent at once.
            ClearCommandQueue();

            // Increment the value
            double value = GetValue() + 1;

            // Set the value.
            SetValue(value);
        }
        private void timerButtonIncrementClickHold_Tick(object sender, EventArgs e)
        {
            const string methodName = "::timerButtonIncrementClickHold_Tick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Increment the value
            double value = GetValue() + 1;

            if (value > Maximum)
            {
                // Stop incrementing
                timerButtonIncrementClickHold.Stop();
            }
            else
            {
                // Set the value.
                SetValue(value);

                // Increment the ramping speed if past the threshold.
                const int fastRampingThreshold = 100;
                const int fastRampingDelta = 50;
                // The ramp runs from 500 ms down to a 100 ms floor in steps of 50 ms, the same as
                // for decrement.
                if (timerButtonIncrementClickHold.Interval > fastRampingThreshold)
                    timerButtonIncrementClickHold.Interval -= fastRampingDelta;
            }
        }

        /// <summary>
        /// Update the value when the track bar has changed.
        /// </summary>

        private void toolStripControlHostAsynchronousTrackBar_ValueChanged(object sender, EventArgs e)
        {
            const string methodName = "::toolStripControlHostAsynchronousTrackBar_ValueChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Asynchronous set the value for the main text box
            double value = toolStripControlHostAsynchronousTrackBar.Value;

            // Set the value.
            SetValue(value);

            // Set the text with the units.
            string unitsString = string.Empty;
            if (Units != string.Empty)
            {
                unitsString = " " + Units;
            }
            toolStripControlHostAsynchronousTrackBar.Text = GetValueString(value) + unitsString;

            // Set the default enabled setting for the up/down buttons
            setButtonStates(value);
        }
        private void toolStripControlHostAsynchronousTrackBar_MouseUp(object sender, MouseEventArgs e)
        {
            const string methodName = "::toolStripControlHostAsynchronousTrackBar_MouseUp";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);

            // Flush the command queue as to avoid too many command be sent at once.
            ClearCommandQueue();

            // Set the select level.
            SetValue(toolStripControlHostAsynchronousTrackBar.Value);
        }

        private void toolStripTextBoxFactor_KeyDown(object sender, KeyEventArgs e)
        {
            const string methodName = "::toolStripTextBoxFactor_KeyDown";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOW_VERBOSITY, className + methodName);
        }

        #endregion Helper Functions

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStripLabelFactorName = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonDecrement = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonIncrement = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextBoxFactor = new System.Windows.Forms.ToolStripTextBox();
            this.timerButtonIncrementClickHold = new System.Windows.Forms.Timer(this.components);
            this.timerButtonDecrementClickHold = new System.Windows.Forms.Timer(this.components);
            this.toolStripControlHostAsynchronousTrackBar = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostAsynchronousTrackBar();
            this.toolStripLabelUnits = new System.Windows.Forms.ToolStripLabel();
            this.SuspendLayout();
            // 
            // toolStripLabelFactorName
            // 
            this.toolStripLabelFactorName.Name = "toolStripLabelFactorName";
            this.toolStripLabelFactorName.Size = new System.Drawing.Size(44, 22);
            this.toolStripLabelFactorName.Text = CommonControls.StringResourceManager.Instance.Factor;
            // 
            // toolStripButtonDecrement
            // 
            this.toolStripButtonDecrement.AutoSize = false;
            this.toolStripButtonDecrement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDecrement.Image = ((System.Drawing.Image)(CommonControls.Properties.Resources.MINUS));
            this.toolStripButtonDecrement.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonDecrement.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDecrement.Name = "toolStripButtonDecrement";
            this.toolStripButtonDecrement.Size = new System.Drawing.Size(28, 29);
            this.toolStripButtonDecrement.MouseDown += new System.Windows.Forms.MouseEventHandler(this.toolStripButtonDecrement_MouseDown);
            this.toolStripButtonDecrement.MouseUp += new System.Windows.Forms.MouseEventHandler(this.toolStripButtonDecrement_MouseUp);
            // 
            // toolStripButtonIncrement
            // 
            this.toolStripButtonIncrement.AutoSize = false;
            this.toolStripButtonIncrement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonIncrement.Image = ((System.Drawing.Image)(CommonControls.Properties.Resources.PLUS));
            this.toolStripButtonIncrement.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonIncrement.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonIncrement.Name = "toolStripButtonIncrement";
            this.toolStripButtonIncrement.Size = new System.Drawing.Size(28, 29);
            this.toolStripButtonIncrement.MouseDown += new System.Windows.Forms.MouseEventHandler(this.toolStripButtonIncrement_MouseDown);
            this.toolStripButtonIncrement.MouseUp += new System.Windows.Forms.MouseEventHandler(this.toolStripButtonIncrement_MouseUp);
            // 
            // toolStripTextBoxFactor
            // 
            this.toolStripTextBoxFactor.Name = "toolStripTextBoxFactor";
            this.toolStripTextBoxFactor.Size = new System.Drawing.Size(35, 21);
            this.toolStripTextBoxFactor.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolStripTextBoxFactor.ReadOnly = true;
            this.toolStripTextBoxFactor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTextBoxFactor_KeyDown);
            // 
            // timerButtonIncrementClickHold
            // 
            this.timerButtonIncrementClickHold.Tick += new System.EventHandler(this.timerButtonIncrementClickHold_Tick);
            // 
            // timerButtonDecrementClickHold
            // 
            this.timerButtonDecrementClickHold.Tick += new System.EventHandler(this.timerButtonDecrementClickHold_Tick);
            // 
            // toolStripControlHostAsynchronousTrackBar
            // 
            this.toolStripControlHostAsynchronousTrackBar.Minimum = 0;
            this.toolStripControlHostAsynchronousTrackBar.Maximum = 100;
            this.toolStripControlHostAsynchronousTrackBar.Name = "toolStripControlHostAsynchronousTrackBar";
            this.toolStripControlHostAsynchronousTrackBar.Size = new System.Drawing.Size(104, 16);
            this.toolStripControlHostAsynchronousTrackBar.ValueChanged += new System.EventHandler(this.toolStripControlHostAsynchronousTrackBar_ValueChanged);
            this.toolStripControlHostAsynchronousTrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.toolStripControlHostAsynchronousTrackBar_MouseUp);
            // 
            // toolStripLabelUnits
            // 
            this.toolStripLabelUnits.Name = "toolStripLabelUnits";
            this.toolStripLabelUnits.Size = new System.Drawing.Size(44, 22);
            this.toolStripLabelUnits.Text = CommonControls.StringResourceManager.Instance.Units;
            // 
            // DeviceToolStripFactor
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelFactorName,
            this.toolStripButtonDecrement,
            this.toolStripControlHostAsynchronousTrackBar,
            this.toolStripButtonIncrement,
            this.toolStripTextBoxFactor,
            this.toolStripLabelUnits});
            this.Text = className;
            this.ResumeLayout(false);

        }

        #endregion Windows Form Code
        #endregion Component Designer generated code
    }
}
