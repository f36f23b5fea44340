using System;

namespace CommonLibrary.BaseTypes
{
	/// <summary>
	/// The bits of a BitMask8: Bit1 is bit 0, so BitN equals 1 &lt;&lt; (N - 1).
	/// </summary>
	[Flags]
	public enum BitFlag8 : byte
	{
		None = 0x00,
		Bit1 = 0x01,
		Bit2 = 0x02,
		Bit3 = 0x04,
		Bit4 = 0x08,
		Bit5 = 0x10,
		Bit6 = 0x20,
		Bit7 = 0x40,
		Bit8 = 0x80,
		All = 0xFF,
	}
}
