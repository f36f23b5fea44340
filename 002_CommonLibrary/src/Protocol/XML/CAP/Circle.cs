using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;

namespace CommonLibrary.Protocol.XML.CAP
{
	/// <summary>
	/// Holds a CAP circle as a center point and an integer radius, written as "x,y radius".
	/// </summary>
	[XmlRootAttribute("circle", IsNullable = false)]
	public class Circle : JsonSerializableBase
	{
		private const string XML_circle = "circle";
		private const string className = "Circle";

		[XmlIgnore]
		public PointD Center { get; private set; }

		[XmlIgnore]
		public int Radius { get; private set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public Circle()
		{
			const string MethodName = "::Circle";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);
			// code
			this.initializeProperties();
		}

		/// <summary>
		/// Specialized for the circle type.
		/// </summary>
		public override void ReadXml(XmlReader reader, string endElementName)
		{
			const string MethodName = "::ReadXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// init
			this.initializeProperties();

			// move to the payload (which is in "reader.Value")
			reader.MoveToContent();

			// get the string from the xml
			string xmlString = GetXmlText(reader);
			PointD center = new PointD();
			int radius = 0;
			// When parsing fails, the values set by initializeProperties stay, which is the zero
			// center and zero radius.
			if (TryParse(xmlString, out center, out radius))
			{
				this.Center = center;
				this.Radius = radius;
			}

			// just return it
			while (reader.Read())
			{
				if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == endElementName))
				{
					break;
				}
			}
		}

		/// <summary>
		/// XML Serialize this Circle
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			const string MethodName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// write the string
			WriteString(writer, XML_circle, ToString());
		}

		/// <summary>
		/// cap coordinates are separated by commas, ogr2ogr xml (and others)
		/// are separated by spaces
		/// </summary>
		public override string ToString()
		{
			// A zero center is treated as no circle and writes empty text, so a real circle at 0,0
			// cannot be written.
			if ((this.Center.X == 0) && (this.Center.Y == 0))
			{
				return (string.Empty);
			}
			// Numbers use the current culture, so under a comma decimal separator "1.5" comes out
			// as "1,5", which is the four-part form TryParse rebuilds.
			return (this.Center.X.ToString() + "," + this.Center.Y.ToString() + " " + this.Radius.ToString());
		}

		public static bool TryParse(string value, out PointD center, out int radius)
		{
			const string MethodName = "::TryParse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			center = new PointD();
			radius = 0;
			if (string.IsNullOrEmpty(value))
			{
				return (false);
			}

			// split it out into center and radius
			string[] values = value.Split(' ');

			// create the point
			try
			{
				// seems to be an issue with parsing under euro
				string sep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
				if (sep != ".")
				{
					// Dots are turned into the culture separator so that double.Parse reads them
					// under non-dot cultures.
					values[0] = values[0].Replace(".", sep);
				}
				// iterate thru the coordinates to support both forms
				string[] coordinates = values[0].Split(',');
				// so this is separated by spaces
				if (coordinates.Length < 2)
				{
					coordinates = values[0].Split(' ');
					if (coordinates.Length < 2)
					{
						throw new FormatException(className + MethodName + ": " + values[0]);
					}
				}
				else if (coordinates.Length > 2)
				{
					// Four parts come from a comma-decimal culture: "38,5,-120,1" becomes 38,5 and
					// -120,1. Any other count above two is rejected.
					if (coordinates.Length != 4)
					{
						throw new InvalidOperationException(className + MethodName + ": " + values[0]);
					}

					// handle the case where we are parsing out of Xml in the standard
					// "asdf,asdf, asdf,asdf" form
					// combine 0,1 to be the first,2,3 to be the second
					coordinates[0] = coordinates[0] + sep + coordinates[1];
					coordinates[1] = coordinates[2] + sep + coordinates[3];
				}

				// create the point
				double x = double.Parse(coordinates[0]);
				double y = double.Parse(coordinates[1]);
				center = new PointD(x, y);

				// radius
				radius = int.Parse(values[1]);
			}
			// handle exceptions briefly
			catch(Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.MyEventEntry.Warning, className + MethodName + ": " + ex.ToString());
				return (false);
			}

			// success
			return (true);
		}

		/// <summary>
		/// Override of Object.Equals
		/// </summary>
		public override bool Equals(Object obj)
		{
			const string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// null checks
			if (obj == null)
			{
				return (false);
			}
			Circle comparator = obj as Circle;
			if ((Circle)comparator == null)
			{
				return (false);
			}

			// if the object matches the type, just use object equals
			return (this.equals(this, comparator));
		}

		/// <summary>
		/// Equals method for typed comparator
		/// </summary>
		public virtual bool Equals(Circle value)
		{
			const string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			if ((value == null))
			{
				return (false);
			}

			// if the object matches the type, just use object equals
			return (this.equals(this, value));
		}

		/// <summary>
		/// Required when Equals is overridden
		/// </summary>
		public override int GetHashCode()
		{
			const string MethodName = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);
			return (((this.Center.X.GetHashCode() * 31) ^ this.Center.Y.GetHashCode()) * 31 ^ this.Radius);
		}

		/// <summary>
		/// The rule-based comparison that specifies a match when given a CAP message.
		/// </summary>
		public bool IsSimilar(Circle circle)
		{
			const string MethodName = "::IsSimilar";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// null checks
			if (circle == null)
			{
				return (false);
			}
			if ((circle as Circle) == null)
			{
				return (false);
			}

			// compare the radius
			if (this.Radius != circle.Radius)
			{
				return (false);
			}

			// compare the center
			if ((this.Center.Equals(circle.Center) == false))
			{
				return (false);
			}

			// all tests are passed, must be a match
			return (true);
		}

		/// <summary>
		/// Deserializes the Xml into the class.
		/// </summary>
		protected override void ParseXml(XmlReader reader)
		{
			const string MethodName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.MyEventEntry.Warning, className + MethodName + ": not implemented");
		}

		/// <summary>
		/// Converts the Object into a hashtable.
		/// </summary>
		protected override void ToHashtable(Hashtable hashtable)
		{
			const string MethodName = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// The hashtable holds the same text that is written to XML, so an empty string stands
			// for the zero center.
			hashtable.Add(XML_circle, this.ToString());
		}

		/// <summary>
		/// Sets the center and radius from a hashtable entry.
		/// </summary>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			const string MethodName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// parse it
			string key = (string)entry.Key;
			switch (key)
			{
				case XML_circle:
				{
					this.Center = new PointD();
					this.Radius = 0;
					string value = (string)entry.Value;
					PointD center = new PointD();
					int radius = 0;
					if (TryParse(value, out center, out radius))
					{
						this.Center = center;
						this.Radius = radius;
					}
					break;
				}
				// error cases
				default:
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.MyEventEntry.Param, className + MethodName + ": " + key);
					break;
				}
			}
		}

		/// <summary>
		/// Initializes the global properties from within the constructor.
		/// </summary>
		private void initializeProperties()
		{
			const string MethodName = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			this.ReadXmlEndElementName = Circle.XML_circle;

			this.Center = new PointD();
			this.Radius = 0;
		}

		/// <summary>
		/// Called by Equals overrides.
		/// </summary>
		private bool equals(Circle a, Circle b)
		{
			const string MethodName = "::equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// null checks
			if ((a == null) && (b == null))
			{
				return (true);
			}
			if ((a == null) || (b == null))
			{
				return (false);
			}
			
			if (a.Radius != b.Radius)
			{
				return (false);
			}
			if (a.Center.Equals(b.Center) == false)
			{
				return (false);
			}

			// fell thru happy face
			return (true);
		}
    }
}
