/*
 * Shows a drop-down list of output formats and maps the selected item to an OutputFormatTypes
 * value through its index in the static outputFormats array. The items are the localized names
 * that InitializeComponent adds from outputFormatNames, in the same order. Each change of
 * selection raises a property-changed notification for OutputFormat through the base class.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonLibrary;
using NAudio.Telvotec.Dsp;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Re-sampler panel: the output format the input is converted to.
	/// </summary>
	public class ResamplerUserControl : EffectBaseUserControl
	{
		private const string className = "ResamplerUserControl";

		/// <summary>
		/// The formats offered, in the order of the list, and the keys of their names.
		/// </summary>
		private static readonly OutputFormatTypes[] outputFormats =
		{
			OutputFormatTypes.FormatPcmWave,
			OutputFormatTypes.PCM16_8000_Mono,
			OutputFormatTypes.PCM16_22050_Mono,
			OutputFormatTypes.PCM16_44100_Mono,
			OutputFormatTypes.PCM16_48000_Mono,
			OutputFormatTypes.Mp3_24Kbps,
			OutputFormatTypes.Mp3_64Kbps
		};
		/// <summary>
		/// Must keep the length and order of outputFormats: item i of the list shows name i and
		/// reads back as format i.
		/// </summary>
		private static readonly string[] outputFormatNames =
		{
			"StringOutputFormatPcmWave",
			"StringOutputFormatPcm8000Mono",
			"StringOutputFormatPcm22050Mono",
			"StringOutputFormatPcm44100Mono",
			"StringOutputFormatPcm48000Mono",
			"StringOutputFormatMp324Kbps",
			"StringOutputFormatMp364Kbps"
		};

		private ComboBox comboBoxOutputFormat;

		public ResamplerUserControl()
		{
			const string methodName = "::ResamplerUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		/// <summary>
		/// Undefined while no format is selected; a format not in the list clears the selection.
		/// </summary>
		public OutputFormatTypes OutputFormat
		{
			get
			{
				int index = comboBoxOutputFormat.SelectedIndex;
				// Example: index 2 gives PCM16_22050_Mono, and -1 (nothing selected) gives
				// Undefined.
				return (index < 0) ? OutputFormatTypes.Undefined : outputFormats[index];
			}
			set
			{
				// Array.IndexOf gives -1 for a value not in outputFormats, Undefined included, and
				// index -1 clears the selection.
				comboBoxOutputFormat.SelectedIndex = Array.IndexOf(outputFormats, value);
			}
		}

		private void comboBoxOutputFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("OutputFormat");
		}

		private void InitializeComponent()
		{
			this.comboBoxOutputFormat = new System.Windows.Forms.ComboBox();
			// 
			// comboBoxOutputFormat
			// 
			this.comboBoxOutputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxOutputFormat.Name = "comboBoxOutputFormat";
			this.comboBoxOutputFormat.Width = 200;
			foreach (string outputFormatName in outputFormatNames)
			{
				this.comboBoxOutputFormat.Items.Add(StringResourceManager.GetString(outputFormatName));
			}
			this.comboBoxOutputFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxOutputFormat_SelectedIndexChanged);
			AddValue(StringResourceManager.GetString("StringOutputFormat"), this.comboBoxOutputFormat);
			this.Name = "ResamplerUserControl";
		}
	}
}
