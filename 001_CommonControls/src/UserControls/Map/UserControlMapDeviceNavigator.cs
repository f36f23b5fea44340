/*
 * Shows the devices of an IDeviceManager as images on a selectable map, and lets the user pan the
 * map, pick a device by clicking it, and move a device through a location picker dialog. Assigning
 * DeviceManager subscribes to its property and device events and, for routing managers, to the
 * multicaster. Those handlers repost to the UI thread, rebuild or refresh
 * LocationDeviceMapPropertiesList and invalidate the picture box, whose Paint handler draws each
 * entry. That list holds one entry per ILocationDevice in DeviceList order, so its indexes are
 * converted to DeviceList indexes by counting. LoadOptionSettings and SaveMapSettings carry map
 * choice, zoom and position through application settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;

using CommonControls.Components;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.Forms;
using CommonControls.ToolStrips;
using CommonControls.UserControls.DeviceNavigators;
using CommonControls.UserControls.DeviceManagers;

namespace CommonControls.UserControls.Map
{
    /// <summary>
    /// The map picture box, PanelMain, ContextMenuStrip and the InitializeProperties overload that
    /// takes MapProperties are inherited from UserControlMapImage. This class adds device drawing,
    /// three tool-strip mouse modes (Select, Grab, MultiSelect), hover tooltips and the
    /// add-location context menu item.
    /// </summary>
    public class UserControlMapDeviceNavigator : UserControlMapImage, IDeviceNavigator, IDeviceManagerUserControl
    {
        #region Public Events

        /// <summary>
        /// Each event is raised by its protected On method further down, which passes this control
        /// as sender and does nothing when no handler is attached.
        /// </summary>
        public event EventHandler SelectedDeviceConnectToggle;
        public event EventHandler SelectedDeviceConfigure;
        public event EventHandler ChangeMulticastGroupSubscription;
        public event EventHandler ManageDeviceList;

        #endregion // Public Events

        #region Member Variables

        /// <summary>
        /// Prefix for every trace message written by this class, combined with a "::method" suffix.
        /// </summary>
        private const string className = "UserControlMapDeviceNavigator";
        [DllImport( "user32.dll", EntryPoint = "LoadCursorFromFile" )]
        private static extern IntPtr LoadCursorFromFile( string fileName );
        
        // DEFAULTS

        #region Members

        protected const int DEFAULT_TOOLTIP_OFFSET_Y = 32;
        protected const int DEFAULT_PEN_WIDTH_SELECTION = 3;
        /// <summary>
        /// Base level to which the settings offset is added in InitializeProperties and
        /// LoadOptionSettings; an offset of -4, for example, gives an AudioLevel of 80.
        /// </summary>
        protected const float DEFAULT_AUDIO_LEVEL = 84.0f;

        /// <summary>
        /// Defaults for the two context menu visibility flags, used both by the DefaultValue
        /// attributes of their properties and by InitializeProperties.
        /// </summary>
        private const bool DEFAULT_ToolStripMenuItemAddDeviceLocationVisible = true;
        private const bool DEFAULT_ToolStripMenuItemDeleteDeviceLocationVisible = false;

        #endregion // Members

        #region Colors

        /// <summary>
        /// Bracket colors passed to DrawBrackets: yellow marks the manager's selected device under
        /// direct-stream routing, and light green is used in the multicast branch of DrawDevice.
        /// </summary>
        private static Color DEFAULT_COLOR_SELECTED_DEVICE = Color.Yellow;
        protected static Color DEFAULT_COLOR_SELECTED_GROUP = Color.LightGreen;

        #endregion // Colors

        // READ-ONLY MEMBERS

        private bool readOnly;
        /// <summary>
        /// Index into the combo box MapList of the map on show, or -1 when none is loaded; written
        /// by setMapIndex and LoadOptionSettings, read by SaveMapSettings.
        /// </summary>
        private int mapIndex;

        // DELEGATION

        private IDeviceManager deviceManager;
        /// <summary>
        /// The handler delegates are built once in InitializeProperties and kept in fields, so the
        /// same instance is added and later removed, and each handler can repost itself through
        /// BeginInvoke.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerDeviceManagerPropertyChanged;
        private EventHandler<DevicePropertyChangedEventArgs> eventHandlerDevicePropertyChanged;
        private PropertyChangedEventHandler eventHandlerMulticasterPropertyChanged;

        // LAZY STATE

        private System.Windows.Forms.Cursor cursorGrabOpen;  // open hand
        /// <summary>
        /// Both cursors are created in InitializeProperties and disposed in dispose(); the open
        /// hand shows in Grab mode when the pointer enters or a button is released, the closed hand
        /// while a button is pressed in that mode.
        /// </summary>
        private System.Windows.Forms.Cursor cursorGrabClosed;  // closed hand (dragging)

        // GUI MEMBERS

        protected CommonControls.ToolStrips.ToolStripBase ToolStripMap;
        /// <summary>
        /// Its SelectedIndexChanged handler feeds MapIndex, and its DroppedDown state is read by
        /// the Focused override.
        /// </summary>
        private ToolStripControlHostComboBoxFileListMap toolStripControlHostComboBoxFileListMap;
        EventHandler eventHandlerToolStripControlHostComboBoxFileListMapSelectedIndexChanged;
        /// <summary>
        /// Grab, Select and MultiSelect have AutoCheck off and share
        /// toolStripControlHostCheckBox_Click, which makes a click check the pressed box and
        /// uncheck the other two.
        /// </summary>
        private ToolStripControlHostCheckBox toolStripControlHostCheckBoxGrab;
        private ToolStripControlHostCheckBox toolStripControlHostCheckBoxSelect;
        private ToolStripControlHostCheckBox toolStripControlHostCheckBoxMultiSelect;

        ToolStripMenuItem toolStripMenuItemAddDeviceLocation;
        EventHandler toolStripMenuItemAddDeviceLocationClickEventHandler;
        /// <summary>
        /// Read only when ContextMenuStripUpdate rebuilds the menu, so a change has no visible
        /// effect until that rebuild runs, as the ReadOnly setter triggers.
        /// </summary>
        private bool toolStripMenuItemAddDeviceLocationVisible;

        ToolStripMenuItem toolStripMenuItemDeleteDeviceLocation;
        EventHandler toolStripMenuItemDeleteDeviceLocationClickEventHandler;
        private bool toolStripMenuItemDeleteDeviceLocationVisible;

        // BEHAVIOR

        private Point lastMouseLocation;
        /// <summary>
        /// While false, mouse movement restarts the hover timer; it is set back to false on mouse
        /// up and on mouse leave.
        /// </summary>
        private bool mouseLeftButtonDown;

        // TOOLTIP

        private ToolTip toolTip;
        /// <summary>
        /// True between showToolTip and hideToolTip; setToolTipText uses it to show a visible
        /// tooltip again with new text.
        /// </summary>
        private bool toolTipVisible;
        private string toolTipText;
        /// <summary>
        /// One-shot hover delay: hideToolTip stops it and mouse movement starts it again, and its
        /// Tick handler stops it before looking for a device under the mouse.
        /// </summary>
        private Timer toolTipTimer;

        // HELPER ARRAYS

        private List<ToolStripControlHostCheckBox> toolStripControlHostCheckBoxList;

        #endregion // Member Variables

        #region Public Properties

        /// <summary>
        /// One entry per ILocationDevice in DeviceList, in the same order, rebuilt by
        /// HandleDeviceListChanged. With DeviceList [A, B, C] where only B is not a location
        /// device, entry 0 is A and entry 1 is C, so entry indexes differ from DeviceList indexes
        /// after B.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        protected List<LocationDeviceMapProperties> LocationDeviceMapPropertiesList { get; set; }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        protected ReadOnlyCollection<ICommunicationsDevice> DeviceList
        {
            get
            {
                // Null without a manager; DrawDevices, HandleDeviceListChanged and
                // getDeviceListIndex test for that before reading the list.
                if ( DeviceManager == null )
                {
                    return null;
                }
                return DeviceManager.DeviceList;
            }
        }

        // Specified to keep map focus when combo box is dropped down
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public override bool Focused
        {
            get
            {
                // Reports true for the whole time the map list is open; when it closes, the
                // DropDownClosed handler moves focus back to PanelMain.
                if ( toolStripControlHostComboBoxFileListMap.DroppedDown )
                {
                    return true;
                }
                else
                {
                    return base.Focused;
                }
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public IDeviceManager DeviceManager
        {
            get
            {
                return deviceManager;
            }
            set
            {
                // Reassigning the same manager returns here, so its handlers are not removed and
                // added again and the entry list is not rebuilt.
                if ( deviceManager == value )
                {
                    return;
                }
                setDeviceManager( value );
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        protected IMulticastStreamDevice Multicaster
        {
            get
            {
                // Only managers that implement IRoutingSchemeManager have a multicaster; for any
                // other manager, or none, this is null.
                IRoutingSchemeManager routingSchemeManager =
                    this.DeviceManager as IRoutingSchemeManager;
                if ( routingSchemeManager == null )
                {
                    return null;
                }
                return routingSchemeManager.Multicaster;
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        protected RoutingSchemeType RoutingScheme
        {
            get
            {
                IRoutingSchemeManager routingSchemeManager =
                    this.DeviceManager as IRoutingSchemeManager;
                // A manager without routing support reads as DirectStream, which makes DrawDevice
                // use the single-selection brackets; writes to such a manager are dropped.
                if ( routingSchemeManager == null )
                {
                    return RoutingSchemeType.DirectStream;
                }
                return routingSchemeManager.RoutingScheme;
            }
            set
            {
                IRoutingSchemeManager routingSchemeManager =
                    this.DeviceManager as IRoutingSchemeManager;
                if ( routingSchemeManager == null )
                {
                    return;
                }
                routingSchemeManager.RoutingScheme = value;
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public int MapIndex
        {
            get
            {
                return mapIndex;
            }
            set
            {
                // Equal values return early, which is why LoadOptionSettings sets the mapIndex
                // field to -1 before choosing a map: a later non-negative assignment then differs
                // from the field and reloads the map.
                if ( mapIndex == value )
                {
                    return;
                }
                setMapIndex( value );
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool MultiSelect
        {
            get
            {
                // Read straight from the hidden MultiSelect button; MouseDown only traces a
                // warning in that mode.
                return this.toolStripControlHostCheckBoxMultiSelect.Checked;
            }
        }

        [DefaultValue( DEFAULT_ToolStripMenuItemAddDeviceLocationVisible )]
        [Description( "show or hide the toolStripMenuItemAddDeviceLocation" )]
        [Category( "Values" )]
        public bool ToolStripMenuItemAddDeviceLocationVisible
        {
            get
            {
                return toolStripMenuItemAddDeviceLocationVisible;
            }
            set
            {
                // Stored without rebuilding the menu; ContextMenuStripUpdate reads the flag the
                // next time it runs.
                toolStripMenuItemAddDeviceLocationVisible = value;
            }
        }

        [DefaultValue( DEFAULT_ToolStripMenuItemDeleteDeviceLocationVisible )]
        [Description( "show or hide the toolStripMenuItemDeleteDeviceLocation" )]
        [Category( "Values" )]
        public bool ToolStripMenuItemDeleteDeviceLocationVisible
        {
            get
            {
                return toolStripMenuItemDeleteDeviceLocationVisible;
            }
            set
            {
                toolStripMenuItemDeleteDeviceLocationVisible = value;
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        protected Color AudioColor { get; set; }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        protected Color AudioColorTransparent { get; set; }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        protected SolidBrush AudioBrush { get; set; }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        protected double AudioLevel { get; set; }

        [DefaultValue( true )]
        [Description( "show or hide control items that allow the user to edit the map list" )]
        [Category( "Values" )]
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                // Any assignment, true or false, also puts the control in Grab mode: Select is
                // unchecked, Grab checked and FixMap cleared, while the visibility of both mode
                // buttons and both menu flags follows !value. So ReadOnly = true hides Select and
                // Grab but leaves Grab checked.
                this.readOnly = value;
                if ( toolStripControlHostComboBoxFileListMap != null )
                {
                    toolStripControlHostComboBoxFileListMap.ReadOnly = value;
                }
                ToolStripMenuItemAddDeviceLocationVisible = !value;
                ToolStripMenuItemDeleteDeviceLocationVisible = !value;

                if ( toolStripControlHostCheckBoxSelect != null )
                {
                    toolStripControlHostCheckBoxSelect.Checked = false;
                    toolStripControlHostCheckBoxSelect.Visible = !value;
                }
                if ( toolStripControlHostCheckBoxGrab != null )
                {
                    toolStripControlHostCheckBoxGrab.Checked = true;
                    toolStripControlHostCheckBoxGrab.Visible = !value;
                    if ( pictureBoxMapImage != null )
                    {
                        pictureBoxMapImage.FixMap = false;
                    }
                }
                // Rebuilds the context menu so the two menu flags set above take effect at once.
                ContextMenuStripUpdate();
            }
        }

        #endregion // Public Properties

        #region Public Constructors

        public UserControlMapDeviceNavigator()
        {
            string currentMethodName = "::" + "UserControlMapDeviceNavigator";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // InitializeComponent must run first because initializeLocale and InitializeProperties
            // configure the tool strip items it creates; InitializeProperties is virtual, so a
            // derived override runs here, before the derived constructor body.
            InitializeComponent();
            initializeLocale();
            InitializeProperties();

        }

        #endregion // Public Constructors

        #region Public Methods

        public void LoadOptionSettings()
        {
            const string methodDescription = "::LoadOptionSettings";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + methodDescription );

            try
            {
                // Resets the picture box with blank MapProperties and reloads the map file list
                // before a saved map is chosen again; any exception along the way is traced rather
                // than thrown.
                pictureBoxMapImage.InitializeProperties(
                    new MapProperties() );

                if ( toolStripControlHostComboBoxFileListMap != null )
                {
                    toolStripControlHostComboBoxFileListMap.LoadFileList();
                }
                // Clearing the field makes the later MapIndex assignment differ from it, so
                // setMapIndex runs even when the saved index equals the one shown before.
                mapIndex = -1;
                int index = Properties.Settings.Default.SettingMapIndex;
                // Clamps the saved index into the list: with 3 maps a saved 5 becomes 2; with no
                // maps it becomes -1 and no map is selected.
                if ( index >= toolStripControlHostComboBoxFileListMap.MapList.Count )
                {
                    index = toolStripControlHostComboBoxFileListMap.MapList.Count - 1;
                }
                if ( index >= 0 )
                {
                    // Setting SelectedIndex raises SelectedIndexChanged, whose handler assigns
                    // MapIndex and so reaches setMapIndex, which sets mapIndex and loads the map.
                    this.toolStripControlHostComboBoxFileListMap.SelectedIndex = index;
                }
                // mapIndex is non-negative here only if the selection above reached setMapIndex;
                // otherwise the saved zoom and location are not applied.
                if ( mapIndex >= 0 )
                {
                    pictureBoxMapImage.ZoomLevel = Properties.Settings.Default.SettingMapZoom;
                    Point location = Properties.Settings.Default.SettingMapLocation;
                    // A coordinate equal to int.MinValue on either axis counts as no saved
                    // location and leaves the picture box where it is.
                    if ( location.X != int.MinValue && location.Y != int.MinValue )
                    {
                        pictureBoxMapImage.Location = location;
                    }
                }

                // Replaces the constructor defaults with the settings: alpha 128 of 255 for the
                // main color and 8 for the faint variant, both keeping the saved red, green and
                // blue. A saved offset of 6 gives an AudioLevel of 90.
                AudioLevel = DEFAULT_AUDIO_LEVEL + Properties.Settings.Default.SettingDefaultMapAudioLevelOffset;
                Color color = Properties.Settings.Default.SettingDefaultMapAudioColor;
                this.AudioColor = Color.FromArgb( 128, color.R, color.G, color.B );
                this.AudioColorTransparent = Color.FromArgb( 8, color.R, color.G, color.B );
                AudioBrush = new SolidBrush( this.AudioColor );
            }
            catch ( System.Exception ex )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.debugTraceEventIdMethodException,
                    className + methodDescription + ": " + ex.ToString() );
            }
        }

        public void SaveMapSettings()
        {
            const string methodDescription = "::SaveMapSettings";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + methodDescription );

            // Map index, zoom and location are stored only while a map is shown, so with no map
            // the earlier saved values remain; Save runs in both cases.
            if ( mapIndex >= 0 )
            {
                Properties.Settings.Default.SettingMapIndex = mapIndex;
                Properties.Settings.Default.SettingMapZoom = pictureBoxMapImage.ZoomLevel;
                Properties.Settings.Default.SettingMapLocation = pictureBoxMapImage.Location;
            }
            Properties.Settings.Default.Save();
        }

        public override void SetNativeEnabled( bool enabled )
        {
            const string methodDescription = "::SetNativeEnabled";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + methodDescription );

            // The map list combo receives the same enabled state after the base control has
            // applied it.
            base.SetNativeEnabled( enabled );

            if ( this.toolStripControlHostComboBoxFileListMap != null )
            {
                this.toolStripControlHostComboBoxFileListMap.SetNativeEnabled( enabled );
            }
        }

        #endregion // Public Methods

        #region Protected Methods

        /// <summary>
        /// Called from the constructor once InitializeComponent has run. It sets audio defaults,
        /// cursors and mode-button images, fills the button helper list, builds the handler
        /// delegates and context menu items, creates the tooltip and timer, and finally matches
        /// FixMap to the Grab button.
        /// </summary>
        protected virtual void InitializeProperties()
        {
            string currentMethodName = "::" + "InitializeProperties";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            this.readOnly = false;

            AudioLevel = DEFAULT_AUDIO_LEVEL + Properties.Settings.Default.SettingDefaultMapAudioLevelOffset;
            // Fixed default color with the same 128 and 8 alpha split that LoadOptionSettings uses
            // when it replaces this from settings.
            this.AudioColor = Color.FromArgb( 128, 65, 105, 225 );
            this.AudioColorTransparent = Color.FromArgb( 8, 65, 105, 225 );
            AudioBrush = new SolidBrush( AudioColor );

            Bitmap perspectiveBitmap = new System.Drawing.Bitmap( 140, 25 );
            Graphics graphics = Graphics.FromImage( perspectiveBitmap );
            using ( System.Drawing.Font font =
                           new System.Drawing.Font( System.Drawing.FontFamily.GenericSansSerif, 10 ) )
            {
                graphics.DrawString( "{ } Switch On The Code", font,
                    System.Drawing.Brushes.Green, 0, 0 );
            }

            perspectiveBitmap.Dispose();

            ///// Load UI GUI Resources /////

            // Cursors
            this.cursorGrabOpen = CommonUtilities.CreateCursor( Properties.Resources.cursor_hand_16x16, 3, 3 );
            this.cursorGrabClosed = CommonUtilities.CreateCursor( Properties.Resources.cursor_drag_hand_16x16, 3, 3 );

            // Each mode button shows only its 16x16 icon: Text is emptied and the image overlays
            // the button face.
            this.toolStripControlHostCheckBoxGrab.CheckBoxControl.Image = Properties.Resources.cursor_hand_16x16;
            this.toolStripControlHostCheckBoxGrab.CheckBoxControl.TextImageRelation = TextImageRelation.Overlay;
            this.toolStripControlHostCheckBoxGrab.Text = string.Empty;
            this.toolStripControlHostCheckBoxGrab.CheckBoxControl.UseVisualStyleBackColor = false;

            this.toolStripControlHostCheckBoxSelect.CheckBoxControl.Image = Properties.Resources.select_16x16;
            this.toolStripControlHostCheckBoxSelect.CheckBoxControl.TextImageRelation = TextImageRelation.Overlay;
            this.toolStripControlHostCheckBoxSelect.Text = string.Empty;
            this.toolStripControlHostCheckBoxSelect.CheckBoxControl.UseVisualStyleBackColor = false;

            this.toolStripControlHostCheckBoxMultiSelect.CheckBoxControl.Image = Properties.Resources.select_multi_16x16;
            this.toolStripControlHostCheckBoxMultiSelect.CheckBoxControl.TextImageRelation = TextImageRelation.Overlay;
            this.toolStripControlHostCheckBoxMultiSelect.Text = string.Empty;
            this.toolStripControlHostCheckBoxMultiSelect.CheckBoxControl.UseVisualStyleBackColor = false;

            // The MultiSelect button stays in the tool strip and the helper list but is not shown.
            this.toolStripControlHostCheckBoxMultiSelect.Visible = false;

            // The list lets OnLoad size all three buttons and lets the click handler uncheck every
            // button but the clicked one.
            this.toolStripControlHostCheckBoxList = new List<ToolStripControlHostCheckBox>();
            this.toolStripControlHostCheckBoxList.Add( this.toolStripControlHostCheckBoxGrab );
            this.toolStripControlHostCheckBoxList.Add( this.toolStripControlHostCheckBoxSelect );
            this.toolStripControlHostCheckBoxList.Add( this.toolStripControlHostCheckBoxMultiSelect );

            ///// Initialize non-GUI members /////

            // DELEGATION
            mapIndex = -1;
            // Starts empty; entries are added when a DeviceManager is assigned and its device list
            // is read.
            this.LocationDeviceMapPropertiesList = new List<LocationDeviceMapProperties>();

            // initialize event delegates
            this.eventHandlerDeviceManagerPropertyChanged =
                new PropertyChangedEventHandler( deviceManager_PropertyChanged );
            this.eventHandlerDevicePropertyChanged =
                new EventHandler<DevicePropertyChangedEventArgs>( device_DevicePropertyChanged );
            this.eventHandlerMulticasterPropertyChanged =
                new PropertyChangedEventHandler( multicaster_PropertyChanged );

            this.eventHandlerToolStripControlHostComboBoxFileListMapSelectedIndexChanged =
                new EventHandler( toolStripControlHostComboBoxFileListMap_SelectedIndexChanged );

            // Subscribing here, after the designer code and initializeLocale have set the combo's
            // selection, keeps those early selections from reaching setMapIndex.
            this.toolStripControlHostComboBoxFileListMap.SelectedIndexChanged +=
                this.eventHandlerToolStripControlHostComboBoxFileListMapSelectedIndexChanged;

            // context menu variables
            this.ToolStripMenuItemAddDeviceLocationVisible =
                DEFAULT_ToolStripMenuItemAddDeviceLocationVisible;
            // The item is created once and added to ContextMenuStrip by ContextMenuStripUpdate
            // only while its visibility flag is true.
            this.toolStripMenuItemAddDeviceLocation = new ToolStripMenuItem();
            this.toolStripMenuItemAddDeviceLocation.Name =
                "toolStripMenuItemAddDeviceLocation";
            this.toolStripMenuItemAddDeviceLocation.Text =
                StringResourceManager.Instance.AddDeviceLocation + "...";
            this.toolStripMenuItemAddDeviceLocationClickEventHandler =
                new EventHandler( toolStripMenuItemAddDeviceLocation_Click );
            this.toolStripMenuItemAddDeviceLocation.Click +=
                this.toolStripMenuItemAddDeviceLocationClickEventHandler;

            this.ToolStripMenuItemDeleteDeviceLocationVisible =
                DEFAULT_ToolStripMenuItemDeleteDeviceLocationVisible;
            // Built the same way as the add item, but its flag defaults to false, so it stays off
            // the menu until the flag is set, for example by assigning ReadOnly = false.
            this.toolStripMenuItemDeleteDeviceLocation = new ToolStripMenuItem();
            this.toolStripMenuItemDeleteDeviceLocation.Name =
                "toolStripMenuItemDeleteDeviceLocation";
            this.toolStripMenuItemDeleteDeviceLocation.Text =
                StringResourceManager.Instance.AddDeviceLocation + "...";
            this.toolStripMenuItemDeleteDeviceLocationClickEventHandler =
                new EventHandler( toolStripMenuItemDeleteDeviceLocation_Click );
            this.toolStripMenuItemDeleteDeviceLocation.Click +=
                this.toolStripMenuItemDeleteDeviceLocationClickEventHandler;

            this.lastMouseLocation = new System.Drawing.Point();
            this.mouseLeftButtonDown = false;

            // TOOLTIP
            if ( this.components == null )
            {
                // The tooltip and timer are added to components so that Dispose(true) disposes
                // them with the container.
                this.components = new System.ComponentModel.Container();
            }
            this.toolTip = new ToolTip( this.components );
            this.toolTip.UseFading = true;
            this.toolTip.UseAnimation = false;
            this.toolTipText = string.Empty;
            this.toolTipTimer = new Timer( this.components );
            // The tooltip appears 750 ms after the mouse stops moving over the map.
            this.toolTipTimer.Interval = 750;
            this.toolTipTimer.Tick += new EventHandler( toolTipTimer_Tick );

            // With the designer defaults (Select checked, Grab unchecked) this leaves FixMap true;
            // FixMap is false only while Grab is checked, the same rule the button click handler
            // applies.
            if ( this.toolStripControlHostCheckBoxGrab.Checked )
            {
                this.pictureBoxMapImage.FixMap = false;
            }
            else
            {
                this.pictureBoxMapImage.FixMap = true;
            }
        }

        /// <summary>
        /// Opens the location picker seeded with the map coordinates under the mouse, then on OK
        /// finds the chosen device in DeviceList by name or remote IP address, writes the new
        /// latitude, longitude and heading to the device and its map entry, and redraws. The dialog
        /// is disposed on the cancel, not-found and success paths.
        /// </summary>
        protected virtual void ChangeDeviceLocation()
        {
            string currentMethodName = "::" + "ChangeDeviceLocation";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            DialogLocationDevicePicker formLocationDevicePicker =
                CreateNewChildForm( typeof( DialogLocationDevicePicker ) ) as DialogLocationDevicePicker;
            // Get last known device coordinates from mouse coordinates
            formLocationDevicePicker.Latitude = this.pictureBoxMapImage.MouseCoordinates.Latitude;
            formLocationDevicePicker.Longitude = this.pictureBoxMapImage.MouseCoordinates.Longitude;
            formLocationDevicePicker.DeviceManager = DeviceManager;
            DialogResult result = formLocationDevicePicker.ShowDialog();
            
            // Any result other than OK, such as Cancel, leaves every device unchanged.
            if ( result != DialogResult.OK )
            {
                formLocationDevicePicker.Dispose();
                formLocationDevicePicker = null;
                return;
            }
            else
            {   // get last device in list
                // Starts at the last device so that, when the dialog's SelectedIndex is out of
                // range, the first search below only checks that last entry before falling back to
                // a search from the start.
                int deviceIndex = this.DeviceList.Count - 1;
                ILocationDevice locationDevice = null;
                if ( formLocationDevicePicker.SelectedIndex >= 0 &&
                    formLocationDevicePicker.SelectedIndex < this.DeviceList.Count )
                {
                    deviceIndex = formLocationDevicePicker.SelectedIndex;
                    locationDevice = this.DeviceList[deviceIndex]
                        as ILocationDevice;
                }
                // The indexed device is accepted when its DeviceName or its RemoteIpAddress equals
                // the dialog's SelectedDevice string; if neither matches, the searches below run.
                if ( locationDevice == null ||
                    locationDevice.DeviceName != formLocationDevicePicker.SelectedDevice &&
                    locationDevice.RemoteIpAddress != formLocationDevicePicker.SelectedDevice )
                { 
                    // selected does not match expected
                    // try a linear search down the device list
                    for ( ;
                          deviceIndex < this.DeviceList.Count;
                          deviceIndex++ )
                    {
                        locationDevice = this.DeviceList[deviceIndex]
                            as ILocationDevice;
                        if ( locationDevice == null )
                        {
                            continue;
                        }
                        if ( locationDevice.DeviceName == formLocationDevicePicker.SelectedDevice ||
                            locationDevice.RemoteIpAddress == formLocationDevicePicker.SelectedDevice )
                        {
                            break;
                        }
                    }
                    // in the event that the item is not found, try a linear search from the start of the device list
                    if ( locationDevice == null ||
                        locationDevice.DeviceName != formLocationDevicePicker.SelectedDevice &&
                        locationDevice.RemoteIpAddress != formLocationDevicePicker.SelectedDevice )
                    { 
                        for ( deviceIndex = 0;
                              deviceIndex < this.DeviceList.Count;
                              deviceIndex++ )
                        {
                            locationDevice = this.DeviceList[deviceIndex]
                                as ILocationDevice;
                            if ( locationDevice == null )
                            {
                                continue;
                            }
                            if ( locationDevice.DeviceName == formLocationDevicePicker.SelectedDevice ||
                                locationDevice.RemoteIpAddress == formLocationDevicePicker.SelectedDevice )
                            {
                                break;
                            }
                        }
                    }
                    // After a failed search, locationDevice holds whatever the last loop iteration
                    // cast, so it is null only when that final entry is not an ILocationDevice.
                    // A failed search also leaves deviceIndex at the list count, which is checked too.
                    if ( locationDevice == null || deviceIndex >= this.DeviceList.Count )
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Warning,
                            Debugging.TraceEventIdWarning,
                            className + currentMethodName + ": can't find device" );
                        formLocationDevicePicker.Dispose();
                        formLocationDevicePicker = null;
                        return;
                    }
                }
                // The device takes the dialog's values first and its map entry copies them from
                // the device. With DeviceList [A location, B not, C location] and C chosen,
                // deviceIndex is 2, Take(2) holds one location device, so map entry 1 is updated.
                locationDevice.Latitude = formLocationDevicePicker.Latitude;
                locationDevice.Longitude = formLocationDevicePicker.Longitude;
                locationDevice.Heading = formLocationDevicePicker.Heading;
                // deviceIndex is an index into DeviceList. HandleDeviceListChanged adds an entry
                // only for ILocationDevice items, so the matching map entry is found by counting
                // the ILocationDevice items before it.
                this.LocationDeviceMapPropertiesList[this.DeviceList.Take( deviceIndex ).Count( d => d is ILocationDevice )].Location =
                    new SpatialCoordinatesDataType( locationDevice.Latitude,
                        locationDevice.Longitude, locationDevice.Heading );

                // Clean up
                formLocationDevicePicker.Dispose();
                formLocationDevicePicker = null;
                // Repaints so the device image moves to its new position.
                this.pictureBoxMapImage.Invalidate();
            }
        }

        /// <summary>
        /// Calls the base update first and then appends the add and delete items according to their
        /// flags, so the flags in force at that moment decide which items appear.
        /// </summary>
        protected override void ContextMenuStripUpdate()
        {
            string currentMethodName = "::" + "contextMenuStripMapUpdate";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            base.ContextMenuStripUpdate();

            if ( ToolStripMenuItemAddDeviceLocationVisible )
            {
                ContextMenuStrip.Items.Add( this.toolStripMenuItemAddDeviceLocation );
            }
            if ( ToolStripMenuItemDeleteDeviceLocationVisible )
            {
                ContextMenuStrip.Items.Add( this.toolStripMenuItemDeleteDeviceLocation );
            }
        }

        /// <summary>
        /// Loops up to DeviceList.Count but DrawDevice treats each index as a map entry index;
        /// indexes beyond the entry list, which occur whenever some devices are not
        /// ILocationDevice, draw nothing.
        /// </summary>
        protected virtual void DrawDevices( Graphics graphics )
        {
            string currentMethodName = "::" + "DrawDevices";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( this.DeviceList == null )
            {
                return;
            }
            for ( int deviceIndex = 0; deviceIndex < this.DeviceList.Count; deviceIndex++ )
            {
                DrawDevice( graphics, deviceIndex );
            }
        }

        /// <summary>
        /// Draws one map entry's image centered on its coordinates when it lies inside the visible
        /// panel, after drawing selection brackets around it when the routing state calls for them.
        /// </summary>
        protected virtual void DrawDevice( Graphics graphics, int index )
        {
            string currentMethodName = "::" + "DrawDevice";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( index >= LocationDeviceMapPropertiesList.Count )
            {
                return;
            }

            // First draw any device imagery
            LocationDeviceMapProperties locationDeviceMapProperties =
                LocationDeviceMapPropertiesList[index];
            // CoordinateToPoint yields picture-box coordinates; adding the picture box's own
            // location gives panel coordinates for the visibility test.
            Point location =
                pictureBoxMapImage.CoordinateToPoint( locationDeviceMapProperties.Location.Latitude,
                    locationDeviceMapProperties.Location.Longitude );
            int panelLocationX = location.X + pictureBoxMapImage.Location.X;
            int panelLocationY = location.Y + pictureBoxMapImage.Location.Y;
            int selectionRadius = ( int )( locationDeviceMapProperties.SelectionRadius *
                pictureBoxMapImage.ZoomFactor );
            int selectionDiameter = ( int )( locationDeviceMapProperties.SelectionDiameter *
                pictureBoxMapImage.ZoomFactor );
            // The entry is drawn when its panel position lies inside the panel enlarged by the
            // scaled radius on each side: with SelectionRadius 10 and ZoomFactor 2, a device at x
            // = -15 is still drawn, while one at x = -20 is not.
            if ( panelLocationX > -selectionRadius &&
                panelLocationX <= PanelMain.ClientSize.Width + selectionRadius &&
                panelLocationY > -selectionRadius &&
                panelLocationY <= PanelMain.ClientSize.Height + selectionRadius )
            {
                // Image size scales with zoom, and the offset moves location from the device's
                // center to the image's top-left: a 32-pixel image at ZoomFactor 1.5 is 48 wide
                // and shifts by (48 + 1) / 2, truncated to 24.
                float width = ( float )( locationDeviceMapProperties.Image.Width *
                    pictureBoxMapImage.ZoomFactor );
                float height = ( float )( locationDeviceMapProperties.Image.Height *
                    pictureBoxMapImage.ZoomFactor );

                Size size = new Size( (int)Math.Round(width), (int)Math.Round(height) );
                location.Offset( -( int )( ( width + 1 ) / 2 ), -( int )( ( height + 1 ) / 2 ) );

                // Add brackets if device selected
                if ( DeviceManager != null )
                {
                    // In multicast routing the bracket test reads only the multicaster's remote
                    // address, so either every visible device gets green brackets or none does; in
                    // direct-stream routing only the manager's selected device gets yellow ones.
                    if ( this.RoutingScheme == RoutingSchemeType.Multicast )
                    {
                        // group subscription selection visual
                        if ( this.Multicaster.RemoteIpAddress.StartsWith( "255.255" ) )
                        {
                            DrawBrackets( graphics, location, size,
                                DEFAULT_COLOR_SELECTED_GROUP );
                        }
                    }
                    // currently selected device visual
                    else if ( this.RoutingScheme == RoutingSchemeType.DirectStream &&
                        DeviceManager.SelectedDeviceIndex == getDeviceListIndex( index ) )
                    {
                        // SelectedDeviceIndex is a DeviceList index, so the entry index is
                        // converted with getDeviceListIndex before comparing.
                        DrawBrackets( graphics, location, size,
                            DEFAULT_COLOR_SELECTED_DEVICE );
                    }
                }

                // Drawn after the brackets; the bracket lines sit outside the image rectangle by
                // the pen width, so the image does not cover them.
                graphics.DrawImage( locationDeviceMapProperties.Image, location.X, location.Y,
                    width, height );
            }
        }

        // see DEFAULT_COLOR_SELECTED_DEVICE and DEFAULT_COLOR_SELECTED_GROUP
        protected void DrawBrackets( Graphics graphics, Point point, Size size, Color color )
        {
            string currentMethodName = "::" + "DrawBrackets";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Draws four L-shaped corner marks with a 4-pixel pen, each placed the rounded pen
            // width outside the rectangle at point with the given size, with arms reaching 8
            // pixels past the corner along each edge.
            using ( Pen penSelectedDevice = new Pen( color, 4 ) )
            {
                int offset = 8;
                int roundPenWidth = ( int )Math.Round( penSelectedDevice.Width );

                // Top Left
                Point[] points = new Point[3];
                // For point (100, 100), the top-left mark runs from (96, 108) up to (96, 96) and
                // across to (108, 96).
                points[0] = new Point( point.X - roundPenWidth, point.Y + offset );
                points[1] = new Point( point.X - roundPenWidth, point.Y - roundPenWidth );
                points[2] = new Point( point.X + offset, point.Y - roundPenWidth );
                graphics.DrawLines( penSelectedDevice, points );

                // Bottom Left
                points[0] = new Point( point.X - roundPenWidth, point.Y + size.Height - offset );
                points[1] = new Point( point.X - roundPenWidth, point.Y + size.Height + roundPenWidth );
                points[2] = new Point( point.X + offset, point.Y + size.Height + roundPenWidth );
                graphics.DrawLines( penSelectedDevice, points );

                // Top Right
                points[0] = new Point( point.X + size.Width + roundPenWidth, point.Y + offset );
                points[1] = new Point( point.X + size.Width + roundPenWidth, point.Y - roundPenWidth );
                points[2] = new Point( point.X + size.Width - offset, point.Y - roundPenWidth );
                graphics.DrawLines( penSelectedDevice, points );

                // Bottom Right
                points[0] = new Point( point.X + size.Width + roundPenWidth, point.Y + size.Height - offset );
                points[1] = new Point( point.X + size.Width + roundPenWidth, point.Y + size.Height + roundPenWidth );
                points[2] = new Point( point.X + size.Width - offset, point.Y + size.Height + roundPenWidth );
                graphics.DrawLines( penSelectedDevice, points );
            }
        }

        /// <summary>
        /// A null device is traced as a warning and adds no entry; HandleDeviceListChanged passes
        /// only items that passed an ILocationDevice type test, which excludes null.
        /// </summary>
        protected virtual void AddLocationDeviceMapProperty( ILocationDevice device )
        {
            string currentMethodName = "::" + "AddLocationDeviceMapProperty";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( device == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning,
                    Debugging.TraceEventIdWarning,
                    className + currentMethodName );
                return;
            }
            LocationDeviceMapPropertiesList.Add( new LocationDeviceMapProperties( device ) );
        }

        /// <summary>
        /// Selection is read from DeviceManager.SelectedDeviceIndex during paint, so a repaint is
        /// enough to move the brackets.
        /// </summary>
        protected virtual void HandleSelectedDeviceChanged()
        {
            string currentMethodName = "::" + "HandleSelectedDeviceChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // ignore selection - simple redraw to emphasis selection outline
            this.pictureBoxMapImage.Invalidate();
        }

        protected virtual void HandleDeviceManagerPropertyChanged( string propertyName )
        {
            string currentMethodName = "::" + "HandleDeviceManagerPropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Dispatches on the property name: DeviceList rebuilds the entries, SelectedDevice and
            // RoutingScheme repaint, and State or any other name, including the empty name used
            // when the event args are null, is ignored.
            if ( propertyName == "DeviceList" )
            {
                HandleDeviceListChanged();
            }
            else if ( propertyName == "SelectedDevice" )
            {
                HandleSelectedDeviceChanged();
            }
            else if ( propertyName == "State" )
            {
                return;
            }
            else if ( propertyName == "RoutingScheme" )
            {
                HandleRoutingSchemeChanged();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Rebuilds the entries from scratch in DeviceList order, skipping devices that are not
        /// ILocationDevice; with no manager the list ends up empty and the map repaints without
        /// devices.
        /// </summary>
        protected virtual void HandleDeviceListChanged()
        {
            string currentMethodName = "::" + "HandleDeviceListChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            LocationDeviceMapPropertiesList.Clear();
            if ( DeviceList != null )
            {
                foreach ( ICommunicationsDevice device in DeviceList )
                {
                    if ( device is ILocationDevice )
                    {
                        AddLocationDeviceMapProperty( device as ILocationDevice );
                    }
                }
            }
            this.pictureBoxMapImage.Invalidate();
        }

        protected virtual void HandleRoutingSchemeChanged()
        {
            string currentMethodName = "::" + "HandleRoutingSchemeChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // The Created test skips invalidating before the picture box has been created.
            if ( this.pictureBoxMapImage != null &&
                this.pictureBoxMapImage.Created == true )
            {
                this.pictureBoxMapImage.Invalidate();
            }
        }

        /// <summary>
        /// Refreshes one device's map entry after the manager reports a property change for the
        /// DeviceList index in the event args, then repaints. Exceptions are traced, not rethrown.
        /// </summary>
        protected virtual void HandleDevicePropertyChanged( DevicePropertyChangedEventArgs e )
        {
            string currentMethodName = "::" + "HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            try
            {
                string propertyName = string.Empty;
                int deviceIndex = -1;
                if ( e != null )
                {
                    propertyName = e.PropertyName;
                    deviceIndex = e.DeviceIndex;
                }

                if ( DeviceManager == null )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning,
                        Debugging.TraceEventIdWarning,
                        className + currentMethodName + ": DeviceManager == null" );
                    return;
                }
                // Indexes at or past the manager's DeviceCount are ignored.
                if ( deviceIndex >= DeviceManager.DeviceCount )
                {
                    return;
                }
                if ( DeviceList == null )
                {
                    return;
                }
                // A device that is not an ILocationDevice has no map entry and is skipped with a
                // warning.
                ILocationDevice device = DeviceList[deviceIndex] as ILocationDevice;
                if ( device == null )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning,
                        Debugging.TraceEventIdWarning,
                        className + currentMethodName + ": device == null" );
                    return;
                }
                // Continues only when every device has an entry, that is when all devices are
                // ILocationDevice; only then do entry indexes equal DeviceList indexes, which the
                // loop below relies on by using i for both lists.
                if ( LocationDeviceMapPropertiesList == null ||
                    LocationDeviceMapPropertiesList.Count != this.DeviceList.Count )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning,
                        Debugging.TraceEventIdWarning,
                        className + currentMethodName + ": LocationDeviceMapPropertiesList == null || LocationDeviceMapPropertiesList.Count != this.DeviceList.Count" ); ;
                    return;
                }

                for ( int i = 0; i < this.DeviceList.Count; i++ )
                {
                    if ( !device.Equals( this.DeviceList[i] ) )
                    {
                        // keep looking
                        continue;
                    }
                    // When the entry compares equal to the device, the change is taken as leaving
                    // the imagery alone and nothing is redrawn, except for PowerState, which
                    // reinitializes the entry regardless.
                    if ( LocationDeviceMapPropertiesList[i].Equals( device ) &&
                        ( propertyName != "PowerState" ) )
                    {
                        // Do not update any property as no imagery was changed 
                        return;
                    }
                    // update device map imagery and position
                    LocationDeviceMapPropertiesList[i].InitializeProperties( device );
                    if ( this.pictureBoxMapImage != null &&
                        this.pictureBoxMapImage.Created == true )
                    {
                        this.pictureBoxMapImage.Invalidate();
                    }
                    return;
                }
            }
            catch ( System.Exception ex )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.debugTraceEventIdMethodException,
                    className + currentMethodName + ": " + ex.ToString() );
            }
        }

        /// <summary>
        /// Repaints unless there is no manager or routing is DirectStream, since only the multicast
        /// branch of DrawDevice reads the multicaster.
        /// </summary>
        protected virtual void HandleMulticasterPropertyChanged( string propertyName )
        {
            string currentMethodName = "::" + "HandleMulticasterPropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( DeviceManager == null ||
                this.RoutingScheme == RoutingSchemeType.DirectStream )
            {
                return;
            }
            if ( this.pictureBoxMapImage != null &&
                this.pictureBoxMapImage.Created == true )
            {
                this.pictureBoxMapImage.Invalidate();
            }
        }

        /// <summary>
        /// Adds this control's handlers to the manager's events and, for a routing manager, to its
        /// multicaster. The multicaster is read from the deviceManager field rather than value, so
        /// callers pass the current field, as setDeviceManager does by assigning before
        /// subscribing.
        /// </summary>
        protected virtual void SubscribeDeviceManagerEvents( IDeviceManager value )
        {
            string currentMethodName = "::" + "SubscribeDeviceManagerEvents";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( value != null )
            {
                value.PropertyChanged += this.eventHandlerDeviceManagerPropertyChanged;
                value.DevicePropertyChanged += this.eventHandlerDevicePropertyChanged;
                IRoutingSchemeManager routingKeepAliveDeviceManager =
                    value as IRoutingSchemeManager;
                if ( value is IRoutingSchemeManager )
                {
                    SubscribeMulticasterEvents(
                        ( deviceManager as IRoutingSchemeManager ).Multicaster );
                }
            }
        }

        /// <summary>
        /// Mirror of the subscribe method, again reading the multicaster from the deviceManager
        /// field; setDeviceManager and dispose call it while the field still holds the manager
        /// being released.
        /// </summary>
        protected virtual void UnsubscribeDeviceManagerEvents( IDeviceManager value )
        {
            string currentMethodName = "::" + "UnsubscribeDeviceManagerEvents";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( value != null )
            {
                value.PropertyChanged -= this.eventHandlerDeviceManagerPropertyChanged;
                value.DevicePropertyChanged -= this.eventHandlerDevicePropertyChanged;
                if ( value is IRoutingSchemeManager )
                {
                    UnsubscribeMulticasterEvents(
                        ( deviceManager as IRoutingSchemeManager ).Multicaster );
                }
            }
        }

        /// <summary>
        /// A null multicaster is skipped, so the manager's own two events are then the only ones
        /// handled.
        /// </summary>
        protected virtual void SubscribeMulticasterEvents( IMulticastStreamDevice value )
        {
            string currentMethodName = "::" + "SubscribeMulticasterEvents";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( value != null )
            {
                value.PropertyChanged += this.eventHandlerMulticasterPropertyChanged;
            }
        }

        protected virtual void UnsubscribeMulticasterEvents( IMulticastStreamDevice value )
        {
            string currentMethodName = "::" + "UnsubscribeMulticasterEvents";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( value != null )
            {
                value.PropertyChanged -= this.eventHandlerMulticasterPropertyChanged;
            }
        }

        // Events
        protected virtual void OnChangeMulticastGroupSubscription( EventArgs e )
        {
            string currentMethodName = "::" + "OnChangeMulticastGroupSubscription";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( ChangeMulticastGroupSubscription != null )
            {
                ChangeMulticastGroupSubscription( this, e );
            }
        }

        protected virtual void OnSelectedDeviceConfigure( EventArgs e )
        {
            string currentMethodName = "::" + "OnSelectedDeviceConfigure";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( SelectedDeviceConfigure != null )
            {
                SelectedDeviceConfigure( this, e );
            }
        }

        protected virtual void OnManageDeviceList( EventArgs e )
        {
            string currentMethodName = "::" + "OnManageDeviceList";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( ManageDeviceList != null )
            {
                ManageDeviceList( this, e );
            }
        }

        protected void OnSelectedDeviceConnectToggle( EventArgs e )
        {
            string currentMethodName = "::" + "OnSelectedDeviceConnectToggle";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            if ( SelectedDeviceConnectToggle != null )
            {
                SelectedDeviceConnectToggle( this, e );
            }
        }

        #region Overridden Methods

        protected override void OnLayout( LayoutEventArgs e )
        {
            string currentMethodName = "::" + "OnLayout";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            base.OnLayout( e );

            // The designer puts the picture box at child index 0, in front of the tool strip;
            // bringing the tool strip to the front after every layout keeps the map from covering
            // it.
            if ( this.ToolStripMap != null )
            {
                this.ToolStripMap.BringToFront();
            }
        }

        protected override void OnLoad( EventArgs e )
        {
            string currentMethodName = "::" + "OnLoad";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            base.OnLoad( e );

            // Sets each mode button's width to its height once the control loads, so a 47 x 25
            // button becomes 25 x 25.
            foreach ( ToolStripControlHostCheckBox toolStripControlHostCheckBox
                in this.toolStripControlHostCheckBoxList )
            {
                // make width equal to height
                toolStripControlHostCheckBox.Width = 
                    toolStripControlHostCheckBox.Height;
            }
        }

        #endregion // Overridden Methods

        #endregion // Protected Methods

        #region Private Methods

        // reset strings loaded from resource string after cultur set by main app
        private void initializeLocale()
        {
            // Runs before InitializeProperties attaches SelectedIndexChanged, so this selection
            // loads no map.
            this.toolStripControlHostComboBoxFileListMap.SelectedItem =
                StringResourceManager.GetString( "StringSelectMap" );
        }

        private void setMapIndex( int value )
        {
            string currentMethodName = "::" + "setMapIndex";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            mapIndex = value;

            // Stays null when the index is outside MapList, for example -1, so the base
            // InitializeProperties receives null.
            MapProperties mapProperties = null;
            if ( mapIndex >= 0 &&
                mapIndex < toolStripControlHostComboBoxFileListMap.MapList.Count )
            {
                mapProperties = 
                    toolStripControlHostComboBoxFileListMap.MapList[ mapIndex ];
            }
            InitializeProperties( mapProperties );
        }

        // Properties
        private void setDeviceManager( IDeviceManager value )
        {
            // Order matters: the old manager's handlers are removed while the field still refers
            // to it, the field is replaced and the new handlers are added; the entry list is then
            // rebuilt from the new manager, or cleared when it is null.
            string currentMethodName = "::" + "setDeviceManager";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // unsubscribe from current device manager events
            UnsubscribeDeviceManagerEvents( this.deviceManager );
            this.deviceManager = value;
            // subscribe to new device manager events
            SubscribeDeviceManagerEvents( this.deviceManager );

            // update the device list
            HandleDeviceListChanged();
        }

        /// <summary>
        /// Releases what the components container does not hold: the manager subscriptions and the
        /// two cursors. Dispose calls it for both values of disposing.
        /// </summary>
        private void dispose()
        {
            string currentMethodName = "::" + "dispose";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            UnsubscribeDeviceManagerEvents( this.deviceManager );

            // release un-managed resources used by user control
            if ( this.cursorGrabOpen != null )
            {
                this.cursorGrabOpen.Dispose();
                this.cursorGrabOpen = null;
            }
            if ( this.cursorGrabClosed != null )
            {
                this.cursorGrabClosed.Dispose();
                this.cursorGrabClosed = null;
            }
        }

        /// <summary>
        /// Returns the index of the first device whose selection square contains the mouse, or -1
        /// if there is none. The square is SelectionDiameter wide at the current zoom and is
        /// shifted up and left by the radius. When devices overlap, the earlier one in the list
        /// wins. The result indexes LocationDeviceMapPropertiesList, and callers map it to DeviceList
        /// with getDeviceListIndex.
        /// </summary>
        private int getDeviceIndexUnderMouse()
        {
            string currentMethodName = "::" + "getDeviceIndexUnderMouse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Find device that is selected by mouse
            for ( int i = 0; i < LocationDeviceMapPropertiesList.Count; i++ )
            {
                LocationDeviceMapProperties locationDeviceMapProperties =
                    LocationDeviceMapPropertiesList[i];
                Point location =
                    pictureBoxMapImage.CoordinateToPoint( locationDeviceMapProperties.Location.Latitude,
                        locationDeviceMapProperties.Location.Longitude );
                int selectionRadius =
                    ( int )( locationDeviceMapProperties.SelectionRadius * pictureBoxMapImage.ZoomFactor );
                int selectionDiameter =
                    ( int )( locationDeviceMapProperties.SelectionDiameter * pictureBoxMapImage.ZoomFactor );
                // With radius 8, diameter 16 and ZoomFactor 1, a device at (50, 50) gets a hit box
                // from (42, 42) to (58, 58), and a mouse X and Y in 42 through 58 hits it.
                location.Offset( -selectionRadius, -selectionRadius );

                if ( pictureBoxMapImage.MouseLocation.X >= location.X &&
                    pictureBoxMapImage.MouseLocation.X <= location.X + selectionDiameter &&
                    pictureBoxMapImage.MouseLocation.Y >= location.Y &&
                    pictureBoxMapImage.MouseLocation.Y <= location.Y + selectionDiameter )
                {
                    return i;
                }
            }
            return -1;
        }

        // Maps an index into LocationDeviceMapPropertiesList to the matching DeviceList index, or -1.
        private int getDeviceListIndex( int mapEntryIndex )
        {
            if ( mapEntryIndex < 0 || DeviceList == null )
            {
                return -1;
            }
            int count = 0;
            for ( int i = 0; i < DeviceList.Count; i++ )
            {
                // Counts location devices while walking DeviceList: with [A location, B not, C
                // location], entry 0 maps to 0 and entry 1 maps to 2; an entry index past the last
                // location device returns -1.
                if ( DeviceList[i] is ILocationDevice )
                {
                    if ( count == mapEntryIndex )
                    {
                        return i;
                    }
                    count++;
                }
            }
            return -1;
        }

        private void showToolTip()
        {
            string currentMethodName = "::" + "showToolTip";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // set the host control
            Control control = this;
            // Uses the parent as the tooltip host when there is one; hideToolTip hides on Parent
            // to match.
            if ( this.Parent != null )
            {
                control = this.Parent;
            }

            // get the mouse position in screen coordinates and move it into 
            // the reference frame of the control that is managing the tool tip
            Point point = Cursor.Position;
            // The cursor position is read in screen coordinates and converted into the host's
            // client coordinates, then moved down DEFAULT_TOOLTIP_OFFSET_Y (32) pixels so the tip
            // appears below the pointer.
            Point clientPoint = control.PointToClient( point );
            // Offset the mouse position a little, so it has space to view the tool tip
            clientPoint.Offset( 0, DEFAULT_TOOLTIP_OFFSET_Y );

            this.toolTip.Show( this.toolTipText, control, clientPoint );
            this.toolTipVisible = true;
        }

        private void hideToolTip()
        {
            string currentMethodName = "::" + "hideToolTip";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Stopping the timer here means each hide cancels a pending hover, and a caller's
            // following Start begins a full 750 ms wait again.
            this.toolTip.Hide( this.Parent );
            this.toolTipVisible = false;
            this.toolTipTimer.Stop();
        }

        private void setToolTipText( string value )
        {
            string currentMethodName = "::" + "setToolTipText";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Unchanged text returns early; new text replaces a tooltip only when one is visible,
            // otherwise it waits for the next showToolTip.
            if ( this.toolTipText == value )
            {
                return;
            }
            this.toolTipText = value;
            if ( this.toolTipVisible == true )
            {
                showToolTip();
            }
        }

        // Control events

        private void toolTipTimer_Tick( object sender, EventArgs e )
        {
            string currentMethodName = "::" + "toolTipTimer_Tick";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // The timer is stopped first so one rest of the mouse produces one tooltip, not one
            // every 750 ms.
            this.toolTipTimer.Stop();

            // The entry under the mouse is converted to a DeviceList index; -1 from either step
            // fails the range test below, which also keeps DeviceList from being read when no
            // entry was hit.
            int deviceIndex = getDeviceListIndex( getDeviceIndexUnderMouse() );

            // Show tool tip if valid device selected
            if ( deviceIndex >= 0 && deviceIndex < DeviceList.Count )
            {
                // Use device name if exists, else use IP address
                string deviceName = DeviceList[deviceIndex].DeviceName;
                // The title is the device name, or the remote IP address when the name is null or
                // empty and the device is an INetworkDevice; the body is the device's ToString
                // text.
                if ( string.IsNullOrEmpty( deviceName ) &&
                    DeviceList[deviceIndex] as INetworkDevice != null )
                {
                    deviceName = ( ( INetworkDevice )DeviceList[deviceIndex] ).RemoteIpAddress;
                }
                toolTip.ToolTipTitle = deviceName;
                toolTipText = DeviceList[deviceIndex].ToString();
                showToolTip();
            }
        }

        private void deviceManager_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            string currentMethodName = "::" + "deviceManager_PropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // ensure GUI thread is being used (may or may not be the main thread)
            if ( this.InvokeRequired )
            {
                // delegate execution to control's GUI thread
                try
                {
                    // Reposts the same handler with the same arguments to the UI thread, where
                    // InvokeRequired is false and the else branch runs; a failure to post is
                    // traced and the event is dropped.
                    this.BeginInvoke( this.eventHandlerDeviceManagerPropertyChanged,
                        new object[] { sender, e } );
                }
                catch ( System.Exception ex )
                {
                    string exceptionMessage = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.debugTraceEventIdMethodException,
                        className + currentMethodName + exceptionMessage );
                }
            }
            else
            {
                // propertyName defaults to empty string if not specified
                string propertyName = string.Empty;
                if ( e != null )
                {
                    propertyName = e.PropertyName;
                }
                HandleDeviceManagerPropertyChanged( propertyName );
            }
        }

        private void device_DevicePropertyChanged( object sender,
            DevicePropertyChangedEventArgs e )
        {
            string currentMethodName = "::" + "device_DevicePropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // ensure GUI thread is being used (may or may not be the main thread)
            if ( this.InvokeRequired )
            {
                // delegate execution to control's GUI thread
                try
                {
                    // Same repost pattern as deviceManager_PropertyChanged; the event args pass
                    // through unchanged to HandleDevicePropertyChanged, which copes with null
                    // args.
                    this.BeginInvoke( this.eventHandlerDevicePropertyChanged,
                        new object[] { sender, e } );
                }
                catch ( System.Exception ex )
                {
                    string exceptionMessage = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.debugTraceEventIdMethodException,
                        className + currentMethodName + exceptionMessage );
                }
            }
            else
            {
                HandleDevicePropertyChanged( e );
            }
        }

        private void multicaster_PropertyChanged( object sender,
            PropertyChangedEventArgs e )
        {
            string currentMethodName = "::" + "multicaster_PropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // ensure GUI thread is being used (may or may not be the main thread)
            if ( this.InvokeRequired )
            {
                // delegate execution to control's GUI thread
                try
                {
                    // Same repost pattern for the multicaster's events, with a null args object
                    // turned into an empty property name.
                    this.BeginInvoke( this.eventHandlerMulticasterPropertyChanged,
                        new object[] { sender, e } );
                }
                catch ( System.Exception ex )
                {
                    string exceptionMessage = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.debugTraceEventIdMethodException,
                        className + currentMethodName + exceptionMessage );
                }
            }
            else
            {
                // propertyName defaults to empty string if not specified
                string propertyName = string.Empty;
                if ( e != null )
                {
                    propertyName = e.PropertyName;
                }
                HandleMulticasterPropertyChanged( propertyName );
            }
        }

        private void toolStripControlHostComboBoxFileListMap_SelectedIndexChanged( object sender, EventArgs e )
        {
            string currentMethodName = "::" + "toolStripControlHostComboBoxFileListMap_SelectedIndexChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Each combo selection, including the one made in LoadOptionSettings, goes through the
            // MapIndex setter and its equality guard.
            this.MapIndex = this.toolStripControlHostComboBoxFileListMap.SelectedIndex;
        }

        private void toolStripControlHostComboBoxFileListMap_MapListModified( object sender, EventArgs e )
        {
            string currentMethodName = "::" + "toolStripControlHostComboBoxFileListMap_MapListModified";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // When the map list changes, the whole settings load runs again: the list is reloaded
            // and the saved map, zoom and location are reapplied.
            LoadOptionSettings();
        }

        private void toolStripControlHostComboBoxFileListMap_DropDownClosed( object sender, EventArgs e )
        {
            string currentMethodName = "::" + "toolStripControlHostComboBoxFileListMap_DropDownClosed";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Returning focus to PanelMain after the map list closes keeps keyboard focus on the
            // map rather than the combo.
            this.PanelMain.Focus();
        }

        private void pictureBoxMapImage_Paint( object sender, PaintEventArgs e )
        {
            string currentMethodName = "::" + "pictureBoxMapImage_Paint";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Devices are drawn on the picture box's own Graphics, in the same picture-box
            // coordinates that CoordinateToPoint returns.
            DrawDevices( e.Graphics );
        }

        private void pictureBoxMapImage_MouseDown( object sender, MouseEventArgs e )
        {
            string currentMethodName = "::" + "pictureBoxMapImage_MouseDown";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Only left and right presses act, and only with a manager. Grab is tested first, then
            // Select, then MultiSelect.
            if ( e.Button != MouseButtons.Left && e.Button != MouseButtons.Right ||
                DeviceManager == null )
            {
                return;
            }

            if ( this.toolStripControlHostCheckBoxGrab.Checked == true )
            {
                // display closed hand cursor
                this.pictureBoxMapImage.Cursor = this.cursorGrabClosed;
            }
            else if ( this.toolStripControlHostCheckBoxSelect.Checked == true )
            {
                // single select device
                int deviceIndex = getDeviceListIndex( getDeviceIndexUnderMouse() );
                if ( deviceIndex >= 0 && deviceIndex < this.DeviceList.Count )
                {
                    // The press selects the first device whose hit box holds the pointer; a press
                    // on empty map leaves the selection as it was.
                    DeviceManager.SelectedDeviceIndex = deviceIndex;
                }
            }
            else if ( this.toolStripControlHostCheckBoxMultiSelect.Checked == true )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning,
                    Debugging.TraceEventIdWarning,
                    className + currentMethodName + ": Multi-select mode not supported." );
            }
        }

        private void pictureBoxMapImage_MouseEnter( object sender, EventArgs e )
        {
            // Only Grab mode changes the cursor on entry; in the other modes the cursor is left as
            // it is.
            string currentMethodName = "::" + "pictureBoxMapImage_MouseEnter";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // open hand
            if ( this.toolStripControlHostCheckBoxGrab.Checked == true )
            {
                // display open hand cursor
                this.pictureBoxMapImage.Cursor = this.cursorGrabOpen;
            }
        }

        private void pictureBoxMapImage_MouseLeave( object sender, EventArgs e )
        {
            string currentMethodName = "::" + "pictureBoxMapImage_MouseLeave";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // base.OnMouseLeave raises this control's own MouseLeave event, so listeners of the
            // navigator also see the pointer leave the map.
            base.OnMouseLeave( e );

            mouseLeftButtonDown = false;
            hideToolTip();

            this.pictureBoxMapImage.Cursor = Cursors.Default;
        }

        private void pictureBoxMapImage_MouseMove( object sender, MouseEventArgs e )
        {
            string currentMethodName = "::" + "pictureBoxMapImage_MouseMove";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            // Only update if coordinates changed
            if ( e.X == this.lastMouseLocation.X && e.Y == this.lastMouseLocation.Y )
            {
                return;
            }

            // Repeated move events at the same point return above, so they neither hide the
            // tooltip nor restart the timer.
            this.lastMouseLocation.X = e.X;
            this.lastMouseLocation.Y = e.Y;

            // hideToolTip also stops the timer, so the Start below restarts the full delay and the
            // tooltip waits until the mouse rests.
            hideToolTip();

            if ( !this.mouseLeftButtonDown )
            {
                toolTipTimer.Start();
            }
        }

        private void pictureBoxMapImage_MouseUp( object sender, MouseEventArgs e )
        {
            string currentMethodName = "::" + "pictureBoxMapImage_MouseUp";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            base.OnMouseUp( e );

            mouseLeftButtonDown = false;
            hideToolTip();
            // The hover timer restarts after each release, so a tooltip can appear where the
            // button was let go.
            this.toolTipTimer.Start();

            if ( this.toolStripControlHostCheckBoxGrab.Checked == true )
            {
                // display open hand cursor
                this.pictureBoxMapImage.Cursor = this.cursorGrabOpen;
            }
        }

        private void toolStripMenuItemAddDeviceLocation_Click( object sender, EventArgs e )
        {
            string currentMethodName = "::" + "toolStripMenuItemAddDeviceLocation_Click";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            ChangeDeviceLocation();
        }

        private void toolStripMenuItemDeleteDeviceLocation_Click( object sender, EventArgs e )
        {
            string currentMethodName = "::" + "toolStripMenuItemDeleteDeviceLocation_Click";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );
        }

        private void toolStripControlHostCheckBox_Click( object sender, EventArgs e )
        {
            string currentMethodName = "::" + "toolStripControlHostCheckBox_Click";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd,
                className + currentMethodName );

            ToolStripControlHostCheckBox senderAsCheckBox =
                sender as ToolStripControlHostCheckBox;
            // Because AutoCheck is false, a click does not toggle the box by itself; clicking a
            // box that is already checked changes nothing, so a mode cannot be switched off by
            // clicking it again.
            if ( senderAsCheckBox == null || senderAsCheckBox.Checked == true )
            {
                // don't change checked when new box is already checked
                return;
            }

            // uncheck all checkboxes
            foreach ( ToolStripControlHostCheckBox toolStripControlHostCheckBoxFromList
                in this.toolStripControlHostCheckBoxList )
            {
                if ( toolStripControlHostCheckBoxFromList == senderAsCheckBox )
                {
                    continue;
                }
                toolStripControlHostCheckBoxFromList.Checked = false;
            }
            // check only the selected checkbox
            senderAsCheckBox.Checked = true;

            // FixMap follows the Grab button: false while Grab is checked, true in Select or
            // MultiSelect mode.
            if ( this.toolStripControlHostCheckBoxGrab.Checked == true )
            {
                this.pictureBoxMapImage.FixMap = false;
            }
            else
            {
                this.pictureBoxMapImage.FixMap = true;
            }
        }
        
        #endregion

        /// <summary>
        /// The Windows Forms designer finds Reset and ShouldSerialize methods by property name:
        /// Reset restores true, and ShouldSerialize returning true makes the designer write the
        /// value in every case.
        /// </summary>
        public void ResetToolStripMenuItemAddDeviceLocationVisible()
        {
            ToolStripMenuItemAddDeviceLocationVisible = true;
        }

        public bool ShouldSerializeToolStripMenuItemAddDeviceLocationVisible()
        {
            return true;
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            // The container holds the tooltip and timer created in InitializeProperties; dispose()
            // runs after the base call to remove the manager handlers and dispose the cursors.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
            dispose();
        }


        /// <summary>
        /// Designer layout: the combo, Select, Grab and MultiSelect buttons on ToolStripMap, with
        /// Select starting checked. The combo's SelectedIndex and SelectedItem are set here before
        /// InitializeProperties attaches SelectedIndexChanged, so they load no map. The picture box
        /// events wired here drive painting, selection, cursors and the hover tooltip.
        /// </summary>
        private void InitializeComponent()
        {
            this.ToolStripMap = new CommonControls.ToolStrips.ToolStripBase();
            this.toolStripControlHostComboBoxFileListMap = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostComboBoxFileListMap();
            this.toolStripControlHostCheckBoxSelect = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostCheckBox();
            this.toolStripControlHostCheckBoxGrab = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostCheckBox();
            this.toolStripControlHostCheckBoxMultiSelect = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMapImage)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.ToolStripMap.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxMapImage
            // 
            this.pictureBoxMapImage.Location = new System.Drawing.Point( 0, 28 );
            this.pictureBoxMapImage.Size = new System.Drawing.Size( 640, 452 );
            this.pictureBoxMapImage.Paint += new System.Windows.Forms.PaintEventHandler( this.pictureBoxMapImage_Paint );
            this.pictureBoxMapImage.MouseDown += new System.Windows.Forms.MouseEventHandler( this.pictureBoxMapImage_MouseDown );
            this.pictureBoxMapImage.MouseEnter += new System.EventHandler( this.pictureBoxMapImage_MouseEnter );
            this.pictureBoxMapImage.MouseLeave += new System.EventHandler( this.pictureBoxMapImage_MouseLeave );
            this.pictureBoxMapImage.MouseMove += new System.Windows.Forms.MouseEventHandler( this.pictureBoxMapImage_MouseMove );
            this.pictureBoxMapImage.MouseUp += new System.Windows.Forms.MouseEventHandler( this.pictureBoxMapImage_MouseUp );
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add( this.ToolStripMap );
            this.PanelMain.Size = new System.Drawing.Size( 640, 480 );
            this.PanelMain.Controls.SetChildIndex( this.ToolStripMap, 0 );
            this.PanelMain.Controls.SetChildIndex( this.pictureBoxMapImage, 0 );
            // 
            // ToolStripMap
            // 
            this.ToolStripMap.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.toolStripControlHostComboBoxFileListMap,
            this.toolStripControlHostCheckBoxSelect,
            this.toolStripControlHostCheckBoxGrab,
            this.toolStripControlHostCheckBoxMultiSelect} );
            this.ToolStripMap.Location = new System.Drawing.Point( 0, 0 );
            this.ToolStripMap.Name = "ToolStripMap";
            this.ToolStripMap.Size = new System.Drawing.Size( 640, 28 );
            this.ToolStripMap.TabIndex = 1;
            this.ToolStripMap.Text = "ToolStripMap";
            // 
            // toolStripControlHostComboBoxFileListMap
            // 
            this.toolStripControlHostComboBoxFileListMap.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.toolStripControlHostComboBoxFileListMap.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripControlHostComboBoxFileListMap.DropDownHeight = 106;
            this.toolStripControlHostComboBoxFileListMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripControlHostComboBoxFileListMap.DropDownWidth = 180;
            this.toolStripControlHostComboBoxFileListMap.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripControlHostComboBoxFileListMap.Name = "toolStripControlHostComboBoxFileListMap";
            this.toolStripControlHostComboBoxFileListMap.SelectedIndex = 1;
            this.toolStripControlHostComboBoxFileListMap.SelectedItem = "Select Map";
            this.toolStripControlHostComboBoxFileListMap.Size = new System.Drawing.Size( 180, 25 );
            this.toolStripControlHostComboBoxFileListMap.Text = CommonControls.StringResourceManager.Instance.SelectMap;
            this.toolStripControlHostComboBoxFileListMap.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripControlHostComboBoxFileListMap.DropDownClosed += new System.EventHandler( this.toolStripControlHostComboBoxFileListMap_DropDownClosed );
            this.toolStripControlHostComboBoxFileListMap.MapListModified += new System.EventHandler( this.toolStripControlHostComboBoxFileListMap_MapListModified );
            // 
            // toolStripControlHostCheckBoxSelect
            // 
            this.toolStripControlHostCheckBoxSelect.Appearance = System.Windows.Forms.Appearance.Button;
            this.toolStripControlHostCheckBoxSelect.AutoCheck = false;
            this.toolStripControlHostCheckBoxSelect.AutoSize = false;
            this.toolStripControlHostCheckBoxSelect.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripControlHostCheckBoxSelect.Checked = true;
            this.toolStripControlHostCheckBoxSelect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripControlHostCheckBoxSelect.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.toolStripControlHostCheckBoxSelect.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripControlHostCheckBoxSelect.Name = "toolStripControlHostCheckBoxSelect";
            this.toolStripControlHostCheckBoxSelect.Size = new System.Drawing.Size( 47, 25 );
            this.toolStripControlHostCheckBoxSelect.Text = CommonControls.StringResourceManager.Instance.Select;
            this.toolStripControlHostCheckBoxSelect.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripControlHostCheckBoxSelect.Click += new System.EventHandler( this.toolStripControlHostCheckBox_Click );
            // 
            // toolStripControlHostCheckBoxGrab
            // 
            this.toolStripControlHostCheckBoxGrab.Appearance = System.Windows.Forms.Appearance.Button;
            this.toolStripControlHostCheckBoxGrab.AutoCheck = false;
            this.toolStripControlHostCheckBoxGrab.AutoSize = false;
            this.toolStripControlHostCheckBoxGrab.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripControlHostCheckBoxGrab.Checked = false;
            this.toolStripControlHostCheckBoxGrab.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.toolStripControlHostCheckBoxGrab.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.toolStripControlHostCheckBoxGrab.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripControlHostCheckBoxGrab.Name = "toolStripControlHostCheckBoxGrab";
            this.toolStripControlHostCheckBoxGrab.Size = new System.Drawing.Size( 41, 25 );
            this.toolStripControlHostCheckBoxGrab.Text = CommonControls.StringResourceManager.Instance.Grab;
            this.toolStripControlHostCheckBoxGrab.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripControlHostCheckBoxGrab.Click += new System.EventHandler( this.toolStripControlHostCheckBox_Click );
            // 
            // toolStripControlHostCheckBoxMultiSelect
            // 
            this.toolStripControlHostCheckBoxMultiSelect.Appearance = System.Windows.Forms.Appearance.Button;
            this.toolStripControlHostCheckBoxMultiSelect.AutoCheck = false;
            this.toolStripControlHostCheckBoxMultiSelect.AutoSize = false;
            this.toolStripControlHostCheckBoxMultiSelect.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripControlHostCheckBoxMultiSelect.Checked = false;
            this.toolStripControlHostCheckBoxMultiSelect.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.toolStripControlHostCheckBoxMultiSelect.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.toolStripControlHostCheckBoxMultiSelect.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripControlHostCheckBoxMultiSelect.Name = "toolStripControlHostCheckBoxMultiSelect";
            this.toolStripControlHostCheckBoxMultiSelect.Size = new System.Drawing.Size( 75, 25 );
            this.toolStripControlHostCheckBoxMultiSelect.Text = CommonControls.StringResourceManager.Instance.Multiselect;
            this.toolStripControlHostCheckBoxMultiSelect.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripControlHostCheckBoxMultiSelect.Click += new System.EventHandler( this.toolStripControlHostCheckBox_Click );
            // 
            // UserControlMapDeviceNavigator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.DoubleBuffered = true;
            this.Name = "UserControlMapDeviceNavigator";
            this.Size = new System.Drawing.Size( 640, 480 );
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMapImage)).EndInit();
            this.PanelMain.ResumeLayout( false );
            this.PanelMain.PerformLayout();
            this.ToolStripMap.ResumeLayout( false );
            this.ToolStripMap.PerformLayout();
            this.ResumeLayout( false );

        }

        #endregion
    }
}
