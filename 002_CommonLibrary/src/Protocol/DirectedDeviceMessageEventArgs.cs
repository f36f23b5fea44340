/*
 * Extends the message event data with a Sender object kept alongside the message. The public
 * constructor records the given sender; the protected one, for derived classes, leaves Sender
 * null.
 */
using CommonLibrary;

namespace CommonLibrary.Protocol
{
  public class DirectedDeviceMessageEventArgs : DeviceMessageEventArgs
  {
#region constants
    private const string className = "DirectedDeviceMessageEventArgs";
#endregion
#region properties
    public object Sender { get; protected set; }
#endregion

#region functions
#region public
    public DirectedDeviceMessageEventArgs(object sender, IDeviceMessage message) : base(message)
    {
      string methodName = "::DirectedDeviceMessageEventArgs";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      Sender = sender;
    }
#endregion

#region protected
    protected DirectedDeviceMessageEventArgs(IDeviceMessage message) : base(message)
    {
      string methodName = "::DirectedDeviceMessageEventArgs";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      Sender = null;
    }
#endregion
#endregion
  }
}
