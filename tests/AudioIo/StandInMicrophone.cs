using System;
using System.IO;
using System.Windows.Forms;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using Tests.Support;
using Xunit;

namespace Tests.AudioIo
{
	/// <summary>
	/// Tests that use the stand-in audio devices (environment variables, the one microphone manager
	/// and its mixer level) run alone, one after the other.
	/// </summary>
	[CollectionDefinition(StandInMicrophone.Collection, DisableParallelization = true)]
	public class AudioDevicesCollection
	{
	}

	/// <summary>
	/// A WAV file for the stand-in microphone and the helpers to compare what it delivers.
	/// </summary>
	internal static class StandInMicrophone
	{
		public const string Collection = "AudioDevices";

		/// <summary>
		/// Runs body on the UI thread with a shown form while the stand-in microphone hears a mono
		/// 16-bit WAV of pseudo-random samples at full level (see Use); the samples go to body.
		/// </summary>
		public static void Run(string name, int sampleRate, int sampleCount, Action<Form, string, short[]> body)
		{
			string path = Path.Combine(Path.GetTempPath(), name + ".wav");
			UiThread.Run(() =>
			{
				Form form = new Form();
				try
				{
					short[] file = Use(path, sampleRate, sampleCount);
					form.Show();
					body(form, path, file);
				}
				finally
				{
					form.Dispose();
					Environment.SetEnvironmentVariable("STANDIN_MICROPHONE_FILE", null);
					MicrophoneDeviceManager.Instance.GetVolumeControl().Percent = 100;
					MicrophoneDeviceManager.Instance.Dispose();
					File.Delete(path);
				}
			});
		}

		/// <summary>
		/// Writes the WAV (samples are multiples of 4 below 16384 in size, so a level of 50 or 25
		/// percent scales them exactly) and makes it what the stand-in microphone hears at full
		/// level. The microphone manager is disposed, so its next Instance opens the microphone
		/// anew from the file's start.
		/// </summary>
		internal static short[] Use(string path, int sampleRate, int sampleCount)
		{
			Random random = new Random(sampleCount);
			short[] samples = new short[sampleCount];
			for (int n = 0; n < sampleCount; n++)
			{
				samples[n] = (short)(random.Next(-4000, 4000) * 4);
			}
			byte[] bytes = new byte[sampleCount * 2];
			Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
			using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(sampleRate, 16, 1)))
			{
				writer.Write(bytes, 0, bytes.Length);
			}
			Environment.SetEnvironmentVariable("STANDIN_MICROPHONE_FILE", path);
			MicrophoneDeviceManager.Instance.GetVolumeControl().Percent = 100;
			MicrophoneDeviceManager.Instance.Dispose();
			return samples;
		}

		/// <summary>
		/// Collects what MicrophoneDeviceManager.Instance delivers from now on.
		/// </summary>
		public static MemoryStream Capture()
		{
			MemoryStream captured = new MemoryStream();
			MicrophoneDeviceManager.Instance.DataAvailable += (sender, e) => captured.Write(e.Buffer, 0, e.BytesRecorded);
			return captured;
		}

		/// <summary>
		/// The samples of the last count bytes captured, and where in the capture they start.
		/// </summary>
		public static short[] Last(MemoryStream captured, int count, out long start)
		{
			start = (captured.Length - count) / 2;
			short[] samples = new short[count / 2];
			Buffer.BlockCopy(captured.ToArray(), (int)(captured.Length - count), samples, 0, count);
			return samples;
		}

		/// <summary>
		/// The file's samples looped from position start, scaled by percent.
		/// </summary>
		public static short[] Expected(short[] file, long start, int count, int percent)
		{
			short[] samples = new short[count];
			for (int n = 0; n < count; n++)
			{
				samples[n] = (short)(file[(start + n) % file.Length] * percent / 100);
			}
			return samples;
		}
	}
}
