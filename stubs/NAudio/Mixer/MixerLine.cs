// Stand-in for NAudio.Mixer.MixerLine (a winmm mixer line), which cannot be had here.

using System.Collections.Generic;

namespace NAudio.Mixer
{
	/// <summary>
	/// A mixer line: its name, what it carries, the device it belongs to, its source lines and its
	/// controls.
	/// </summary>
	public class MixerLine
	{
		private readonly string name;
		private readonly MixerLineComponentType componentType;
		private readonly string targetName;
		private readonly MixerLine[] sources;
		private readonly MixerControl[] controls;

		internal MixerLine(string name, MixerLineComponentType componentType, string targetName, MixerLine[] sources, MixerControl[] controls)
		{
			this.name = name;
			this.componentType = componentType;
			this.targetName = targetName;
			this.sources = sources;
			this.controls = controls;
		}

		public string Name
		{
			get { return name; }
		}

		public MixerLineComponentType ComponentType
		{
			get { return componentType; }
		}

		/// <summary>
		/// The product name of the device the line belongs to.
		/// </summary>
		public string TargetName
		{
			get { return targetName; }
		}

		public IEnumerable<MixerLine> Sources
		{
			get { return sources; }
		}

		public IEnumerable<MixerControl> Controls
		{
			get { return controls; }
		}

		public override string ToString()
		{
			return name + " " + componentType + " (" + controls.Length + " controls)";
		}
	}
}
