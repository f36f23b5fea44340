using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Dsp;
using NAudio.Wave;
using Tests.AudioIo;
using Tests.Support;
using WelveVel;
using Xunit;

namespace Tests.MainWindow
{
	/// <summary>
	/// The main window as the program shows it, with its recorded and normalized folders in a
	/// temp folder. The settings start from a known state (normalizer on with factor 0.5, every
	/// other effect, the resampler and the recording delay off, automatic overwrite on, the
	/// completion dialog off) and are put back afterwards. Modal dialogs are answered by
	/// handlers that a timer runs once such a dialog is open.
	/// </summary>
	public abstract class MainWindowFixture : IDisposable
	{
		protected const float Factor = 0.5f;

		/// <summary>
		/// The microphone's rate; it delivers mono buffers of BufferSamples (100 ms).
		/// </summary>
		protected const int MicrophoneRate = 24000;
		protected const int BufferSamples = 2400;

		/// <summary>
		/// The microphone buffers delivered since the window was created.
		/// </summary>
		protected int MicrophoneBuffers;

		protected readonly string Folder = Path.Combine(Path.GetTempPath(), "MainWindowTests_" + Guid.NewGuid().ToString("N"));

		private readonly ApplicationSettingsBase[] stores =
		{
			WelveVel.Properties.Settings.Default,
			NAudioControls.Properties.Settings.Default,
			CommonLibrary.Properties.Settings.Default,
			CommonControls.Properties.Settings.Default
		};
		private readonly List<Dictionary<string, object>> saved = new List<Dictionary<string, object>>();

		private readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> handlers = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
		private readonly HashSet<Form> answered = new HashSet<Form>();
		private Exception failure;

		protected MainWindowFixture()
		{
			foreach (ApplicationSettingsBase store in stores)
			{
				saved.Add(store.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => store[p.Name]));
			}
			Directory.CreateDirectory(Folder);

			WelveVel.Properties.Settings window = WelveVel.Properties.Settings.Default;
			window.SettingRecordedFilePath = Folder;
			window.SettingNormalizedFilePath = Folder;
			window.SettingAutomaticallyOverwrite = true;
			window.SettingAllowDragAndDrop = true;
			window.SettingShowNormalizationCompleteDialog = false;
			window.Save();

			NAudio.DataManager normalizer = NAudio.DataManager.Instance;
			normalizer.SettingNormalizerEnabled = true;
			normalizer.SettingNormalizerFactor = Factor;
			normalizer.SettingResamplerEnabled = false;
			normalizer.SettingResamplerOutputFormat = (int)OutputFormatTypes.PCM16_44100_Mono;
			normalizer.SettingTrimEnabled = false;
			normalizer.SettingCompressionEnabled = false;
			normalizer.SettingLowPassFilterEnabled = false;
			normalizer.SettingHighPassFilterEnabled = false;
			normalizer.SettingFadeInOutEnabled = false;
			normalizer.SettingRecordingDelayEnabled = false;
			normalizer.SettingMicrophoneSampleRate = MicrophoneRate;
			normalizer.SettingMicrophoneLevel = 100;
			normalizer.Save();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("STANDIN_MICROPHONE_FILE", null);
			Environment.SetEnvironmentVariable("STANDIN_SPEAKER_FILE", null);
			for (int i = 0; i < stores.Length; i++)
			{
				foreach (KeyValuePair<string, object> setting in saved[i]) stores[i][setting.Key] = setting.Value;
				stores[i].Save();
			}
			Directory.Delete(Folder, true);
		}

		/// <summary>
		/// On the UI thread: opens the main window as Program does (the microphone manager made
		/// anew, so it hears STANDIN_MICROPHONE_FILE from its start), runs body, then closes the
		/// window. What a dialog handler throws fails the test.
		/// </summary>
		protected void Run(Action<WelveVelMain> body)
		{
			UiThread.Run(() =>
			{
				MicrophoneDeviceManager.Instance.GetVolumeControl().Percent = 100;
				MicrophoneDeviceManager.Instance.Dispose();
				Timer timer = new Timer();
				timer.Interval = 20;
				timer.Tick += (sender, e) => answerDialogs();
				timer.Start();
				WelveVelMain window = new WelveVelMain();
				MicrophoneBuffers = 0;
				MicrophoneDeviceManager.Instance.DataAvailable += (sender, e) => MicrophoneBuffers++;
				try
				{
					window.Show();
					body(window);
				}
				finally
				{
					window.Close();
					timer.Dispose();
				}
				if (failure != null) throw new Exception("Dialog: " + failure.Message, failure);
			});
		}

		/// <summary>
		/// Runs steps on every modal dialog that match picks out, once each, while it is open.
		/// </summary>
		protected void WhenShown(Func<Form, bool> match, Action<Form> steps)
		{
			handlers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(match, steps));
		}

		protected void WhenShown<T>(Action<T> steps) where T : Form
		{
			WhenShown(form => form is T, form => steps((T)form));
		}

		/// <summary>
		/// Chooses path in the open file dialogs (Mono's dialog form: its editable combo box
		/// takes the name, its Open button accepts it).
		/// </summary>
		protected void ChooseFile(string path)
		{
			WhenShown(form => form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", form =>
			{
				Find<ComboBox>(form, combo => combo.GetType() == typeof(ComboBox) && combo.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				Find<Button>(form, button => button.Text == "Open").PerformClick();
			});
		}

		/// <summary>
		/// Answers the open dialogs; one that no handler expects is closed and fails the test.
		/// </summary>
		private void answerDialogs()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				if (!form.Visible || !form.Modal || answered.Contains(form)) continue;
				answered.Add(form);
				KeyValuePair<Func<Form, bool>, Action<Form>> handler = handlers.FirstOrDefault(h => h.Key(form));
				try
				{
					if (handler.Value == null) throw new Exception("Unexpected dialog: " + form.Text);
					handler.Value(form);
				}
				catch (Exception e)
				{
					failure = failure ?? e;
					form.Close();
				}
			}
		}

		#region Window and audio helpers

		/// <summary>
		/// Makes the stand-in microphone hear a WAV of a second of pseudo-random samples from the
		/// next window's creation on; returns the samples.
		/// </summary>
		protected short[] UseMicrophone()
		{
			short[] file = null;
			UiThread.Run(() => file = StandInMicrophone.Use(Path.Combine(Folder, "microphone.wav"), MicrophoneRate, MicrophoneRate));
			return file;
		}

		/// <summary>
		/// Records name as the user does: types it, presses the Microphone button, lets count
		/// microphone buffers pass, presses the button again and waits for the normalizing that
		/// follows. Returns the microphone buffers delivered before the recording started.
		/// </summary>
		protected int Record(WelveVelMain window, string name, int count)
		{
			Field<TextBox>(window, "textBoxRecordedFileName").Text = name;
			int before = MicrophoneBuffers;
			Click(window, "buttonMicrophone");
			Assert.Equal(AudioNormalizerStateType.Recording, window.AudioNormalizerState);
			Assert.True(UiThread.PumpUntil(() => MicrophoneBuffers >= before + count, 5000));
			Click(window, "buttonMicrophone");
			PumpUntilStopped(window);
			return before;
		}

		/// <summary>
		/// The 16-bit samples of a WAV file.
		/// </summary>
		protected static short[] ReadShorts(string path)
		{
			using (WaveFileReader reader = new WaveFileReader(path))
			{
				byte[] bytes = new byte[reader.Length];
				reader.Read(bytes, 0, bytes.Length);
				short[] samples = new short[bytes.Length / 2];
				Buffer.BlockCopy(bytes, 0, samples, 0, bytes.Length);
				return samples;
			}
		}

		protected static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		protected static void Click(WelveVelMain window, string button)
		{
			Field<Button>(window, button).PerformClick();
		}

		protected static void ClickMenu(WelveVelMain window, string item)
		{
			Field<ToolStripMenuItem>(window, item).PerformClick();
		}

		protected static T Find<T>(Control root, Func<T, bool> match) where T : Control
		{
			return all(root).OfType<T>().First(match);
		}

		protected static T Find<T>(Control root, string name) where T : Control
		{
			return Find<T>(root, control => control.Name == name);
		}

		private static IEnumerable<Control> all(Control root)
		{
			foreach (Control child in root.Controls)
			{
				yield return child;
				foreach (Control grandchild in all(child)) yield return grandchild;
			}
		}

		/// <summary>
		/// Drags path over the window and drops it there, as the shell does. Returns the effect
		/// the window chose on entering.
		/// </summary>
		protected static DragDropEffects Drop(WelveVelMain window, params string[] paths)
		{
			DragEventArgs e = DragEnter(window, DragDropEffects.Copy | DragDropEffects.Link, paths);
			if (e.Effect != DragDropEffects.None)
			{
				invoke(window, "OnDragDrop", e);
			}
			return e.Effect;
		}

		protected static DragEventArgs DragEnter(WelveVelMain window, DragDropEffects allowed, params string[] paths)
		{
			DataObject data = new DataObject(DataFormats.FileDrop, paths);
			DragEventArgs e = new DragEventArgs(data, 0, 10, 10, allowed, DragDropEffects.None);
			invoke(window, "OnDragEnter", e);
			return e;
		}

		private static void invoke(WelveVelMain window, string method, DragEventArgs e)
		{
			try
			{
				typeof(WelveVelMain).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { e });
			}
			catch (TargetInvocationException thrown)
			{
				throw thrown.InnerException;
			}
		}

		/// <summary>
		/// Pumps messages until the window is back in the Stopped state.
		/// </summary>
		protected static void PumpUntilStopped(WelveVelMain window)
		{
			Assert.True(UiThread.PumpUntil(() => window.AudioNormalizerState == AudioNormalizerStateType.Stopped, 60000), "still " + window.AudioNormalizerState);
		}

		protected string WriteWave(string name, WaveFormat format, float[] samples)
		{
			string path = Path.Combine(Folder, name);
			using (WaveFileWriter writer = new WaveFileWriter(path, format))
			{
				writer.WriteSamples(samples, 0, samples.Length);
			}
			return path;
		}

		protected static float[] Tone(int sampleRate, double seconds, float amplitude)
		{
			float[] samples = new float[(int)(sampleRate * seconds)];
			for (int n = 0; n < samples.Length; n++)
			{
				samples[n] = (float)(amplitude * Math.Sin(2 * Math.PI * 440 * n / sampleRate));
			}
			return samples;
		}

		protected static float[] ReadSamples(string path)
		{
			using (AudioFileReader reader = new AudioFileReader(path))
			{
				List<float> samples = new List<float>();
				float[] buffer = new float[reader.WaveFormat.SampleRate * reader.WaveFormat.Channels];
				int read;
				while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
				{
					samples.AddRange(buffer.Take(read));
				}
				return samples.ToArray();
			}
		}

		protected static float Peak(string path)
		{
			return ReadSamples(path).Max(sample => Math.Abs(sample));
		}

		#endregion Window and audio helpers
	}
}
