/*
 * Makes a PictureBox behave as a flat button. Entering the control turns on the border and a hover
 * back colour, and leaving it restores transparency and hides the tool tip. Left-button down and
 * up switch between the pressed and hover colours and set leftClick, which OnClick reads to drop
 * clicks from other buttons. Hovering shows ToolTipText through a ToolTip placed below the cursor
 * in the parent's coordinates, and toolTipVisible tracks whether it is shown. When the control is
 * disabled and has an image, OnPaint redraws that image through a grayscale matrix that
 * initializeProperties builds once.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CommonLibrary;
using System.ComponentModel;

namespace CommonControls.Components
{
	public class PictureBoxButton : PictureBox
	{
		private const string className = "PictureBoxButton";
		private Color borderColor;
		private Color backColorMouseDown;
		private Color backColorMouseUp;
		private bool toolTipVisible;
		private bool drawBorder;
		private const int toolTipOffsetX = 0;
		private const int toolTipOffsetY = 32;
		/// <summary>
		/// Set by the most recent mouse down or up: true for the left button and false for any
		/// other, so a right-button release makes OnClick drop the click.
		/// </summary>
		bool leftClick;
		/// <summary>
		/// Built once in initializeProperties and reused on every paint of a disabled image.
		/// </summary>
		private ImageAttributes grayScaleAttributes;


		public PictureBoxButton() :
			base()
		{
			string methodName = "::PictureBoxButton";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			InitializeComponent();
			// Runs after InitializeComponent, which sets BackColor to Transparent, the same colour
			// OnMouseLeave restores.
			initializeProperties();
		}

		protected override void OnClick(EventArgs e)
		{
			string methodName = "::OnClick";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			// Clicks are passed on only when the preceding down and up were left-button, so Click
			// handlers never see right or middle clicks.
			if (leftClick)
			{
				hideToolTip();
				toolTipVisible = true;
				base.OnClick(e);
			}

		}

		protected override void OnMouseHover(EventArgs e)
		{
			string methodName = "::OnMouseHover";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			showToolTip();
			base.OnMouseHover(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			string methodName = "::OnMouseEnter";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			drawBorder = true;
			base.OnMouseEnter(e);
			this.BackColor = backColorMouseUp;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			string methodName = "::OnMouseLeave";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			drawBorder = false;
			hideToolTip();
			base.OnMouseLeave(e);
			this.BackColor = Color.Transparent;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			string methodName = "::OnMouseDown";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			// Non-left presses are not passed to base, so MouseDown subscribers see only the left
			// button.
			if (e.Button == MouseButtons.Left)
			{
				leftClick = true;
				base.OnMouseDown(e);
				this.BackColor = backColorMouseDown;
			}			
			else
			{
				leftClick = false;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			string methodName = "::OnMouseUp";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			
			if (e.Button == MouseButtons.Left)
			{
				leftClick = true;
				base.OnMouseUp(e);
				this.BackColor = backColorMouseUp;
			}
			else
			{
				leftClick = false;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			string methodName = "::OnMouseMove";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName + ": (" + e.X.ToString() + ", " + e.Y.ToString() + ")");

			//Get the mouse position in  Screen Co ordinates    
			Point mcurAbs = Cursor.Position;
			//Now Transform it to client ordinates    
			Point mcurClient = this.PointToClient(mcurAbs);

			//Checking the Mouse position.
			if ((mcurClient.X >= 0 && mcurClient.X <= this.Width) &&
				mcurClient.Y >= 0 && mcurClient.Y <= this.Height)
			{
				//User is inside the control
				MouseInsideControl = true;
			}
			else
			{
				// Bounds use <= Width and <= Height, so for a control 32 wide both x = 0 and x =
				// 32 count as inside.
				MouseInsideControl = false;
			}

			base.OnMouseMove(e);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			string methodName = "::OnPaint";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			base.OnPaint(pe);

		 	// Drawn after base.OnPaint so the border sits on top of the image.
		 	if(drawBorder)
				ControlPaint.DrawBorder(pe.Graphics, this.ClientRectangle, borderColor, ButtonBorderStyle.Solid);

			if (this.Image != null)
			{
				if (!this.Enabled)
				{
					// Paints over the image that base.OnPaint already drew, so only the grayscale
					// copy drawn next remains visible.
					pe.Graphics.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), 0, 0, this.Width, this.Height);
					Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
					pe.Graphics.DrawImage(this.Image, rect, 0, 0, this.Image.Width, this.Image.Height, GraphicsUnit.Pixel, this.grayScaleAttributes);
				}
			}
		}	

		#region Overrideable Methods
		protected virtual void UpdateToolTip()
		{
			string methodName = "::UpdateToolTip";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			// Re-shows only a tip that is already up, which lets a derived class change
			// ToolTipText and refresh it without popping a tip the user never hovered for.
			if (toolTipVisible)
			{
				hideToolTip();
				showToolTip();
			}
		}
		#endregion

		#region Properties
		[Description("The tool tip text for this button"),
		Localizable(true),
		DefaultValue("")]
		public string ToolTipText { get; set; }
		#endregion

		#region Member Variables
		private void initializeProperties()
		{
			string methodName = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			ToolTipText = string.Empty;
			toolTipVisible = false;
			drawBorder = false;
			borderColor = System.Drawing.SystemColors.Highlight;
			backColorMouseDown = System.Drawing.SystemColors.GradientActiveCaption;
			backColorMouseUp = System.Drawing.SystemColors.GradientInactiveCaption;
			MouseInsideControl = false;
			leftClick = false;

			// Each output channel gets 0.3 R + 0.59 G + 0.11 B, so pure red (1,0,0) becomes gray
			// (0.3,0.3,0.3).
			float[][] floatArray = { 
								new float[] {0.3f, 0.3f, 0.3f, 0, 0},
								new float[] {0.59f, 0.59f, 0.59f, 0, 0},
								new float[] {0.11f, 0.11f, 0.11f, 0, 0},
								new float[] {0, 0, 0, 1, 0},
								new float[] {0, 0, 0, 0, 1}
								};

			ColorMatrix grayScaleColorMatrix = new ColorMatrix(floatArray);
			// Scales alpha to 30%, so the disabled image is drawn faded over the control-coloured
			// fill.
			grayScaleColorMatrix.Matrix33 = 0.3f;
			grayScaleAttributes = new ImageAttributes();
			grayScaleAttributes.SetColorMatrix(grayScaleColorMatrix);

		}
		#endregion

		#region Private Methods
		private void showToolTip()
		{
			string methodName = "::showToolTip";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			// With no text nothing is shown and toolTipVisible keeps its previous value.
			if (ToolTipText == null || ToolTipText == String.Empty)
				return;

			Control parent = this.Parent;
			Point mcurAbs = Cursor.Position;
			// The tip is shown on the parent, so the cursor is converted to parent client
			// coordinates. With the cursor at parent point (100, 50), the tip appears at (100,
			// 82).
			Point mcurClient = parent.PointToClient(mcurAbs);
			toolTip.Show(ToolTipText, parent, mcurClient.X, mcurClient.Y + toolTipOffsetY);
			toolTipVisible = true;
		}

		private void hideToolTip()
		{
			string methodName = "::hideToolTip";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)ProjectTrace.GI, className + methodName);

			Control parent = this.Parent;
			// Hides on the parent, the same window that showToolTip used.
			toolTip.Hide(parent);
			toolTipVisible = false;
		}
		
		#endregion

		/// <summary>
		/// Updated on every mouse move from the cursor position, and readable by derived classes.
		/// </summary>
		protected bool MouseInsideControl;

		#region Component Designer generated code
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container owns toolTip, so disposing the container also disposes the
			// tip.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			// 
			// toolTip
			// 
			this.toolTip.UseFading = true;
			this.toolTip.UseAnimation = false;
			// 
			// PictureBoxButton
			//
			this.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Padding = new System.Windows.Forms.Padding(0);
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.BackColor = System.Drawing.Color.Transparent;
		}
		#endregion
		// the tool tip used to show when someone hovers over the button
		private System.Windows.Forms.ToolTip toolTip;
		// component requirec by the Visual Studio IDE
		private System.ComponentModel.IContainer components = null;
		#endregion
	}
}
