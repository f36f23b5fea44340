/*
 * Converts a map anchor between three forms. The first is the comma text of ToString and Parse.
 * The second is the X, Y, Latitude and Longitude values written by WriteXml and read back by
 * ParseXml. The third is a hashtable under the same four keys, filled by ToHashtable and read by
 * FromHashtable. ParseXml and FromHashtable each set one value per call and keep the rest, so a
 * reader builds an anchor up from the parameterless constructor field by field. All numbers use
 * the invariant culture, and doubles use "R", so text written here reads back to the same values
 * under any locale. Equality compares both points, and the operators defer to Equals.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;

namespace CommonControls.Components
{
	/// <summary>
	/// Ties a pixel of a map image (ImagePoint) to the place it shows (Coordinate: X is the
	/// latitude, Y the longitude, in decimal degrees). As text it reads "x,y,latitude,longitude".
	/// Two anchors are equal when both points are equal.
	/// </summary>
	public class MapAnchorType : JsonSerializableBase
	{
		private const string className = "MapAnchorType";

		private const string XML_ElementName = "Anchors";
		/// <summary>
		/// These four names serve both as the XML value names and as the hashtable keys, so the XML
		/// and JSON forms stay in step.
		/// </summary>
		private const string XML_X = "X";
		private const string XML_Y = "Y";
		private const string XML_Latitude = "Latitude";
		private const string XML_Longitude = "Longitude";

		/// <summary>
		/// Starts at image pixel (0,0) and a default PointD, which the deserializers then overwrite
		/// one value at a time.
		/// </summary>
		public MapAnchorType()
			: this(Point.Empty, new PointD())
		{
		}

		public MapAnchorType(Point imagePoint, PointD coordinate)
		{
			string methodName = "::MapAnchorType";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + methodName);

			// The anchor is read from the element its map writes it in.
			ReadXmlEndElementName = XML_ElementName;
			ImagePoint = imagePoint;
			Coordinate = coordinate;
		}

		public Point ImagePoint { get; set; }

		public PointD Coordinate { get; set; }

		/// <summary>
		/// Reads the text ToString writes; null when it is not four numbers.
		/// </summary>
		public static MapAnchorType Parse(string value)
		{
			string methodName = "::Parse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + methodName);

			// A null input returns null without a trace, whereas malformed text is traced before
			// returning null.
			if (value == null)
			{
				return null;
			}
			// For example, "120,45,51.5,-0.12" gives four fields; a value written with a decimal
			// comma, such as "51,5", yields more than four fields and is rejected.
			string[] fields = value.Split(',');
			int x, y;
			double latitude, longitude;
			// NumberStyles.Integer and Float both allow leading and trailing white space and a
			// sign, so "120, 45, 51.5, -0.12" also parses.
			if (fields.Length != 4 ||
				!int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x) ||
				!int.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y) ||
				!double.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude) ||
				!double.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": " + value);
				return null;
			}
			return new MapAnchorType(new Point(x, y), new PointD(latitude, longitude));
		}

		public override string ToString()
		{
			// An anchor at pixel (120,45) showing 51.5, -0.12 gives "120,45,51.5,-0.12", which
			// Parse reads back to an equal anchor.
			return ImagePoint.X.ToString(CultureInfo.InvariantCulture) + "," +
				ImagePoint.Y.ToString(CultureInfo.InvariantCulture) + "," +
				Coordinate.X.ToString("R", CultureInfo.InvariantCulture) + "," +
				Coordinate.Y.ToString("R", CultureInfo.InvariantCulture);
		}

		public override bool Equals(object obj)
		{
			MapAnchorType value = obj as MapAnchorType;
			// The cast to object tests the reference directly, so this null check does not enter
			// the overloaded operators.
			return ((object)value != null) && (ImagePoint == value.ImagePoint) && Coordinate.Equals(value.Coordinate);
		}

		public override int GetHashCode()
		{
			// Combines the same two values that Equals compares, so equal anchors give equal
			// hashes.
			return ImagePoint.GetHashCode() ^ Coordinate.GetHashCode();
		}

		public static bool operator ==(MapAnchorType a, MapAnchorType b)
		{
			// Two nulls are equal, and null is never equal to an instance; otherwise Equals
			// decides, and Equals also returns false when b is null.
			if ((object)a == null) return (object)b == null;
			return a.Equals(b);
		}

		public static bool operator !=(MapAnchorType a, MapAnchorType b)
		{
			return !(a == b);
		}

		public override void WriteXml(XmlWriter writer)
		{
			string methodName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + methodName);

			WriteString(writer, XML_X, ImagePoint.X.ToString(CultureInfo.InvariantCulture));
			WriteString(writer, XML_Y, ImagePoint.Y.ToString(CultureInfo.InvariantCulture));
			WriteString(writer, XML_Latitude, Coordinate.X.ToString("R", CultureInfo.InvariantCulture));
			WriteString(writer, XML_Longitude, Coordinate.Y.ToString("R", CultureInfo.InvariantCulture));
		}

		protected override void ParseXml(XmlReader reader)
		{
			string methodName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + methodName);

			switch (reader.Name)
			{
				// ImagePoint returns a copy of a struct, so a new Point is built that keeps the
				// other axis; int.Parse throws on bad text, unlike Parse.
				case XML_X: ImagePoint = new Point(int.Parse(GetXmlText(reader), CultureInfo.InvariantCulture), ImagePoint.Y); break;
				case XML_Y: ImagePoint = new Point(ImagePoint.X, int.Parse(GetXmlText(reader), CultureInfo.InvariantCulture)); break;
				case XML_Latitude: Coordinate = new PointD(double.Parse(GetXmlText(reader), CultureInfo.InvariantCulture), Coordinate.Y); break;
				case XML_Longitude: Coordinate = new PointD(Coordinate.X, double.Parse(GetXmlText(reader), CultureInfo.InvariantCulture)); break;
				default:
					// An unknown element name is traced and skipped, leaving the anchor unchanged.
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG, className + methodName + ": " + reader.Name);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			// Hashtable.Add throws if a key is already present, so the hashtable passed in must
			// not yet hold these four names.
			hashtable.Add(XML_X, ImagePoint.X);
			hashtable.Add(XML_Y, ImagePoint.Y);
			hashtable.Add(XML_Latitude, Coordinate.X);
			hashtable.Add(XML_Longitude, Coordinate.Y);
		}

		/// <summary>
		/// Numbers come from the JSON decoder as doubles.
		/// </summary>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			string methodName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + methodName);

			// Converting first accepts both integer and double values; for any key, a value that
			// cannot convert throws before the switch runs.
			double value = Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture);
			switch ((string)entry.Key)
			{
				// The cast truncates toward zero: 12.9 becomes pixel 12, and -3.7 becomes -3.
				case XML_X: ImagePoint = new Point((int)value, ImagePoint.Y); break;
				case XML_Y: ImagePoint = new Point(ImagePoint.X, (int)value); break;
				case XML_Latitude: Coordinate = new PointD(value, Coordinate.Y); break;
				case XML_Longitude: Coordinate = new PointD(Coordinate.X, value); break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG, className + methodName + ": " + entry.Key);
					break;
			}
		}
	}
}
