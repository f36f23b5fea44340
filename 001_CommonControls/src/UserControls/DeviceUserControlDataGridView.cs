using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonControls.Components;

namespace CommonControls.UserControls
{
	/// <summary>
	/// Base of the device panels that show a device as rows of a two-column grid (caption,
	/// value) in DataGridViewMain. Setting Device rebuilds the rows (InitializeDataGridView) and
	/// every PropertyChanged of the device, marshalled to the UI thread, calls
	/// HandleDevicePropertyChanged; when the device's connection moves between Undefined (no
	/// device), Not_Connected and Connected, OnDataGridViewStateChanged runs first.
	/// </summary>
	public class DeviceUserControlDataGridView : UserControlBase, IDeviceUserControl
	{
		private const string className = "DeviceUserControlDataGridView";

		private ICommunicationsDevice device;
		private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;
		private DataGridViewStateType dataGridViewState = DataGridViewStateType.Undefined;

		protected InheritableDataGridView DataGridViewMain;

		public DeviceUserControlDataGridView()
		{
			const string methodName = "::DeviceUserControlDataGridView";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(device_PropertyChanged);

			DataGridViewMain = new InheritableDataGridView();
			DataGridViewMain.Name = "DataGridViewMain";
			DataGridViewMain.ColumnCount = 2;
			DataGridViewMain.ColumnHeadersVisible = false;
			PanelMain.Controls.Add(DataGridViewMain);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ICommunicationsDevice Device
		{
			get { return device; }
			set { if (device != value) setDevice(value); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataGridViewStateType DataGridViewState
		{
			get { return dataGridViewState; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color ErrorColor
		{
			get { return DataGridViewMain.ErrorColor; }
			set { DataGridViewMain.ErrorColor = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color WarningColor
		{
			get { return DataGridViewMain.WarningColor; }
			set { DataGridViewMain.WarningColor = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color DefaultColor
		{
			get { return DataGridViewMain.DefaultColor; }
			set { DataGridViewMain.DefaultColor = value; }
		}

		/// <summary>
		/// The value (second column) of a row.
		/// </summary>
		protected string GetDataGridViewRowValue(int row)
		{
			return DataGridViewMain.GetCellValueString(row);
		}

		protected void SetDataGridViewRowValue(int row, string value)
		{
			DataGridViewMain.SetCellValue(row, value);
		}

		protected void SetDataGridViewRowErrorState(int row)
		{
			DataGridViewMain.SetCellErrorState(row);
		}

		protected void ClearDataGridViewRowErrorState(int row)
		{
			DataGridViewMain.ClearCellErrorState(row);
		}

		/// <summary>
		/// Makes the grid just high enough for its rows.
		/// </summary>
		protected void AutoSizeDataGridViewHeight()
		{
			DataGridViewMain.AutoSizeControlHeight();
		}

		/// <summary>
		/// Fills the rows for the current device; derived panels add theirs.
		/// </summary>
		protected virtual void InitializeDataGridView()
		{
			const string methodName = "::InitializeDataGridView";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);
		}

		/// <summary>
		/// Runs when DataGridViewState has changed.
		/// </summary>
		protected virtual void OnDataGridViewStateChanged()
		{
			const string methodName = "::OnDataGridViewStateChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);
		}

		/// <summary>
		/// An empty name stands for any property. This base updates DataGridViewState.
		/// </summary>
		protected virtual void HandleDevicePropertyChanged(string propertyName)
		{
			const string methodName = "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			DataGridViewStateType state = DataGridViewStateType.Undefined;
			if (Device != null)
			{
				state = (Device.ConnectionState == ConnectionStateType.Connected) ? DataGridViewStateType.Connected : DataGridViewStateType.Not_Connected;
			}
			if (state != dataGridViewState)
			{
				dataGridViewState = state;
				OnDataGridViewStateChanged();
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			// Changes that came while hidden were skipped by the derived panels, so the view is
			// brought up to date when it shows.
			if (Visible)
			{
				device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (device != null)
			{
				device.PropertyChanged -= eventHandlerDevicePropertyChanged;
			}
			base.Dispose(disposing);
		}

		private void setDevice(ICommunicationsDevice value)
		{
			const string methodName = "::setDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			if (device != null)
			{
				device.PropertyChanged -= eventHandlerDevicePropertyChanged;
			}
			device = value;
			if (device != null)
			{
				device.PropertyChanged += eventHandlerDevicePropertyChanged;
			}
			InitializeDataGridView();
			device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
		}

		private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			const string methodName = "::device_PropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			if (Disposing || IsDisposed)
			{
				return;
			}
			if (InvokeRequired)
			{
				try
				{
					BeginInvoke(eventHandlerDevicePropertyChanged, new object[] { sender, e });
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_ERROR, className + methodName + ": BeginInvoke Exception: " + ex.Message);
				}
				return;
			}
			HandleDevicePropertyChanged((e == null) ? string.Empty : e.PropertyName);
		}
	}
}
