// Stand-in for SnmpSharpNet.Oid: an object identifier (called members: Set(Oid); the string
// constructor builds identifiers such as "1.3.6.1.4.1.8072").
using System;
using System.Collections.Generic;

namespace SnmpSharpNet
{
	public class Oid : AsnType
	{
		private uint[] arcs = new uint[0];

		public Oid()
		{
		}

		public Oid(string value)
		{
			arcs = Array.ConvertAll(value.Trim('.').Split('.'), UInt32.Parse);
		}

		public void Set(Oid value)
		{
			arcs = (uint[])value.arcs.Clone();
		}

		internal override byte[] Encode()
		{
			if (arcs.Length < 2)
			{
				throw new InvalidOperationException("An object identifier needs at least two arcs.");
			}
			List<byte> bytes = new List<byte>();
			addArc(bytes, arcs[0] * 40 + arcs[1]);
			for (int i = 2; i < arcs.Length; i++)
			{
				addArc(bytes, arcs[i]);
			}
			return Ber.Tlv(Ber.ObjectId, bytes.ToArray());
		}

		/// <summary>
		/// Base 128, high bit set on all but the last byte.
		/// </summary>
		private static void addArc(List<byte> bytes, uint arc)
		{
			int start = bytes.Count;
			bytes.Add((byte)(arc & 0x7F));
			for (arc >>= 7; arc > 0; arc >>= 7)
			{
				bytes.Insert(start, (byte)(0x80 | (arc & 0x7F)));
			}
		}
	}
}
