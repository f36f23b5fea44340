using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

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
	}
}
