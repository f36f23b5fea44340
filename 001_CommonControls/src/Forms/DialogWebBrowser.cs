/*
 * Shows a WebBrowser filling the dialog's main panel in a resizable, maximizable window. Navigate
 * loads a page, while HomeUri is only stored for the owner to read.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.Forms
{
	/// <summary>
	/// A window showing one web page, such as a device's configuration page. HomeUri is the page
	/// the owner points it at; Navigate loads a page.
	/// </summary>
	public class DialogWebBrowser : DialogBase
	{
		private const string className = "DialogWebBrowser";

		private WebBrowser webBrowser;

		public DialogWebBrowser()
		{
			const string methodName = "::DialogWebBrowser";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName);

			// Runs after the DialogBase constructor, so the Sizable border and maximize box set
			// here replace its fixed dialog settings.
			InitializeComponent();
		}

		public string HomeUri { get; set; }

		public void Navigate(string uri)
		{
			const string methodName = "::Navigate";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName + ": " + uri);

			webBrowser.Navigate(uri);
		}

		private void InitializeComponent()
		{
			this.webBrowser = new WebBrowser();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();

			this.webBrowser.Dock = DockStyle.Fill;
			this.webBrowser.Name = "webBrowser";
			this.PanelMain.Dock = DockStyle.Fill;
			this.PanelMain.Controls.Add(this.webBrowser);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Name = className;
			this.Text = StringResourceManager.Instance.WebBrowser;
			this.PanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
