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

		private TextBox textBoxDeviceName;
		private TextBox textBoxIpAddress;
		private NumericUpDown numericUpDownControlPort;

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

		private void InitializeComponent()
		{
			this.textBoxDeviceName = new TextBox();
			this.textBoxIpAddress = new TextBox();
			this.numericUpDownControlPort = new NumericUpDown();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();

			this.textBoxDeviceName.Name = "textBoxDeviceName";
			this.textBoxIpAddress.Name = "textBoxIpAddress";
			this.numericUpDownControlPort.Name = "numericUpDownControlPort";
			this.numericUpDownControlPort.Minimum = 1;
			this.numericUpDownControlPort.Maximum = 65535;
			this.numericUpDownControlPort.Value = 23;
			Button buttonOk = DialogFields.Fill(this, this.PanelMain,
				new string[] { StringResourceManager.Instance.DeviceName, StringResourceManager.Instance.IpAddress, StringResourceManager.Instance.ControlPort },
				new Control[] { this.textBoxDeviceName, this.textBoxIpAddress, this.numericUpDownControlPort });
			buttonOk.Click += new EventHandler(this.buttonOk_Click);

			this.ClientSize = new System.Drawing.Size(320, 150);
			this.Name = className;
			this.Text = StringResourceManager.Instance.AddNewNetworkDevice;
			this.PanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
