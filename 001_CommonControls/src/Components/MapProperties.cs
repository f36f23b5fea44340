/*
 * Holds the display settings of one map (name, image path, circle count, overlay flags and zoom)
 * together with anchor points that tie image pixels to geographic coordinates. From those anchors
 * it derives a scale in degrees per pixel and the coordinate of the image's top-left pixel. Each
 * anchor is kept in the AnchorPoints list and also in two lookup tables: one keyed by pixel Y
 * holding Coordinate.X, and one keyed by pixel X holding Coordinate.Y. After changing anchors,
 * AddMapAnchorPoint, ClearMapAnchorPoints and the InitializeProperties overloads call
 * updateProperties to recompute the derived values from those tables. The same settings travel as
 * an ordered string list, as XML elements and as a hashtable, with the XML_ constants naming the
 * XML elements and hashtable keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML;

namespace CommonControls.Components
{
   /// <summary>
   /// Describes the properties of a selected map.
   /// </summary>
   public class MapProperties : JsonSerializableBase
   {
      #region public constants ...
      /// <summary>
      /// Defaults applied by initializeProperties, which both constructors and
      /// InitializeProperties(null) run.
      /// </summary>
      public const string DEFAULT_MAP_NAME = "map";
      public const string DEFAULT_IMAGE_PATH = "";
      public const int DEFAULT_NUMBER_OF_CIRCLES = 5;
      public const bool DEFAULT_SHOW_CIRCLES = false;
      public const bool DEFAULT_SHOW_CROSSHAIR = false;
      public const bool DEFAULT_SHOW_GRID = false;
      public const bool DEFAULT_SHOW_MAP_IMAGE = false;
      public const int DEFAULT_ZOOM_LEVEL = 1;
      /// <summary>
      /// Starting scales for both axes; updateProperties replaces one only once its table holds at
      /// least two different pixel keys, and never sets it back to these values.
      /// </summary>
      private const double DEFAULT_LATITUDE_DEGREES_PER_PIXEL = 0.00001;
      private const double DEFAULT_LONGITUDE_DEGREES_PER_PIXEL = 0.00001;
      #endregion

      #region public class variables ...
      /// <summary>
      /// Used to build every trace tag, and given to the base class by initializeProperties as the
      /// XML end element name.
      /// </summary>
      public static string className = "MapProperties";
      #endregion

      #region private constants ...
      #region Property Constants
      /// <summary>
      /// These names serve both as XML element names and as hashtable keys, so changing one alters
      /// both the XML and the hashtable format at once.
      /// </summary>
      private const string XML_Name = "Name";
      private const string XML_ImagePath = "Path";
      private const string XML_NumberOfCircles = "CircleCnt";
      private const string XML_ShowCircles = "Circles";
      private const string XML_ShowCrosshair = "Crosshair";
      private const string XML_ShowGrid = "Grid";
      private const string XML_ShowMapImage = "ShowMap";
      private const string XML_ZoomLevel = "Zoom";
      private const string XML_AnchorPoints = "Anchors";
      #endregion
      #endregion

      #region private class variables and objects ...
      /// <summary>
      /// Lookup tables derived from AnchorPoints: longitudes maps an image X pixel to the anchor's
      /// Coordinate.Y, and latitudes maps an image Y pixel to Coordinate.X. Keys are unique, so
      /// anchors on the same pixel row or column share one entry.
      /// </summary>
      private Dictionary<int, double> longitudes;
      private Dictionary<int, double> latitudes;
      #endregion

      #region public auto-properties ...
      /// <summary>
      /// Each anchor is written as its own repeated Anchors element; the methods here keep the
      /// lookup tables in step with this list, so adding to the list directly bypasses them.
      /// </summary>
      [XmlElement(XML_AnchorPoints, IsNullable = false)]
      public List<MapAnchorType> AnchorPoints { get; private set; }

      [XmlElement(XML_ImagePath, IsNullable = false)]
      public string ImagePath { get; set; }
      
      /// <summary>
      /// Derived by updateProperties and not serialized; it can be negative, see updateProperties
      /// for the sign rule.
      /// </summary>
      [XmlIgnore]
      public double LatitudeDegreesPerPixel { get; private set; }

      [XmlIgnore]
      public double LongitudeDegreesPerPixel { get; private set; }

      /// <summary>
      /// A name for the map.
      /// </summary>
      [XmlElement(XML_Name, IsNullable = false)]
      public string Name { get; set; }

      /// <summary>
      /// Number of concentric circles
      /// </summary>
      [XmlElement(XML_NumberOfCircles, IsNullable = false)]
      public int NumberOfCircles { get; set; }

      /// <summary>
      /// Draws concentric circle on map relative to center (concentric circles). 
      /// </summary>
      [XmlElement(XML_ShowCircles, IsNullable = false)]
      public bool ShowCircles { get; set; }
      
      /// <summary>
      /// Draws vertical and horizontal lines through center of map 
      /// </summary>
      [XmlElement(XML_ShowCrosshair, IsNullable = false)]
      public bool ShowCrosshair { get; set; }

      /// <summary>
      /// Draws crosshair lines throughout the map 
      /// </summary>
      [XmlElement(XML_ShowGrid, IsNullable = false)]
      public bool ShowGrid { get; set; }

      /// <summary>
      /// Draws the selected map image.
      /// </summary>
      [XmlElement(XML_ShowMapImage, IsNullable = false)]
      public bool ShowMapImage { get; set; }

      /// <summary>
      /// Coordinate extrapolated for pixel (0,0) by updateProperties; not serialized, it is
      /// recomputed from the anchors.
      /// </summary>
      [XmlIgnore]
      public SpatialCoordinatesDataType TopLeftCornerLocation { get; private set; }

      /// <summary>
      /// Current zoom level.
      /// </summary>
      [XmlElement(XML_ZoomLevel, IsNullable = false)]
      public int ZoomLevel { get; set; }
      #endregion

      #region public methods ...
      /// <summary>
      /// Creates a map with every DEFAULT_ value, empty anchor tables and a default top-left
      /// location.
      /// </summary>
      public MapProperties() : base()
      {
         string TAG = "::" + className + "()";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);
         initializeProperties();
      }

      /// <summary>
      /// Copies the settings and both scales, rebuilds the anchor list with new MapAnchorType
      /// objects made from each source anchor's ImagePoint and Coordinate, and takes
      /// TopLeftCornerLocation as is rather than calling updateProperties.
      /// </summary>
      public MapProperties(MapProperties map)
         : base()
      {
         string TAG = "::" + className + "(MapProperties)";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         initializeProperties();

         ImagePath = map.ImagePath;
         Name = map.Name;
         NumberOfCircles = map.NumberOfCircles;
         ShowCircles = map.ShowCircles;
         ShowCrosshair = map.ShowCrosshair;
         ShowGrid = map.ShowGrid;
         ShowMapImage = map.ShowMapImage;
         ZoomLevel = map.ZoomLevel;

         LatitudeDegreesPerPixel = map.LatitudeDegreesPerPixel;
         // New tables replace the ones initializeProperties made, so they are not shared with the
         // source map.
         latitudes = new Dictionary<int, double>();
         LongitudeDegreesPerPixel = map.LongitudeDegreesPerPixel;
         longitudes = new Dictionary<int, double>();

         AnchorPoints.Clear();
         foreach (MapAnchorType anchorPoint in map.AnchorPoints)
         {
            AnchorPoints.Add(new MapAnchorType(anchorPoint.ImagePoint, anchorPoint.Coordinate));
            // Indexer assignment means a later anchor on the same pixel row or column overwrites
            // the earlier entry instead of throwing.
            latitudes[anchorPoint.ImagePoint.Y] = anchorPoint.Coordinate.X;
            longitudes[anchorPoint.ImagePoint.X] = anchorPoint.Coordinate.Y;
         }
         TopLeftCornerLocation = map.TopLeftCornerLocation;
      }

      /// <summary>
      /// Appends an anchor, records its coordinates in both tables and recomputes scale and corner;
      /// a null anchor is logged as a warning and ignored.
      /// </summary>
      public void AddMapAnchorPoint(MapAnchorType mapAnchorPoint)
      {
         string TAG = "::AddMapAnchorPoint";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         if (mapAnchorPoint == null)
         {
            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + TAG + ": anchorPoint == null");
            return;
         }

         // The list keeps every added anchor, even one that repeats a pixel row or column already
         // present.
         AnchorPoints.Add(mapAnchorPoint);

         // Dictionary.Add throws ArgumentException when this pixel Y already has an entry; the
         // catch replaces that entry, so the newest anchor wins. Example: adding Y=100 with 40.2
         // after Y=100 with 40.0 leaves latitudes[100] = 40.2.
         try
         {
            latitudes.Add(mapAnchorPoint.ImagePoint.Y, mapAnchorPoint.Coordinate.X);
         }
         catch (ArgumentException)
         {
            latitudes.Remove(mapAnchorPoint.ImagePoint.Y);
            latitudes.Add(mapAnchorPoint.ImagePoint.Y, mapAnchorPoint.Coordinate.X);
         }

         // Same replace-on-duplicate rule for the X pixel table.
         try
         {
            longitudes.Add(mapAnchorPoint.ImagePoint.X, mapAnchorPoint.Coordinate.Y);
         }
         catch (ArgumentException)
         {
            longitudes.Remove(mapAnchorPoint.ImagePoint.X);
            longitudes.Add(mapAnchorPoint.ImagePoint.X, mapAnchorPoint.Coordinate.Y);
         }

         // Runs after both tables are updated, since the scale is computed only from the tables.
         updateProperties();
      }

      /// <summary>
      /// Remove all map anchor points without changing the map image or its zoom.
      /// </summary>
      public void ClearMapAnchorPoints()
      {
         string TAG = "::ClearMapAnchorPoints";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         // Skips the clear and the recompute when there is nothing to remove.
         if (AnchorPoints.Count > 0 || AnchorPoints.Count > 0 || longitudes.Count > 0)
         {
            AnchorPoints.Clear();
            latitudes.Clear();
            longitudes.Clear();

            // With empty tables, updateProperties keeps both scales at their previous values and
            // sets TopLeftCornerLocation to (1.0, 1.0).
            updateProperties();
         }
      }

      /// <summary>
      /// Only name and image path appear; e.g. Name "harbor" and ImagePath "h.png" give "harbor,
      /// h.png".
      /// </summary>
      public override string ToString()
      {
         string TAG = "::ToString";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         return Name + ", " + ImagePath;
      }

      /// <summary>
      /// Null or an object that is not a MapProperties gives false; otherwise the field comparison
      /// in equals decides.
      /// </summary>
      public override bool Equals(object obj)
      {
         string TAG = "::Equals";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         if (obj == null) return false;

         MapProperties o = obj as MapProperties;
         if ((System.Object)o == null)
         {
            return false;
         }
         else
         {
            return equals(this, o);
         }
      }

      /// <summary>
      /// Typed overload giving the same result as Equals(object).
      /// </summary>
      public virtual bool Equals(MapProperties value)
      {
         string TAG = "::Equals";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         if ((object)value == null)
         {
            return false;
         }
         else
         {
            return equals(this, value);
         }
      }

      /// <summary>
      /// Copies settings and anchors from another map, or resets to defaults when given null.
      /// Anchor objects are added by reference, not rebuilt as in the copy constructor.
      /// </summary>
      public virtual void InitializeProperties(MapProperties mapProperties)
      {
         string TAG = "::InitializeProperties(Components.MapProperties)";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         if (mapProperties == null)
         {
            initializeProperties();
            return;
         }

         Name = mapProperties.Name;
         ImagePath = mapProperties.ImagePath;
         NumberOfCircles = mapProperties.NumberOfCircles;
         ShowCircles = mapProperties.ShowCircles;
         ShowCrosshair = mapProperties.ShowCrosshair;
         ShowGrid = mapProperties.ShowGrid;
         ShowMapImage = mapProperties.ShowMapImage;
         ZoomLevel = mapProperties.ZoomLevel;

         // Empties the list and tables first so incoming anchors do not mix with the old ones.
         ClearMapAnchorPoints();
         int i = 0;
         while (i < mapProperties.AnchorPoints.Count)
         {
            MapAnchorType anchor = mapProperties.AnchorPoints[i++];
            AnchorPoints.Add(anchor);
            // Add throws ArgumentException if two incoming anchors share a pixel row or column,
            // unlike AddMapAnchorPoint, which replaces the entry; a throw here leaves this object
            // partly filled.
            latitudes.Add(anchor.ImagePoint.Y, anchor.Coordinate.X);
            longitudes.Add(anchor.ImagePoint.X, anchor.Coordinate.Y);
         }
         // Recomputes once after all anchors are in.
         updateProperties();
      }

      /// <summary>
      /// Populate an array of strings from the current property values.
      /// </summary>
      [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
      public virtual string[] ToStringArray()
      {
         string TAG = "::ToStringArray";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         // This order is the layout InitializeProperties(StringCollection, int) reads back: name,
         // path, circle count, the four flags, zoom, anchor count, then one entry per anchor from
         // MapAnchorType.ToString.
         List<string> list = new List<string>();

         list.Add(Name);
         list.Add(ImagePath);
         list.Add(NumberOfCircles.ToString());
         list.Add(ShowCircles.ToString());
         list.Add(ShowCrosshair.ToString());
         list.Add(ShowGrid.ToString());
         list.Add(ShowMapImage.ToString());
         list.Add(ZoomLevel.ToString());
         list.Add(AnchorPoints.Count.ToString());
         foreach (MapAnchorType anchor in AnchorPoints)
         {
            list.Add(anchor.ToString());
         }

         return list.ToArray();
      }

      /// <summary>
      /// Populate a stringCollection from the current property values.
      /// </summary>
      [Obsolete("ToStringCollection is deprecated, please use Stringify instead.")]
      public virtual StringCollection ToStringCollection()
      {
         string TAG = "::ToStringCollection";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         // Same order as ToStringArray, so the entries of either output can be read by
         // InitializeProperties(StringCollection, int).
         StringCollection list = new StringCollection();

         list.Add(Name);
         list.Add(ImagePath);
         list.Add(NumberOfCircles.ToString());
         list.Add(ShowCircles.ToString());
         list.Add(ShowCrosshair.ToString());
         list.Add(ShowGrid.ToString());
         list.Add(ShowMapImage.ToString());
         list.Add(ZoomLevel.ToString());
         list.Add(AnchorPoints.Count.ToString());
         foreach (MapAnchorType anchor in AnchorPoints)
         {
            list.Add(anchor.ToString());
         }

         return list;
      }

      /// <summary>
      /// Obsolete method to initialize this object from a string collection.
      /// </summary>
      [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
      public virtual int InitializeProperties(StringCollection propertiesList, int startIndex)
      {
         string TAG = "::InitializeProperties(System.Collections.Specialized.StringCollection, int)";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         // Reads entries from startIndex on and returns how many it consumed, so a caller can
         // continue with the next object. Example: with two anchors there are 9 fixed entries plus
         // 2, so it returns 11.
         int i = startIndex;

         Name = propertiesList[i++];
         ImagePath = propertiesList[i++];

         int number;
         // A value that fails to parse leaves the current property unchanged instead of throwing;
         // the index still advances, so later fields stay aligned.
         bool success = int.TryParse(propertiesList[i++], out number);
         if (success) NumberOfCircles = number;

         bool value = false;
         success = bool.TryParse(propertiesList[i++], out value);
         if (success) ShowCircles = value;

         success = bool.TryParse(propertiesList[i++], out value);
         if (success) ShowCrosshair = value;

         success = bool.TryParse(propertiesList[i++], out value);
         if (success) ShowGrid = value;

         success = bool.TryParse(propertiesList[i++], out value);
         if (success) ShowMapImage = value;

         number = 0;
         success = int.TryParse(propertiesList[i++], out number);
         if (success) ZoomLevel = number;

         // Old anchors are removed before the count is read.
         ClearMapAnchorPoints();
         // An unparsable count is logged and treated as zero anchors.
         success = int.TryParse(propertiesList[i++], out number);
         if (!success) 
         {
            number = 0;
            Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG, className + TAG + ": failed to parse int");
         }
         // Loops until the list holds the stated number of anchors; each pass consumes one entry,
         // and an entry for which MapAnchorType.Parse returns null adds nothing, so the next entry
         // is read in its place.
         while (AnchorPoints.Count < number)
         {
            MapAnchorType anchorPoint = MapAnchorType.Parse(propertiesList[i++]);
            if (anchorPoint != null)
            {
               AnchorPoints.Add(anchorPoint);
               // Add throws ArgumentException on a repeated pixel row or column here as well.
               latitudes.Add(anchorPoint.ImagePoint.Y, anchorPoint.Coordinate.X);
               longitudes.Add(anchorPoint.ImagePoint.X, anchorPoint.Coordinate.Y);
            }
         }
         updateProperties();

         // Number of entries consumed, counted from startIndex.
         return (i - startIndex);
      }

      /// <summary>
      /// Writes the eight settings as string elements, then each anchor wrapped in its own Anchors
      /// element; bool.ToString writes "True" or "False", which bool.Parse in ParseXml accepts.
      /// </summary>
      public override void WriteXml(XmlWriter writer)
      {
         string TAG = "::WriteXml";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         WriteString(writer, XML_Name, Name);
         WriteString(writer, XML_ImagePath, ImagePath);
         WriteString(writer, XML_NumberOfCircles, NumberOfCircles.ToString());
         WriteString(writer, XML_ShowCircles, ShowCircles.ToString());
         WriteString(writer, XML_ShowCrosshair, ShowCrosshair.ToString());
         WriteString(writer, XML_ShowGrid, ShowGrid.ToString());
         WriteString(writer, XML_ShowMapImage, ShowMapImage.ToString());
         WriteString(writer, XML_ZoomLevel, ZoomLevel.ToString());

         if (AnchorPoints != null && AnchorPoints.Count > 0)
         {
            foreach (MapAnchorType mapAnchorPoint in AnchorPoints)
            {
               writer.WriteStartElement(XML_AnchorPoints);
               mapAnchorPoint.WriteXml(writer);
               writer.WriteEndElement();
            }
         }
      }

      /// <summary>
      /// Combines only NumberOfCircles, Name and ImagePath, all of which equals also compares, so
      /// equal objects get equal hashes; unchecked lets the multiply by 31 wrap on overflow even in
      /// a checked build.
      /// </summary>
      public override int GetHashCode()
      {
         string TAG = "::GetHashCode";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         unchecked
         {
            int hash = NumberOfCircles;
            hash = hash * 31 + (Name == null ? 0 : Name.GetHashCode());
            hash = hash * 31 + (ImagePath == null ? 0 : ImagePath.GetHashCode());
            return hash;
         }
      }
      #endregion

      #region protected methods ...
      /// <summary>
      /// Handles the element the reader is on, chosen by its name; int.Parse and bool.Parse throw
      /// FormatException on malformed text.
      /// </summary>
      protected override void ParseXml(XmlReader reader)
      {
         string TAG = "::ParseXml";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         string s = string.Empty;
         switch (reader.Name)
         {
            case XML_Name: Name = GetXmlText(reader); break;
            case XML_ImagePath: this.ImagePath = GetXmlText(reader); break;

            case XML_NumberOfCircles: s = GetXmlText(reader); NumberOfCircles = int.Parse(s); break;
            case XML_ShowCircles: s = GetXmlText(reader); ShowCircles = bool.Parse(s); break;
            case XML_ShowCrosshair: s = GetXmlText(reader); ShowCrosshair = bool.Parse(s); break;
            case XML_ShowGrid: s = GetXmlText(reader); ShowGrid = bool.Parse(s); break;
            case XML_ShowMapImage: s = GetXmlText(reader); ShowMapImage = bool.Parse(s); break;
            case XML_ZoomLevel: s = GetXmlText(reader); ZoomLevel = int.Parse(s); break;

            // Each repeated Anchors element adds one anchor; Add on the tables throws
            // ArgumentException if its pixel row or column is already present.
            case XML_AnchorPoints:
               {
                  MapAnchorType anchorPoint = new MapAnchorType();
                  anchorPoint.ReadXml(reader);
                  this.AnchorPoints.Add(anchorPoint);
                  this.latitudes.Add(anchorPoint.ImagePoint.Y, anchorPoint.Coordinate.X);
                  this.longitudes.Add(anchorPoint.ImagePoint.X, anchorPoint.Coordinate.Y);
               }
               break;
            default:
               // Unknown elements are logged with their text and not stored.
               Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG, className + TAG + ": " + reader.Value + ": " + GetXmlText(reader));
               break;
         }
      }

      /// <summary>
      /// Anchors go in as an ArrayList of per-anchor hashtables and are left out entirely when
      /// there are none. Hashtable.Add throws if a key is already present, so the passed table must
      /// not already hold these names.
      /// </summary>
      protected override void ToHashtable(Hashtable hashtable)
      {
         string TAG = "::ToHashtable";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         hashtable.Add(XML_Name, this.Name);
         hashtable.Add(XML_ImagePath, this.ImagePath);
         hashtable.Add(XML_NumberOfCircles, this.NumberOfCircles);
         hashtable.Add(XML_ShowCircles, this.ShowCircles);
         hashtable.Add(XML_ShowCrosshair, this.ShowCrosshair);
         hashtable.Add(XML_ShowGrid, this.ShowGrid);
         hashtable.Add(XML_ShowMapImage, this.ShowMapImage);
         hashtable.Add(XML_ZoomLevel, this.ZoomLevel);

         if (AnchorPoints != null && AnchorPoints.Count > 0)
         {
            ArrayList elements = new ArrayList();
            foreach (MapAnchorType mapAnchor in AnchorPoints)
            {
               elements.Add(mapAnchor.ToHashtable());
            }
            hashtable.Add(XML_AnchorPoints, elements);
         }
      }

      /// <summary>
      /// Handles one entry at a time. The (int)(double) casts require numbers boxed as double; any
      /// other boxed type throws InvalidCastException, and a fraction is truncated, e.g. 5.7
      /// becomes 5.
      /// </summary>
      protected override void FromHashtable(DictionaryEntry entry)
      {
         string TAG = "::FromHashtable";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         switch ((string)entry.Key)
         {
            case XML_Name: this.Name = (string)entry.Value; break;
            case XML_ImagePath: this.ImagePath = (string)entry.Value; break;
            case XML_NumberOfCircles: this.NumberOfCircles = (int)(double)entry.Value; break;
            case XML_ShowCircles: this.ShowCircles = (bool)entry.Value; break;
            case XML_ShowCrosshair: this.ShowCrosshair = (bool)entry.Value; break;
            case XML_ShowGrid: this.ShowGrid = (bool)entry.Value; break;
            case XML_ShowMapImage: this.ShowMapImage = (bool)entry.Value; break;
            case XML_ZoomLevel: this.ZoomLevel = (int)(double)entry.Value; break;
            case XML_AnchorPoints:
               ArrayList arr = (ArrayList)entry.Value;
               // A null list is logged and skipped; below, elements that are not hashtables are
               // logged and skipped one by one.
               if (arr == null)
               {
                  Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG, className + TAG);
                  break;
               }
               foreach (object element in arr)
               {
                  if (element is Hashtable == false)
                  {
                     Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG, className + TAG);
                     continue;
                  }
                  MapAnchorType mapAnchor = new MapAnchorType();
                  // Anchors are appended to any already present, and Add on the tables throws on a
                  // repeated pixel row or column.
                  mapAnchor.FromHashtable((Hashtable)element);
                  this.AnchorPoints.Add(mapAnchor);
                  this.latitudes.Add(mapAnchor.ImagePoint.Y, mapAnchor.Coordinate.X);
                  this.longitudes.Add(mapAnchor.ImagePoint.X, mapAnchor.Coordinate.Y);
               }
               break;
            default:
               Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG, className + TAG);
               break;
         }
      }
      #endregion

      #region private members ...

      #region Initialization Methods
      /// <summary>
      /// Resets every setting to its default and replaces the anchor list, both tables and the
      /// top-left location with new empty ones; the constructors and InitializeProperties(null)
      /// rely on this.
      /// </summary>
      private void initializeProperties()
      {
         string TAG = "::initializeProperties";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         base.ReadXmlEndElementName = className;

         ImagePath = DEFAULT_IMAGE_PATH;
         Name = DEFAULT_MAP_NAME;
         NumberOfCircles = DEFAULT_NUMBER_OF_CIRCLES;
         ShowCircles = DEFAULT_SHOW_CIRCLES;
         ShowCrosshair = DEFAULT_SHOW_CROSSHAIR;
         ShowGrid = DEFAULT_SHOW_GRID;
         ShowMapImage = DEFAULT_SHOW_MAP_IMAGE;
         ZoomLevel = DEFAULT_ZOOM_LEVEL;

         LatitudeDegreesPerPixel = DEFAULT_LATITUDE_DEGREES_PER_PIXEL;
         latitudes = new Dictionary<int, double>();
         LongitudeDegreesPerPixel = DEFAULT_LONGITUDE_DEGREES_PER_PIXEL;
         longitudes = new Dictionary<int, double>();
         AnchorPoints = new List<MapAnchorType>();

         TopLeftCornerLocation = new SpatialCoordinatesDataType();
      }
      #endregion


      #region Update Methods
      /// <summary>
      /// For each axis with at least two pixel keys, averages |value difference / pixel difference|
      /// over every ordered pair of keys, then extrapolates from the smallest key back to pixel 0.
      /// Each pair is counted twice, which leaves the average unchanged. An axis with fewer than
      /// two keys keeps its previous scale and gets 1.0 as its corner value.
      /// </summary>
      private void updateProperties()
      {
         string TAG = "::updateProperties";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         try
         {
            // Stays 1.0 when the table has fewer than two Y keys.
            double latitude = 1.0;
            if (latitudes.Count > 1)
            {
               int maxY = latitudes.Keys.Max();
               int minY = latitudes.Keys.Min();
               int deltaY = maxY - minY;
               if (deltaY != 0)
               {
                  double latitudeDiff = 0;
                  int count = 0;
                  foreach (KeyValuePair<int, double> pair1 in latitudes)
                  {
                     foreach (KeyValuePair<int, double> pair2 in latitudes)
                     {
                        if (pair1.Key == pair2.Key) continue;
                        double deltaLatitude = pair1.Value - pair2.Value;
                        int deltaPixel = pair1.Key - pair2.Key;
                        // deltaPixel is never zero because the two keys differ, and the division
                        // is done in double; Math.Abs drops the direction, so the sign is set
                        // below.
                        latitudeDiff += Math.Abs(deltaLatitude / deltaPixel);
                        count++;
                     }
                  }
                  if (count > 0)
                  {
                     this.LatitudeDegreesPerPixel = (latitudeDiff / count);
                     // The sign comes from the value at the smallest key, not from the trend.
                     // Example: latitudes {100: 40.0, 300: 39.0} give |1.0/200| = 0.005 for both
                     // pairs, average 0.005, negated to -0.005 because 40.0 > 0.
                     if (latitudes[minY] > 0) this.LatitudeDegreesPerPixel *= (-1);
                     // Extrapolates to pixel 0: in the example, 40.0 - 100 * (-0.005) = 40.5.
                     latitude = latitudes[minY] - (minY * this.LatitudeDegreesPerPixel);
                  }
                  else
                  {
                     Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + TAG + ": count <= 0");
                  }
               }
            }

            // Longitude follows the same steps on the X table.
            double longitude = 1.0;
            if (longitudes.Count > 1)
            {
               int maxX = longitudes.Keys.Max();
               int minX = longitudes.Keys.Min();
               int deltaX = maxX - minX;
               if (deltaX != 0)
               {
                  double longitudeDiff = 0;
                  int count = 0;
                  foreach (KeyValuePair<int, double> pair1 in longitudes)
                  {
                     foreach (KeyValuePair<int, double> pair2 in longitudes)
                     {
                        if (pair1.Key == pair2.Key) continue;
                        double deltaLongitude = pair1.Value - pair2.Value;
                        int deltaPixel = pair1.Key - pair2.Key;
                        longitudeDiff += Math.Abs(deltaLongitude / deltaPixel);
                        count++;
                     }
                  }
                  if (count > 0)
                  {
                     this.LongitudeDegreesPerPixel = (longitudeDiff / count);
                     // Example: longitudes {50: -75.0, 250: -74.0} average 0.005 and stay positive
                     // because -75.0 is not > 0; the corner is -75.0 - 50 * 0.005 = -75.25.
                     if (longitudes[minX] > 0) this.LongitudeDegreesPerPixel *= (-1);
                     longitude = longitudes[minX] - (minX * this.LongitudeDegreesPerPixel);
                  }
                  else
                  {
                     Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + TAG + ": count <= 0");
                  }
               }
            }

            // Replaced on every successful pass, including when both axes fall back to 1.0.
            TopLeftCornerLocation = new SpatialCoordinatesDataType(latitude, longitude);

            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TALK, className + TAG + ": " +
               "TopLeftCornerLocation=" + TopLeftCornerLocation.ToString() +
               ", LatitudeDegreesPerPixel=" + LatitudeDegreesPerPixel.ToString() +
               ", LongitudeDegreesPerPixel=" + LongitudeDegreesPerPixel.ToString()
               );
         }
         catch (Exception ex)
         {
            // Exceptions are logged as warnings and not rethrown; any value set before the failure
            // keeps its new value.
            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + TAG + ": " + ex.ToString());
         }
      }
      #endregion


      /// <summary>
      /// Returns the latitude stored for that exact pixel row, or 0.0 when the row has no anchor;
      /// there is no interpolation.
      /// </summary>
      private double getLatitude(int y)
      {
         string TAG = "::getLatitude";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         double value = 0.0;
         latitudes.TryGetValue(y, out value);
         return value;
      }

      /// <summary>
      /// Same exact-match lookup for a pixel column, giving 0.0 when absent.
      /// </summary>
      private double getLongitude(int x)
      {
         string TAG = "::getLongitude";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         double value = 0.0;
         longitudes.TryGetValue(x, out value);
         return value;
      }

      /// <summary>
      /// Compares circle count, overlay flags, name, path and the anchors in order. ZoomLevel and
      /// the derived scale and corner are not compared, so maps that differ only in those are
      /// equal.
      /// </summary>
      private bool equals(MapProperties a, MapProperties b)
      {
         string TAG = "::equals";
         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.FEC, className + TAG);

         if ((System.Object)a == null && (System.Object)b == null)
         {
            return true;
         }
         if ((System.Object)a == null || (System.Object)b == null)
         {
            return false;
         }
         if (a.NumberOfCircles == b.NumberOfCircles &&
            a.ShowCircles == b.ShowCircles &&
            a.ShowCrosshair == b.ShowCrosshair &&
            a.ShowGrid == b.ShowGrid &&
            a.ShowMapImage == b.ShowMapImage &&
            a.Name == b.Name &&
            a.ImagePath == b.ImagePath)
         {
            // Anchors must match one for one, in the same order, by MapAnchorType's != operator;
            // two null lists count as equal, one null list as unequal.
            if (a.AnchorPoints != null && b.AnchorPoints != null)
            {
               if (a.AnchorPoints.Count != b.AnchorPoints.Count)
               {
                  return false;
               }
               for (int i = 0; i < a.AnchorPoints.Count; i++)
               {
                  if (a.AnchorPoints[i] != b.AnchorPoints[i])
                  {
                     return false;
                  }
               }
            }
            else if (a.AnchorPoints != null || b.AnchorPoints != null)
            {
               return false;
            }
            return true;
         }
         return false;
      }
      #endregion
   }
}
