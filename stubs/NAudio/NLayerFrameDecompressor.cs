// Stand-in for NAudio 1.10's AcmMp3FrameDecompressor (the Windows ACM MP3 decoder that its
// Mp3FileReader uses): decodes each MP3 frame with NLayer's MpegFrameDecoder into 32-bit float.
using System;
using System.IO;
using NLayer;

namespace NAudio.Wave
{
	internal class NLayerFrameDecompressor : IMp3FrameDecompressor
	{
		private readonly MpegFrameDecoder decoder = new MpegFrameDecoder();
		private readonly FrameReader frameReader = new FrameReader();

		public NLayerFrameDecompressor(WaveFormat mp3Format)
		{
			// The output is 32-bit IEEE float. NAudio's AcmMp3FrameDecompressor puts out 16-bit
			// PCM at the frame's rate and channels.
			OutputFormat = WaveFormat.CreateIeeeFloatWaveFormat(mp3Format.SampleRate, mp3Format.Channels);
		}

		public WaveFormat OutputFormat { get; private set; }

		public int DecompressFrame(Mp3Frame frame, byte[] dest, int destOffset)
		{
			frameReader.Frame = frame;
			return decoder.DecodeFrame(frameReader, dest, destOffset);
		}

		public void Reset()
		{
			decoder.Reset();
		}

		/// <summary>
		/// Releases nothing here. NAudio's AcmMp3FrameDecompressor disposes its ACM conversion
		/// stream.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// An NAudio frame as NLayer sees one: the header fields, and the bits after the header
		/// (and its CRC) read most significant first.
		/// </summary>
		private class FrameReader : IMpegFrame
		{
			private Mp3Frame frame;
			private int readOffset;
			private ulong bitBucket;
			private int bitsInBucket;

			public Mp3Frame Frame
			{
				set { frame = value; Reset(); }
			}

			public int SampleRate { get { return frame.SampleRate; } }
			public int SampleRateIndex { get { return (frame.RawData[2] >> 2) & 3; } }
			public int FrameLength { get { return frame.FrameLength; } }
			public int BitRate { get { return frame.BitRate; } }
			public int BitRateIndex { get { return frame.BitRateIndex; } }
			public int ChannelModeExtension { get { return frame.ChannelExtension; } }
			public int SampleCount { get { return frame.SampleCount; } }
			public bool IsCopyrighted { get { return frame.Copyright; } }
			public bool HasCrc { get { return frame.CrcPresent; } }
			public bool IsCorrupted { get { return false; } }

			public NLayer.MpegVersion Version
			{
				get
				{
					switch (frame.MpegVersion)
					{
						case MpegVersion.Version1: return NLayer.MpegVersion.Version1;
						case MpegVersion.Version2: return NLayer.MpegVersion.Version2;
						case MpegVersion.Version25: return NLayer.MpegVersion.Version25;
						default: return NLayer.MpegVersion.Unknown;
					}
				}
			}

			public NLayer.MpegLayer Layer
			{
				get
				{
					switch (frame.MpegLayer)
					{
						case MpegLayer.Layer1: return NLayer.MpegLayer.LayerI;
						case MpegLayer.Layer2: return NLayer.MpegLayer.LayerII;
						case MpegLayer.Layer3: return NLayer.MpegLayer.LayerIII;
						default: return NLayer.MpegLayer.Unknown;
					}
				}
			}

			public NLayer.MpegChannelMode ChannelMode
			{
				get
				{
					switch (frame.ChannelMode)
					{
						case NAudio.Wave.ChannelMode.JointStereo: return NLayer.MpegChannelMode.JointStereo;
						case NAudio.Wave.ChannelMode.DualChannel: return NLayer.MpegChannelMode.DualChannel;
						case NAudio.Wave.ChannelMode.Mono: return NLayer.MpegChannelMode.Mono;
						default: return NLayer.MpegChannelMode.Stereo;
					}
				}
			}

			public void Reset()
			{
				readOffset = 4 + (frame.CrcPresent ? 2 : 0);
				bitBucket = 0;
				bitsInBucket = 0;
			}

			public int ReadBits(int bitCount)
			{
				if (bitCount < 1 || bitCount > 32) throw new ArgumentOutOfRangeException("bitCount");
				byte[] data = frame.RawData;
				while (bitsInBucket < bitCount)
				{
					if (readOffset >= data.Length) throw new EndOfStreamException();
					bitBucket = (bitBucket << 8) | data[readOffset++];
					bitsInBucket += 8;
				}
				bitsInBucket -= bitCount;
				return (int)((bitBucket >> bitsInBucket) & ((1UL << bitCount) - 1));
			}
		}
	}
}
