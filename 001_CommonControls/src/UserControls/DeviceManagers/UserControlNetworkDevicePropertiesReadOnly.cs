/*
 * Shows five network device values as read-only text boxes, each under its caption, stacked in a
 * single-column table built in code by InitializeComponent. Callers push values through the
 * write-only properties, which hand the text to SetControlText; Clear empties every box and
 * DisableStreamPort greys out the last one.
 */
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.UserControls.DeviceManagers
{
	/// <summary>
	/// Read-only view of a network device: name, MAC address, IP address, control port and stream
	/// port, each a caption above a read-only text box.
	/// </summary>
	public class UserControlNetworkDevicePropertiesReadOnly : UserControlBase
	{
		private const string className = "UserControlNetworkDevicePropertiesReadOnly";

		/// <summary>
		/// Must exist before addField runs, since every field is added to it.
		/// </summary>
		private TableLayoutPanel tableLayoutPanel;
		private TextBox textBoxDeviceName;
		private TextBox textBoxMacAddress;
		private TextBox textBoxIpAddress;
		private TextBox textBoxControlPort;
		private TextBox textBoxStreamPort;

		public UserControlNetworkDevicePropertiesReadOnly()
		{
			const string methodName = "::UserControlNetworkDevicePropertiesReadOnly";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		public string DeviceName
		{
			set { SetControlText(textBoxDeviceName, value); }
		}

		public string MacAddress
		{
			set { SetControlText(textBoxMacAddress, value); }
		}

		public string IpAddress
		{
			set { SetControlText(textBoxIpAddress, value); }
		}

		public int ControlPort
		{
			// The port number is shown as its decimal text, so 8080 appears as "8080".
			set { SetControlText(textBoxControlPort, value.ToString()); }
		}

		/// <summary>
		/// Empties every field.
		/// </summary>
		public void Clear()
		{
			const string methodName = "::Clear";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// Covers all five boxes, the stream port included.
			foreach (TextBox textBox in new TextBox[] { textBoxDeviceName, textBoxMacAddress, textBoxIpAddress, textBoxControlPort, textBoxStreamPort })
			{
				SetControlText(textBox, string.Empty);
			}
		}

		/// <summary>
		/// Greys out the stream port; Enable and Disable of the whole panel leave it so.
		/// </summary>
		public void DisableStreamPort()
		{
			const string methodName = "::DisableStreamPort";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			SetControlEnableState(textBoxStreamPort, false);
		}

		/// <summary>
		/// Adds a caption and its box as two consecutive cells; with one column each takes its own
		/// row, so the call order sets the top-to-bottom order of the fields. The box docks to the
		/// top so it spans the column width.
		/// </summary>
		private TextBox addField(string caption, string name)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Margin = new Padding(2, 2, 2, 0);
			label.Text = caption;
			TextBox textBox = new TextBox();
			textBox.Name = name;
			textBox.ReadOnly = true;
			textBox.Dock = DockStyle.Top;
			textBox.Margin = new Padding(2, 0, 2, 2);
			tableLayoutPanel.Controls.Add(label);
			tableLayoutPanel.Controls.Add(textBox);
			return textBox;
		}

		/// <summary>
		/// Creates tableLayoutPanel before the addField calls that fill it, with layout suspended
		/// so the rows are placed once, when layout resumes.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new TableLayoutPanel();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();

			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.textBoxDeviceName = addField(StringResourceManager.Instance.DeviceName, "textBoxDeviceName");
			this.textBoxMacAddress = addField(StringResourceManager.Instance.MacAddress, "textBoxMacAddress");
			this.textBoxIpAddress = addField(StringResourceManager.Instance.IpAddress, "textBoxIpAddress");
			this.textBoxControlPort = addField(StringResourceManager.Instance.ControlPort, "textBoxControlPort");
			this.textBoxStreamPort = addField(StringResourceManager.Instance.StreamPort, "textBoxStreamPort");

			this.PanelMain.Controls.Add(this.tableLayoutPanel);
			this.Name = className;
			this.Size = new System.Drawing.Size(146, 199);
			this.PanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
