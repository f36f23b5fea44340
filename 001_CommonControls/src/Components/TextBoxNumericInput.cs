using System.Globalization;
using System.Windows.Forms;

namespace CommonControls.Components
{
	/// <summary>
	/// A text box that takes only a number, with the range and units it is sized for.
	/// </summary>
	public class TextBoxNumericInput : TextBox
	{
		public double Minimum { get; set; }
		public double Maximum { get; set; }
		public string Units { get; set; }

		/// <summary>
		/// Lets through digits, the decimal separator, a minus sign and control keys only.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			string separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			e.Handled = !(char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar) || e.KeyChar == '-' || separator.IndexOf(e.KeyChar) >= 0);
			base.OnKeyPress(e);
		}
	}
}
