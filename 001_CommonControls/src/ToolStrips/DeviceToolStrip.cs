/*
 * Ties a tool strip to one communications device: items are enabled while the device is connected
 * and disabled otherwise, and child items implementing IDeviceUserControl receive the same device.
 * Assigning Device moves the PropertyChanged subscription from the old device to the new one,
 * pushes the device to child items, then re-evaluates the enabled state. Property-change
 * notifications are marshalled to the UI thread with BeginInvoke before
 * HandleDevicePropertyChanged chooses Disable or Enable. Control creation and becoming visible run
 * the same evaluation, while Close and disposal detach the handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using CommonLibrary;
using CommonLibrary.Devices;

using CommonControls.Components.ToolStripControlHosts;
using CommonControls.UserControls;

namespace CommonControls.ToolStrips
{
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
	public partial class DeviceToolStrip : ToolStripBase, IDeviceUserControl
	{
        #region Class Variable Declarations
        private const string className = "DeviceToolStrip";
		/// <summary>
		/// One delegate instance, built in the constructor, is used to subscribe, to unsubscribe
		/// and as the BeginInvoke target that re-enters device_PropertyChanged on the UI thread.
		/// </summary>
		private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;

		private const string DEFAULT_TEXT = "";
        #endregion

		#region Class Constructors
		public DeviceToolStrip() : base ()
		{
			string METHOD_ID = "::DeviceToolStrip";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			InitializeComponent();

			this.eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(device_PropertyChanged);
		}
        #endregion

        #region Class Properties
        ICommunicationsDevice device;
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ICommunicationsDevice Device
		{
			get { return this.device; }
			// Assigning the reference already held does nothing, so children are not re-notified
			// and the handler is not attached twice.
			set { if (this.device != value) this.setDevice(value); }
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool DeviceConnected
		{
			get
			{
				if (this.Device == null)
					return false;

				// Every connection state other than Connected counts as not connected.
				if (this.Device.ConnectionState != ConnectionStateType.Connected)
					return false;

				return true;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		public override string Text
		{
			get { return base.Text; }
			// setText writes both the strip's Text and the caption of labelMain, keeping the two
			// equal.
			set { if (this.Text != value) this.setText(value); }
		}
        #endregion

        #region Class Methods
		public override void Disable()
		{
			string METHOD_ID = "::Disable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			// Each item is handled by its type, and the first matching branch wins.
			foreach (ToolStripItem toolStripItem in this.Items)
			{
				if (toolStripItem is ToolStripLabel)
				{
					// Labels are enabled even here, so only non-label items end up disabled.
					SetControlEnableState(toolStripItem, true);
				}
				else 
                if (toolStripItem is ToolStripControlHostPictureBoxBinaryState)
				{
					(toolStripItem as ToolStripControlHostPictureBoxBinaryState).State = false;
					// Binary-state picture hosts have their State cleared to false before being
					// disabled.
					SetControlEnableState(toolStripItem, false);
				}
				else 
                if (toolStripItem is ToolStripControlHostBase)
				{
					(toolStripItem as ToolStripControlHostBase).Disable();
				}
				else SetControlEnableState(toolStripItem, false);
			}
		}

		public virtual void Close()
		{
			string METHOD_ID = "::Close";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			// Children are detached from the device, but this strip's own Device field keeps its
			// reference.
			foreach (ToolStripItem toolStripItem in this.Items)
			{
				if (toolStripItem is IDeviceUserControl)
					(toolStripItem as IDeviceUserControl).Device = null;
			}

			// Only the PropertyChanged subscription is removed here.
			this.UnsubscribeDeviceEvents(Device);
		}

		protected virtual void HandleDeviceChanged()
		{
			string METHOD_ID = "::HandleDeviceChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			foreach (ToolStripItem toolStripItem in this.Items)
			{
				if (toolStripItem is IDeviceUserControl)
					(toolStripItem as IDeviceUserControl).Device = this.Device;
			}

			// An empty property name asks for a full re-evaluation after a device swap; the base
			// handler ignores the name.
			this.HandleDevicePropertyChanged(string.Empty);
		}

		protected virtual void HandleDevicePropertyChanged(string propertyName)
		{
			string METHOD_ID = "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			// A null device is treated the same as a disconnected one, so a strip without a device
			// is disabled.
			if ((Device == null) || (Device.ConnectionState != ConnectionStateType.Connected))
				this.Disable();
			else
				this.Enable();
		}

		protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
		{
			string METHOD_ID = "::SubscribeDeviceEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			// Null is accepted so that clearing Device (for example setting it to null) needs no
			// special case.
			if (value != null)
				value.PropertyChanged += this.eventHandlerDevicePropertyChanged;
		}

		protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
		{
			string METHOD_ID = "::UnsubscribeDeviceEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			// Must receive the same device that was subscribed, which is why setDevice calls this
			// before overwriting the field.
			if (value != null)
				value.PropertyChanged -= this.eventHandlerDevicePropertyChanged;
		}

		protected override void OnCreateControl()
		{
			string METHOD_ID = "::OnCreateControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			base.OnCreateControl();

			// The call passes through the guards in device_PropertyChanged, so it only takes
			// effect if the strip is visible and created at that point.
			this.device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			string METHOD_ID = "::OnVisibleChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			base.OnVisibleChanged(e);

			// Hiding the strip does not re-evaluate; only becoming visible does, catching up on
			// changes skipped while hidden.
			if (this.Visible)
				this.device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
		}

		private void dispose()
		{
			string METHOD_ID = "::dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			// Runs from Dispose after base.Dispose, detaching from whatever device is still
			// assigned.
			this.UnsubscribeDeviceEvents(this.Device);
		}

		private void setDevice(ICommunicationsDevice value)
		{
			string METHOD_ID = "::setDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			// The old device must be unsubscribed before the field is overwritten, otherwise its
			// reference is lost and its events would keep reaching this strip.
			this.UnsubscribeDeviceEvents(this.device);
			this.device = value;
			this.SubscribeDeviceEvents(this.device);

			this.HandleDeviceChanged();
		}

		private void setText(string value)
		{
			string METHOD_ID = "::setText";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			base.Text = value;
			
			// The null check lets Text be set even when labelMain does not exist.
			if (this.labelMain != null)
				this.labelMain.Text = value;
		}
		#endregion

		#region Event Handlers
		void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string METHOD_ID = "::device_PropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Tracing.CommonLibraryEvents.methodEntry, className + METHOD_ID);

			// Notifications are dropped while disposing, after disposal, while hidden or before
			// the control handle exists; an exception thrown by these checks is logged and
			// processing continues.
			try
			{
				if (this.Disposing)
					return;
				if (this.IsDisposed)
					return;
				if (!this.Visible)
					return;
				if (!this.Created)
					return;
			}
			catch (Exception lException)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)Tracing.CommonLibraryEvents.methodException, className + METHOD_ID + ": " + lException.Message);
			}

			try
			{
			}
			catch (Exception lException)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)Tracing.CommonLibraryEvents.methodException, className + METHOD_ID + ": " + lException.Message);
			}

			// From a non-UI thread, the same handler and arguments are queued onto the UI thread
			// without waiting; that queued call then takes the else branch.
			if (this.InvokeRequired)
			{
				try
				{
					this.BeginInvoke(this.eventHandlerDevicePropertyChanged, new object[] { sender, e });
				}
				catch (Exception lException)
				{
					string lMessage = ": BeginInvoke Exception: " + lException.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, (int)Tracing.CommonLibraryEvents.methodException, className + METHOD_ID + lMessage);
				}
			}
			else
			{
				// Null event args map to an empty property name.
				string propertyName = string.Empty;
				if (e != null)
					propertyName = e.PropertyName;
				this.HandleDevicePropertyChanged(propertyName);
			}
		}
        #endregion

        #region Class Support Functions
        public override void ResetText()
		{
			// ResetText and ShouldSerializeText follow the WinForms designer pattern: an empty
			// Text is the default and is not serialized.
			this.Text = DEFAULT_TEXT;
		}

		public bool ShouldSerializeText()
		{
			return this.Text != DEFAULT_TEXT;
		}
        #endregion
    }
}
