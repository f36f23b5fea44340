/*
 * Shows a device's status in the inherited data grid view as three rows: connection state,
 * address, and port. For a network device the address and port are its IP and TCP port; for a
 * serial device they are the port name and the serial settings. HandleDevicePropertyChanged does
 * the main work: it lets the base class run, refreshes any open browser dialog, then reads Device
 * to fill the rows and to set the Connect button and the web-page link. The ConnectionState,
 * IpAddress and Port properties reach rows 0, 1 and 2 by index, so InitializeDataGridView must
 * have built those rows in that order first. The Connect button either hands the click to
 * ButtonConnectClick subscribers or opens or closes Device itself.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using CommonLibrary;
using CommonLibrary.Devices;

using CommonControls;
using CommonControls.Forms;

namespace CommonControls.UserControls {
  /// <summary>
  /// Double-clicking the control in the designer wires up ButtonConnectClick, because it is named
  /// here as the default event.
  /// </summary>
  [DefaultEvent("ButtonConnectClick")]
  public class DeviceUserControlStatus : DeviceUserControlDataGridView {
    #region Enumerations
    /// <summary>
    /// Members are listed in the same order as the grid rows that the properties reach by index 0,
    /// 1 and 2.
    /// </summary>
    public enum NetworkDeviceStatusFieldType : int {
      Connection_State,
      IP_Address,
      Port
    }
    #endregion

    #region Constants
    private const string className = "DeviceUserControlStatus";

    private const int toolTipOffsetX = 0;
    /// <summary>
    /// Moves the tooltip 32 pixels below the cursor in linkLabelWebPage_MouseEnter so the cursor
    /// does not cover it.
    /// </summary>
    private const int toolTipOffsetY = 32;
    #endregion

    #region Events
    /// <summary>
    /// When any handler is attached, buttonConnect_Click raises this event and leaves connecting
    /// and disconnecting the device to the subscriber.
    /// </summary>
    public event EventHandler ButtonConnectClick;
    #endregion
    
    #region Properties
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    protected Int32 WebPagePort {
      get;
      set;
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    protected Boolean WebPageEnabled {
      get;
      set;
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public ConnectionStateType ConnectionState {
      get {
        String connectionStateText = GetDataGridViewRowValue(0).Replace(' ', '_');
        ConnectionStateType connectionState = (ConnectionStateType)Enum.Parse(typeof(ConnectionStateType), connectionStateText);

        return connectionState;
      }
      protected set {
        if(value == ConnectionStateType.Connecting) {
          SetDataGridViewRowValue(0, StringResourceManager.Instance.GetConnectionStateString(value));
          // Connecting is the only state that puts row 0 into the error state; the other three
          // clear it.
          SetDataGridViewRowErrorState(0);
        }
        else if(value == ConnectionStateType.Connected) {
          SetDataGridViewRowValue(0, StringResourceManager.Instance.GetConnectionStateString(value));
          ClearDataGridViewRowErrorState(0);
        }
        else if(value == ConnectionStateType.Waiting) {
          SetDataGridViewRowValue(0, StringResourceManager.Instance.GetConnectionStateString(value));
          ClearDataGridViewRowErrorState(0);
        }
        else if(value == ConnectionStateType.Not_Connected) {
          // Not_Connected uses the dedicated NotConnected string instead of
          // GetConnectionStateString.
          SetDataGridViewRowValue(0, StringResourceManager.Instance.NotConnected);
          ClearDataGridViewRowErrorState(0);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String IpAddress {
      get {
        return GetDataGridViewRowValue(1);
      }
      protected set {
        SetDataGridViewRowValue(1, value);
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public String Port {
      get {
        return GetDataGridViewRowValue(2);
      }
      protected set {
        SetDataGridViewRowValue(2, value);
      }
    }
    #endregion

    #region Members
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    #endregion

    #region Constructors
    public DeviceUserControlStatus() {
      const String methodName = "::DeviceUserControlStatus";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
      InitializeComponent();

      LinkLabelWebPage.Text = StringResourceManager.Instance.OpenConfigurationWebPage;

      // These colours are passed to the base grid control and used for its row states.
      ErrorColor   = Color.Red;
      WarningColor = Color.Yellow;
      DefaultColor = Color.White;

      // Initialize members.
      dialogWebBrowser = null;
    }
    #endregion

    #region Event handlers

    /// <summary>
    /// Runs on every device property change and rebuilds the whole status display from the current
    /// Device. The browser update runs before the visibility check, so an open browser dialog stays
    /// current even while the grid is hidden.
    /// </summary>
    protected override void HandleDevicePropertyChanged(String propertyName) {
      const String methodName = "::HandleDevicePropertyChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Allow the base class to process the event.
      base.HandleDevicePropertyChanged(propertyName);

      // Check to see if the dialog web browser object needs to be updated.
      UpdateDialogWebBrowser();

      // Check to see if data grid view needs to be updated.
      if(this.Parent == null || Parent.Visible == false || DataGridViewMain == null || DataGridViewMain.RowCount == 0)
        return;  // No need to continue if the device status data grid view is not visible.

      // These defaults are shown when Device is null: Not_Connected, an empty address, port "0"
      // and no web port.
      ConnectionStateType connectionState = ConnectionStateType.Not_Connected;
      String ipAddress                    = String.Empty;
      String port                         = "0";

      Int32 webPagePort = 0;

      if(Device != null) {
        Enable();

        // Update the device connection state.
        connectionState = Device.ConnectionState;

        // A device that is neither network nor serial keeps the empty address and the "0" port.
        INetworkDevice networkDevice = Device as INetworkDevice;
        if(networkDevice != null) {
          ipAddress   = networkDevice.RemoteIpAddress;
          port        = networkDevice.RemotePort.ToString();
          webPagePort = networkDevice.WebPagePort;
        }
        else {
          ISerialDevice serialDevice = Device as ISerialDevice;
          if(serialDevice != null) {
            ipAddress = serialDevice.PortName;
            // Joins the five serial settings with ", ". For example, baud 9600 and 8 data bits
            // make the text start with "9600, 8, ".
            port = serialDevice.BaudRate.ToString() + ", " +
              serialDevice.DataBits.ToString() + ", " +
              serialDevice.Parity.ToString() + ", " +
              serialDevice.StopBits.ToString() + ", " +
              serialDevice.Handshake.ToString();

            webPagePort = 0;
            WebPageEnabled = false;
          }
        }

        SetControlEnableState(ButtonConnect, true);

        // The button names the action a click will take, which is the opposite of the current
        // connection.
        if(Device.NotConnected) {
          SetControlText(ButtonConnect, StringResourceManager.Instance.Connect);
        }
        else {
          SetControlText(ButtonConnect, StringResourceManager.Instance.Disconnect);
        }

        SetControlVisibleState(LinkLabelWebPage, WebPageEnabled);
      }
      else {
        Disable();

        SetControlEnableState(ButtonConnect, false);
        SetControlText(ButtonConnect, StringResourceManager.Instance.Connect);

        SetControlVisibleState(LinkLabelWebPage, false);
      }

      // The rows are written last, in both branches, so a missing device still resets them to the
      // defaults.
      ConnectionState = connectionState;
      IpAddress       = ipAddress;
      Port            = port;
      WebPagePort     = webPagePort;
    }

    /// <summary>
    /// Rebuilds the three rows with labels chosen by device type; the order must stay state,
    /// address, port to match the row indexes. An exception is traced and not rethrown, which can
    /// leave the grid with fewer rows.
    /// </summary>
    protected override void InitializeDataGridView() {
      const String methodName = "::InitializeDataGridView";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      try {
        // Clear the data grid view rows.
        DataGridViewMain.Rows.Clear();

        // Add the network device specific data grid view rows.
        if(Device is INetworkDevice) {
          DataGridViewMain.Rows.Add(new Object[] { StringResourceManager.Instance.ConnectionStatus, String.Empty });
          DataGridViewMain.Rows.Add(new Object[] { StringResourceManager.Instance.IpAddress, String.Empty });
          DataGridViewMain.Rows.Add(new Object[] { StringResourceManager.Instance.ControlPort, String.Empty });
        }
        else {
          DataGridViewMain.Rows.Add(new Object[] { StringResourceManager.Instance.ConnectionStatus, String.Empty });
          DataGridViewMain.Rows.Add(new Object[] { StringResourceManager.Instance.PortName, String.Empty });
          DataGridViewMain.Rows.Add(new Object[] { StringResourceManager.Instance.PortSettings, String.Empty });
        }

        // Fits the grid height to the new row count.
        AutoSizeDataGridViewHeight();
      }
      catch(Exception exception) {
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName +
          ": " + exception.ToString());
      }
    }

    /// <summary>
    /// Sets up the Connect button to match the grid state. The default branch covers every state
    /// other than Connected and Not_Connected: it disables the button and rebuilds the rows.
    /// </summary>
    protected override void OnDataGridViewStateChanged() {
      const String methodName = "::OnDataGridViewStateChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      switch(DataGridViewState) {
        case DataGridViewStateType.Connected: {
            SetControlText(ButtonConnect, StringResourceManager.Instance.Disconnect);
            SetControlEnableState(ButtonConnect, true);
            break;
          }
        case DataGridViewStateType.Not_Connected: {
            // A Waiting device still gets "Disconnect", so the button lets the user stop the wait.
            if(Device.ConnectionState == ConnectionStateType.Waiting) {
              SetControlText(ButtonConnect, StringResourceManager.Instance.Disconnect);
            }
            else {
              SetControlText(ButtonConnect, StringResourceManager.Instance.Connect);
            }

            SetControlEnableState(ButtonConnect, true);
            break;
          }
        default: {
            SetControlEnableState(ButtonConnect, false);
            InitializeDataGridView();
            break;
          }
      }
    }
    #endregion

    #region Support
    /// <summary>
    /// Does nothing unless a browser dialog exists and is not disposed. For a non-network device it
    /// navigates to "blank". For a network device it refreshes row 1 and WebPagePort, then
    /// navigates only when the URI has changed, so an unrelated property change does not reload the
    /// page.
    /// </summary>
    protected void UpdateDialogWebBrowser() {
      const String methodName = "::UpdateDialogWebBrowser";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
        className + methodName);

      if(dialogWebBrowser == null || dialogWebBrowser.IsDisposed == true)
        return;

      INetworkDevice networkDevice = Device as INetworkDevice;
      if(networkDevice == null) {
        dialogWebBrowser.HomeUri = "blank";
        dialogWebBrowser.Navigate(dialogWebBrowser.HomeUri);
      }
      else {
        IpAddress   = networkDevice.RemoteIpAddress;
        WebPagePort = networkDevice.WebPagePort;

        String webPageUriText = GetWebPageUriText();

        if(!String.IsNullOrEmpty(webPageUriText)
          && dialogWebBrowser.HomeUri != webPageUriText) {
          dialogWebBrowser.HomeUri = webPageUriText;
          dialogWebBrowser.Navigate(dialogWebBrowser.HomeUri);
        }
      }
    }

    protected virtual String GetWebPageUriText() {
      const String methodName = "::GetWebPageUriText";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
        className + methodName);

      INetworkDevice networkDevice = Device as INetworkDevice;
      if(networkDevice == null) {
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName);
        return String.Empty;
      }

      // Prefers the address shown in row 1, and reads it from the device only when that row is
      // empty.
      String ipAddress = IpAddress;
      if(String.IsNullOrEmpty(ipAddress))
        ipAddress = networkDevice.RemoteIpAddress;

      String uriText = "http://" + ipAddress;

      if(WebPagePort != 0)
        uriText += ":" + WebPagePort.ToString();

      return uriText;
    }

    /// <summary>
    /// Keeps LabelNotConnected centred. For a 565×507 control and a 102×17 label, integer division
    /// gives X = 282 − 51 = 231 and Y = 253 − 8 = 245.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs e) {
      const String methodName = "::OnLayout";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
        className + methodName);

      // Allow the base class to process the event.
      base.OnLayout(e);

      if(LabelNotConnected != null) {
        Point labelNotConnectedLocation = new Point();
        labelNotConnectedLocation.X = this.Size.Width / 2 - LabelNotConnected.Size.Width / 2;
        labelNotConnectedLocation.Y = this.Size.Height / 2 - LabelNotConnected.Size.Height / 2;

        // Assigning Location raises another layout pass, so it is assigned only when the position
        // actually changes.
        if(LabelNotConnected.Location != labelNotConnectedLocation) {
          LabelNotConnected.Location = labelNotConnectedLocation;
        }
      }
    }

    /// <summary>
    /// Disposes the browser dialog and clears the reference. Dispose calls this after base.Dispose.
    /// </summary>
    private void dispose() {
      const String methodName = "::dispose";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
        className + methodName);

      if(dialogWebBrowser != null && dialogWebBrowser.IsDisposed == false) {
        dialogWebBrowser.Dispose();
        dialogWebBrowser = null;
      }
    }
    #endregion

    #region Event handlers
    /// <summary>
    /// Opens the URI with the system handler. The URI is worked out once before the loop, and each
    /// failure asks the user whether to retry; only a Yes answer repeats the attempt.
    /// </summary>
    private void startBrowserProcess() {
      const String methodName = "::startBrowserProcess";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
        className + methodName);

      Boolean repeat = false;
      String uriText = GetWebPageUriText();
      do {
        repeat = false;
        try {
          System.Diagnostics.Process.Start(uriText);
        }
        catch(Exception exception) {
          String caption = "Process Failed";
          MessageBoxIcon messageBoxIcon = MessageBoxIcon.Hand;
          MessageBoxButtons messageBoxButtons = MessageBoxButtons.YesNo;
          String message = "The process failed to start. Would you like to try it again?" + Environment.NewLine +
            exception.ToString();

          DialogResult dialogResult = ShowMessageDialog(message, caption, messageBoxButtons, messageBoxIcon);
          if(dialogResult == DialogResult.Yes)
            repeat = true;
          else
            repeat = false;
        }
      } while(repeat);
    }

    /// <summary>
    /// Does nothing except trace an error unless the device is a network device and the web page is
    /// enabled.
    /// </summary>
    private void linkLabelWebPage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      const String methodName = "::linkLabelWebPage_LinkClicked";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      INetworkDevice networkDevice = Device as INetworkDevice;
      if(networkDevice == null || WebPageEnabled == false) {
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName);
        return;
      }

      startBrowserProcess();
    }

    /// <summary>
    /// Attached subscribers take priority. Without them the button toggles the device: a connected
    /// device is closed with a reason text, and a not-connected one is connected.
    /// </summary>
    private void buttonConnect_Click(object sender, EventArgs e) {
      const String methodName = "::buttonConnect_Click";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      if(ButtonConnectClick != null) {
        ButtonConnectClick(this, e);
      }
      else if(Device == null) {
        Debugging.TRACE_EVENT(TraceEventType.Error, 2,
            className + methodName + ": Device == null");
      }
      else if(Device.NotConnected == false) {
        SetControlText(ButtonConnect, StringResourceManager.Instance.Connect);
        Device.Close("User initiated close.");
      }
      else {
        // A failed Connect is only traced as a warning; no dialog is shown.
        try {
          SetControlText(ButtonConnect, StringResourceManager.Instance.Disconnect);
          Device.Connect();
        }
        catch(Exception exception) {
          Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
            className + methodName + ": Failed to connect: " + exception.Message);
        }
      }
    }

    /// <summary>
    /// Uses the same checks as the link click. The tooltip shows the URI that a click would open.
    /// </summary>
    private void linkLabelWebPage_MouseEnter(object sender, EventArgs e) {
      const String methodName = "::linkLabelWebPage_MouseEnter";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      INetworkDevice networkDevice = Device as INetworkDevice;
      if(networkDevice == null || WebPageEnabled == false) {
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName);
        return;
      }

      // Get the cursor position and translate it to the client's coordinates.
      Point toolTipLocation = PointToClient(Control.MousePosition);

      // Show the tool tip below the mouse cursor.
      toolTip1.Show(GetWebPageUriText(), this, toolTipLocation.X, toolTipLocation.Y + toolTipOffsetY);
    }

    /// <summary>
    /// Hides the tooltip shown by MouseEnter.
    /// </summary>
    private void linkLabelWebPage_MouseLeave(object sender, EventArgs e) {
      const String methodName = "::linkLabelWebPage_MouseLeave";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Hide the tool tip.
      toolTip1.Hide(this);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // The designer components are released only on an explicit dispose; the browser dialog is
      // released in both cases through dispose().
      if(disposing && (components != null)) {
        components.Dispose();
      }

      base.Dispose(disposing);

      // Clean up locally declared members.
      dispose();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components             = new System.ComponentModel.Container();
      this.LabelNotConnected      = new System.Windows.Forms.Label();
      this.LinkLabelWebPage       = new System.Windows.Forms.LinkLabel();
      this.ButtonConnect          = new System.Windows.Forms.Button();
      this.toolTip1               = new System.Windows.Forms.ToolTip(this.components);

      (( System.ComponentModel.ISupportInitialize ) ( this.DataGridViewMain )).BeginInit();
      this.PanelMain.SuspendLayout();
      this.SuspendLayout();

      this.DataGridViewMain.Margin = new System.Windows.Forms.Padding( 5, 5, 0, 5 );
      this.DataGridViewMain.RowTemplate.Height = 24;
      this.DataGridViewMain.Size = new System.Drawing.Size( 565, 464 );

      this.PanelMain.Controls.Add( this.ButtonConnect );
      this.PanelMain.Controls.Add( this.LabelNotConnected );
      this.PanelMain.Controls.Add( this.LinkLabelWebPage );
      this.PanelMain.Margin = new System.Windows.Forms.Padding( 9, 7, 9, 7 );
      this.PanelMain.Size = new System.Drawing.Size( 565, 507 );
      this.PanelMain.Controls.SetChildIndex( this.LinkLabelWebPage, 0 );
      this.PanelMain.Controls.SetChildIndex( this.LabelNotConnected, 0 );
      this.PanelMain.Controls.SetChildIndex( this.ButtonConnect, 0 );
      this.PanelMain.Controls.SetChildIndex( this.DataGridViewMain, 0 );

      this.LabelNotConnected.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.LabelNotConnected.AutoSize = true;
      this.LabelNotConnected.Location = new System.Drawing.Point(260, 263);
      this.LabelNotConnected.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.LabelNotConnected.Name = "LabelNotConnected";
      this.LabelNotConnected.Size = new System.Drawing.Size(102, 17);
      this.LabelNotConnected.TabIndex = 29;
      this.LabelNotConnected.Text = StringResourceManager.Instance.NotConnected;
      this.LabelNotConnected.Visible = false;

      this.LinkLabelWebPage.Anchor = ((System.Windows.Forms.AnchorStyles)
        ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.LinkLabelWebPage.AutoSize = true;
      this.LinkLabelWebPage.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.LinkLabelWebPage.Location = new System.Drawing.Point(4, 481);
      this.LinkLabelWebPage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.LinkLabelWebPage.Name = "LinkLabelWebPage";
      this.LinkLabelWebPage.Size = new System.Drawing.Size(248, 17);
      this.LinkLabelWebPage.TabIndex = 34;
      this.LinkLabelWebPage.TabStop = true;
      this.LinkLabelWebPage.Text = StringResourceManager.Instance.OpenDeviceWebPage;
      this.LinkLabelWebPage.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelWebPage_LinkClicked);
      this.LinkLabelWebPage.MouseEnter += new EventHandler(this.linkLabelWebPage_MouseEnter);
      this.LinkLabelWebPage.MouseLeave += new EventHandler(this.linkLabelWebPage_MouseLeave);

      this.ButtonConnect.Anchor = ((System.Windows.Forms.AnchorStyles)
        ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ButtonConnect.Location = new System.Drawing.Point(461, 475);
      this.ButtonConnect.Margin = new System.Windows.Forms.Padding(4);
      this.ButtonConnect.Name = "ButtonConnect";
      this.ButtonConnect.Size = new System.Drawing.Size(100, 28);
      this.ButtonConnect.TabIndex = 35;
      this.ButtonConnect.Text = StringResourceManager.Instance.Connect;
      this.ButtonConnect.UseVisualStyleBackColor = true;
      this.ButtonConnect.Click += new EventHandler(this.buttonConnect_Click);

      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Margin = new System.Windows.Forms.Padding(1, 1, 5, 1);
      this.Name = className;
      this.Size = new System.Drawing.Size(565, 507);
      (( System.ComponentModel.ISupportInitialize ) ( this.DataGridViewMain )).EndInit();
      this.PanelMain.ResumeLayout(false);
      this.PanelMain.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion
    #endregion

    #region Designer objects
    /// <summary>
    /// These designer controls are protected, so derived classes can reach them.
    /// </summary>
    protected System.Windows.Forms.Label LabelNotConnected;
    protected System.Windows.Forms.LinkLabel LinkLabelWebPage;
    protected System.Windows.Forms.Button ButtonConnect;
    private ToolTip toolTip1;
    #endregion

    #region Dialog web browser members
    /// <summary>
    /// Null until assigned. UpdateDialogWebBrowser and dispose skip it while it is null or already
    /// disposed.
    /// </summary>
    private DialogWebBrowser dialogWebBrowser;
    #endregion
  }
}
