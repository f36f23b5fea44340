// Stand-in for SnmpSharpNet's BER encoding: the basic encoding rules of ASN.1 (X.690) as SNMP uses
// them, definite lengths only.
using System.Collections.Generic;

namespace SnmpSharpNet
{
	/// <summary>
	/// Builds BER type-length-value triples.
	/// </summary>
	internal static class Ber
	{
		public const byte Integer = 0x02;
		public const byte OctetString = 0x04;
		public const byte Null = 0x05;
		public const byte ObjectId = 0x06;
		public const byte SequenceTag = 0x30;
		public const byte IpAddress = 0x40;
		public const byte TimeTicks = 0x43;
		public const byte V1Trap = 0xA4;

		public static byte[] Tlv(byte type, byte[] value)
		{
			List<byte> tlv = new List<byte>(value.Length + 6);
			tlv.Add(type);
			if (value.Length < 0x80)
			{
				tlv.Add((byte)value.Length);
			}
			else
			{
				List<byte> length = new List<byte>();
				for (int rest = value.Length; rest > 0; rest >>= 8)
				{
					length.Insert(0, (byte)rest);
				}
				tlv.Add((byte)(0x80 | length.Count));
				tlv.AddRange(length);
			}
			tlv.AddRange(value);
			return tlv.ToArray();
		}

		/// <summary>
		/// Two's complement in the fewest bytes.
		/// </summary>
		public static byte[] Int(long value)
		{
			List<byte> bytes = new List<byte>();
			do
			{
				bytes.Insert(0, (byte)value);
				value >>= 8;
			}
			while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));
			return Tlv(Integer, bytes.ToArray());
		}

		public static byte[] Unsigned(byte type, uint value)
		{
			byte[] tlv = Int(value);
			tlv[0] = type;
			return tlv;
		}

		public static byte[] Sequence(params byte[][] parts)
		{
			return Tlv(SequenceTag, Concat(parts));
		}

		public static byte[] Concat(params byte[][] parts)
		{
			List<byte> all = new List<byte>();
			foreach (byte[] part in parts)
			{
				all.AddRange(part);
			}
			return all.ToArray();
		}
	}
}
