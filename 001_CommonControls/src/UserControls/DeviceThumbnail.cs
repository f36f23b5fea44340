using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace CommonControls.UserControls
{
	/// <summary>
	/// A device tile: a panel holding the device picture and its caption below it. A
	/// ThumbnailLayoutEngine stretches it to the width of its parent panel and places the parts.
	/// </summary>
	public class DeviceThumbnail : UserControl
	{
		public static readonly Size DEFAULT_SIZE = new Size(128, 120);

		private readonly ThumbnailLayoutEngine layoutEngine = new ThumbnailLayoutEngine();
		private Panel panelMain;
		private PictureBox pictureBoxMain;
		private Label labelMain;

		public DeviceThumbnail()
		{
			pictureBoxMain = new PictureBox();
			pictureBoxMain.Name = "pictureBoxMain";
			pictureBoxMain.Location = new Point(3, 3);
			pictureBoxMain.Size = new Size(90, 90);
			pictureBoxMain.SizeMode = PictureBoxSizeMode.Zoom;

			labelMain = new Label();
			labelMain.Name = "labelMain";
			labelMain.AutoSize = true;

			panelMain = new Panel();
			panelMain.Name = "panelMain";
			panelMain.Controls.Add(pictureBoxMain);
			panelMain.Controls.Add(labelMain);

			Controls.Add(panelMain);
			Name = "DeviceThumbnail";
			Size = DEFAULT_SIZE;
		}

		/// <summary>
		/// The device picture.
		/// </summary>
		public Image Image
		{
			get { return pictureBoxMain.Image; }
			set { pictureBoxMain.Image = value; }
		}

		/// <summary>
		/// The caption under the picture.
		/// </summary>
		public override string Text
		{
			get { return labelMain.Text; }
			set { labelMain.Text = value; }
		}

		public override LayoutEngine LayoutEngine
		{
			get { return layoutEngine; }
		}

		/// <summary>
		/// As wide as offered, DEFAULT_SIZE high.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			return new Size(proposedSize.Width, DEFAULT_SIZE.Height);
		}
	}
}
