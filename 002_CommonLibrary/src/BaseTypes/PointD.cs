using System;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
	/// <summary>
	/// A point with double coordinates, such as a CAP "latitude,longitude" pair.
	/// </summary>
	public struct PointD : IEquatable<PointD>
	{
		private const string className = "PointD";

		public double X { get; set; }
		public double Y { get; set; }

		public PointD(double x, double y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Parses "x,y". Throws FormatException when the text is not two numbers separated by a
		/// comma, and ArgumentNullException for null.
		/// </summary>
		public static PointD Parse(string value)
		{
			string methodName = "::Parse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if (value == null)
			{
				throw new ArgumentNullException(className + methodName);
			}
			string[] coordinates = value.Split(',');
			if (coordinates.Length != 2)
			{
				throw new FormatException(className + methodName + ": " + value);
			}
			return new PointD(double.Parse(coordinates[0]), double.Parse(coordinates[1]));
		}

		public bool Equals(PointD value)
		{
			return (X == value.X) && (Y == value.Y);
		}

		public override bool Equals(object obj)
		{
			return (obj is PointD) && Equals((PointD)obj);
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ Y.GetHashCode();
		}
	}
}
