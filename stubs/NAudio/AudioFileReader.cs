// Stand-in for NAudio.Wave.AudioFileReader of NAudio 1.10, whose WAV path converts through ACM and
// whose MP3 path decodes through ACM (winmm), neither of which exists here. WAV files are read by
// NAudio.Core's WaveFileReader, MP3 files by NAudio.Core's Mp3FileReaderBase with NLayer decoding
// the frames. Called members only: ctor(string), WaveFormat, Read, Length, Position, Dispose.
using System;
using System.IO;
using NAudio.Wave.SampleProviders;

namespace NAudio.Wave
{
	/// <summary>
	/// Reads a WAV or MP3 file as 32-bit float samples in the file's own rate and channels.
	/// </summary>
	public class AudioFileReader : WaveStream, ISampleProvider
	{
		private WaveStream readerStream;
		private readonly ISampleProvider sampleProvider;
		private readonly int sourceBytesPerFrame;
		private readonly int destBytesPerFrame;

		public AudioFileReader(string fileName)
		{
			if (fileName.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase))
			{
				readerStream = new Mp3FileReaderBase(fileName, mp3Format => new NLayerFrameDecompressor(mp3Format));
			}
			else
			{
				readerStream = openWave(fileName);
			}
			sampleProvider = readerStream.ToSampleProvider();
			sourceBytesPerFrame = readerStream.WaveFormat.BlockAlign;
			destBytesPerFrame = 4 * sampleProvider.WaveFormat.Channels;
		}

		/// <summary>
		/// A WAV reader whose format is plain PCM or IEEE float: an Extensible header (24-bit and
		/// 32-bit files often have one) is read as the format its sub-format names.
		/// </summary>
		private static WaveStream openWave(string fileName)
		{
			WaveFileReader reader = new WaveFileReader(fileName);
			WaveFormat format = reader.WaveFormat;
			WaveFormatExtraData extensible = format as WaveFormatExtraData;
			if (format.Encoding != WaveFormatEncoding.Extensible || extensible == null)
			{
				return reader;
			}
			// The extra data holds valid bits (2 bytes), channel mask (4) and the sub-format GUID,
			// whose first two bytes are the format tag.
			WaveFormatEncoding subFormat = (WaveFormatEncoding)BitConverter.ToUInt16(extensible.ExtraData, 6);
			WaveFormat standard = (subFormat == WaveFormatEncoding.IeeeFloat)
				? WaveFormat.CreateIeeeFloatWaveFormat(format.SampleRate, format.Channels)
				: new WaveFormat(format.SampleRate, format.BitsPerSample, format.Channels);
			return new RawSourceWaveStream(reader, standard);
		}

		public override WaveFormat WaveFormat
		{
			get { return sampleProvider.WaveFormat; }
		}

		/// <summary>
		/// Length in bytes of the float output.
		/// </summary>
		public override long Length
		{
			get { return readerStream.Length / sourceBytesPerFrame * destBytesPerFrame; }
		}

		/// <summary>
		/// Position in bytes of the float output.
		/// </summary>
		public override long Position
		{
			get { return readerStream.Position / sourceBytesPerFrame * destBytesPerFrame; }
			set { readerStream.Position = value / destBytesPerFrame * sourceBytesPerFrame; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			WaveBuffer waveBuffer = new WaveBuffer(buffer);
			return 4 * Read(waveBuffer.FloatBuffer, offset / 4, count / 4);
		}

		public int Read(float[] buffer, int offset, int count)
		{
			return sampleProvider.Read(buffer, offset, count);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && readerStream != null)
			{
				readerStream.Dispose();
				readerStream = null;
			}
			base.Dispose(disposing);
		}
	}
}
