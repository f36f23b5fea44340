/*
 * Abstract base for a discovered device record, holding its name, IP address, control and stream
 * ports, MAC address, description and connection state. ToString flattens these into one
 * comma-separated line, and Params splits that line back into fields. Equality compares the
 * identifying fields against another discovery response or against an INetworkDevice;
 * ConnectionState and Message never take part. The constructor resets all fields through the
 * virtual InitializeProperties.
 */
using System;

using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonLibrary.Protocol
{
  public abstract class DiscoveryResponse : IDiscoveryResponse
  {
#region constants
    private const string className = "DiscoveryResponse";
#endregion
#region properties
    public ConnectionStateType ConnectionState { get; set; }

    public string DeviceDescription { get; protected set; }

    public string DeviceName { get; set; }

    public string IpAddress { get; set; }

    public int ControlPort { get; set; }

    public int StreamPort { get; set; }

    public string MacAddress { get; protected set; }

    /// <summary>
    /// Splits the ToString output on commas, normally giving seven fields: name, IP, control port,
    /// stream port, status, MAC and description. A comma inside the name or description adds extra
    /// elements.
    /// </summary>
    public string[] Params => ToString().Split(',');

    public string Message { get; protected set; }
#endregion

#region functions
#region public
    public DiscoveryResponse()
    {
      string methodName = "::DiscoveryResponse";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      InitializeProperties();
    }

    public override string ToString()
    {
      string methodName = "::ToString";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      // Underscores in the enum name become spaces, so Not_Connected prints as "Not Connected". A
      // stream port of 0 prints as "N/A", while the default of -1 prints unchanged.
      string status = ConnectionState.ToString().Replace('_', ' ');
      string name = DeviceName;
      if (name == null)
        name = string.Empty;
      string streamPort = StreamPort.ToString();
      if (streamPort == "0")
        streamPort = "N/A";
      return name + "," + IpAddress + "," + ControlPort.ToString() + "," + streamPort + "," + status + "," + MacAddress + "," + DeviceDescription;
    }

    public override bool Equals(Object obj)
    {
      string methodName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (obj == null)
        return false;

      // Only DiscoveryResponse instances can compare equal through object.Equals; other
      // IDiscoveryResponse implementations need the typed overload.
      DiscoveryResponse response = obj as DiscoveryResponse;
      if (response == null)
        return false;

      return equals(this, response);
    }

    public virtual bool Equals(IDiscoveryResponse value)
    {
      string methodName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (value == null)
        return false;

      return equals(this, value);
    }

    public virtual bool Equals(INetworkDevice value)
    {
      string methodName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (value == null)
        return false;

      return equals(this, value);
    }

    public override int GetHashCode()
    {
      string methodName = "::GetHashCode";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      // Equal responses always share ControlPort, because the field comparison requires it, so
      // this hash stays consistent with Equals.
      return ControlPort;
    }
#endregion
#region protected
    protected internal virtual void InitializeProperties()
    {
      string methodName = "::InitializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      DeviceName = string.Empty;
      IpAddress = string.Empty;
      ControlPort = 0;
      // StreamPort starts at -1, not 0, so ToString shows "-1" rather than "N/A" until a port is
      // set.
      StreamPort = -1;
      ConnectionState = ConnectionStateType.Not_Connected;
      MacAddress = string.Empty;
      DeviceDescription = "unknown";
      Message = string.Empty;
    }
#endregion
#region private
    /// <summary>
    /// Matches field by field on IP address, both ports, MAC, description and name, using ordinal
    /// string comparison.
    /// </summary>
    private bool equals(IDiscoveryResponse a, IDiscoveryResponse b)
    {
      string methodName = "::equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (a == null && b == null)
        return true;   // both values are null

      if (a == null || b == null)
        return false;  // only one value is null

      if (a.IpAddress != b.IpAddress)
        return false;

      if (a.ControlPort != b.ControlPort)
        return false;

      if (a.StreamPort != b.StreamPort)
        return false;

      if (a.MacAddress != b.MacAddress)
        return false;

      if (a.DeviceDescription != b.DeviceDescription)
        return false;

      if (a.DeviceName != b.DeviceName)
        return false;

      return true;
    }

    /// <summary>
    /// Matches a network device by IP address, one port, MAC and name; the description plays no
    /// part.
    /// </summary>
    private bool equals(DiscoveryResponse a, INetworkDevice b)
    {
      string methodName = "::equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (a == null && b == null)
        return true;   // both values are null

      if (a == null || b == null)
        return false;  // only one value is null

      if (a.IpAddress != b.RemoteIpAddress)
        return false;

      // Passes if RemotePort equals either the control port or the stream port. For example, ports
      // 5000 and 5001 both match a device on 5001.
      if (a.ControlPort != b.RemotePort && a.StreamPort != b.RemotePort)
        return false;

      if (a.MacAddress != b.MacAddress)
        return false;

      if (a.DeviceName != b.DeviceName)
        return false;

      return true;
    }
#endregion
#endregion
  }
}
