// Stand-in for NAudio's MediaFoundationEncoder (Windows Media Foundation), of which only
// EncodeToMp3 is called: it hands the PCM on to Debian's LAME library (package libmp3lame0).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace NAudio.Wave
{
	public class MediaFoundationEncoder
	{
		private const string lameLibrary = "libmp3lame.so.0";

		/// <summary>
		/// Encodes 16-bit PCM (mono or stereo) from inputProvider into a constant bit rate MP3 file.
		/// LAME takes the nearest bit rate the stream can have, and may lower the sample rate to
		/// suit it.
		/// </summary>
		/// <param name="desiredBitRate">Bits per second.</param>
		public static void EncodeToMp3(IWaveProvider inputProvider, string outputFile, int desiredBitRate = 192000)
		{
			WaveFormat format = inputProvider.WaveFormat;
			if (format.Encoding != WaveFormatEncoding.Pcm || format.BitsPerSample != 16 || format.Channels > 2)
			{
				throw new ArgumentException("MP3 encoding takes 16-bit PCM, mono or stereo: " + format);
			}

			IntPtr lame = lame_init();
			if (lame == IntPtr.Zero) throw new InvalidOperationException("lame_init failed");
			try
			{
				lame_set_in_samplerate(lame, format.SampleRate);
				lame_set_num_channels(lame, format.Channels);
				lame_set_brate(lame, desiredBitRate / 1000);
				// No Xing/Info frame: it would have to be written back at the start afterwards.
				lame_set_bWriteVbrTag(lame, 0);
				if (lame_init_params(lame) < 0) throw new InvalidOperationException("lame_init_params failed for " + format);

				byte[] pcm = new byte[format.AverageBytesPerSecond];
				short[] samples = new short[pcm.Length / 2];
				int framesPerBuffer = pcm.Length / format.BlockAlign;
				byte[] mp3 = new byte[framesPerBuffer * 5 / 4 + 7200];
				using (FileStream output = File.Create(outputFile))
				{
					int read;
					while ((read = inputProvider.Read(pcm, 0, pcm.Length)) > 0)
					{
						Buffer.BlockCopy(pcm, 0, samples, 0, read);
						int frames = read / format.BlockAlign;
						int encoded = (format.Channels == 2)
							? lame_encode_buffer_interleaved(lame, samples, frames, mp3, mp3.Length)
							: lame_encode_buffer(lame, samples, samples, frames, mp3, mp3.Length);
						if (encoded < 0) throw new InvalidOperationException("lame_encode_buffer failed: " + encoded);
						output.Write(mp3, 0, encoded);
					}
					int flushed = lame_encode_flush(lame, mp3, mp3.Length);
					if (flushed < 0) throw new InvalidOperationException("lame_encode_flush failed: " + flushed);
					output.Write(mp3, 0, flushed);
				}
			}
			finally
			{
				lame_close(lame);
			}
		}

		[DllImport(lameLibrary)] private static extern IntPtr lame_init();
		[DllImport(lameLibrary)] private static extern int lame_set_in_samplerate(IntPtr lame, int rate);
		[DllImport(lameLibrary)] private static extern int lame_set_num_channels(IntPtr lame, int channels);
		[DllImport(lameLibrary)] private static extern int lame_set_brate(IntPtr lame, int kbps);
		[DllImport(lameLibrary)] private static extern int lame_set_bWriteVbrTag(IntPtr lame, int write);
		[DllImport(lameLibrary)] private static extern int lame_init_params(IntPtr lame);
		[DllImport(lameLibrary)] private static extern int lame_encode_buffer(IntPtr lame, short[] left, short[] right, int samples, byte[] mp3, int mp3Size);
		[DllImport(lameLibrary)] private static extern int lame_encode_buffer_interleaved(IntPtr lame, short[] pcm, int samples, byte[] mp3, int mp3Size);
		[DllImport(lameLibrary)] private static extern int lame_encode_flush(IntPtr lame, byte[] mp3, int mp3Size);
		[DllImport(lameLibrary)] private static extern int lame_close(IntPtr lame);
	}
}
