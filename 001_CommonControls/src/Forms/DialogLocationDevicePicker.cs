using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonControls.Forms
{
	/// <summary>
	/// Picks a device of a device manager and the latitude, longitude and heading to give it.
	/// Devices are listed by name, or by IP address when they have none; SelectedDevice is that
	/// text and SelectedIndex its place in the manager's list. Picking a location device shows its
	/// current heading.
	/// </summary>
	public class DialogLocationDevicePicker : DialogBase
	{
		private const string className = "DialogLocationDevicePicker";

		private IDeviceManager deviceManager;

		private TableLayoutPanel tableLayoutPanel;
		private ComboBox comboBoxDevice;
		private NumericUpDown numericUpDownLatitude;
		private NumericUpDown numericUpDownLongitude;
		private NumericUpDown numericUpDownHeading;
		private Button buttonOk;
		private Button buttonCancel;

		public DialogLocationDevicePicker()
		{
			const string methodName = "::DialogLocationDevicePicker";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName);

			InitializeComponent();
		}

		public double Latitude
		{
			get { return (double)numericUpDownLatitude.Value; }
			set { SetControlValue(numericUpDownLatitude, (decimal)value); }
		}

		public double Longitude
		{
			get { return (double)numericUpDownLongitude.Value; }
			set { SetControlValue(numericUpDownLongitude, (decimal)value); }
		}

		public double Heading
		{
			get { return (double)numericUpDownHeading.Value; }
		}

		/// <summary>
		/// Lists the manager's devices and selects the first.
		/// </summary>
		public IDeviceManager DeviceManager
		{
			set
			{
				deviceManager = value;
				comboBoxDevice.Items.Clear();
				if (deviceManager == null)
				{
					return;
				}
				foreach (ICommunicationsDevice device in deviceManager.DeviceList)
				{
					comboBoxDevice.Items.Add(getDeviceText(device));
				}
				if (comboBoxDevice.Items.Count > 0)
				{
					comboBoxDevice.SelectedIndex = 0;
				}
			}
		}

		public int SelectedIndex
		{
			get { return comboBoxDevice.SelectedIndex; }
		}

		public string SelectedDevice
		{
			get { return comboBoxDevice.Text; }
		}

		private static string getDeviceText(ICommunicationsDevice device)
		{
			string text = device.DeviceName;
			INetworkDevice networkDevice = device as INetworkDevice;
			if (string.IsNullOrEmpty(text) && networkDevice != null)
			{
				text = networkDevice.RemoteIpAddress;
			}
			return text;
		}

		private void SetControlValue(NumericUpDown control, decimal value)
		{
			value = Math.Max(control.Minimum, Math.Min(control.Maximum, value));
			if (control.Value != value) control.Value = value;
		}

		private void comboBoxDevice_SelectedIndexChanged(object sender, EventArgs e)
		{
			const string methodName = "::comboBoxDevice_SelectedIndexChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName);

			if (deviceManager == null || comboBoxDevice.SelectedIndex < 0 || comboBoxDevice.SelectedIndex >= deviceManager.DeviceCount)
			{
				return;
			}
			ILocationDevice locationDevice = deviceManager.DeviceList[comboBoxDevice.SelectedIndex] as ILocationDevice;
			if (locationDevice != null)
			{
				SetControlValue(numericUpDownHeading, (decimal)locationDevice.Heading);
			}
		}

		private Label newLabel(string text)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			label.Text = text;
			return label;
		}

		private NumericUpDown newCoordinate(string name, int limit)
		{
			NumericUpDown numericUpDown = new NumericUpDown();
			numericUpDown.Name = name;
			numericUpDown.DecimalPlaces = 6;
			numericUpDown.Increment = 0.0001M;
			numericUpDown.Minimum = -limit;
			numericUpDown.Maximum = limit;
			numericUpDown.Dock = DockStyle.Fill;
			return numericUpDown;
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel = new TableLayoutPanel();
			this.comboBoxDevice = new ComboBox();
			this.numericUpDownLatitude = newCoordinate("numericUpDownLatitude", 90);
			this.numericUpDownLongitude = newCoordinate("numericUpDownLongitude", 180);
			this.numericUpDownHeading = newCoordinate("numericUpDownHeading", 360);
			this.numericUpDownHeading.Minimum = 0;
			this.numericUpDownHeading.DecimalPlaces = 1;
			this.numericUpDownHeading.Increment = 1;
			this.buttonOk = new Button();
			this.buttonCancel = new Button();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();

			this.comboBoxDevice.Name = "comboBoxDevice";
			this.comboBoxDevice.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxDevice.Dock = DockStyle.Fill;
			this.comboBoxDevice.SelectedIndexChanged += new EventHandler(this.comboBoxDevice_SelectedIndexChanged);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Text = StringResourceManager.Instance.OK;
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Text = StringResourceManager.Instance.Cancel;
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Padding = new Padding(6);
			this.tableLayoutPanel.Controls.Add(newLabel(StringResourceManager.Instance.Device), 0, 0);
			this.tableLayoutPanel.Controls.Add(this.comboBoxDevice, 1, 0);
			this.tableLayoutPanel.Controls.Add(newLabel(StringResourceManager.Instance.Latitude), 0, 1);
			this.tableLayoutPanel.Controls.Add(this.numericUpDownLatitude, 1, 1);
			this.tableLayoutPanel.Controls.Add(newLabel(StringResourceManager.Instance.Longitude), 0, 2);
			this.tableLayoutPanel.Controls.Add(this.numericUpDownLongitude, 1, 2);
			this.tableLayoutPanel.Controls.Add(newLabel(StringResourceManager.Instance.Heading), 0, 3);
			this.tableLayoutPanel.Controls.Add(this.numericUpDownHeading, 1, 3);
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Dock = DockStyle.Fill;
			buttons.AutoSize = true;
			buttons.Controls.Add(this.buttonCancel);
			buttons.Controls.Add(this.buttonOk);
			this.tableLayoutPanel.Controls.Add(buttons, 0, 4);
			this.tableLayoutPanel.SetColumnSpan(buttons, 2);

			this.PanelMain.Dock = DockStyle.Fill;
			this.PanelMain.Controls.Add(this.tableLayoutPanel);
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(320, 190);
			this.Name = className;
			this.Text = StringResourceManager.Instance.DeviceLocation;
			this.PanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
