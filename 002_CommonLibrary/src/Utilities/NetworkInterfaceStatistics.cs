/*
 * Holds a fixed snapshot of twelve IPv4 interface counters, either copied from a live
 * IPv4InterfaceStatistics object or supplied one by one, with every counter starting at zero by
 * default. The counters are exposed through read-only overrides of the base class properties, so
 * later traffic on the source interface never changes a snapshot. Equality and hashing work on the
 * counter values. GetDifferences reports only the counters that differ from another statistics
 * object, keyed by short Rx/Tx names. Stringify and ParseJson wrap the counter table in a
 * one-entry JSON object whose key is ReadXmlEndElementName. Both value constructors chain to the
 * default one, so that key and the hash seed are set before any counter is assigned.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Net.NetworkInformation;
using CommonLibrary.Protocol.JSON;
using System.Diagnostics;
using CommonLibrary;

namespace CommonLibrary.Utilities
{
   public class NetworkInterfaceStatistics :
      IPv4InterfaceStatistics, IJsonSerializable
   {
      /// <summary>
      /// Used both as the default JSON wrapper key, through ReadXmlEndElementName, and as the
      /// prefix of every trace message this class emits.
      /// </summary>
      public const string className = "NetworkInterfaceStatistics";

      /// <summary>
      /// These short names key the table returned by GetDifferences and label each value in
      /// ToString. Rx marks incoming counters and Tx outgoing ones, so renaming one changes both
      /// outputs.
      /// </summary>
      private const String XML_BytesReceived = "RxBytes";
      private const String XML_BytesSent = "TxBytes";
      private const String XML_IncomingPacketsDiscarded = "RxPacketsDiscarded";
      private const String XML_IncomingPacketsWithErrors = "RxPacketsWithErrors";
      private const String XML_IncomingUnknownProtocolPackets = "RxUnknownProtocolPackets";
      private const String XML_NonUnicastPacketsReceived = "RxNonUnicastPackets";
      private const String XML_NonUnicastPacketsSent = "TxNonUnicastPackets";
      private const String XML_OutgoingPacketsDiscarded = "TxPacketsDiscarded";
      private const String XML_OutgoingPacketsWithErrors = "TxPacketsWithErrors";
      private const String XML_OutputQueueLength = "TxQueueLength";
      private const String XML_UnicastPacketsReceived = "RxUnicastPackets";
      private const String XML_UnicastPacketsSent = "TxUnicastPackets";

      /// <summary>
      /// These ids equal the numeric values of TraceEventType.Verbose, Warning and Error, so each
      /// trace call pairs an event type with its matching id.
      /// </summary>
      private const int TRACE_VERBOSE_ID = 16;
      private const int TRACE_WARNING_ID = 4;
      private const int TRACE_ERROR_ID = 2;

      /// <summary>
      /// The default constructor seeds this with a random number, and each GetHashCode call
      /// overwrites it with the counter-derived value, so after the first call it holds the last
      /// computed code.
      /// </summary>
      private int hash;
      /// <summary>
      /// Only the constructors assign the counters, and none of the properties has a setter, so an
      /// instance keeps the values it was built with.
      /// </summary>
      private long bytesReceived;
      private long bytesSent;
      private long incomingPacketsDiscarded;
      private long incomingPacketsWithErrors;
      private long incomingUnknownProtocolPackets;
      private long nonUnicastPacketsReceived;
      private long nonUnicastPacketsSent;
      private long outgoingPacketsDiscarded;
      private long outgoingPacketsWithErrors;
      private long outputQueueLength;
      private long unicastPacketsReceived;
      private long unicastPacketsSent;

      /// <summary>
      /// Stringify nests the counter table under this key, and ParseJson requires the same key at
      /// the top of the decoded object. The default constructor sets it to className, and the
      /// protected setter lets a subclass choose another key; both ends must agree.
      /// </summary>
      protected string ReadXmlEndElementName { get; set; }

      /// <summary>
      /// Each override returns the stored field instead of reading a live interface, which is what
      /// makes the instance a snapshot.
      /// </summary>
      public override long BytesReceived {
         get { return bytesReceived; }
      }

      public override long BytesSent {
         get { return bytesSent; }
      }

      public override long IncomingPacketsDiscarded {
         get { return incomingPacketsDiscarded; }
      }

      public override long IncomingPacketsWithErrors {
         get { return incomingPacketsWithErrors; }
      }

      public override long IncomingUnknownProtocolPackets {
         get { return incomingUnknownProtocolPackets; }
      }

      public override long NonUnicastPacketsReceived {
         get { return nonUnicastPacketsReceived; }
      }

      public override long NonUnicastPacketsSent {
         get { return nonUnicastPacketsSent; }
      }

      public override long OutgoingPacketsDiscarded {
         get { return outgoingPacketsDiscarded; }
      }

      public override long OutgoingPacketsWithErrors {
         get { return outgoingPacketsWithErrors; }
      }

      public override long OutputQueueLength {
         get { return outputQueueLength; }
      }

      public override long UnicastPacketsReceived {
         get { return unicastPacketsReceived; }
      }

      public override long UnicastPacketsSent {
         get { return unicastPacketsSent; }
      }

      /// <summary>
      /// Reads all twelve counters once, at construction, so later changes in the source are not
      /// seen. The argument must not be null, because the first property read on it would throw.
      /// </summary>
      public NetworkInterfaceStatistics( IPv4InterfaceStatistics iPv4InterfaceStatistics )
         : this() {
         bytesReceived = iPv4InterfaceStatistics.BytesReceived;
         bytesSent = iPv4InterfaceStatistics.BytesSent;
         incomingPacketsDiscarded = iPv4InterfaceStatistics.IncomingPacketsDiscarded;
         incomingPacketsWithErrors = iPv4InterfaceStatistics.IncomingPacketsWithErrors;
         incomingUnknownProtocolPackets = iPv4InterfaceStatistics.IncomingUnknownProtocolPackets;
         nonUnicastPacketsReceived = iPv4InterfaceStatistics.NonUnicastPacketsReceived;
         nonUnicastPacketsSent = iPv4InterfaceStatistics.NonUnicastPacketsSent;
         outgoingPacketsDiscarded = iPv4InterfaceStatistics.OutgoingPacketsDiscarded;
         outgoingPacketsWithErrors = iPv4InterfaceStatistics.OutgoingPacketsWithErrors;
         outputQueueLength = iPv4InterfaceStatistics.OutputQueueLength;
         unicastPacketsReceived = iPv4InterfaceStatistics.UnicastPacketsReceived;
         unicastPacketsSent = iPv4InterfaceStatistics.UnicastPacketsSent;
      }

      /// <summary>
      /// The parameters follow the same order as the fields. All of them are long, so two swapped
      /// arguments still compile and silently store the wrong counters.
      /// </summary>
      public NetworkInterfaceStatistics( long bytesReceived,
                                         long bytesSent,
                                         long incomingPacketsDiscarded,
                                         long incomingPacketsWithErrors,
                                         long incomingUnknownProtocolPackets,
                                         long nonUnicastPacketsReceived,
                                         long nonUnicastPacketsSent,
                                         long outgoingPacketsDiscarded,
                                         long outgoingPacketsWithErrors,
                                         long outputQueueLength,
                                         long unicastPacketsReceived,
                                         long unicastPacketsSent )
         : this() {
         this.bytesReceived = bytesReceived;
         this.bytesSent = bytesSent;
         this.incomingPacketsDiscarded = incomingPacketsDiscarded;
         this.incomingPacketsWithErrors = incomingPacketsWithErrors;
         this.incomingUnknownProtocolPackets = incomingUnknownProtocolPackets;
         this.nonUnicastPacketsReceived = nonUnicastPacketsReceived;
         this.nonUnicastPacketsSent = nonUnicastPacketsSent;
         this.outgoingPacketsDiscarded = outgoingPacketsDiscarded;
         this.outgoingPacketsWithErrors = outgoingPacketsWithErrors;
         this.outputQueueLength = outputQueueLength;
         this.unicastPacketsReceived = unicastPacketsReceived;
         this.unicastPacketsSent = unicastPacketsSent;
      }

      /// <summary>
      /// The explicit zeroing matches the defaults the fields would already have, and it gives
      /// every snapshot built with no source an all-zero state.
      /// </summary>
      public NetworkInterfaceStatistics()
         : base() {
         // This assignment runs before either value constructor copies its counters, because both
         // chain here through this().
         ReadXmlEndElementName = className;
         bytesReceived = 0;
         bytesSent = 0;
         incomingPacketsDiscarded = 0;
         incomingPacketsWithErrors = 0;
         incomingUnknownProtocolPackets = 0;
         nonUnicastPacketsReceived = 0;
         nonUnicastPacketsSent = 0;
         outgoingPacketsDiscarded = 0;
         outgoingPacketsWithErrors = 0;
         outputQueueLength = 0;
         unicastPacketsReceived = 0;
         unicastPacketsSent = 0;
         // Generate the hash
         hash = new System.Random().Next();
      }

      /// <summary>
      /// A null argument, or an object of any other type, gives false. Any other argument goes to
      /// the counter-by-counter comparison. Unlike the typed overload, this path never consults
      /// base.Equals.
      /// </summary>
      public override bool Equals( object obj ) {
         string scopeName = "::Equals";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         if ( obj == null ) {
            return false;
         }
         // The as cast yields null for any other type, including a plain IPv4InterfaceStatistics
         // with identical counters, so such a comparison returns false.
         NetworkInterfaceStatistics value = obj as NetworkInterfaceStatistics;
         if ( value == null ) {
            // not of type NetworkInterfaceStatistics
            return false;
         }
         return equals( this, value );
      }

      /// <summary>
      /// The base check runs before the counter comparison, and either holding gives a true result.
      /// </summary>
      public virtual bool Equals( NetworkInterfaceStatistics value ) {
         string scopeName = "::Equals";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         // The null check comes before base.Equals, so a null argument never reaches the base
         // comparison.
         if ( value == null ) {
            return false;
         }
         // Compare the base classes
         if ( base.Equals( value ) ) {
            return true;
         }
         // Reached only when the base check fails. The snapshots are then equal exactly when all
         // twelve counters match.
         return equals( this, value );
      }

      /// <summary>
      /// Produces a one-entry outer object, for example {"NetworkInterfaceStatistics": {...}}, the
      /// same shape that ParseJson looks for.
      /// </summary>
      public String Stringify() {
         string scopeName = "::Stringify";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );

         Hashtable msg = new Hashtable();
         msg.Add( ReadXmlEndElementName, ToHashtable() );

         return Json.JsonEncode( msg );
      }

      public void ParseJson( String json ) {
         string scopeName = "::ParseJson";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );

         // The received message is a json object
         Hashtable msg = (Hashtable)Json.JsonDecode( json );
         // A message that decodes to null, or lacks the wrapper key, only logs a warning. The
         // counters stay unchanged and no exception reaches the caller.
         if ( msg == null || ! msg.ContainsKey( ReadXmlEndElementName ) ) {
             Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING_ID,
                                className + scopeName);
            return;
         }
         // The inner value is cast to Hashtable as well. If it is null, FromHashtable logs an
         // error and returns.
         FromHashtable( (Hashtable)msg[ReadXmlEndElementName] );
      }

      /// <summary>
      /// Allocates a fresh table on each call and hands it to the protected overload to fill, so
      /// callers never share a table.
      /// </summary>
      public Hashtable ToHashtable() {
         string scopeName = "::ToHashtable";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         Hashtable result = new Hashtable();
         ToHashtable( result );
         return result;
      }

      /// <summary>
      /// A null table logs an error and returns without changing anything. Otherwise each entry is
      /// passed on one at a time. Any exception is traced with its full text and then rethrown, so
      /// a bad entry stops the loop and entries already applied stay applied.
      /// </summary>
      public virtual void FromHashtable( Hashtable hashtable ) {
         string scopeName = "::FromHashtable";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         if ( hashtable == null ) {
            Debugging.TRACE_EVENT( TraceEventType.Error, TRACE_ERROR_ID,
                                   className + scopeName );
            return;
         }
         try {
            foreach ( DictionaryEntry entry in hashtable )
               FromHashtable( entry );
         }
         catch (Exception e) {
             Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_ERROR_ID,
                                e.ToString());
            throw( e );
         }
      }

      /// <summary>
      /// Looks the name up on the runtime type, so public properties of a subclass are found too.
      /// The match is case-sensitive, and an unknown name gives null instead of an exception.
      /// </summary>
      public Type GetPropertyType( string name ) {
         string scopeName = "::GetPropteryType";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         PropertyInfo propertyInfo = GetType().GetProperty( name );
         if ( propertyInfo == (PropertyInfo)null ) return null;
         return propertyInfo.PropertyType;
      }

      /// <summary>
      /// Passing null index arguments suits non-indexed properties only. A counter comes back as a
      /// boxed long, so GetPropertyValue("BytesSent") returns this snapshot's BytesSent.
      /// </summary>
      public object GetPropertyValue( string name ) {
         string scopeName = "::GetPropteryValue";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         PropertyInfo propertyInfo = GetType().GetProperty( name );
         if ( propertyInfo == (PropertyInfo)null ) return null;
         return propertyInfo.GetValue( this, null );
      }

      /// <summary>
      /// With a null argument the whole table is returned. Otherwise each differing counter is
      /// added with this instance's value, not the other's. For example, if BytesSent is 1500 here
      /// and 1200 in data, and every other counter matches, the result is {"TxBytes": 1500}.
      /// Identical counters give an empty table.
      /// </summary>
      public Hashtable GetDifferences( IPv4InterfaceStatistics data ) {
         string scopeName = "::GetDifferences";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         if ( data == null ) return ToHashtable();
         Hashtable table = new Hashtable();
         if ( BytesReceived != data.BytesReceived )
            table.Add( XML_BytesReceived, BytesReceived );
         if ( BytesSent != data.BytesSent )
            table.Add( XML_BytesSent, BytesSent );
         if ( IncomingPacketsDiscarded != data.IncomingPacketsDiscarded )
            table.Add( XML_IncomingPacketsDiscarded, IncomingPacketsDiscarded );
         if ( IncomingPacketsWithErrors != data.IncomingPacketsWithErrors )
            table.Add( XML_IncomingPacketsWithErrors, IncomingPacketsWithErrors );
         if ( IncomingUnknownProtocolPackets != data.IncomingUnknownProtocolPackets )
            table.Add( XML_IncomingUnknownProtocolPackets, IncomingUnknownProtocolPackets );
         if ( NonUnicastPacketsReceived != data.NonUnicastPacketsReceived )
            table.Add( XML_NonUnicastPacketsReceived, NonUnicastPacketsReceived );
         if ( NonUnicastPacketsSent != data.NonUnicastPacketsSent )
            table.Add( XML_NonUnicastPacketsSent, NonUnicastPacketsSent );
         if ( OutgoingPacketsDiscarded != data.OutgoingPacketsDiscarded )
            table.Add( XML_OutgoingPacketsDiscarded, OutgoingPacketsDiscarded );
         if ( OutgoingPacketsWithErrors != data.OutgoingPacketsWithErrors )
            table.Add( XML_OutgoingPacketsWithErrors, OutgoingPacketsWithErrors );
         if ( OutputQueueLength != data.OutputQueueLength )
            table.Add( XML_OutputQueueLength, OutputQueueLength );
         if ( UnicastPacketsReceived != data.UnicastPacketsReceived )
            table.Add( XML_UnicastPacketsReceived, UnicastPacketsReceived );
         if ( UnicastPacketsSent != data.UnicastPacketsSent )
            table.Add( XML_UnicastPacketsSent, UnicastPacketsSent );
         return table;
      }

      /// <summary>
      /// The twelve counters are XORed into one long, which long.GetHashCode folds to an int. Equal
      /// snapshots therefore always give equal codes. XOR lets values cancel: bytesReceived 5 and
      /// bytesSent 5 with all else zero give the same code as an all-zero snapshot.
      /// </summary>
      public override int GetHashCode() {
         string scopeName = "::GetHashCode";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         hash = ( bytesReceived ^ bytesSent ^ incomingPacketsDiscarded ^
                  incomingPacketsWithErrors ^ incomingUnknownProtocolPackets ^
                  nonUnicastPacketsReceived ^ nonUnicastPacketsSent ^
                  outgoingPacketsDiscarded ^ outgoingPacketsWithErrors ^
                  outputQueueLength ^ unicastPacketsReceived ^ unicastPacketsSent ).GetHashCode();
         return hash;
      }

      /// <summary>
      /// Gives name:value pairs in fixed field order, joined by commas with no spaces and no
      /// trailing comma. For example, a fresh instance starts with "RxBytes:0,TxBytes:0," and ends
      /// with "TxUnicastPackets:0".
      /// </summary>
      public override String ToString() {
         // Adding a char to a string concatenates its character, so each pair ends with a plain
         // comma.
         Char c = ',';
         return ( XML_BytesReceived + ':' + BytesReceived.ToString() + c +
                  XML_BytesSent + ':' + BytesSent.ToString() + c +
                  XML_IncomingPacketsDiscarded + ':' + IncomingPacketsDiscarded.ToString() + c +
                  XML_IncomingPacketsWithErrors + ':' + IncomingPacketsWithErrors.ToString() + c +
                  XML_IncomingUnknownProtocolPackets + ':' + IncomingUnknownProtocolPackets.ToString() + c +
                  XML_NonUnicastPacketsReceived + ':' + NonUnicastPacketsReceived.ToString() + c +
                  XML_NonUnicastPacketsSent + ':' + NonUnicastPacketsSent.ToString() + c +
                  XML_OutgoingPacketsDiscarded + ':' + OutgoingPacketsDiscarded.ToString() + c +
                  XML_OutgoingPacketsWithErrors + ':' + OutgoingPacketsWithErrors.ToString() + c +
                  XML_OutputQueueLength + ':' + OutputQueueLength.ToString() + c +
                  XML_UnicastPacketsReceived + ':' + UnicastPacketsReceived.ToString() + c +
                  XML_UnicastPacketsSent + ':' + UnicastPacketsSent.ToString() );
      }

      protected void ToHashtable( Hashtable hashtable ) {
         string scopeName = "::ToHashtable";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         throw new NotImplementedException( className + scopeName );
      }

      protected void FromHashtable( DictionaryEntry entry ) {
         string scopeName = "::FromHashtable";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         throw new NotImplementedException( className + scopeName );
      }

      /// <summary>
      /// Two nulls count as equal and exactly one null as unequal. Otherwise the public counters
      /// are checked in field order, and the first mismatch returns false. The hash field and
      /// ReadXmlEndElementName are ignored, so snapshots with different wrapper keys can still be
      /// equal.
      /// </summary>
      private bool equals( NetworkInterfaceStatistics a, NetworkInterfaceStatistics b ) {
         string scopeName = "::equals";
         Debugging.TRACE_EVENT( TraceEventType.Verbose, TRACE_VERBOSE_ID,
                                className + scopeName );
         if ( a == null && b == null )
            return true;
         if ( a == null || b == null )
            return false;
         if ( a.BytesReceived != b.BytesReceived )
            return false;
         if ( a.BytesSent != b.BytesSent )
            return false;
         if ( a.IncomingPacketsDiscarded != b.IncomingPacketsDiscarded )
            return false;
         if ( a.IncomingPacketsWithErrors != b.IncomingPacketsWithErrors )
            return false;
         if ( a.IncomingUnknownProtocolPackets != b.IncomingUnknownProtocolPackets )
            return false;
         if ( a.NonUnicastPacketsReceived != b.NonUnicastPacketsReceived )
            return false;
         if ( a.NonUnicastPacketsSent != b.NonUnicastPacketsSent )
            return false;
         if ( a.OutgoingPacketsDiscarded != b.OutgoingPacketsDiscarded )
            return false;
         if ( a.OutgoingPacketsWithErrors != b.OutgoingPacketsWithErrors )
            return false;
         if ( a.OutputQueueLength != b.OutputQueueLength )
            return false;
         if ( a.UnicastPacketsReceived != b.UnicastPacketsReceived )
            return false;
         if ( a.UnicastPacketsSent != b.UnicastPacketsSent )
            return false;
         return true;
      }

   }
}
