/*
 * Runs the Normalizer on small wave and MP3 files written on the fly, then checks the files it
 * produces sample by sample. Each test starts from a normalizer with every effect off, turns on
 * one effect, and calls run, which starts the job on the UI thread and pumps messages until the
 * single completion arrives. Inputs are synthetic signals with known levels, such as a sine of set
 * amplitude or a constant, so each expected peak, RMS, length or fade value follows from the
 * numbers in the test. Every test works in its own temporary folder, removed when the test object
 * is disposed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using NAudio.Telvotec.Dsp;
using NAudio.Wave;
using Tests.Support;
using Xunit;

namespace Tests.Dsp
{
	/// <summary>
	/// The Normalizer as WelveVelMain drives it: every property set as loadNormalizerSettings
	/// sets them, paths set, Start on the UI thread, then messages pumped until
	/// RunWorkerCompleted.
	/// </summary>
	public class NormalizerTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own uniquely named
		/// folder.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "NormalizerTests_" + Guid.NewGuid().ToString("N"));

		public NormalizerTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			// The recursive delete removes whatever inputs and outputs the test left.
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// All effects off, the other values the settings' defaults.
		/// </summary>
		private static Normalizer createNormalizer()
		{
			// With every Enabled flag false, a test switches on only the effect it measures, and
			// the other values stay set.
			Normalizer normalizer = new Normalizer();
			normalizer.LowPassFilterEnabled = false;
			normalizer.LowPassFilterCutoffFrequency = 7000;
			normalizer.LowPassFilterQ = 0.707f;
			normalizer.LowPassFilterCount = 2;
			normalizer.HighPassFilterEnabled = false;
			normalizer.HighPassFilterCutoffFrequency = 260;
			normalizer.HighPassFilterQ = 0.85f;
			normalizer.HighPassFilterCount = 1;
			normalizer.NormalizerEnabled = false;
			normalizer.NormalizerFactor = 1;
			normalizer.TrimEnabled = false;
			normalizer.NoiseFloor = -30;
			normalizer.ResamplerEnabled = false;
			normalizer.OutputFormat = OutputFormatTypes.PCM16_44100_Mono;
			normalizer.MakeUpGain = 2;
			normalizer.CompressorEnabled = false;
			normalizer.Ratio = 2;
			normalizer.Threshold = -20;
			normalizer.AttackTime = 0;
			normalizer.ReleaseTime = 0;
			normalizer.FadeInOutEnabled = false;
			normalizer.FadeIn = 100;
			normalizer.FadeOut = 100;
			return normalizer;
		}

		/// <summary>
		/// Runs one normalization like WelveVelMain.normalize and checks that RunWorkerCompleted
		/// came once, on the UI thread.
		/// </summary>
		private static RunWorkerCompletedEventArgs run(Normalizer normalizer, string input, string output)
		{
			RunWorkerCompletedEventArgs result = null;
			int completions = 0;
			// The two thread ids start at different values, so the equality check fails if the
			// handler never ran.
			int uiThread = -1;
			int eventThread = -2;
			normalizer.RunWorkerCompleted += (sender, e) =>
			{
				// Every raise is counted, so a second completion would fail the check for exactly
				// one.
				completions++;
				eventThread = Thread.CurrentThread.ManagedThreadId;
				result = e;
			};
			UiThread.Run(() =>
			{
				uiThread = Thread.CurrentThread.ManagedThreadId;
				normalizer.InputFilePath = input;
				normalizer.OutputFilePath = output;
				normalizer.Start();
				// Completion is not raised inside Start; it is picked up while this loop pumps
				// messages, for up to 60 s.
				UiThread.PumpUntil(() => completions > 0, 60000);
			});
			Assert.Equal(1, completions);
			// The handler must have run on the same thread that called Start.
			Assert.Equal(uiThread, eventThread);
			// The job must leave OutputFilePath as it was set.
			Assert.Equal(output, normalizer.OutputFilePath);
			return result;
		}

		private static void assertSucceeded(RunWorkerCompletedEventArgs e)
		{
			Assert.Null(e.Error);
			Assert.False(e.Cancelled);
		}

		/// <summary>
		/// Writes samples interleaved frame by frame, channel 0 first, so 22050 frames on 2
		/// channels give 44100 samples.
		/// </summary>
		private string writeWave(string name, WaveFormat format, int frames, Func<int, int, float> sample)
		{
			string path = Path.Combine(folder, name);
			using (WaveFileWriter writer = new WaveFileWriter(path, format))
			{
				for (int frame = 0; frame < frames; frame++)
				{
					for (int channel = 0; channel < format.Channels; channel++)
					{
						writer.WriteSample(sample(frame, channel));
					}
				}
			}
			return path;
		}

		private static float sine(int frame, double frequency, int sampleRate, float amplitude)
		{
			// At 44100 Hz a 440 Hz tone has about 100.2 samples per cycle, so frame 25 falls near
			// a quarter cycle and returns almost the full amplitude.
			return (float)(amplitude * Math.Sin(2 * Math.PI * frequency * frame / sampleRate));
		}

		private static float[] readSamples(string path, out WaveFormat format)
		{
			using (AudioFileReader reader = new AudioFileReader(path))
			{
				format = reader.WaveFormat;
				// The buffer holds one second of samples, and only the part filled by each Read is
				// kept.
				float[] buffer = new float[format.SampleRate * format.Channels];
				var samples = new System.Collections.Generic.List<float>();
				int read;
				while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
				{
					samples.AddRange(buffer.Take(read));
				}
				return samples.ToArray();
			}
		}

		private static float rms(float[] samples, int from, int to)
		{
			double sum = 0;
			for (int i = from; i < to; i++) sum += samples[i] * samples[i];
			// Averages the squares from index from, inclusive, to index to, exclusive; an empty
			// range divides zero by zero and gives NaN.
			return (float)Math.Sqrt(sum / (to - from));
		}

		[Theory]
		[InlineData(16, 1)]
		[InlineData(24, 2)]
		public void WaveIsNormalizedToThePeakFactor(int bitsPerSample, int channels)
		{
			// 24 bits are written with an Extensible header, as many recorders do.
			WaveFormat format = (bitsPerSample == 16)
				? new WaveFormat(44100, 16, channels)
				: new WaveFormatExtensible(44100, bitsPerSample, channels);
			// 22050 frames make half a second of a sine peaking at 0.25.
			string input = writeWave("in.wav", format, 22050, (frame, channel) => sine(frame, 440, 44100, 0.25f));
			string output = Path.Combine(folder, "in_NORMALIZED.wav");
			Normalizer normalizer = createNormalizer();
			normalizer.NormalizerEnabled = true;
			normalizer.NormalizerFactor = 0.8f;

			assertSucceeded(run(normalizer, input, output));

			WaveFormat outputFormat;
			float[] samples = readSamples(output, out outputFormat);
			Assert.Equal(channels, outputFormat.Channels);
			Assert.Equal(22050 * channels, samples.Length);
			// The peak of 0.25 must be scaled to the factor 0.8, checked to three decimals.
			Assert.Equal(0.8, samples.Max(s => Math.Abs(s)), 3);
		}

		[Fact]
		public void Mp3InGivesAnMp3OutThatDecodes()
		{
			// A one-second stereo tone is written as wave, then encoded to MP3 at 128000 bit/s to
			// serve as the input.
			string wave = writeWave("tone.wav", new WaveFormat(44100, 16, 2), 44100, (frame, channel) => sine(frame, 440, 44100, 0.25f));
			string input = Path.Combine(folder, "tone.mp3");
			using (WaveFileReader reader = new WaveFileReader(wave))
			{
				MediaFoundationEncoder.EncodeToMp3(reader, input, 128000);
			}
			string output = Path.Combine(folder, "tone_NORMALIZED.mp3");
			Normalizer normalizer = createNormalizer();
			normalizer.NormalizerEnabled = true;
			normalizer.NormalizerFactor = 0.5f;

			assertSucceeded(run(normalizer, input, output));

			WaveFormat format;
			float[] samples = readSamples(output, out format);
			double seconds = (double)samples.Length / format.Channels / format.SampleRate;
			// Ranges are used rather than exact values, since lossy coding changes length and
			// peaks a little; the peak should sit near the factor 0.5.
			Assert.InRange(seconds, 0.95, 1.2);
			Assert.InRange(samples.Max(s => Math.Abs(s)), 0.4, 0.6);
		}

		[Fact]
		public void StopEndsTheRunWithOneCompletion()
		{
			// Ten seconds of input keep the job running while it is being stopped.
			string input = writeWave("long.wav", new WaveFormat(44100, 16, 1), 44100 * 10, (frame, channel) => sine(frame, 440, 44100, 0.25f));
			string output = Path.Combine(folder, "long_NORMALIZED.wav");
			Normalizer normalizer = createNormalizer();
			normalizer.NormalizerEnabled = true;
			int completions = 0;
			RunWorkerCompletedEventArgs result = null;
			normalizer.RunWorkerCompleted += (sender, e) => { completions++; result = e; };

			UiThread.Run(() =>
			{
				// A Stop before any Start must not produce a completion.
				normalizer.Stop();
				normalizer.InputFilePath = input;
				normalizer.OutputFilePath = output;
				normalizer.Start();
				// Two more Stops right after Start still give one completion, and none has been
				// raised before pumping begins.
				normalizer.Stop();
				normalizer.Stop();
				Assert.Equal(0, completions);
				UiThread.PumpUntil(() => completions > 0, 60000);
				// The extra 500 ms of pumping, and the Stop after completion, check that no second
				// completion follows.
				UiThread.PumpUntil(() => completions > 1, 500);
				normalizer.Stop();
				UiThread.PumpUntil(() => completions > 1, 200);
			});

			Assert.Equal(1, completions);
			Assert.True(result.Cancelled);
			// A cancelled run leaves no output file.
			Assert.False(File.Exists(output));
		}

		[Fact]
		public void UnreadableInputCompletesWithTheError()
		{
			string input = Path.Combine(folder, "broken.wav");
			// Eight arbitrary bytes do not form a wave file.
			File.WriteAllBytes(input, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
			string output = Path.Combine(folder, "broken_NORMALIZED.wav");

			RunWorkerCompletedEventArgs result = run(createNormalizer(), input, output);

			Assert.NotNull(result.Error);
			// A failed run completes with its exception in Error and leaves no output file.
			Assert.False(File.Exists(output));
		}

		[Fact]
		public void TrimRemovesSilenceAtBothEnds()
		{
			// 0.2 s of noise at -60 dB, 0.5 s of tone, 0.3 s of noise again.
			Random random = new Random(1);
			// The fixed seed makes the noise the same on every run; ±0.001 is about -60 dB, well
			// under the -30 dB floor, and frames 1600 to 5599 hold the constant 0.5.
			string input = writeWave("trim.wav", new WaveFormat(8000, 16, 1), 8000, (frame, channel) =>
				(frame >= 1600 && frame < 5600) ? 0.5f : (float)(random.NextDouble() - 0.5) * 0.002f);
			string output = Path.Combine(folder, "trim_NORMALIZED.wav");
			Normalizer normalizer = createNormalizer();
			normalizer.TrimEnabled = true;
			normalizer.NoiseFloor = -30;

			assertSucceeded(run(normalizer, input, output));

			WaveFormat format;
			float[] samples = readSamples(output, out format);
			// Only the 4000 tone samples remain, each still 0.5.
			Assert.Equal(4000, samples.Length);
			Assert.All(samples, s => Assert.Equal(0.5, s, 3));
		}

		[Fact]
		public void LowPassFilterAttenuatesAToneAboveItsCutoff()
		{
			Normalizer normalizer = createNormalizer();
			normalizer.LowPassFilterEnabled = true;
			normalizer.LowPassFilterCutoffFrequency = 500;
			normalizer.LowPassFilterQ = 0.707f;
			normalizer.LowPassFilterCount = 2;
			// Each call writes a one-second sine at the given frequency, runs the same normalizer
			// on it, and returns the output RMS relative to the input RMS of 0.5/√2, about 0.354.
			Func<double, float> gain = frequency =>
			{
				string input = writeWave(frequency + ".wav", new WaveFormat(44100, 16, 1), 44100, (frame, channel) => sine(frame, frequency, 44100, 0.5f));
				string output = Path.Combine(folder, frequency + "_NORMALIZED.wav");
				assertSucceeded(run(normalizer, input, output));
				WaveFormat format;
				float[] samples = readSamples(output, out format);
				// The first 4410 samples, 0.1 s, are left out of the RMS.
				return rms(samples, 4410, samples.Length) / (0.5f / (float)Math.Sqrt(2));
			};

			// A 5000 Hz tone, a decade above the 500 Hz cutoff, must fall below 1 %, which is -40
			// dB, while 100 Hz must keep more than 90 %.
			Assert.True(gain(5000) < 0.01);
			Assert.True(gain(100) > 0.9);
		}

		[Fact]
		public void CompressorLowersLoudPartsAndLiftsQuietOnes()
		{
			// 0.5 s at -6 dB, then 0.5 s at -26 dB.
			string input = writeWave("levels.wav", new WaveFormat(8000, 16, 1), 8000, (frame, channel) =>
				sine(frame, 100, 8000, frame < 4000 ? 0.5f : 0.05f));
			string output = Path.Combine(folder, "levels_NORMALIZED.wav");
			Normalizer normalizer = createNormalizer();
			normalizer.CompressorEnabled = true;
			normalizer.Threshold = -20;
			normalizer.Ratio = 4;
			normalizer.MakeUpGain = 6;

			assertSucceeded(run(normalizer, input, output));

			WaveFormat format;
			float[] samples = readSamples(output, out format);
			// Loud: 14 dB over the threshold become 3.5, so -20 + 3.5 + 6 = -10.5 dB. Quiet: below
			// the threshold, only the make-up gain: -26 + 6 = -20 dB.
			Assert.Equal(Math.Pow(10, -10.5 / 20), samples.Take(4000).Max(), 2);
			// 0.05 raised by 6 dB is about 0.0998.
			Assert.Equal(0.05 * Math.Pow(10, 6 / 20.0), samples.Skip(4000).Max(), 2);
		}

		[Fact]
		public void FadeInStartsFromSilenceAndFadeOutEndsInIt()
		{
			// A constant 0.5 over 8000 samples makes the fade shape readable directly from the
			// values.
			string input = writeWave("level.wav", new WaveFormat(8000, 16, 1), 8000, (frame, channel) => 0.5f);
			string output = Path.Combine(folder, "level_NORMALIZED.wav");
			Normalizer normalizer = createNormalizer();
			normalizer.FadeInOutEnabled = true;
			normalizer.FadeIn = 100;
			normalizer.FadeOut = 200;

			assertSucceeded(run(normalizer, input, output));

			WaveFormat format;
			float[] samples = readSamples(output, out format);
			Assert.Equal(8000, samples.Length);
			// At 8000 Hz, FadeIn 100 spans 800 samples: 0 at the start, half level at 400 and full
			// level at 800.
			Assert.Equal(0, samples[0], 3);
			Assert.Equal(0.25, samples[400], 2);
			Assert.Equal(0.5, samples[800], 3);
			// FadeOut 200 spans the last 1600 samples, so sample 6399 is still full, 7200 is
			// halfway and 7999 is near silence.
			Assert.Equal(0.5, samples[6399], 3);
			Assert.Equal(0.25, samples[7200], 2);
			Assert.Equal(0, samples[7999], 2);
		}

		[Fact]
		public void ResamplerGivesTheOutputFormatsRate()
		{
			string input = writeWave("stereo.wav", new WaveFormat(44100, 16, 2), 44100, (frame, channel) => sine(frame, 440, 44100, 0.25f));
			string output = Path.Combine(folder, "stereo_NORMALIZED.wav");
			Normalizer normalizer = createNormalizer();
			normalizer.ResamplerEnabled = true;
			// The input is stereo at 44100 Hz, and the output format asks for 16-bit mono at 8000
			// Hz.
			normalizer.OutputFormat = OutputFormatTypes.PCM16_8000_Mono;

			assertSucceeded(run(normalizer, input, output));

			using (WaveFileReader reader = new WaveFileReader(output))
			{
				Assert.Equal(8000, reader.WaveFormat.SampleRate);
				Assert.Equal(1, reader.WaveFormat.Channels);
				Assert.Equal(16, reader.WaveFormat.BitsPerSample);
				// The one-second input must keep its length to within 10 ms.
				Assert.InRange(reader.TotalTime.TotalSeconds, 0.99, 1.01);
			}
		}
	}
}
