using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.CAP {
/// <summary>
///   An element that represents “non-text” information about the event in digital
///   form, e.g. containing an image or audio sample or associated data file.
/// </summary>
/// <remarks>
///   Multiple resource elements may be used to include different
///   resource file formats or digital representations of a given message component.
///   In no case shall a Message include more than one info block that is considered
///   the "primary" information (i.e. that both lacks "category" element and has
///   "language" element of a type to match the Alert Originator’s "locale" setting
///   [4.2.1.1].)
/// </remarks>
[XmlRoot( "resource", IsNullable = false )]
public class Resource : JsonSerializableBase
{
  #region Class Member Declarations
  private const string className = "Resource";
  /// <summary>
  ///   Indicates the matching root element.
  /// </summary>
  public const string XML_resource = "resource";

  /// <summary>
  ///   The human-readable value.
  /// </summary>
  private const string XML_resourceDesc = "resourceDesc";
  /// <summary>
  ///   The mime-type.
  /// </summary>
  private const string XML_mimeType = "mimeType";
  /// <summary>
  ///   The size of the resource.
  /// </summary>
  private const string XML_size = "size";
  /// <summary>
  ///   A URI where the resource data can be retrieved, if not embedded.
  /// </summary>
  private const string XML_uri = "uri";
  /// <summary>
  ///  Embedded content encoded in base-64.
  /// </summary>
  private const string XML_derefUri = "derefUri";
  /// <summary>
  ///  The hash of the deref uri string.
  /// </summary>
  private const string XML_digest = "digest";
  #endregion

  /// <summary>
  ///   The human-readable value.
  /// </summary>
  [XmlElement( "resourceDesc", IsNullable = true )]
  public string ResourceDesc { get; set; }

  /// <summary>
  ///   The mime-type.
  /// </summary>
  [XmlElement( "mimeType", IsNullable = true )]
  public string MimeType { get; set; }

  /// <summary>
  ///   Expected size of the resource.  Optional.
  /// </summary>
  [XmlElement( "size", IsNullable = false )]
  public string Size { get; set; }

  /// <summary>
  ///   A URI where the resource data can be retrieved, if not embedded.  Optional.
  /// </summary>
  [XmlElement( "uri", IsNullable = false )]
  public string Uri { get; set; }

  /// <summary>
  ///   Embedded content encoded in base-64.  Optional.
  /// </summary>
  [XmlElement( "derefUri", IsNullable = false )]
  public string DerefUri { get; set; }

  /// <summary>
  ///   The digest of the derefUri string.  Optional.
  /// </summary>
  [XmlElement( "digest", IsNullable = false )]
  public string Digest { get; set; }

  /// <summary>
  ///  Actual data resource, not sent in XML serialization.
  /// </summary>
  [XmlIgnore]
  public byte[] Data { get; protected set; }

  public Resource() {
#if DEBUG
    string procName = "::Resource";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    initializeProperties();
  }

  #region From XmlSerializableBase
  public override void ReadXml( XmlReader reader, string endElementName ) {
#if DEBUG
    string procName = "::ReadXml";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif

    // Clear the data
    Data = null;
    base.ReadXml( reader, endElementName );

    // Base64 Decode the Data
    if ( !string.IsNullOrEmpty( DerefUri ) ) {
      Data = Convert.FromBase64String( DerefUri );
    }
  }

  public override void WriteXml( XmlWriter writer ) {
#if DEBUG
    string procName = "::WriteXml";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    writer.WriteStartElement( XML_resource );

    WriteString( writer, XML_resourceDesc, ResourceDesc );
    WriteString( writer, XML_mimeType, MimeType );
    if ( Size != null ) {
      WriteString( writer, XML_size, Size );
    }
    if ( Uri != null ) {
      WriteString( writer, XML_uri, Uri );
    }
    if ( DerefUri != null ) {
      WriteString( writer, XML_derefUri, DerefUri );
    }
    if ( Digest != null ) {
      WriteString( writer, XML_digest, Digest );
    }

    writer.WriteEndElement();
  }
  #endregion

  #region From XmlSerializableBase
  #region Equals , GetHashCode
  /// <summary>
  ///   Determines if this instance equals another Resource instance.
  /// </summary>
  /// <param name="obj">Another Resource object.</param>
  /// <returns>True if the instances are the same.</returns>
  public override bool Equals( object obj ) {
#if DEBUG
    string procName = "::Equals";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    if ( obj == null ) {
      return false;
    }
    Resource value = obj as Resource;
    if ( value == null ) {
      return false;
    }
    return this.equals( this, value );
  }

  /// <summary>
  ///   Determines if this instance equals another Resource instance.
  /// </summary>
  /// <param name="value">An Resource instance.</param>
  /// <returns>True if the instances are the same.</returns>
  public virtual bool Equals( Resource value ) {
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

    Int64 hashCode = ( ResourceDesc ?? string.Empty ).GetHashCode() ^ ( MimeType ?? string.Empty ).GetHashCode()
      ^ ( Size ?? string.Empty ).GetHashCode() ^ ( Uri ?? string.Empty ).GetHashCode()
      ^ ( DerefUri ?? string.Empty ).GetHashCode() ^ ( Digest ?? string.Empty ).GetHashCode();

    return (int)hashCode;
  }
  #endregion
  #endregion

  /// <summary>
  ///   Returns whether this Resource is similar to the provided resource.
  /// </summary>
  /// <remarks>
  ///   Only the data set are tested for equivalance!!
  /// </remarks>
  /// <param name="resource"></param>
  /// <returns></returns>
  public bool IsSimilar( Resource resource ) {
#if DEBUG
    string procName = "::IsSimilar";
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif

    if ( resource == null ) {
      return false;
    }

    if ( resource == null ) {
      return false;
    }

    if ( !string.IsNullOrEmpty( this.ResourceDesc ) &&
        !this.ResourceDesc.Equals( resource.ResourceDesc ) ) {
      return false;
    }
    if ( !string.IsNullOrEmpty( this.MimeType ) &&
       !this.MimeType.Equals( resource.MimeType ) ) {
      return false;
    }
    if ( !string.IsNullOrEmpty( this.Size ) &&
      !this.Size.Equals( resource.Size ) ) {
      return false;
    }
    if ( !string.IsNullOrEmpty( this.Uri ) &&
      !this.Uri.Equals( resource.Uri ) ) {
      return false;
    }
    if ( !string.IsNullOrEmpty( this.DerefUri ) &&
      !this.DerefUri.Equals( resource.DerefUri ) ) {
      return false;
    }
    if ( !string.IsNullOrEmpty( this.Digest ) &&
      !this.Digest.Equals( resource.Digest ) ) {
      return false;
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
      case XML_resource:
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":resource " + reader.Value );
        break;
      case XML_resourceDesc:
        ResourceDesc = GetXmlText( reader );
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":ResourceDesc " + ResourceDesc );
        break;
      case XML_mimeType:
        MimeType = GetXmlText( reader );
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":MimeType " + MimeType );
        break;
      case XML_size:
        Size = GetXmlText( reader );
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":Size " + Size );
        break;
      case XML_uri:
        Uri = GetXmlText( reader );
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":Uri " + Uri );
        break;
      case XML_derefUri:
        DerefUri = GetXmlText( reader );
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":DerefUri " + DerefUri );
        break;
      case XML_digest:
        Digest = GetXmlText( reader );
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":Digest " + Digest );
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
    hashtable.Add( XML_resourceDesc, ResourceDesc );
    hashtable.Add( XML_mimeType, MimeType );
    if ( Size != null ) {
      hashtable.Add( XML_size, Size );
    }
    if ( Uri != null ) {
      hashtable.Add( XML_uri, Uri );
    }
    if ( DerefUri != null ) {
      hashtable.Add( XML_derefUri, DerefUri );
    }
    if ( Digest != null ) {
      hashtable.Add( XML_digest, Digest );
    }
  }

  protected override void FromHashtable( DictionaryEntry entry ) {
    string procName = "::FromHashtable";
#if DEBUG
    Debugging.TRACE_EVENT( TraceEventType.Verbose, Tracing.SourceIdentifier, className + procName );
#endif
    string key = (string)entry.Key;
    switch ( key ) {
      case XML_resource:
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":resource " + key );
        break;
      case XML_resourceDesc:
        ResourceDesc = (string)entry.Value;
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":ResourceDesc " + ResourceDesc );
        break;
      case XML_mimeType:
        MimeType = (string)entry.Value;
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":MimeType " + MimeType );
        break;
      case XML_size:
        Size = (string)entry.Value;
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":Size " + Size );
        break;
      case XML_uri:
        Uri = (string)entry.Value;
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":Uri " + Uri );
        break;
      case XML_derefUri:
        DerefUri = (string)entry.Value;
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":DerefUri " + DerefUri );
        break;
      case XML_digest:
        Digest = (string)entry.Value;
        Debugging.TRACE_EVENT( TraceEventType.Information, Tracing.SourceIdentifier, className + procName + ":Digest " + Digest );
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
    ReadXmlEndElementName = XML_resource;

    ResourceDesc = string.Empty;
    MimeType = string.Empty;
    Size = null;
    Uri = null;
    DerefUri = null;
    Digest = null;
    Data = null;
  }

  private bool equals( Resource a, Resource b ) {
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

    if ( a.ResourceDesc != b.ResourceDesc ) {
      return false;
    }
    if ( a.MimeType != b.MimeType ) {
      return false;
    }
    if ( a.Size != b.Size ) {
      return false;
    }
    if ( a.Uri != b.Uri ) {
      return false;
    }
    if ( a.DerefUri != b.DerefUri ) {
      return false;
    }
    if ( a.Digest != b.Digest ) {
      return false;
    }

    return true;
  }
  #endregion
}
public class ResourceTest
{
  public ResourceTest() {
    try {
      Type type = typeof( Resource );
      var serializer = new XmlSerializer( type );

      var resource = new Resource();
      resource.DerefUri = "1";
      resource.Digest = "2";
      resource.MimeType = "3";
      resource.ResourceDesc = "4";
      resource.Size = "5";
      resource.Uri = "6";

      var sw = new Stopwatch();
      var output = new StringBuilder();
      var settings = new XmlWriterSettings();
      settings.OmitXmlDeclaration = true;
      var ns = new XmlSerializerNamespaces();
      ns.Add( "", "" );
      using ( var writer = XmlWriter.Create( output, settings ) ) {
        sw.Start();
        serializer.Serialize( writer, resource, ns );
      }
      var elapsed = sw.ElapsedMilliseconds;

      Debugging.TRACE_EVENT( TraceEventType.Critical, 8, "Resource serialize: " + elapsed.ToString() );
      Debugging.TRACE_EVENT( TraceEventType.Critical, Tracing.SourceIdentifier, output.ToString() );

      var input = new StringReader( output.ToString() );
      sw.Restart();
      resource = serializer.Deserialize( input ) as Resource;
      elapsed = sw.ElapsedMilliseconds;
      Debugging.TRACE_EVENT( TraceEventType.Critical, 8, "Resource deserialize: " + elapsed.ToString() );
    }
    catch ( Exception ex ) {
      Debugging.TRACE_EVENT( TraceEventType.Error, 2, ex.ToString() );
    }
  }
}
}
