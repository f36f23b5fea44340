/*
 * Defines a 32-bit flags enum with one member per bit, plus None and All. It also declares a
 * latitude/longitude interface and an internal coordinate-angle interface. The angle interface
 * exposes fractional degrees, a sexagesimal form and a direction, and parses a TLL sentence field.
 * Enums for coordinate format, compass direction and distance units complete the file.
 */
using System;

namespace CommonLibrary.BaseTypes
{
	//-------------------------------------------------------------------------------
	[Flags]
	public enum BitFlag32 : uint
	{
		None = 0x00000000,
		/// <summary>
		/// Numbering starts at 1, so Bit1 is the lowest bit (value 1) and Bit32 the highest.
		/// </summary>
		Bit1 = 0x00000001,
		Bit2 = 0x00000002,
		Bit3 = 0x00000004,
		Bit4 = 0x00000008,
		Bit5 = 0x00000010,
		Bit6 = 0x00000020,
		Bit7 = 0x00000040,
		Bit8 = 0x00000080,
		Bit9 = 0x00000100,
		Bit10 = 0x00000200,
		Bit11 = 0x00000400,
		Bit12 = 0x00000800,
		Bit13 = 0x00001000,
		Bit14 = 0x00002000,
		Bit15 = 0x00004000,
		Bit16 = 0x00008000,
		Bit17 = 0x00010000,
		Bit18 = 0x00020000,
		Bit19 = 0x00040000,
		Bit20 = 0x00080000,
		Bit21 = 0x00100000,
		Bit22 = 0x00200000,
		Bit23 = 0x00400000,
		Bit24 = 0x00800000,
		Bit25 = 0x01000000,
		Bit26 = 0x02000000,
		Bit27 = 0x04000000,
		Bit28 = 0x08000000,
		Bit29 = 0x10000000,
		Bit30 = 0x20000000,
		Bit31 = 0x40000000,
		Bit32 = 0x80000000,
		/// <summary>
		/// Every bit set; combining all 32 single-bit members gives this value.
		/// </summary>
		All = 0xFFFFFFFF,
	};

	public interface ISpatialCoordinate
	{
		double Latitude { get; set; }
		double Longitude { get; set; }
	}

	internal interface ICoordinateAngle
	{
		double CoordinateAngleInFractionalDegrees { get; set; }
		/// <summary>
		/// Read-only here, unlike the other two members.
		/// </summary>
		SexagesimalDataType CoordinateAngleInSexagesimal { get; }
		DirectionDataType CoordinateDirection { get; set; }

		void ParseNmeaTllSentence(string tllCoordinate, string direction);
	}

	public enum CoordinateFormatDataType { Degrees = 0, Degrees_Minutes = 1, Degrees_Minutes_Seconds = 2 }
	public enum DirectionDataType { East = 0, North = 1, South = 2, West = 3 }
	public enum DistanceUnitsDataType { feet = 0, yards = 1, miles = 2, knots = 3, meters = 4, kilometers = 5 }
}
