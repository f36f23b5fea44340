using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace CommonLibrary
{
	/// <summary>
	/// Helpers shared by the library's protocol and device classes.
	/// </summary>
	public static class CommonUtilities
	{
		private const string className = "CommonUtilities";

		/// <summary>
		/// Turns hex text such as "0103FF" (white space between the digits is ignored) into the
		/// bytes it spells. Throws FormatException for an odd number of digits or a non-hex
		/// character.
		/// </summary>
		public static byte[] HexTextToBytes(string text)
		{
			string methodName = "::HexTextToBytes";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if (text == null)
			{
				throw new ArgumentNullException(className + methodName);
			}

			string digits = string.Concat(text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			if ((digits.Length % 2) != 0)
			{
				throw new FormatException(className + methodName + ": odd number of hex digits: " + text);
			}

			byte[] bytes = new byte[digits.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = byte.Parse(digits.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
			}
			return bytes;
		}

		/// <summary>
		/// True for a dotted-quad IPv4 address such as "192.0.2.1"; false for IPv6, host names and
		/// short forms such as "10.1".
		/// </summary>
		public static bool IsValidIpVersion4Address(string address)
		{
			string methodName = "::IsValidIpVersion4Address";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			IPAddress ipAddress;
			if (string.IsNullOrEmpty(address) || !IPAddress.TryParse(address, out ipAddress))
			{
				return false;
			}
			return (ipAddress.AddressFamily == AddressFamily.InterNetwork) && (address.Split('.').Length == 4);
		}

		/// <summary>
		/// A mouse cursor showing the bitmap, with its hot spot at (hotX, hotY). The bitmap is
		/// written as a 32-bit .cur image (pixels with alpha below 128 are transparent in the
		/// mask) and read back by Cursor(Stream), which Windows and Mono both support.
		/// </summary>
		public static Cursor CreateCursor(Bitmap bitmap, int hotX, int hotY)
		{
			string methodName = "::CreateCursor";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if (bitmap == null)
			{
				throw new ArgumentNullException(className + methodName);
			}

			int width = bitmap.Width;
			int height = bitmap.Height;
			int maskStride = ((width + 31) / 32) * 4;
			int colorSize = width * height * 4;
			int maskSize = maskStride * height;

			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			// CURSORDIR: reserved, type 2 (cursor), one image
			writer.Write((short)0);
			writer.Write((short)2);
			writer.Write((short)1);
			// CURSORDIRENTRY: size (0 stands for 256), colours, reserved, hot spot, length, offset
			writer.Write((byte)(width >= 256 ? 0 : width));
			writer.Write((byte)(height >= 256 ? 0 : height));
			writer.Write((byte)0);
			writer.Write((byte)0);
			writer.Write((short)hotX);
			writer.Write((short)hotY);
			writer.Write(40 + colorSize + maskSize);
			writer.Write(6 + 16);
			// BITMAPINFOHEADER: the height counts the colour image and the mask
			writer.Write(40);
			writer.Write(width);
			writer.Write(height * 2);
			writer.Write((short)1);
			writer.Write((short)32);
			writer.Write(0);
			writer.Write(colorSize + maskSize);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			// colour rows bottom up, BGRA
			for (int y = height - 1; y >= 0; y--)
			{
				for (int x = 0; x < width; x++)
				{
					Color color = bitmap.GetPixel(x, y);
					writer.Write(color.B);
					writer.Write(color.G);
					writer.Write(color.R);
					writer.Write(color.A);
				}
			}
			// AND mask rows bottom up, a set bit is transparent
			for (int y = height - 1; y >= 0; y--)
			{
				byte[] row = new byte[maskStride];
				for (int x = 0; x < width; x++)
				{
					if (bitmap.GetPixel(x, y).A < 128)
					{
						row[x / 8] |= (byte)(0x80 >> (x % 8));
					}
				}
				writer.Write(row);
			}
			writer.Flush();
			stream.Position = 0;
			return new Cursor(stream);
		}
	}
}
