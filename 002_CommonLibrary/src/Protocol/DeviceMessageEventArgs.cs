/*
 * Event data that carries one device message to handlers. The message is set once in the
 * constructor, is not checked for null, and only derived classes can replace it.
 */
using System;

using CommonLibrary;

namespace CommonLibrary.Protocol
{
  public class DeviceMessageEventArgs : EventArgs
  {
#region constants
    private const string className = "DeviceMessageEventArgs";
#endregion

#region properties
    public IDeviceMessage Message { get; protected set; }
#endregion

#region functions
#region public
    public DeviceMessageEventArgs(IDeviceMessage message)
    {
      string methodName = "::DeviceMessageEventArgs";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      Message = message;
    }
#endregion
#endregion
  }
}
