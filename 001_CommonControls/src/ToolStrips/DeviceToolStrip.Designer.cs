using System.ComponentModel;
using System.Windows.Forms;

using CommonLibrary;
using CommonLibrary.Devices;

using CommonControls.Components.ToolStripControlHosts;

namespace CommonControls.ToolStrips {
	public partial class DeviceToolStrip {
		#region Class Destructor
		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
			this.dispose();
		}
        #endregion

        #region Class Methods
        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;

		private ToolStripLabel labelMain;

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();

			this.labelMain = new ToolStripLabel();

			this.SuspendLayout();

			this.labelMain.Anchor = AnchorStyles.Left; 
			this.labelMain.Name = "labelMain";
			this.labelMain.Text = StringResourceManager.Instance.Device;
			this.Items.Add(this.labelMain);
			
			this.Text = StringResourceManager.Instance.Device;

			this.ResumeLayout(false);
		}
		#endregion
        #endregion
    }
}
