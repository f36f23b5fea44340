/*
 * Models a command sent to a device and tracks its reply, on top of the byte payload and text kept
 * by DeviceMessage. A command is built from user text (ASCII bytes or hex digits), from a slice of
 * received bytes, or copied from another message. Reset arms the command by setting
 * WaitingForResponse and clearing Response. CreateResponse then scans incoming bytes with
 * IsEndOfResponseIndex, stores the bytes through the terminator as Response and clears the flag.
 * Derived classes change the terminator rule by overriding IsEndOfResponseIndex.
 */
using System;

using CommonLibrary;

namespace CommonLibrary.Protocol
{
  public class DeviceCommand : DeviceMessage, IDeviceCommand
  {
#region constants
    private const string className = "DeviceCommand";
    protected const char NULL = '\0';
#endregion

#region variables
    private bool _waitingForResponse;
#endregion

#region properties
    public bool IsUserCommand { get; set; }

    public virtual IDeviceMessage Response { get; protected set; }

    public bool WaitingForResponse
    {
      get => _waitingForResponse;
      protected set
      {
        if (_waitingForResponse != value)
        {
          _waitingForResponse = value;
        }
      }
    }
#endregion

#region functions
#region public
    public DeviceCommand()
    {
      string methodName = "::DeviceCommand()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    /// <summary>
    /// Builds a user command from typed text. The implicit base constructor has already run the
    /// InitializeProperties override, so WaitingForResponse starts true and Response null. Null or
    /// empty text throws ArgumentException.
    /// </summary>
    public DeviceCommand(string text, bool asciiProtocol)
    {
      string methodName = "::DeviceCommand(String, Boolean)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (string.IsNullOrEmpty(text))
        throw new ArgumentException("text IsNullOrEmpty");

      IsString = asciiProtocol;
      IsUserCommand = true;
      Message = text;
      if (IsString)
      {
        // Each char becomes one byte by a plain cast, so only characters up to 0xFF keep their
        // value.
        char[] chars = text.ToCharArray();

        DataLength = chars.Length;
        Data = new byte[DataLength];
        for (int i = 0; i < DataLength; i++)
          Data[i] = (byte)chars[i];
      }
      else
      {
        Data = CommonUtilities.HexTextToBytes(text);
        DataLength = Data.Length;
      }
    }

    // used to create class for received data
    public DeviceCommand(byte[] dataBuffer, int startIndex, int dataLength) : base(dataBuffer, startIndex, dataLength)
    {
      string methodName = "::DeviceCommand(byte[], int, int)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      // The base constructor's InitializeProperties call set WaitingForResponse to true, so
      // received data has it cleared again here.
      IsUserCommand = false;
      Response = null;
      WaitingForResponse = false;
    }

    public DeviceCommand(IDeviceMessage message) : base(message)
    {
      string methodName = "::DeviceCommand(IDeviceMessage)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      // Response state is copied only when the source is itself a DeviceCommand; any other message
      // gives a non-user command that is not waiting.
      DeviceCommand command = message as DeviceCommand;
      if (command == null)
      {
        IsUserCommand = false;
        Response = null;
        WaitingForResponse = false;
      }
      else
      {
        IsUserCommand = command.IsUserCommand;
        Response = command.Response;
        WaitingForResponse = command.WaitingForResponse;
      }
    }

    /// <summary>
    /// Scans dataBuffer from startIndex for at most dataLength bytes and returns the absolute index
    /// just past the first terminator, or 0 if there is none. Example: startIndex 2, dataLength 5,
    /// and bytes 'O','K',0x00 at 2..4. The terminator is found at 4, Response gets the 3 bytes
    /// including it, and 5 is returned. A found terminator always yields at least startIndex + 1,
    /// so 0 can only mean not found.
    /// </summary>
    public virtual int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
    {
      // That the end of the response is NULL, which is built into this class, can be overridden in a derived class
      string methodName = "::CreateResponse";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      int endIndex = startIndex;
      int last = startIndex + dataLength;
      while (endIndex < last)
      {
        if (IsEndOfResponseIndex(dataBuffer[endIndex++]) == true)
        {
          Response = new DeviceMessage(dataBuffer, startIndex, endIndex - startIndex);
          WaitingForResponse = false;
          return endIndex;
        }
      }
      return 0;
    }

    public virtual bool IsEndOfResponseIndex(byte responseByte)
    {
      string methodName = "::IsEndOfResponse";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (responseByte == 0x00)
        return true;

      return false;
    }

    public virtual void Reset()
    {
      string methodName = "::Reset";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      // Arms the command before a send, so that a later CreateResponse can fill Response.
      WaitingForResponse = true;
      Response = null;
    }
#endregion

#region protected
    protected override void InitializeProperties()
    {
      string methodName = "::InitializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      base.InitializeProperties();
      WaitingForResponse = true;
      IsUserCommand = false;
      Response = null;
    }
#endregion
#endregion
  }
}
