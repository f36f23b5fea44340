/*
 * Converts the global network statistics to and from a Hashtable keyed by the XML_ constants.
 * ToHashtable adds 22 values in a fixed order. FromHashtable takes a single DictionaryEntry, so
 * restoring a whole table means calling it once per entry, and each key sets only its own field.
 * The two methods must share one key set, because a key written by ToHashtable but missing from
 * the switch is only logged as unknown when read back.
 */
namespace CommonLibrary.Utilities {
  #region Using directives.
  // ===========================================================================
  using System;
  using System.Collections;
  using System.Diagnostics;
  using System.Globalization;
  // ===========================================================================
  #endregion

  public partial class NetworkGlobalStatistics {
    #region Protected methods: hashtable.
    // =========================================================================
    /// <summary>
    /// Adds every counter under its XML_ key (the Tx/Rx spellings).
    /// </summary>
    protected virtual void ToHashtable(Hashtable hashtable) {
      // procName serves only to build the trace text together with className.
      string procName = @"::ToHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Hashtable.Add throws ArgumentException if the key is already present. The table passed in
      // must therefore hold none of these keys, and two XML_ constants with equal values would
      // also fail here.
      hashtable.Add(XML_DefaultTtl, defaultTtl);
      hashtable.Add(XML_ForwardingEnabled, forwardingEnabled);
      hashtable.Add(XML_NumberOfInterfaces, numberOfInterfaces);
      hashtable.Add(XML_NumberOfIPAddresses, numberOfIPAddresses);
      hashtable.Add(XML_NumberOfRoutes, numberOfRoutes);
      hashtable.Add(XML_OutputPacketRequests, outputPacketRequests);
      hashtable.Add(XML_OutputPacketRoutingDiscards, outputPacketRoutingDiscards);
      hashtable.Add(XML_OutputPacketsDiscarded, outputPacketsDiscarded);
      hashtable.Add(XML_OutputPacketsWithNoRoute, outputPacketsWithNoRoute);
      hashtable.Add(XML_PacketFragmentFailures, packetFragmentFailures);
      hashtable.Add(XML_PacketReassembliesRequired, packetReassembliesRequired);
      hashtable.Add(XML_PacketReassemblyFailures, packetReassemblyFailures);
      hashtable.Add(XML_PacketReassemblyTimeout, packetReassemblyTimeout);
      hashtable.Add(XML_PacketsFragmented, packetsFragmented);
      hashtable.Add(XML_PacketsReassembled, packetsReassembled);
      hashtable.Add(XML_ReceivedPackets, receivedPackets);
      hashtable.Add(XML_ReceivedPacketsDelivered, receivedPacketsDelivered);
      hashtable.Add(XML_ReceivedPacketsDiscarded, receivedPacketsDiscarded);
      hashtable.Add(XML_ReceivedPacketsForwarded, receivedPacketsForwarded);
      hashtable.Add(XML_ReceivedPacketsWithAddressErrors, receivedPacketsWithAddressErrors);
      hashtable.Add(XML_ReceivedPacketsWithHeadersErrors, receivedPacketsWithHeadersErrors);
      hashtable.Add(XML_ReceivedPacketsWithUnknownProtocol, receivedPacketsWithUnknownProtocol);
    } // ToHashtable()

    /// <summary>
    /// Sets the counter named by the entry's key. Numbers may arrive as any numeric type (JSON
    /// gives double); unknown keys are logged and skipped.
    /// </summary>
    protected virtual void FromHashtable(DictionaryEntry entry) {
      string procName = @"::FromHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // The cast means an entry with a non-string key throws InvalidCastException rather than
      // being logged as unknown.
      switch ((string)entry.Key) {
        case XML_DefaultTtl:
          // Convert rather than a cast lets the value arrive boxed as any numeric type or as a
          // numeric string. A double is rounded to the nearest integer, with ties going to even,
          // so 2.5 gives 2 and 3.5 gives 4. A null value yields 0.
          defaultTtl = Convert.ToInt32(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_ForwardingEnabled:
          // Convert.ToBoolean maps any nonzero number to true and accepts "True" or "False" in any
          // case. Other strings throw FormatException, and null gives false.
          forwardingEnabled = Convert.ToBoolean(entry.Value, CultureInfo.InvariantCulture);
          break;
        // Interface, address and route counts share the Int32 path with defaultTtl. A value above
        // Int32.MaxValue throws OverflowException, which ends this call and leaves the field
        // unchanged.
        case XML_NumberOfInterfaces:
          numberOfInterfaces = Convert.ToInt32(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_NumberOfIPAddresses:
          numberOfIPAddresses = Convert.ToInt32(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_NumberOfRoutes:
          numberOfRoutes = Convert.ToInt32(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_OutputPacketRequests:
          // Packet counters go through Int64, so counts beyond the Int32 range are kept whole.
          // Rounding and null handling match the Int32 cases above.
          outputPacketRequests = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_OutputPacketRoutingDiscards:
          outputPacketRoutingDiscards = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_OutputPacketsDiscarded:
          outputPacketsDiscarded = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_OutputPacketsWithNoRoute:
          outputPacketsWithNoRoute = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_PacketFragmentFailures:
          packetFragmentFailures = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_PacketReassembliesRequired:
          packetReassembliesRequired = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_PacketReassemblyFailures:
          packetReassemblyFailures = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_PacketReassemblyTimeout:
          packetReassemblyTimeout = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_PacketsFragmented:
          packetsFragmented = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_PacketsReassembled:
          packetsReassembled = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_ReceivedPackets:
          receivedPackets = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_ReceivedPacketsDelivered:
          receivedPacketsDelivered = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_ReceivedPacketsDiscarded:
          receivedPacketsDiscarded = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_ReceivedPacketsForwarded:
          receivedPacketsForwarded = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_ReceivedPacketsWithAddressErrors:
          receivedPacketsWithAddressErrors = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_ReceivedPacketsWithHeadersErrors:
          receivedPacketsWithHeadersErrors = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        case XML_ReceivedPacketsWithUnknownProtocol:
          receivedPacketsWithUnknownProtocol = Convert.ToInt64(entry.Value, CultureInfo.InvariantCulture);
          break;
        default:
          // An unknown key changes no field and is reported only at Warning level. A renamed or
          // misspelled constant therefore loses its value on read without any exception.
          Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className+procName+": unknown key: "+(string)entry.Key);
          break;
      }
    } // FromHashtable()
    // =========================================================================
    #endregion
  } // NetworkGlobalStatistics
} // CommonLibrary.Utilities
