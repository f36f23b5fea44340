using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Tool strip combo box of the maps saved in the SettingMapProperties setting (one
	/// MapProperties JSON text per entry); item i is MapList[i]. A change of that setting raises
	/// MapListModified.
	/// </summary>
	public class ToolStripControlHostComboBoxFileListMap : ToolStripControlHostComboBox
	{
		private const string className = "ToolStripControlHostComboBoxFileListMap";

		private List<MapProperties> mapList = new List<MapProperties>();

		public event EventHandler DropDownClosed;
		public event EventHandler MapListModified;

		public ToolStripControlHostComboBoxFileListMap()
		{
			const string methodName = "::ToolStripControlHostComboBoxFileListMap";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			ComboBoxControl.DropDownClosed += (sender, e) => DropDownClosed?.Invoke(this, e);
			Properties.Settings.Default.PropertyChanged += settings_PropertyChanged;
		}

		/// <summary>
		/// The maps in list order.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<MapProperties> MapList
		{
			get { return mapList; }
		}

		[Browsable(false)]
		public bool DroppedDown
		{
			get { return ComboBoxControl.DroppedDown; }
		}

		/// <summary>
		/// Kept for the owner: the map list itself is edited in the options, not here.
		/// </summary>
		public bool ReadOnly { get; set; }

		/// <summary>
		/// An index outside the list (as a designer may write before the list is loaded) is
		/// ignored.
		/// </summary>
		public new int SelectedIndex
		{
			get { return base.SelectedIndex; }
			set
			{
				if (value >= -1 && value < Items.Count)
				{
					base.SelectedIndex = value;
				}
			}
		}

		public int DropDownHeight
		{
			get { return ComboBoxControl.DropDownHeight; }
			set { ComboBoxControl.DropDownHeight = value; }
		}

		public ComboBoxStyle DropDownStyle
		{
			get { return ComboBoxControl.DropDownStyle; }
			set { ComboBoxControl.DropDownStyle = value; }
		}

		/// <summary>
		/// Reads the maps from the settings and lists them by name. An entry that does not parse
		/// is traced and left out.
		/// </summary>
		public void LoadFileList()
		{
			const string methodName = "::LoadFileList";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			mapList.Clear();
			Items.Clear();
			if (Properties.Settings.Default.SettingMapProperties == null)
			{
				return;
			}
			foreach (string json in Properties.Settings.Default.SettingMapProperties)
			{
				try
				{
					MapProperties mapProperties = new MapProperties();
					mapProperties.ParseJson(json);
					mapList.Add(mapProperties);
					Items.Add(mapProperties.Name);
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIdNumber.NotifyUser, className + methodName + ": " + ex.Message);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			Properties.Settings.Default.PropertyChanged -= settings_PropertyChanged;
			base.Dispose(disposing);
		}

		private void settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SettingMapProperties")
			{
				MapListModified?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
