using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
	/// <summary>
	/// Models one CAP area element. Reading and writing XML and hashtables go through the base
	/// class, which calls ParseXml and FromHashtable once per child element or key.
	/// </summary>
	[XmlRootAttribute("area", IsNullable = false)]
	public class Area : JsonSerializableBase
	{
		private const string className = "Area";

		public const string XML_area = "area";
		private const string XML_areaDesc = "areaDesc";
		private const string XML_polygon = "polygon";
		private const string XML_circle = "circle";
		private const string XML_geocode = "geocode";
		private const string XML_altitude = "altitude";
		private const string XML_ceiling = "ceiling";

		// member variables
		private List<Geocode> geocodeList;

		[XmlElement("areaDesc", IsNullable = true)]
		public string AreaDesc { get; set; }

		[XmlElement("polygon", IsNullable = true)]
		public Polygon Polygon { get; set; }

		[XmlElement("circle", IsNullable = false)]
		public Circle Circle { get; set; }

		[XmlElement("geocode", IsNullable = false)]
		public Geocode[] Geocode { get; set; }

		[XmlElement("altitude", IsNullable = false)]
		public string Altitude { get; set; }

		[XmlElement("ceiling", IsNullable = false)]
		public string Ceiling { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public Area()
		{
			const string MethodName = "::Area";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);
			// code
			this.initializeProperties();
		}

		/// <summary>
		/// Extends the Read so that multiple geocodes can be stored.
		/// </summary>
		public override void ReadXml(XmlReader reader, string endElementName)
		{
			const string MethodName = "::ReadXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// initialize
			this.geocodeList.Clear();

			// get the top level
			base.ReadXml(reader, endElementName);

			// save multiple geocode field
			if (this.geocodeList.Count > 0)
			{
				// Geocode is replaced only when at least one geocode element was read, so an area
				// with none keeps whatever array it held before this call.
				this.Geocode = this.geocodeList.ToArray();
			}
		}

		/// <summary>
		/// XML Serialize this Area
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			const string MethodName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// write the top level
			writer.WriteStartElement(Area.XML_area);

			// write string members
			base.WriteString(writer, XML_areaDesc, this.AreaDesc);

			// polygon
			if (this.Polygon != null)
			{
				this.Polygon.WriteXml(writer);
			}

			// circle
			if (this.Circle != null)
			{
				this.Circle.WriteXml(writer);
			}

			// geocode
			if ((this.Geocode != null) && (this.Geocode.Length > 0))
			{
				foreach (Geocode item in this.Geocode)
				{
					item.WriteXml(writer);
				}
			}

			// altitude
			if (this.Altitude != null)
			{
				base.WriteString(writer, XML_altitude, this.Altitude);
			}

			// ceiling
			if (this.Ceiling != null)
			{
				base.WriteString(writer, XML_ceiling, this.Ceiling);
			}

			// closing tag
			writer.WriteEndElement();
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
			Area comparator = obj as Area;
			if ((Area)comparator == null)
			{
				return (false);
			}

			// if the object matches the type, just use object equals
			return (this.equals(this, comparator));
		}

		/// <summary>
		/// Equals method for typed comparator
		/// </summary>
		public virtual bool Equals(Area value)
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
			// The hash is taken from AreaDesc, which equals also compares, so equal areas give equal
			// hashes.
			return ((this.AreaDesc == null) ? 0 : this.AreaDesc.GetHashCode());
		}

		/// <summary>
		/// The rule-based comparison that specifies a match when given a CAP message.
		/// </summary>
		public bool IsSimilar(Area area)
		{
			const string MethodName = "::IsSimilar";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// null checks
			if (area == null)
			{
				return (false);
			}
			if ((area as Area) == null)
			{
				return (false);
			}

			// areaDesc
			if (string.IsNullOrEmpty(AreaDesc) == false)
			{
				// if comparator is empty, done
				if (string.IsNullOrEmpty(area.AreaDesc) == true)
				{
					return (false);
				}

				// look for unioned areadesc
				if (AreaDesc.Contains(","))
				{
					// check each item
					bool found = false;
					// Any one piece found inside the comparator's description is enough; they do
					// not all need to match.
					string[] areaDescs = AreaDesc.Split(',');
					foreach (string value in areaDescs)
					{
						if (area.AreaDesc.Contains(value))
						{
							found = true;
							break;
						}
					}
					if (found == false)
					{
						return (false);
					}
				}
				else if (area.AreaDesc.Contains(AreaDesc) == false)
				{
					return (false);
				}
			}

			// Altitude is always empty in the cap xml
			if (Altitude != area.Altitude)
			{
				return (false);
			}

			// Ceiling is always empty in the cap xml
			if (Ceiling != area.Ceiling)
			{
				return (false);
			}

			// compare shape Polygon [lat,lon lat,lon lat,lon lat,lon]
			if (Polygon != null)
			{
				// if the comparator does not have the object, fail
				if (area.Polygon == null)
				{
					return (false);
				}

				// call the function to see if horizontal is close enough
				if (Polygon.IsSimilar(area.Polygon) == false)
				{
					return (false);
				}
			}

			// compare shape Circle [lat,lon radius]
			if (Circle != null)
			{
				// if the comparator does not have the object, fail
				if (area.Circle == null)
				{
					return (false);
				}

				// call the function to see if horizontal is close enough
				if (Circle.IsSimilar(area.Circle) == false)
				{
					return (false);
				}
			}

			// compare geocode
			// all of the comparator values must be in the areaLink
			if ((Geocode != null) && (Geocode.Length > 0))
			{
				// if the comparator does not have the object, fail
				if (area.Geocode == null)
				{
					return false;
				}

				// iterate through all the comparator geocodes and see
				// if they are in the parent object
				bool found = false;
				for (int i = 0; i < area.Geocode.Length; i++)
				{
					found = false;
					for (int j = 0; j < Geocode.Length; j++)
					{
						if (this.Geocode[j].IsSimilar(area.Geocode[i]))
						{
							found = true;
							// Setting j ends the inner loop only; the outer loop continues over
							// the rest of the comparator geocodes.
							j = Geocode.Length;	// force the exit
							break;				// redundant
						}
					}
					if (found == false)
					{
						break;
					}
				}
				// if a match not found, fail
				if (found == false)
				{
					return (false);
				}
			}

			// all tests are passed, must be a match
			return (true);
		}

		/// <summary>
		/// Tester method used for logging differences between Area objects
		/// </summary>
		public string GetDifferences(Area area)
		{
			const string MethodName = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// null checks
			if (area == null)
			{
				return (this.ToString());
			}
			if ((area as Area) == null)
			{
				return (this.ToString());
			}

			// get the mismatches
			string mismatches = string.Empty;

			// areaDesc
			if (string.IsNullOrEmpty(AreaDesc) == false)
			{
				// if comparator is empty, done
				if (string.IsNullOrEmpty(area.AreaDesc) == true)
				{
					mismatches += "AreaDesc,";
				}
				// look for unioned areadesc
				else if (AreaDesc.Contains(","))
				{
					// check each item
					bool found = false;
					string[] areaDescs = AreaDesc.Split(',');
					foreach (string value in areaDescs)
					{
						if (area.AreaDesc.Contains(value))
						{
							found = true;
							break;
						}
					}
					if (found == false)
					{
						mismatches += "AreaDesc,";
					}
				}
				else if (area.AreaDesc.Contains(AreaDesc) == false)
				{
					mismatches += "AreaDesc,";
				}
			}

			// Altitude is always empty in the cap xml
			if (Altitude != area.Altitude)
			{
				mismatches += "Altitude,";
			}

			// Ceiling is always empty in the cap xml
			if (Ceiling != area.Ceiling)
			{
				mismatches += "Ceiling,";
			}

			// compare shape Polygon [lat,lon lat,lon lat,lon lat,lon]
			if (Polygon != null)
			{
				// if the comparator does not have the object, fail
				if (area.Polygon == null)
				{
					mismatches += "Polygon,";
				}

				// call the function to see if horizontal is close enough
				if (Polygon.IsSimilar(area.Polygon) == false)
				{
					mismatches += "Polygon,";
				}
			}

			// compare shape Circle [lat,lon radius]
			if (Circle != null)
			{
				// if the comparator does not have the object, fail
				if (area.Circle == null)
				{
					mismatches += "Circle,";
				}

				// call the function to see if horizontal is close enough
				if (Circle.IsSimilar(area.Circle) == false)
				{
					mismatches += "Circle,";
				}
			}

			// compare geocode
			// all of the comparator values must be in the areaLink
			if ((Geocode != null) && (Geocode.Length > 0))
			{
				// if the comparator does not have the object, fail
				if (area.Geocode == null)
				{
					mismatches += "Geocode,";
				}
				else
				{
					// iterate through all the comparator geocodes and see
					// if they are in the parent object
					bool found = false;
					for (int i = 0; i < area.Geocode.Length; i++)
					{
						found = false;
						for (int j = 0; j < Geocode.Length; j++)
						{
							if (this.Geocode[j].IsSimilar(area.Geocode[i]))
							{
								found = true;
								j = Geocode.Length;	// force the exit
								break;				// redundant
							}
						}
						if (found == false)
						{
							break;
						}
					}
					// if a match not found, fail
					if (found == false)
					{
						// used for logging below
						string thisGeocode = string.Empty;
						for (int i = 0; i < Geocode.Length; i++)
						{
							thisGeocode += Geocode[i].Value + ",";
						}
						if (thisGeocode.LastIndexOf(',') == thisGeocode.Length - 1)
						{
							// trim off the last ,
							thisGeocode = thisGeocode.Substring(0, thisGeocode.LastIndexOf(','));
						}
						string areaGeocode = string.Empty;
						for (int i = 0; i < area.Geocode.Length; i++)
						{
							areaGeocode += area.Geocode[i].Value + ",";
						}
						if (areaGeocode.LastIndexOf(',') == areaGeocode.Length - 1)
						{
							// trim off the last ,
							areaGeocode = areaGeocode.Substring(0, areaGeocode.LastIndexOf(','));
						}
						// Example: codes 006109 and 006009 against 006003 give
						// "Geocode(006109,006009;006003),".
						mismatches += "Geocode(" + thisGeocode + ";" + areaGeocode + "),";
					}
				}
			}

			// all tests are passed, must be a match
			if (string.IsNullOrEmpty(mismatches) == true)
			{
				return (string.Empty);
			}
			else if (mismatches.LastIndexOf(',') == mismatches.Length - 1)
			{
				return (mismatches.Substring(0, mismatches.LastIndexOf(',')));
			}
			return (mismatches);
		}

		/// <summary>
		/// Deserializes the Xml into the class.
		/// </summary>
		protected override void ParseXml(XmlReader reader)
		{
			const string MethodName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			switch (reader.Name)
			{
				// not used
				case XML_area:
				{
					Debugging.TRACE_EVENT(	TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":area " + reader.Value);
					break;
				}
				case XML_areaDesc:
				{
					this.AreaDesc = base.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":AreaDesc " + this.AreaDesc);
					break;
				}
				case XML_polygon:
				{
					// A polygon or circle element replaces any earlier one, so only the last of
					// each survives a read.
					this.Polygon = new Polygon();
					this.Polygon.ReadXml(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":Polygon " + this.Polygon.ToString());
					break;
				}
				case XML_circle:
				{
					this.Circle = new Circle();
					this.Circle.ReadXml(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":Circle " + this.Circle.ToString());
					break;
				}
				case XML_geocode:
				{
					Geocode code = new Geocode();
					code.ReadXml(reader);
					// Geocodes go to the list, and ReadXml copies it to the array once parsing is
					// done.
					this.geocodeList.Add(code);
					break;
				}
				case XML_altitude:
				{
					this.Altitude = base.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":Altitude " + this.Altitude);
					break;
				}
				case XML_ceiling:
				{
					this.Ceiling = base.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":Ceiling " + this.Ceiling);
					break;
				}
				// error cases
				default:
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.MyEventEntry.Param, className + MethodName + ": " + reader.Name);
					break;
				}
			}
		}

		/// <summary>
		/// Converts the Object into a hashtable.
		/// </summary>
		protected override void ToHashtable(Hashtable hashtable)
		{
			const string MethodName = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			hashtable.Add(XML_areaDesc, this.AreaDesc);

			// polygon
			if (this.Polygon != null)
			{
				hashtable.Add(XML_polygon, this.Polygon.ToHashtable());
			}

			// circle
			if (this.Circle != null)
			{
				hashtable.Add(XML_circle, this.Circle.ToHashtable());
			}

			// geocodes - multiple
			if ((this.Geocode != null) && (this.Geocode.Length > 0))
			{
				ArrayList codeList = new ArrayList();
				foreach (Geocode item in this.Geocode)
				{
					codeList.Add(item.ToHashtable());
				}
				hashtable.Add(XML_geocode, codeList);
			}

			// altitude
			if (this.Altitude != null)
			{
				hashtable.Add(XML_altitude, this.Altitude);
			}

			// ceiling
			if (this.Ceiling != null)
			{
				hashtable.Add(XML_ceiling, this.Ceiling);
			}
		}

		/// <summary>
		/// Sets the member matching the key of a hashtable entry.
		/// </summary>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			const string MethodName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MyEventEntry.Component, className + MethodName);

			// parse it
			string key = (string)entry.Key;
			switch (key)
			{
				// not used
				case XML_area:
				{
					Debugging.TRACE_EVENT(	TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":area " + (string)entry.Value);
					break;
				}
				case XML_areaDesc:
				{
					this.AreaDesc = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":AreaDesc " + this.AreaDesc);
					break;
				}
				case XML_polygon:
				{
					this.Polygon = new Polygon();
					this.Polygon.FromHashtable((Hashtable)entry.Value);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":Polygon " + this.Polygon.ToString());
					break;
				}
				case XML_circle:
				{
					this.Circle = new Circle();
					this.Circle.FromHashtable((Hashtable)entry.Value);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":Circle " + this.Circle.ToString());
					break;
				}
				case XML_geocode:
				{
					ArrayList list = (ArrayList)entry.Value;
					if (list == null)
					{
						Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.MyEventEntry.Param, className + MethodName);
						break;
					}
					foreach (object code in list)
					{
						if ((code is Hashtable) == false)
						{
							Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.MyEventEntry.Param, className + MethodName);
							continue;
						}
						Geocode geocode = new Geocode();
						geocode.FromHashtable((Hashtable)code);
						this.geocodeList.Add(geocode);
					}
					this.Geocode = this.geocodeList.ToArray();
					break;
				}
				case XML_altitude:
				{
					this.Altitude = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":Altitude " + this.Altitude);
					break;
				}
				case XML_ceiling:
				{
					this.Ceiling = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MyEventEntry.Component, className + MethodName + ":Ceiling " + this.Ceiling);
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

			this.geocodeList = new List<Geocode>();

			// The base reader stops at the closing area tag.
			this.ReadXmlEndElementName = XML_area;

			// AreaDesc starts empty rather than null, so a new area places no description
			// constraint in IsSimilar.
			this.AreaDesc = string.Empty;
			this.Polygon = null;
			this.Circle = null;
			this.Geocode = null;
			this.Altitude = null;
			this.Ceiling = null;
		}

		/// <summary>
		/// Called by Equals overrides.
		/// </summary>
		private bool equals(Area a, Area b)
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

			// basic string comparisons
			if (a.AreaDesc != b.AreaDesc)
			{
				return (false);
			}
			if (a.Altitude != b.Altitude)
			{
				return (false);
			}
			if (a.Ceiling != b.Ceiling)
			{
				return (false);
			}

			// Polygon
			if ((a.Polygon == null) && (b.Polygon != null))
			{
				return (false);
			}
			if ((a.Polygon != null) && (b.Polygon == null))
			{
				return (false);
			}
			if ((a.Polygon != null) && (b.Polygon != null))
			{
				if (a.Polygon.Equals(b.Polygon) == false)
				{
					return (false);
				}
			}

			// Circle
			if ((a.Circle == null) && (b.Circle != null))
			{
				return (false);
			}
			if ((a.Circle != null) && (b.Circle == null))
			{
				return (false);
			}
			if ((a.Circle != null) && (b.Circle != null))
			{
				if (a.Circle.Equals(b.Circle) == false)
				{
					return (false);
				}
			}

			// geocode entries
			if ((a.Geocode == null) && (b.Geocode != null))
			{
				return (false);
			}
			if ((a.Geocode != null) && (b.Geocode == null))
			{
				return (false);
			}
			if ((a.Geocode != null) && (b.Geocode != null))
			{
				if (a.Geocode.Length != b.Geocode.Length)
				{
					return (false);
				}
				for (int i = 0; i < a.Geocode.Length; i++)
				{
					if (a.Geocode[i].Equals(b.Geocode[i]) == false)
					{
						return (false);
					}
				}
			}

			// fell thru happy face
			return (true);
		}
	}

	public class AreaTest
	{
		public AreaTest()
		{
			try
			{
				Type type = typeof(Area);
				const string text = "<area>" +
							"<areaDesc>EXTREME NORTH CENTRAL TUOLUMNE COUNTY IN CALIFORNIA, EXTREME NORTHEASTERN CALAVERAS COUNTY IN CALIFORNIA, SOUTHWESTERN ALPINE COUNTY IN CALIFORNIA</areaDesc>" +
							"<polygon>38.47,-120.14 38.34,-119.95 38.52,-119.74 38.62,-119.89 38.47,-120.14</polygon>" +
							"<geocode>" +
							"<valueName>SAME</valueName>" +
							"<value>006109</value>" +
							"</geocode>" +
							"<geocode>" +
							"<valueName>SAME</valueName>" +
							"<value>006009</value>" +
							"</geocode>" +
							"<geocode>" +
							"<valueName>SAME</valueName>" +
							"<value>006003</value>" +
							"</geocode>" +
							"</area>";
				XmlSerializer serializer = new XmlSerializer(type);

				StringReader sr = new StringReader(text);
				Stopwatch stopWatch = new Stopwatch();
				stopWatch.Start();
				Area obj = serializer.Deserialize(sr) as Area;
				long time = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT(	TraceEventType.Critical, Debugging.MyEventEntry.Test, "Area deserialize: " + time.ToString());

				StringBuilder sb = new StringBuilder();

				XmlWriterSettings writerSettings = new XmlWriterSettings();
				writerSettings.OmitXmlDeclaration = true;

				// two parameter overload with just the prefix/namespace pair
				// suppresses the extra xmlns xsi and xsd attributes   
				XmlSerializerNamespaces serializerNamespaces = new XmlSerializerNamespaces();
				// Adding an empty prefix and namespace keeps the serializer from writing xsi and
				// xsd namespace attributes on the root.
				serializerNamespaces.Add("", "");

				using (XmlWriter writer = XmlWriter.Create(sb, writerSettings))
				{
					stopWatch.Restart();
					serializer.Serialize(writer, obj, serializerNamespaces);
				}
				time = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT(	TraceEventType.Critical, Debugging.MyEventEntry.Test, "Area serialize: " + time.ToString());

				Debugging.TRACE_EVENT(	TraceEventType.Critical, Debugging.MyEventEntry.Component, sb.ToString());
			}
			catch (Exception e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.MyEventEntry.Param, e.ToString());
			}
		}
	}
}
