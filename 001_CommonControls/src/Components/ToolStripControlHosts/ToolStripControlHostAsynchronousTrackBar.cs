using System;
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Tool strip item holding a TrackBar and a label for its value text. ValueChanged follows
	/// every move; MouseUp tells when the user lets go, so a caller can apply the value then.
	/// </summary>
	public class ToolStripControlHostAsynchronousTrackBar : ToolStripControlHostBase
	{
		private TrackBar trackBar;
		private Label labelValue;

		public event EventHandler ValueChanged;
		public new event MouseEventHandler MouseUp;

		public ToolStripControlHostAsynchronousTrackBar()
		{
			trackBar = new TrackBar();
			trackBar.Name = "trackBar";
			trackBar.TickStyle = TickStyle.None;
			trackBar.ValueChanged += (sender, e) => ValueChanged?.Invoke(this, e);
			trackBar.MouseUp += (sender, e) => MouseUp?.Invoke(this, e);
			labelValue = new Label();
			labelValue.Name = "labelValue";
			AddRange(new Control[] { trackBar, labelValue });
		}

		public int Minimum
		{
			get { return trackBar.Minimum; }
			set { trackBar.Minimum = value; }
		}

		public int Maximum
		{
			get { return trackBar.Maximum; }
			set { trackBar.Maximum = value; }
		}

		public int Value
		{
			get { return trackBar.Value; }
			set { trackBar.Value = value; }
		}

		public int TickFrequency
		{
			get { return trackBar.TickFrequency; }
			set { trackBar.TickFrequency = value; }
		}

		/// <summary>
		/// The value text shown beside the track bar.
		/// </summary>
		public override string Text
		{
			get { return labelValue.Text; }
			set { labelValue.Text = value; }
		}

		public string Units { get; set; }
	}
}
