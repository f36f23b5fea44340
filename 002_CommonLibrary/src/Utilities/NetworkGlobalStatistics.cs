namespace CommonLibrary.Utilities {
  #region Using directives.
  // ===========================================================================
  using System;
  using System.Collections;
  using System.Diagnostics;
  using System.Net.NetworkInformation;
  using System.Reflection;
  using CommonLibrary.Protocol.JSON;
  // ===========================================================================
  #endregion

  /// <summary>
  /// Provides the <c>NetworkGlobalStatistics</c> object.
  /// </summary>
  public partial class NetworkGlobalStatistics : IPGlobalStatistics, IJsonSerializable {
    #region Public constants.
    // =========================================================================
    /// <summary>
    /// <c>NetworkGlobalStatistics</c>.
    /// </summary>
    public const string className = @"NetworkGlobalStatistics";
    // =========================================================================
    #endregion

    #region Private constants.
    // =========================================================================
    /// <summary>
    /// <c>DefaultTtl</c>.
    /// </summary>
    private const string XML_DefaultTtl = @"DefaultTtl";
    /// <summary>
    /// <c>ForwardingEnabled</c>.
    /// </summary>
    private const string XML_ForwardingEnabled = @"ForwardingEnabled";
    /// <summary>
    /// <c>NumberOfInterfaces</c>.
    /// </summary>
    private const string XML_NumberOfInterfaces = @"NumberOfInterfaces";
    /// <summary>
    /// <c>NumberOfIPAddresses</c>.
    /// </summary>
    private const string XML_NumberOfIPAddresses = @"NumberOfIPAddresses";
    /// <summary>
    /// <c>NumberOfRoutes</c>.
    /// </summary>
    private const string XML_NumberOfRoutes = @"NumberOfRoutes";
    /// <summary>
    /// <c>OutputPacketRequests</c>.
    /// </summary>
    private const string XML_OutputPacketRequests = @"TxPacketRequests";
    /// <summary>
    /// <c>OutputPacketRoutingDiscards</c>.
    /// </summary>
    private const string XML_OutputPacketRoutingDiscards = @"TxPacketRoutingDiscards";
    /// <summary>
    /// <c>OutputPacketsDiscarded</c>.
    /// </summary>
    private const string XML_OutputPacketsDiscarded = @"TxPacketsDiscarded";
    /// <summary>
    /// <c>OutputPacketsWithNoRoute</c>.
    /// </summary>
    private const string XML_OutputPacketsWithNoRoute = @"TxPacketsWithNoRoute";
    /// <summary>
    /// <c>PacketFragmentFailures</c>.
    /// </summary>
    private const string XML_PacketFragmentFailures = @"PacketFragmentFailures";
    /// <summary>
    /// <c>PacketReassembliesRequired</c>.
    /// </summary>
    private const string XML_PacketReassembliesRequired = @"PacketReassembliesRequired";
    /// <summary>
    /// <c>PacketReassemblyFailures</c>.
    /// </summary>
    private const string XML_PacketReassemblyFailures = @"PacketReassemblyFailures";
    /// <summary>
    /// <c>PacketReassemblyTimeout</c>.
    /// </summary>
    private const string XML_PacketReassemblyTimeout = @"PacketReassemblyTimeout";
    /// <summary>
    /// <c>PacketsFragmented</c>.
    /// </summary>
    private const string XML_PacketsFragmented = @"PacketsFragmented";
    /// <summary>
    /// <c>PacketsReassembled</c>.
    /// </summary>
    private const string XML_PacketsReassembled = @"PacketsReassembled";
    /// <summary>
    /// <c>ReceivedPackets</c>.
    /// </summary>
    private const string XML_ReceivedPackets = @"RxPackets";
    /// <summary>
    /// <c>ReceivedPacketsDelivered</c>.
    /// </summary>
    private const string XML_ReceivedPacketsDelivered = @"RxPacketsDelivered";
    /// <summary>
    /// <c>ReceivedPacketsDiscarded</c>.
    /// </summary>
    private const string XML_ReceivedPacketsDiscarded = @"RxPacketsDiscarded";
    /// <summary>
    /// <c>ReceivedPacketsForwarded</c>.
    /// </summary>
    private const string XML_ReceivedPacketsForwarded = @"RxPacketsForwarded";
    /// <summary>
    /// <c>ReceivedPacketsWithAddressErrors</c>.
    /// </summary>
    private const string XML_ReceivedPacketsWithAddressErrors = @"RxPacketsWithAddressErrors";
    /// <summary>
    /// <c>ReceivedPacketsWithHeadersErrors</c>.
    /// </summary>
    private const string XML_ReceivedPacketsWithHeadersErrors = @"RxPacketsWithHeadersErrors";
    /// <summary>
    /// <c>ReceivedPacketsWithUnknownProtocol</c>.
    /// </summary>
    private const string XML_ReceivedPacketsWithUnknownProtocol = @"RxPacketsWithUnknownProtocol";
    // =========================================================================
    #endregion

    #region Private globals.
    // =========================================================================
    /// <summary>
    /// Contains the hash value.
    /// </summary>
    private int hash = 0;

    /// <summary>
    /// <c>DefaultTtl</c>.
    /// </summary>
    private int defaultTtl = 0;
    /// <summary>
    /// <c>ForwardingEnabled</c>.
    /// </summary>
    private Boolean forwardingEnabled = false;
    /// <summary>
    /// <c>NumberOfInterfaces</c>.
    /// </summary>
    private int numberOfInterfaces = 0;
    /// <summary>
    /// <c>NumberOfIPAddresses</c>.
    /// </summary>
    private int numberOfIPAddresses = 0;
    /// <summary>
    /// <c>NumberOfRoutes</c>.
    /// </summary>
    private int numberOfRoutes = 0;
    /// <summary>
    /// <c>OutputPacketRequests</c>.
    /// </summary>
    private long outputPacketRequests = 0;
    /// <summary>
    /// <c>OutputPacketRoutingDiscards</c>.
    /// </summary>
    private long outputPacketRoutingDiscards = 0;
    /// <summary>
    /// <c>OutputPacketsDiscarded</c>.
    /// </summary>
    private long outputPacketsDiscarded = 0;
    /// <summary>
    /// <c>OutputPacketsWithNoRoute</c>.
    /// </summary>
    private long outputPacketsWithNoRoute = 0;
    /// <summary>
    /// <c>PacketFragmentFailures</c>.
    /// </summary>
    private long packetFragmentFailures = 0;
    /// <summary>
    /// <c>PacketReassembliesRequired</c>.
    /// </summary>
    private long packetReassembliesRequired = 0;
    /// <summary>
    /// <c>PacketReassemblyFailures</c>.
    /// </summary>
    private long packetReassemblyFailures = 0;
    /// <summary>
    /// <c>PacketReassemblyTimeout</c>.
    /// </summary>
    private long packetReassemblyTimeout = 0;
    /// <summary>
    /// <c>PacketsFragmented</c>.
    /// </summary>
    private long packetsFragmented = 0;
    /// <summary>
    /// <c>PacketsReassembled</c>.
    /// </summary>
    private long packetsReassembled = 0;
    /// <summary>
    /// <c>ReceivedPackets</c>.
    /// </summary>
    private long receivedPackets = 0;
    /// <summary>
    /// <c>ReceivedPacketsDelivered</c>.
    /// </summary>
    private long receivedPacketsDelivered = 0;
    /// <summary>
    /// <c>ReceivedPacketsDiscarded</c>.
    /// </summary>
    private long receivedPacketsDiscarded = 0;
    /// <summary>
    /// <c>ReceivedPacketsForwarded</c>.
    /// </summary>
    private long receivedPacketsForwarded = 0;
    /// <summary>
    /// <c>ReceivedPacketsWithAddressErrors</c>.
    /// </summary>
    private long receivedPacketsWithAddressErrors = 0;
    /// <summary>
    /// <c>ReceivedPacketsWithHeadersErrors</c>.
    /// </summary>
    private long receivedPacketsWithHeadersErrors = 0;
    /// <summary>
    /// <c>ReceivedPacketsWithUnknownProtocol</c>.
    /// </summary>
    private long receivedPacketsWithUnknownProtocol = 0;
    // =========================================================================
    #endregion

    #region Public properties.
    // =========================================================================
    /// <summary>
    /// Gets the <c>ReadXmlEndElementName</c> property.
    /// </summary>
    protected string ReadXmlEndElementName { get; set; }

    /// <summary>
    /// Gets the <c>DefaultTtl</c> property.
    /// </summary>
    public override int DefaultTtl {
      // Each getter returns the value stored at construction or by parsing, not a live
      // operating-system counter. Reading it twice gives the same result until the object is
      // refilled.
      get { return defaultTtl; }
    }

    /// <summary>
    /// Gets the <c>ForwardingEnabled</c> property.
    /// </summary>
    public override bool ForwardingEnabled {
      get { return forwardingEnabled; }
    }

    /// <summary>
    /// Gets the <c>NumberOfInterfaces</c> property.
    /// </summary>
    public override int NumberOfInterfaces {
      get { return numberOfInterfaces; }
    }

    /// <summary>
    /// Gets the <c>NumberOfIPAddresses</c> property.
    /// </summary>
    public override int NumberOfIPAddresses {
      get { return numberOfIPAddresses; }
    }

    /// <summary>
    /// Gets the <c>NumberOfRoutes</c> property.
    /// </summary>
    public override int NumberOfRoutes {
      get { return numberOfRoutes; }
    }

    /// <summary>
    /// Gets the <c>OutputPacketRequests</c> property.
    /// </summary>
    public override long OutputPacketRequests {
      get { return outputPacketRequests; }
    }

    /// <summary>
    /// Gets the <c>OutputPacketRoutingDiscards</c> property.
    /// </summary>
    public override long OutputPacketRoutingDiscards {
      get { return outputPacketRoutingDiscards; }
    }

    /// <summary>
    /// Gets the <c>OutputPacketsDiscarded</c> property.
    /// </summary>
    public override long OutputPacketsDiscarded {
      get { return outputPacketsDiscarded; }
    }

    /// <summary>
    /// Gets the <c>OutputPacketsWithNoRoute</c> property.
    /// </summary>
    public override long OutputPacketsWithNoRoute {
      get { return outputPacketsWithNoRoute; }
    }

    /// <summary>
    /// Gets the <c>PacketFragmentFailures</c> property.
    /// </summary>
    public override long PacketFragmentFailures {
      get { return packetFragmentFailures; }
    }

    /// <summary>
    /// Gets the <c>PacketReassembliesRequired</c> property.
    /// </summary>
    public override long PacketReassembliesRequired {
      get { return packetReassembliesRequired; }
    }

    /// <summary>
    /// Gets the <c>PacketReassemblyFailures</c> property.
    /// </summary>
    public override long PacketReassemblyFailures {
      get { return packetReassemblyFailures; }
    }

    /// <summary>
    /// Gets the <c>PacketReassemblyTimeout</c> property.
    /// </summary>
    public override long PacketReassemblyTimeout {
      get { return packetReassemblyTimeout; }
    }

    /// <summary>
    /// Gets the <c>PacketsFragmented</c> property.
    /// </summary>
    public override long PacketsFragmented {
      get { return packetsFragmented; }
    }

    /// <summary>
    /// Gets the <c>PacketsReassembled</c> property.
    /// </summary>
    public override long PacketsReassembled {
      get { return packetsReassembled; }
    }

    /// <summary>
    /// Gets the <c>ReceivedPackets</c> property.
    /// </summary>
    public override long ReceivedPackets {
      get { return receivedPackets; }
    }

    /// <summary>
    /// Gets the <c>ReceivedPacketsDelivered</c> property.
    /// </summary>
    public override long ReceivedPacketsDelivered {
      get { return receivedPacketsDelivered; }
    }

    /// <summary>
    /// Gets the <c>ReceivedPacketsDiscarded</c> property.
    /// </summary>
    public override long ReceivedPacketsDiscarded {
      get { return receivedPacketsDiscarded; }
    }

    /// <summary>
    /// Gets the <c>ReceivedPacketsForwarded</c> property.
    /// </summary>
    public override long ReceivedPacketsForwarded {
      get { return receivedPacketsForwarded; }
    }

    /// <summary>
    /// Gets the <c>ReceivedPacketsWithAddressErrors</c> property.
    /// </summary>
    public override long ReceivedPacketsWithAddressErrors {
      get { return receivedPacketsWithAddressErrors; }
    }

    /// <summary>
    /// Gets the <c>ReceivedPacketsWithHeadersErrors</c> property.
    /// </summary>
    public override long ReceivedPacketsWithHeadersErrors {
      get { return receivedPacketsWithHeadersErrors; }
    }

    /// <summary>
    /// Gets the <c>ReceivedPacketsWithUnknownProtocol</c> property.
    /// </summary>
    public override long ReceivedPacketsWithUnknownProtocol {
      get { return receivedPacketsWithUnknownProtocol; }
    }
    // =========================================================================
    #endregion

    #region Constructors.
    // =========================================================================
    /// <summary>
    /// A constructor that receives the <c>IPGlobalStatistics</c> object.
    /// </summary>
    /// <param name="iPGlobalStatistics">
    /// A <c>IPGlobalStatistics</c> object.
    /// </param>
    /// <exception cref="NetworkInformationException">
    /// Rethrows <c>NetworkInformationException</c>.
    /// </exception>
    public NetworkGlobalStatistics(IPGlobalStatistics iPGlobalStatistics) : this() {
      string procName = @"::NetworkGlobalStatistics";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Each counter is read from the source one property at a time. On a live source, the values
      // may therefore come from slightly different moments rather than from one atomic snapshot. A
      // null argument fails here with a NullReferenceException.
      defaultTtl = iPGlobalStatistics.DefaultTtl;
      forwardingEnabled = iPGlobalStatistics.ForwardingEnabled;
      numberOfInterfaces = iPGlobalStatistics.NumberOfInterfaces;
      numberOfIPAddresses = iPGlobalStatistics.NumberOfIPAddresses;
      numberOfRoutes = iPGlobalStatistics.NumberOfRoutes;
      outputPacketRequests = iPGlobalStatistics.OutputPacketRequests;
      outputPacketRoutingDiscards = iPGlobalStatistics.OutputPacketRoutingDiscards;
      outputPacketsDiscarded = iPGlobalStatistics.OutputPacketsDiscarded;
      outputPacketsWithNoRoute = iPGlobalStatistics.OutputPacketsWithNoRoute;
      packetFragmentFailures = iPGlobalStatistics.PacketFragmentFailures;
      packetReassembliesRequired = iPGlobalStatistics.PacketReassembliesRequired;
      packetReassemblyFailures = iPGlobalStatistics.PacketReassemblyFailures;
      packetReassemblyTimeout = iPGlobalStatistics.PacketReassemblyTimeout;
      packetsFragmented = iPGlobalStatistics.PacketsFragmented;
      packetsReassembled = iPGlobalStatistics.PacketsReassembled;
      receivedPackets = iPGlobalStatistics.ReceivedPackets;
      receivedPacketsDelivered = iPGlobalStatistics.ReceivedPacketsDelivered;
      receivedPacketsDiscarded = iPGlobalStatistics.ReceivedPacketsDiscarded;
      receivedPacketsForwarded = iPGlobalStatistics.ReceivedPacketsForwarded;
      receivedPacketsWithAddressErrors = iPGlobalStatistics.ReceivedPacketsWithAddressErrors;
      receivedPacketsWithHeadersErrors = iPGlobalStatistics.ReceivedPacketsWithHeadersErrors;
      receivedPacketsWithUnknownProtocol = iPGlobalStatistics.ReceivedPacketsWithUnknownProtocol;
    } // NetworkGlobalStatistics()

    /// <summary>
    /// A constructor that receives the values.
    /// </summary>
    /// <param name="defaultTtl">
    /// <c>DefaultTtl</c>.
    /// </param>
    /// <param name="forwardingEnabled">
    /// <c>ForwardingEnabled</c>.
    /// </param>
    /// <param name="numberOfInterfaces">
    /// <c>NumberOfInterfaces</c>.
    /// </param>
    /// <param name="numberOfIPAddresses">
    /// <c>NumberOfIPAddresses</c>.
    /// </param>
    /// <param name="numberOfRoutes">
    /// <c>NumberOfRoutes</c>.
    /// </param>
    /// <param name="outputPacketRequests">
    /// <c>OutputPacketRequests</c>.
    /// </param>
    /// <param name="outputPacketRoutingDiscards">
    /// <c>OutputPacketRoutingDiscards</c>.
    /// </param>
    /// <param name="outputPacketsDiscarded">
    /// <c>OutputPacketsDiscarded</c>.
    /// </param>
    /// <param name="outputPacketsWithNoRoute">
    /// <c>OutputPacketsWithNoRoute</c>.
    /// </param>
    /// <param name="packetFragmentFailures">
    /// <c>PacketFragmentFailures</c>.
    /// </param>
    /// <param name="packetReassembliesRequired">
    /// <c>PacketReassembliesRequired</c>.
    /// </param>
    /// <param name="packetReassemblyFailures">
    /// <c>PacketReassemblyFailures</c>.
    /// </param>
    /// <param name="packetReassemblyTimeout">
    /// <c>PacketReassemblyTimeout</c>.
    /// </param>
    /// <param name="packetsFragmented">
    /// <c>PacketsFragmented</c>.
    /// </param>
    /// <param name="packetsReassembled">
    /// <c>PacketsReassembled</c>.
    /// </param>
    /// <param name="receivedPackets">
    /// <c>ReceivedPackets</c>.
    /// </param>
    /// <param name="receivedPacketsDelivered">
    /// <c>ReceivedPacketsDelivered</c>.
    /// </param>
    /// <param name="receivedPacketsDiscarded">
    /// <c>ReceivedPacketsDiscarded</c>.
    /// </param>
    /// <param name="receivedPacketsForwarded">
    /// <c>ReceivedPacketsForwarded</c>.
    /// </param>
    /// <param name="receivedPacketsWithAddressErrors">
    /// <c>ReceivedPacketsWithAddressErrors</c>.
    /// </param>
    /// <param name="receivedPacketsWithHeadersErrors">
    /// <c>ReceivedPacketsWithHeadersErrors</c>.
    /// </param>
    /// <param name="receivedPacketsWithUnknownProtocol">
    /// <c>ReceivedPacketsWithUnknownProtocol</c>.
    /// </param>
    public NetworkGlobalStatistics(int defaultTtl,
                                   bool forwardingEnabled,
                                   int numberOfInterfaces,
                                   int numberOfIPAddresses,
                                   int numberOfRoutes,
                                   long outputPacketRequests,
                                   long outputPacketRoutingDiscards,
                                   long outputPacketsDiscarded,
                                   long outputPacketsWithNoRoute,
                                   long packetFragmentFailures,
                                   long packetReassembliesRequired,
                                   long packetReassemblyFailures,
                                   long packetReassemblyTimeout,
                                   long packetsFragmented,
                                   long packetsReassembled,
                                   long receivedPackets,
                                   long receivedPacketsDelivered,
                                   long receivedPacketsDiscarded,
                                   long receivedPacketsForwarded,
                                   long receivedPacketsWithAddressErrors,
                                   long receivedPacketsWithHeadersErrors,
                                   long receivedPacketsWithUnknownProtocol)
      : this() {
      string procName = @"::NetworkGlobalStatistics";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // The values are stored as given, with no range checks. Negative or inconsistent counts are
      // kept as they are.
      this.defaultTtl = defaultTtl;
      this.forwardingEnabled = forwardingEnabled;
      this.numberOfInterfaces = numberOfInterfaces;
      this.numberOfIPAddresses = numberOfIPAddresses;
      this.numberOfRoutes = numberOfRoutes;
      this.outputPacketRequests = outputPacketRequests;
      this.outputPacketRoutingDiscards = outputPacketRoutingDiscards;
      this.outputPacketsDiscarded = outputPacketsDiscarded;
      this.outputPacketsWithNoRoute = outputPacketsWithNoRoute;
      this.packetFragmentFailures = packetFragmentFailures;
      this.packetReassembliesRequired = packetReassembliesRequired;
      this.packetReassemblyFailures = packetReassemblyFailures;
      this.packetReassemblyTimeout = packetReassemblyTimeout;
      this.packetsFragmented = packetsFragmented;
      this.packetsReassembled = packetsReassembled;
      this.receivedPackets = receivedPackets;
      this.receivedPacketsDelivered = receivedPacketsDelivered;
      this.receivedPacketsDiscarded = receivedPacketsDiscarded;
      this.receivedPacketsForwarded = receivedPacketsForwarded;
      this.receivedPacketsWithAddressErrors = receivedPacketsWithAddressErrors;
      this.receivedPacketsWithHeadersErrors = receivedPacketsWithHeadersErrors;
      this.receivedPacketsWithUnknownProtocol = receivedPacketsWithUnknownProtocol;
    } // NetworkGlobalStatistics()

    /// <summary>
    /// A constructor that does not receive any arguments.
    /// </summary>
    public NetworkGlobalStatistics() {
      string procName = @"::NetworkGlobalStatistics";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Every other constructor chains here through this(), so the JSON wrapping key is always set
      // before any values are copied in. Stringify and ParseJson both depend on this key.
      ReadXmlEndElementName = className;
      defaultTtl = 0;
      forwardingEnabled = false;
      numberOfInterfaces = 0;
      numberOfIPAddresses = 0;
      numberOfRoutes = 0;
      outputPacketRequests = 0;
      outputPacketRoutingDiscards = 0;
      outputPacketsDiscarded = 0;
      outputPacketsWithNoRoute = 0;
      packetFragmentFailures = 0;
      packetReassembliesRequired = 0;
      packetReassemblyFailures = 0;
      packetReassemblyTimeout = 0;
      packetsFragmented = 0;
      packetsReassembled = 0;
      receivedPackets = 0;
      receivedPacketsDelivered = 0;
      receivedPacketsDiscarded = 0;
      receivedPacketsForwarded = 0;
      receivedPacketsWithAddressErrors = 0;
      receivedPacketsWithHeadersErrors = 0;
      receivedPacketsWithUnknownProtocol = 0;
      // This value is chosen once per instance.
      hash = new Random().Next();
    } // NetworkGlobalStatistics()
    // =========================================================================
    #endregion

    #region Overridden methods: object.
    // =========================================================================
    /// <summary>
    /// Overloaded <c>Equals()</c> operator.
    /// </summary>
    /// <param name="obj">
    /// Another <c>NetworkGlobalStatistics</c> object.
    /// </param>
    /// <returns>
    /// The <c>NetworkGlobalStatistics</c> equality operation.
    /// </returns>
    public override bool Equals(Object obj) {
      string procName = @"::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Parameter validation.
      if (obj == null) {
        return false;
      }

      // Objects of any other type, including other IPGlobalStatistics implementations, compare as
      // unequal.
      NetworkGlobalStatistics cast = obj as NetworkGlobalStatistics;
      if (cast == null) {
        return false;
      }

      // Done...
      return equals(this, cast);
    } // Equals()

    /// <summary>
    /// Overloaded <c>Equals()</c> operator.
    /// </summary>
    /// <param name="value">
    /// Another <c>NetworkGlobalStatistics</c> object.
    /// </param>
    /// <returns>
    /// The <c>NetworkGlobalStatistics</c> equality operation.
    /// </returns>
    public virtual bool Equals(NetworkGlobalStatistics value) {
      string procName = @"::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Parameter validation.
      if (value == null) {
        return false;
      }
      if (ReferenceEquals(this, value)) {
        return true;
      }

      // Done...
      return equals(this, value);
    } // Equals()
    // =========================================================================
    #endregion

    #region Public methods: IJsonSerializable.
    // =========================================================================
    /// <summary>
    /// Serializes the object as a JSON object.
    /// </summary>
    /// <returns>
    /// The JSON serialized string.
    /// </returns>
    /// <exception cref="Exception">
    /// Rethrows <c>Exception</c>.
    /// </exception>
    public string Stringify() {
      string procName = @"::Stringify";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Convert the data into a hashtable.
      Hashtable table = new Hashtable();
      // The payload is nested under ReadXmlEndElementName, so the output has the shape
      // {"NetworkGlobalStatistics": {...}}. ParseJson looks for that same key, so both sides must
      // use the same end element name for a round trip to work.
      table.Add(ReadXmlEndElementName, ToHashtable());
      return Json.JsonEncode(table);
    } // Stringify()

    /// <summary>
    /// Parses a JSON object.
    /// </summary>
    /// <param name="json">
    /// A JSON object string.
    /// </param>
    /// <exception cref="Exception">
    /// Rethrows <c>Exception</c>.
    /// </exception>
    public void ParseJson(string json) {
      string procName = @"::ParseJson";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Convert the JSON to a hash table.
      Hashtable hashtable = (Hashtable)Json.JsonDecode(json);
      // If the decoded document is null or lacks the wrapping key, the call returns without
      // touching any field, so the object keeps whatever values it already had. If the decoded
      // root is not a Hashtable, the cast above throws an InvalidCastException instead.
      if ((hashtable == null) || !hashtable.ContainsKey(ReadXmlEndElementName)) {
        // The document does not seem to be of this type. We ignore.
        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className+procName);
        return;
      }

      // Only the inner table under the wrapping key is applied. Any other top-level keys in the
      // document are ignored.
      FromHashtable((Hashtable)hashtable[ReadXmlEndElementName]);
    } // ParseJson()
    // =========================================================================
    #endregion

    #region Public methods.
    // =========================================================================
    /// <summary>
    /// Converts the object to a protocol XML.
    /// </summary>
    /// <returns>
    /// The protocol <c>Hashtable</c> format.
    /// </returns>
    public Hashtable ToHashtable() {
      string procName = @"::ToHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      Hashtable hashtable = new Hashtable();
      // The overload that fills the given table decides which keys are written.
      ToHashtable(hashtable);

      // Done
      return hashtable;
    } // ToHashtable()

    /// <summary>
    /// Parses the protocol XML.
    /// </summary>
    /// <param name="hashtable">
    /// The protocol formated <c>Hashtable</c> object.
    /// </param>
    public virtual void FromHashtable(Hashtable hashtable) {
      string procName = @"::FromHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Parameter validation.
      if (hashtable == null) {
        // A null table is logged as an error and ignored, and all current values are kept.
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className+procName);
        return;
      }

      // Initialize all values.
      try {
        // Iterate the name/value pairs of the Hashtable.
        foreach (DictionaryEntry entry in hashtable) {
          // Each name/value pair is handed to the single-entry overload in table order. Entries
          // applied before a failing one stay applied, so a failure can leave the object partly
          // updated.
          FromHashtable(entry);
        }
      } catch(Exception exception) {
        // The failure is logged here and then thrown again, so the caller still sees the
        // exception.
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, exception.ToString());

        // Rethrow on error.
        throw exception;
      }
    } // FromHashtable()

    /// <summary>
    /// Gets the object type.
    /// </summary>
    /// <param name="name">
    /// The property name.
    /// </param>
    /// <returns>
    /// The type of the property.
    /// </returns>
    public Type GetPropertyType(string name) {
      string procName = @"::GetPropteryType";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // The lookup matches a public property name exactly and is case sensitive. The reflected
      // type is used, so properties of a derived class can also be found.
      PropertyInfo property = this.GetType().GetProperty(name);
      if (property == null) {
        // An unknown name yields null rather than an exception, so callers must check the result.
        return null;
      }

      return property.PropertyType;
    } // GetPropertyType()

    /// <summary>
    /// Gets the property value.
    /// </summary>
    /// <param name="name">
    /// The property name.
    /// </param>
    /// <returns>
    /// The value of the property.
    /// </returns>
    public object GetPropertyValue(string name) {
      string procName = @"::GetPropteryValue";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // The name must be the property name, such as OutputPacketRequests. The wire key spellings,
      // such as TxPacketRequests, will not match here.
      PropertyInfo property = this.GetType().GetProperty(name);
      if (property == null) {
        // An unknown name returns null. Because null is also what a missing property gives,
        // callers cannot tell "no such property" from a null value.
        return null;
      }

      // The value is read through the getter and boxed, so an int, long or bool comes back as an
      // object.
      return property.GetValue(this, null);
    } // GetPropertyValue()

    /// <summary>
    /// Gets the property values that are different.
    /// </summary>
    /// <param name="data">
    /// The object to compare to.
    /// </param>
    /// <returns>
    /// The properties that are different.
    /// </returns>
    public Hashtable GetDifferences(NetworkGlobalStatistics data) {
      string procName = @"::GetDifferences";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // If the object being passed in is empty, just serialzie all properties.
      if (data == null) {
        // With nothing to compare against, every property is reported. This gives the same table
        // that ToHashtable produces.
        return ToHashtable();
      }

      // Each entry holds this object's own value, not the amount of change. For example, if
      // DefaultTtl is 128 here and 64 in data, the result holds DefaultTtl = 128. When every value
      // matches, the table is empty.
      Hashtable hashtable = new Hashtable();

      if (DefaultTtl != data.DefaultTtl) {
        hashtable.Add(XML_DefaultTtl, DefaultTtl);
      }
      if (ForwardingEnabled != data.ForwardingEnabled) {
        hashtable.Add(XML_ForwardingEnabled, ForwardingEnabled);
      }
      if (NumberOfInterfaces != data.NumberOfInterfaces) {
        hashtable.Add(XML_NumberOfInterfaces, NumberOfInterfaces);
      }
      if (NumberOfIPAddresses != data.NumberOfIPAddresses) {
        hashtable.Add(XML_NumberOfIPAddresses, NumberOfIPAddresses);
      }
      if (NumberOfRoutes != data.NumberOfRoutes) {
        hashtable.Add(XML_NumberOfRoutes, NumberOfRoutes);
      }
      if (OutputPacketRequests != data.OutputPacketRequests) {
        // The output keys come from the XML_ constants, not from the property names. Here the key
        // is TxPacketRequests rather than OutputPacketRequests, so readers of the table must
        // expect the Tx and Rx spellings.
        hashtable.Add(XML_OutputPacketRequests, OutputPacketRequests);
      }
      if (OutputPacketRoutingDiscards != data.OutputPacketRoutingDiscards) {
        hashtable.Add(XML_OutputPacketRoutingDiscards, OutputPacketRoutingDiscards);
      }
      if (OutputPacketsDiscarded != data.OutputPacketsDiscarded) {
        hashtable.Add(XML_OutputPacketsDiscarded, OutputPacketsDiscarded);
      }
      if (OutputPacketsWithNoRoute != data.OutputPacketsWithNoRoute) {
        hashtable.Add(XML_OutputPacketsWithNoRoute, OutputPacketsWithNoRoute);
      }
      if (PacketFragmentFailures != data.PacketFragmentFailures) {
        hashtable.Add(XML_PacketFragmentFailures, PacketFragmentFailures);
      }
      if (PacketReassembliesRequired != data.PacketReassembliesRequired) {
        hashtable.Add(XML_PacketReassembliesRequired, PacketReassembliesRequired);
      }
      if (PacketReassemblyFailures != data.PacketReassemblyFailures) {
        hashtable.Add(XML_PacketReassemblyFailures, PacketReassemblyFailures);
      }
      if (PacketReassemblyTimeout != data.PacketReassemblyTimeout) {
        hashtable.Add(XML_PacketReassemblyTimeout, PacketReassemblyTimeout);
      }
      if (PacketsFragmented != data.PacketsFragmented) {
        hashtable.Add(XML_PacketsFragmented, PacketsFragmented);
      }
      if (PacketsReassembled != data.PacketsReassembled) {
        hashtable.Add(XML_PacketsReassembled, PacketsReassembled);
      }
      if (ReceivedPackets != data.ReceivedPackets) {
        // This key is spelled RxPackets, not ReceivedPackets. The same Rx prefix applies to all
        // the received-packet keys below.
        hashtable.Add(XML_ReceivedPackets, ReceivedPackets);
      }
      if (ReceivedPacketsDelivered != data.ReceivedPacketsDelivered) {
        hashtable.Add(XML_ReceivedPacketsDelivered, ReceivedPacketsDelivered);
      }
      if (ReceivedPacketsDiscarded != data.ReceivedPacketsDiscarded) {
        hashtable.Add(XML_ReceivedPacketsDiscarded, ReceivedPacketsDiscarded);
      }
      if (ReceivedPacketsForwarded != data.ReceivedPacketsForwarded) {
        hashtable.Add(XML_ReceivedPacketsForwarded, ReceivedPacketsForwarded);
      }
      if (ReceivedPacketsWithAddressErrors != data.ReceivedPacketsWithAddressErrors) {
        hashtable.Add(XML_ReceivedPacketsWithAddressErrors, ReceivedPacketsWithAddressErrors);
      }
      if (ReceivedPacketsWithHeadersErrors != data.ReceivedPacketsWithHeadersErrors) {
        hashtable.Add(XML_ReceivedPacketsWithHeadersErrors, ReceivedPacketsWithHeadersErrors);
      }
      if (ReceivedPacketsWithUnknownProtocol != data.ReceivedPacketsWithUnknownProtocol) {
        hashtable.Add(XML_ReceivedPacketsWithUnknownProtocol, ReceivedPacketsWithUnknownProtocol);
      }

      return hashtable;
    } // GetDifferences()

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    /// <returns>
    /// The hash code.
    /// </returns>
    public override int GetHashCode() {
      string procName = @"::GetHashCode";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // The value is derived from the stored counters, so equal objects give equal hash codes.
      return ToString().GetHashCode();
    } // GetHashCode()

    /// <summary>
    /// Overloaded <c>ToString()</c> operator.
    /// </summary>
    /// <returns>
    /// The string value.
    /// </returns>
    public override string ToString() {
      const char COMMA = ',';
      // Each item is written as name:value, using the same Tx and Rx key names as the JSON tables.
      // Numbers and booleans are formatted with their default ToString for the current culture.
      return XML_DefaultTtl+':'+DefaultTtl.ToString() + COMMA +
             XML_ForwardingEnabled+':'+ForwardingEnabled.ToString() + COMMA +
             XML_NumberOfInterfaces+':'+NumberOfInterfaces.ToString() + COMMA +
             XML_NumberOfIPAddresses+':'+NumberOfIPAddresses + XML_NumberOfRoutes+':'+NumberOfRoutes + COMMA +
             XML_OutputPacketRequests+':'+OutputPacketRequests.ToString() + COMMA +
             XML_OutputPacketRoutingDiscards+':'+OutputPacketRoutingDiscards + XML_OutputPacketsDiscarded+':'+OutputPacketsDiscarded + COMMA +
             XML_OutputPacketsWithNoRoute+':'+OutputPacketsWithNoRoute + COMMA +
             XML_PacketFragmentFailures+':'+PacketFragmentFailures + XML_PacketReassembliesRequired+':'+PacketReassembliesRequired + COMMA +
             XML_PacketReassemblyFailures+':'+PacketReassemblyFailures + XML_PacketReassemblyTimeout+':'+PacketReassemblyTimeout + COMMA +
             XML_PacketsFragmented+':'+PacketsFragmented + COMMA +
             XML_PacketsReassembled+':'+PacketsReassembled + XML_ReceivedPackets+':'+ReceivedPackets + COMMA +
             XML_ReceivedPacketsDelivered+':'+ReceivedPacketsDelivered + COMMA +
             XML_ReceivedPacketsDiscarded+':'+ReceivedPacketsDiscarded + XML_ReceivedPacketsForwarded+':'+ReceivedPacketsForwarded + COMMA +
             XML_ReceivedPacketsWithAddressErrors+':'+ReceivedPacketsWithAddressErrors + COMMA +
             XML_ReceivedPacketsWithHeadersErrors+':'+ReceivedPacketsWithHeadersErrors + XML_ReceivedPacketsWithUnknownProtocol+':'+ReceivedPacketsWithUnknownProtocol;
    } // ToString()
    // =========================================================================
    #endregion

    #region Private methods.
    // =========================================================================
    /// <summary>
    /// Equality operator.
    /// </summary>
    /// <param name="a">
    /// Another <c>NetworkGlobalStatistics</c> object.
    /// </param>
    /// <param name="b">
    /// Another <c>NetworkGlobalStatistics</c> object.
    /// </param>
    /// <returns>
    /// An equality result.
    /// </returns>
    private bool equals(NetworkGlobalStatistics a, NetworkGlobalStatistics b) {
      string procName = @"::equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+procName);

      // Null conditions.
      if ((a == null) && (b == null)) {
        // Two null references count as equal, and exactly one null counts as unequal.
        return true;
      }
      if ((a == null) || (b == null)) {
        return false;
      }

      // Difference conditions.
      if (a.DefaultTtl != b.DefaultTtl) {
        return false;
      }
      if (a.ForwardingEnabled != b.ForwardingEnabled) {
        return false;
      }
      if (a.NumberOfInterfaces != b.NumberOfInterfaces) {
        return false;
      }
      if (a.NumberOfIPAddresses != b.NumberOfIPAddresses) {
        return false;
      }
      if (a.NumberOfRoutes != b.NumberOfRoutes) {
        return false;
      }
      if (a.OutputPacketRequests != b.OutputPacketRequests) {
        return false;
      }
      if (a.OutputPacketRoutingDiscards != b.OutputPacketRoutingDiscards) {
        return false;
      }
      if (a.OutputPacketsDiscarded != b.OutputPacketsDiscarded) {
        return false;
      }
      if (a.OutputPacketsWithNoRoute != b.OutputPacketsWithNoRoute) {
        return false;
      }
      if (a.PacketFragmentFailures != b.PacketFragmentFailures) {
        return false;
      }
      if (a.PacketReassembliesRequired != b.PacketReassembliesRequired) {
        return false;
      }
      if (a.PacketReassemblyFailures != b.PacketReassemblyFailures) {
        return false;
      }
      if (a.PacketReassemblyTimeout != b.PacketReassemblyTimeout) {
        return false;
      }
      if (a.PacketsFragmented != b.PacketsFragmented) {
        return false;
      }
      if (a.PacketsReassembled != b.PacketsReassembled) {
        return false;
      }
      if (a.ReceivedPackets != b.ReceivedPackets) {
        return false;
      }
      if (a.ReceivedPacketsDelivered != b.ReceivedPacketsDelivered) {
        return false;
      }
      if (a.ReceivedPacketsDiscarded != b.ReceivedPacketsDiscarded) {
        return false;
      }
      if (a.ReceivedPacketsForwarded != b.ReceivedPacketsForwarded) {
        return false;
      }
      if (a.ReceivedPacketsWithAddressErrors != b.ReceivedPacketsWithAddressErrors) {
        return false;
      }
      if (a.ReceivedPacketsWithHeadersErrors != b.ReceivedPacketsWithHeadersErrors) {
        return false;
      }
      if (a.ReceivedPacketsWithUnknownProtocol != b.ReceivedPacketsWithUnknownProtocol) {
        return false;
      }

      // Done...
      return true;
    } // equals()
    // =========================================================================
    #endregion
  } // NetworkGlobalStatistics
} // CommonLibrary.Utilities
