using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;
using CommonControls.Components;
using CommonControls.Forms;

namespace CommonControls.UserControls.Map
{
	/// <summary>
	/// Base of the map controls: PanelMain holds the map picture (pictureBoxMapImage), which
	/// InitializeProperties loads from a MapProperties. The context menu is rebuilt by
	/// ContextMenuStripUpdate when the control loads; child forms made with CreateNewChildForm
	/// are tracked for SetNativeEnabled.
	/// </summary>
	public class UserControlMapImage : UserControlBase
	{
		private const string className = "UserControlMapImage";

		protected PictureBoxMapImage pictureBoxMapImage;

		protected List<Form> ChildFormList;

		protected FormClosedEventHandler EventHandlerChildFormClosed;

		public UserControlMapImage()
		{
			string methodName = "::UserControlMapImage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd, className + methodName);

			ChildFormList = new List<Form>();
			EventHandlerChildFormClosed = new FormClosedEventHandler(childForm_FormClosed);

			pictureBoxMapImage = new PictureBoxMapImage();
			PanelMain.Controls.Add(pictureBoxMapImage);
		}

		/// <summary>
		/// True while the map or one of its parts has the focus.
		/// </summary>
		[Browsable(false)]
		public virtual new bool Focused
		{
			get { return ContainsFocus; }
		}

		/// <summary>
		/// Shows the map the properties describe; null shows an empty map.
		/// </summary>
		public virtual void InitializeProperties(MapProperties mapProperties)
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd, className + methodName);

			pictureBoxMapImage.InitializeProperties(mapProperties);
		}

		/// <summary>
		/// Enables or disables the child forms this control opened, as FormBase does for its own.
		/// </summary>
		public virtual void SetNativeEnabled(bool enabled)
		{
			string methodName = "::SetNativeEnabled";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd, className + methodName);

			for (int i = ChildFormList.Count - 1; i >= 0; i--)
			{
				IFormBase childForm = ChildFormList[i] as IFormBase;
				if (ChildFormList[i] == null || ChildFormList[i].IsDisposed || childForm == null)
				{
					ChildFormList.RemoveAt(i);
				}
				else
				{
					childForm.SetNativeEnabled(enabled);
				}
			}
		}

		/// <summary>
		/// Creates the form (formType needs a public parameterless constructor), centred over the
		/// form holding this control, and tracks it until it closes.
		/// </summary>
		protected Form CreateNewChildForm(Type formType)
		{
			string methodName = "::CreateNewChildForm";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd, className + methodName);

			Form form = (Form)Activator.CreateInstance(formType);
			ChildFormList.Add(form);
			form.FormClosed += EventHandlerChildFormClosed;
			form.Owner = FindForm();
			form.StartPosition = (form.Owner == null) ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
			return form;
		}

		/// <summary>
		/// Starts the context menu afresh, empty; derived controls add their items after calling
		/// this.
		/// </summary>
		protected virtual void ContextMenuStripUpdate()
		{
			string methodName = "::ContextMenuStripUpdate";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd, className + methodName);

			if (ContextMenuStrip == null)
			{
				ContextMenuStrip = new ContextMenuStrip();
			}
			ContextMenuStrip.Items.Clear();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			ContextMenuStripUpdate();
		}

		private void childForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			ChildFormList.Remove(sender as Form);
		}
	}
}
