using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.CAP {
[XmlRoot( "polygon", IsNullable = false )]
public class Polygon : JsonSerializableBase
{
  #region Class Members Declarations
  private const string XML_polygon = "polygon";
  private const string className = "Polygon";
  #endregion

  [XmlIgnore]
  public List<PointD> CoordinatePairs { get; private set; }

  public Polygon() {
#if DEBUG
    string procName = "::Polygon";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    initializeProperties();
  }

  #region From XmlSerializableBase
  public override void ReadXml( System.Xml.XmlReader reader, string endElementName ) {
#if DEBUG
    string procName = "::ReadXml";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif

    // Clear before parsing
    if ( CoordinatePairs == null ) {
      CoordinatePairs = new List<PointD>();
    }
    CoordinatePairs.Clear();

    // Move past container
    reader.MoveToContent();
    string longLat = GetXmlText( reader );
    List<PointD> pairs = new List<PointD>();
    if ( TryParse( longLat, out pairs ) ) {
      CoordinatePairs.AddRange( pairs );
    }

    base.ReadXml( reader, endElementName );
  }

  public override void WriteXml( System.Xml.XmlWriter writer ) {
#if DEBUG
    string procName = "::WriteXml";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif

    WriteString( writer, XML_polygon, ToString() );
  }
  #endregion

  public override string ToString() {
    if ( CoordinatePairs == null || CoordinatePairs.Count <= 0 ) {
      return string.Empty;
    }
    string builder = string.Empty;

    foreach ( PointD pair in CoordinatePairs ) {
      builder = builder + pair.X.ToString( CultureInfo.InvariantCulture ) + "," + pair.Y.ToString( CultureInfo.InvariantCulture ) + " ";
    }

    return builder.Remove( builder.LastIndexOf( ' ' ) );
  }

  public static bool TryParse( string value, out List<PointD> coordinatePairs ) {
    string procName = "::TryParse";
#if DEBUG
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif

    coordinatePairs = new List<PointD>();
    if ( string.IsNullOrEmpty( value ) ) {
      return false;
    }
    string[] pairs = value.Split( ' ' );

    foreach ( string pair in pairs ) {
      try {
        string v = pair;
        string decSep = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        if ( decSep != "." ) {
          v = v.Replace( ".", decSep );
        }

        string[] parts = v.Split( ',' );
        if ( parts.Length < 2 ) {
          parts = v.Split( ' ' );
          if ( parts.Length < 2 ) {
            throw new FormatException( className + procName + ": " + v );
          }
        }
        else if ( parts.Length > 2 ) {
          if ( parts.Length == 4 ) {
            // Something with DecimalSeparator
            parts[0] = parts[0] + decSep + parts[1];
            parts[1] = parts[2] + decSep + parts[3];
          }
          else {
            throw new InvalidOperationException( className + procName + ": " + v );
          }
        }
        double x = double.Parse( parts[0] );
        double y = double.Parse( parts[1] );

        coordinatePairs.Add( new PointD( x, y ) );
      }
      catch ( Exception ex ) {
        Debugging.TRACE_EVENT( TraceEventType.Warning, 4, className + procName + ": " + ex.ToString() );
      }
    }
    return true;
  }

  #region From XmlSerializableBase
  #region Equals , GetHashCode
  /// <summary>
  ///   Determines if this instance equals another Polygon instance.
  /// </summary>
  /// <param name="obj">Another Polygon object.</param>
  /// <returns>True if the instances are the same.</returns>
  public override bool Equals( object obj ) {
#if DEBUG
    string procName = "::Equals";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    if ( obj == null ) {
      return false;
    }
    Polygon value = obj as Polygon;
    if ( value == null ) {
      return false;
    }
    return this.equals( this, value );
  }

  /// <summary>
  ///   Determines if this instance equals another Polygon instance.
  /// </summary>
  /// <param name="value">An Polygon instance.</param>
  /// <returns>True if the instances are the same.</returns>
  public virtual bool Equals( Polygon value ) {
#if DEBUG
    string procName = "::Equals";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    if ( value == null ) {
      return false;
    }
    return this.equals( this, value );
  }

  /// <summary>
  ///   Serves as a hash function for a particular type. GetHashCode is suitable for use in hashing algorithms and data structures like a hash table.
  /// </summary>
  /// <returns>A hash code for the current object.</returns>
  public override int GetHashCode() {
#if DEBUG
    string procName = "::GetHashCode";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif

    int hashCode = ( CoordinatePairs == null ) ? 0 : CoordinatePairs.Count;

    return hashCode;
  }
  #endregion
  #endregion

  /// <summary>
  ///   Compares this polygon to another and returns whether it is similar or contains 
  ///   components of the provided polygon.
  /// </summary>
  /// <param name="polygon"></param>
  /// <returns></returns>
  public bool IsSimilar( Polygon polygon ) {
#if DEBUG
    string procName = "::IsSimilar";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif

    if ( polygon == null ) {
      return false;
    }

    if ( polygon == null ) {
      return false;
    }

    if ( CoordinatePairs != null &&
        CoordinatePairs.Count > 0 ) {
      if ( polygon.CoordinatePairs == null ) {
        return false;
      }

      bool found = false;
      for ( int polPairIndex = 0; polPairIndex < polygon.CoordinatePairs.Count; polPairIndex++ ) {
        for ( int polPairIndex2 = 0; polPairIndex2 < CoordinatePairs.Count; polPairIndex2++ ) {
          if ( CoordinatePairs[polPairIndex2].Equals( polygon.CoordinatePairs[polPairIndex] ) ) {
            found = true;
            polPairIndex2 = CoordinatePairs.Count;
            break;
          }
        }
      }
      if ( !found ) { // No similariy
        return false;
      }
    }

    return true;
  }

  #region From XmlSerializableBase
  protected override void ParseXml( System.Xml.XmlReader reader ) {
    string procName = "::ParseXml";
#if DEBUG
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    switch ( reader.Name ) {
      case XML_polygon:
        string longLat = GetXmlText( reader );
        // Clear before parsing
        if ( CoordinatePairs == null ) {
          CoordinatePairs = new List<PointD>();
        }
        CoordinatePairs.Clear();
        List<PointD> pairs = new List<PointD>();
        if ( TryParse( longLat, out pairs ) ) {
          CoordinatePairs.AddRange( pairs );
        }
        break;
      default:
        Debugging.TRACE_EVENT( TraceEventType.Error, 2, className + procName + ": " + reader.Name );
        break;
    }
  }

  protected override void ToHashtable( Hashtable hashtable ) {
#if DEBUG
    string procName = "::ToHashtable";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif

    hashtable.Add( XML_polygon, ToString() );
  }

  protected override void FromHashtable( DictionaryEntry entry ) {
    string procName = "::FromHashtable";
#if DEBUG
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    string key = (string)entry.Key;
    switch ( key ) {
      case XML_polygon:
        string longLat = (string)entry.Value;
        // Clear before parsing
        if ( CoordinatePairs == null ) {
          CoordinatePairs = new List<PointD>();
        }
        CoordinatePairs.Clear();
        if ( string.IsNullOrEmpty( longLat ) ) {
          return;
        }
        string[] pairs = longLat.Split( ' ' );
        foreach ( string pair in pairs ) {
          try {
            PointD p = PointD.Parse( pair );
            CoordinatePairs.Add( p );
          }
          catch ( Exception ex ) {
            Debugging.TRACE_EVENT( TraceEventType.Warning, 4, className + procName + ": " + ex.Message );
          }
        }
        break;
      default:
        Debugging.TRACE_EVENT( TraceEventType.Error, 2, className + procName + ": " + key );
        break;
    }
  }
  #endregion

  #region Privates and internals
  /// <summary>
  ///   Initialize properties and private members for this element.
  /// </summary>
  void initializeProperties() {
#if DEBUG
    string procName = "::initializeProperties";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    ReadXmlEndElementName = XML_polygon;
    CoordinatePairs = new List<PointD>();
  }

  private bool equals( Polygon a, Polygon b ) {
#if DEBUG
    string procName = "::equals";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    if ( ( a == null ) && ( b == null ) ) {
      return true;
    }
    if ( ( a == null ) || ( b == null ) ) {
      return false;
    }

    // Potential Lists
    if ( a.CoordinatePairs == null && b.CoordinatePairs != null ) {
      return false;
    }
    if ( a.CoordinatePairs != null && b.CoordinatePairs == null ) {
      return false;
    }
    // Both instances have CoordinatePairs
    if ( a.CoordinatePairs != null && b.CoordinatePairs != null ) {
      if ( a.CoordinatePairs.Count != b.CoordinatePairs.Count ) { // Diff # entries
        return false;
      }
      for ( int i = 0; i < a.CoordinatePairs.Count; i++ ) {
        if ( !a.CoordinatePairs[i].Equals( b.CoordinatePairs[i] ) ) {
          return false;
        }
      }

    }

    return true;
  }
  #endregion
}
}
