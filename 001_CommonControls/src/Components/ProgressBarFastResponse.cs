using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Components
{
	/// <summary>
	/// A level bar that paints each new percentage at once, without the animation of ProgressBar.
	/// </summary>
	public class ProgressBarFastResponse : Control
	{
		private int percentage;

		public ProgressBarFastResponse()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// 0 to 100; other values are clamped.
		/// </summary>
		public int Percentage
		{
			get { return percentage; }
			set
			{
				int clamped = Math.Max(0, Math.Min(100, value));
				if (percentage != clamped)
				{
					percentage = clamped;
					Invalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle bounds = ClientRectangle;
			e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
			Rectangle chunk = new Rectangle(bounds.X, bounds.Y, bounds.Width * percentage / 100, bounds.Height);
			e.Graphics.FillRectangle(SystemBrushes.Highlight, chunk);
			ControlPaint.DrawBorder(e.Graphics, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}
	}
}
