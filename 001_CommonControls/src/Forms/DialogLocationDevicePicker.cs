/*
 * Lets the user pick a device from an IDeviceManager and enter a latitude, longitude and heading.
 * The owner sets DeviceManager, and may set Latitude and Longitude, before showing the dialog;
 * after OK it reads the values back. Combo item i is DeviceList[i] because the list is filled in
 * the manager's order, so SelectedIndex indexes straight back into the manager. Values set from
 * code are clamped to each control's range instead of throwing. Choosing a location device copies
 * its heading into the heading box.
 */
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

		private ComboBox comboBoxDevice;
		private NumericUpDown numericUpDownLatitude;
		private NumericUpDown numericUpDownLongitude;
		private NumericUpDown numericUpDownHeading;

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
				// Clearing first means a new manager, or null, leaves no entries from the previous
				// one.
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
					// This raises SelectedIndexChanged, because the handler is attached in the
					// constructor, so the first device's heading is loaded straight away.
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
			// The name wins; the IP address is used only for an unnamed network device, and any
			// other unnamed device shows its empty name.
			if (string.IsNullOrEmpty(text) && networkDevice != null)
			{
				text = networkDevice.RemoteIpAddress;
			}
			return text;
		}

		private void SetControlValue(NumericUpDown control, decimal value)
		{
			// The NumericUpDown.Value setter throws outside Minimum..Maximum, so 95 for latitude
			// becomes 90 and -200 for longitude becomes -180.
			value = Math.Max(control.Minimum, Math.Min(control.Maximum, value));
			if (control.Value != value) control.Value = value;
		}

		private void comboBoxDevice_SelectedIndexChanged(object sender, EventArgs e)
		{
			const string methodName = "::comboBoxDevice_SelectedIndexChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName);

			// The index is checked against DeviceCount as well, so a combo item with no matching
			// device in the list is ignored.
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

		/// <summary>
		/// Gives a symmetric range: a limit of 90 yields -90 to 90 with six decimals; the heading
		/// box later raises its minimum to 0.
		/// </summary>
		private NumericUpDown newCoordinate(string name, int limit)
		{
			NumericUpDown numericUpDown = new NumericUpDown();
			numericUpDown.Name = name;
			numericUpDown.DecimalPlaces = 6;
			numericUpDown.Increment = 0.0001M;
			numericUpDown.Minimum = -limit;
			numericUpDown.Maximum = limit;
			return numericUpDown;
		}

		private void InitializeComponent()
		{
			this.comboBoxDevice = new ComboBox();
			this.numericUpDownLatitude = newCoordinate("numericUpDownLatitude", 90);
			this.numericUpDownLongitude = newCoordinate("numericUpDownLongitude", 180);
			this.numericUpDownHeading = newCoordinate("numericUpDownHeading", 360);
			this.numericUpDownHeading.Minimum = 0;
			this.numericUpDownHeading.DecimalPlaces = 1;
			this.numericUpDownHeading.Increment = 1;
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();

			this.comboBoxDevice.Name = "comboBoxDevice";
			this.comboBoxDevice.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxDevice.SelectedIndexChanged += new EventHandler(this.comboBoxDevice_SelectedIndexChanged);
			Button buttonOk = DialogFields.Fill(this, this.PanelMain,
				new string[] { StringResourceManager.Instance.Device, StringResourceManager.Instance.Latitude, StringResourceManager.Instance.Longitude, StringResourceManager.Instance.Heading },
				new Control[] { this.comboBoxDevice, this.numericUpDownLatitude, this.numericUpDownLongitude, this.numericUpDownHeading });
			buttonOk.DialogResult = DialogResult.OK;

			this.ClientSize = new System.Drawing.Size(320, 190);
			this.Name = className;
			this.Text = StringResourceManager.Instance.DeviceLocation;
			this.PanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
