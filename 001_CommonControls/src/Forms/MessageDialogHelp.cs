using System.Windows.Forms;

namespace CommonControls.Forms
{
	/// <summary>
	/// The modeless help window that FormBase opens from its help button.
	/// </summary>
	public class MessageDialogHelp : MessageDialog
	{
		public MessageDialogHelp(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
			: base(message, title, buttons, icon, false)
		{
		}
	}
}
