using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonControls.Forms
{
	/// <summary>
	/// Asks for the name, IP address and control port of a network device. On OK, NetworkDevice
	/// holds a new NetworkStreamInterfaceDevice with those values; an address that is not a
	/// dotted IPv4 address is refused with an error and the dialog stays open.
	/// </summary>
	public class DialogAddNewNetworkDevice : DialogBase
	{
		private const string className = "DialogAddNewNetworkDevice";

		private TableLayoutPanel tableLayoutPanel;
		private TextBox textBoxDeviceName;
		private TextBox textBoxIpAddress;
		private NumericUpDown numericUpDownControlPort;
		private Button buttonOk;
		private Button buttonCancel;

		public DialogAddNewNetworkDevice()
		{
			const string methodName = "::DialogAddNewNetworkDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName);

			InitializeComponent();
		}

		/// <summary>
		/// The device made on OK; null until then.
		/// </summary>
		public NetworkStreamInterfaceDevice NetworkDevice { get; private set; }

		private void buttonOk_Click(object sender, EventArgs e)
		{
			const string methodName = "::buttonOk_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName);

			string ipAddress = textBoxIpAddress.Text.Trim();
			if (!CommonUtilities.IsValidIpVersion4Address(ipAddress))
			{
				ShowErrorDialog(StringResourceManager.Instance.IpAddress + ": " + ipAddress);
				return;
			}

			NetworkStreamInterfaceDevice device = new NetworkStreamInterfaceDevice();
			device.DeviceName = textBoxDeviceName.Text.Trim();
			device.RemoteIpAddress = ipAddress;
			device.RemotePort = (int)numericUpDownControlPort.Value;
			NetworkDevice = device;

			DialogResult = DialogResult.OK;
			Close();
		}

		private Label newLabel(string text)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			label.Text = text;
			return label;
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel = new TableLayoutPanel();
			this.textBoxDeviceName = new TextBox();
			this.textBoxIpAddress = new TextBox();
			this.numericUpDownControlPort = new NumericUpDown();
			this.buttonOk = new Button();
			this.buttonCancel = new Button();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();

			this.textBoxDeviceName.Name = "textBoxDeviceName";
			this.textBoxDeviceName.Dock = DockStyle.Fill;
			this.textBoxIpAddress.Name = "textBoxIpAddress";
			this.textBoxIpAddress.Dock = DockStyle.Fill;
			this.numericUpDownControlPort.Name = "numericUpDownControlPort";
			this.numericUpDownControlPort.Minimum = 1;
			this.numericUpDownControlPort.Maximum = 65535;
			this.numericUpDownControlPort.Value = 23;

			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Text = StringResourceManager.Instance.OK;
			this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Text = StringResourceManager.Instance.Cancel;
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Padding = new Padding(6);
			this.tableLayoutPanel.Controls.Add(newLabel(StringResourceManager.Instance.DeviceName), 0, 0);
			this.tableLayoutPanel.Controls.Add(this.textBoxDeviceName, 1, 0);
			this.tableLayoutPanel.Controls.Add(newLabel(StringResourceManager.Instance.IpAddress), 0, 1);
			this.tableLayoutPanel.Controls.Add(this.textBoxIpAddress, 1, 1);
			this.tableLayoutPanel.Controls.Add(newLabel(StringResourceManager.Instance.ControlPort), 0, 2);
			this.tableLayoutPanel.Controls.Add(this.numericUpDownControlPort, 1, 2);
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Dock = DockStyle.Fill;
			buttons.AutoSize = true;
			buttons.Controls.Add(this.buttonCancel);
			buttons.Controls.Add(this.buttonOk);
			this.tableLayoutPanel.Controls.Add(buttons, 0, 3);
			this.tableLayoutPanel.SetColumnSpan(buttons, 2);

			this.PanelMain.Dock = DockStyle.Fill;
			this.PanelMain.Controls.Add(this.tableLayoutPanel);
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(320, 150);
			this.Name = className;
			this.Text = StringResourceManager.Instance.AddNewNetworkDevice;
			this.PanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
