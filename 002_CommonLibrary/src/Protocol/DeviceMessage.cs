/*
 * Holds one device message as a byte payload (Data, DataLength) plus a readable Message text. A
 * message is built from a string, copied from another IDeviceMessage, or cut from a received
 * buffer. Every constructor resets state through the virtual InitializeProperties first, so a
 * derived override runs before the derived constructor body. Equality and hashing use only the
 * payload bytes, not Message or IsString. Protected helpers let derived message types compute a
 * Modbus RTU CRC, read and write little-endian integers at byte offsets in Data, and rebuild
 * Message after editing Data.
 */
using System;

using CommonLibrary;

namespace CommonLibrary.Protocol
{
  public class DeviceMessage : IDeviceMessage
  {
    #region constants
    private const string className = "DeviceMessage";
    #endregion
    #region properties
    public virtual byte[] Data { get; protected set; }

    public virtual int DataLength { get; protected set; }

    public bool IsString { get; protected set; }

    public string Message { get; protected set; }
    #endregion
    #region functions
    #region public
    public DeviceMessage()
    {
      string methodName = "::DeviceMessage()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      InitializeProperties();
    }

    /// <summary>
    /// Each char is cast to one byte and the text is kept unchanged as Message. An empty string
    /// gives a zero-length Data array, while null throws.
    /// </summary>
    public DeviceMessage(string data)
    {
      string methodName = "::DeviceMessage";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (data == null)
        throw new ArgumentNullException(className + methodName + ": Invalid data");
      
      InitializeProperties();
      DataLength = data.Length;
      Data = new byte[DataLength];
      for (int i = 0; i < data.Length; i++)
        Data[i] = (byte)data[i];

      Message = data;
    }

    public DeviceMessage(IDeviceMessage message)
    {
      string methodName = "::DeviceMessage(IDeviceMessage)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (message == null)
        throw new ArgumentNullException(className + methodName + ": Invalid message");

      InitializeProperties();
      Data = message.Data;
      DataLength = message.DataLength;
      Message = message.Message;
      IsString = message.IsString;
    }

    // created for received data
    public DeviceMessage(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string methodName = "::DeviceMessage(byte[], int, int)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      InitializeProperties();
      UpdateProperties(dataBuffer, startIndex, dataLength);
    }

    public override bool Equals(object obj)
    {
      string methodName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      // Any object that is not an IDeviceMessage becomes null here and so compares unequal.
      return Equals(obj as IDeviceMessage);
    }

    /// <summary>
    /// Two messages are equal when their lengths match and their first DataLength bytes match;
    /// Message and IsString are ignored. Two zero-length messages are equal without Data being
    /// read.
    /// </summary>
    public virtual bool Equals(IDeviceMessage obj)
    {
      string methodName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (obj == null)
        return false;

      if (DataLength != obj.DataLength)
        return false;

      for (int i = 0; i < DataLength; i++)
      {
        if (Data[i] != obj.Data[i])
          return false;
      }
      return true;
    }

    public override int GetHashCode()
    {
      string methodName = "::GetHashCode";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      // Seeds the hash with the length and folds in each byte as hash * 31 + byte, wrapping on
      // overflow. For example, Data {1, 2} gives 2, then 63, then 1955. Because it uses the same
      // fields as Equals, equal messages get equal hashes.
      int hash = DataLength;
      for (int i = 0; i < DataLength; i++)
        hash = unchecked(hash * 31 + Data[i]);
      return hash;
    }
    #endregion

    #region protected
    /// <summary>
    /// Called first by every constructor and by UpdateProperties. IsString defaults to true, so
    /// received data is rendered as text unless an override sets it false afterwards.
    /// </summary>
    protected virtual void InitializeProperties()
    {
      string methodName = "::InitializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      Data = null;
      DataLength = 0;
      Message = string.Empty;
      IsString = true;
    }

    /// <summary>
    /// Copies dataLength bytes from dataBuffer, starting at startIndex, into a new Data array and
    /// rebuilds Message as it goes. A null buffer or a length of zero or less throws before
    /// anything changes. Running past the end of the buffer throws IndexOutOfRangeException partway
    /// through the copy, with Data partly filled.
    /// </summary>
    protected virtual void UpdateProperties(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string methodName = "::UpdateProperties(byte[], int, int)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (dataBuffer == null)
        throw new ArgumentNullException(className + methodName + ": Invalid dataBuffer");

      if (dataLength <= 0)
        throw new ArgumentOutOfRangeException(className + methodName + ": Invalid data length: " + dataLength.ToString());

      InitializeProperties();
      DataLength = dataLength;
      Data = new byte[DataLength];
      Message = string.Empty;
      for (int i = 0; i < DataLength; i++)
      {
        if (startIndex >= dataBuffer.Length)
          throw new IndexOutOfRangeException(className + methodName + ": startIndex >= dataBuffer.Length");
        Data[i] = dataBuffer[startIndex++];
        // Text mode skips bytes of 31 or less, which drops control bytes such as the 0x00
        // terminator, so 'O','K',0x00 shows as "OK". Hex mode writes two uppercase digits per
        // byte, so 0x0A shows as "0A".
        if (IsString == true)
        {
          if (Data[i] > 31)
            Message += ((char)Data[i]).ToString();
        } else
          Message += Data[i].ToString("X02");
      }
    }

    /// <summary>
    /// Rebuilds Message from the current Data with the same text or hex rules as UpdateProperties,
    /// for use after the Set helpers change bytes. A null Data or a DataLength of zero or less
    /// throws.
    /// </summary>
    protected void UpdateDebugMessage()
    {
      string methodName = "::UpdateDebugMessage()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (Data == null)
        throw new ArgumentNullException(className + methodName + ": Invalid Data");

      if (DataLength <= 0)
        throw new ArgumentOutOfRangeException(className + methodName + ": Invalid DataLength: " + DataLength.ToString());

      Message = string.Empty;
      for (int i = 0; i < DataLength; i++)
      {
        if (IsString == true)
        {
          if (Data[i] > 31)
            Message += ((char)Data[i]).ToString();
        }
        else
          Message += Data[i].ToString("X02");
      }
    }

    /// <summary>
    /// Computes the Modbus RTU CRC-16 over dataLength bytes from startIndex. It starts at 0xFFFF
    /// and XORs each byte into the low byte. Then, for each of 8 bits, it shifts right and XORs
    /// 0xA001 when the dropped bit was 1. For a first byte of 0x01 the register becomes 0xFFFE, and
    /// its first bit step gives 0x7FFF. Only normal array access limits the range.
    /// </summary>
    protected ushort ModbusRtuCrc(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string methodName = "::ModbusRtuCrc";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      ushort crc = 0xFFFF;

      int last = startIndex + dataLength;
      for (int pos = startIndex; pos < last; pos++)
      {
        crc ^= (ushort)dataBuffer[pos];          // XOR byte into least sig. byte of crc

        for (int i = 8; i != 0; i--) 
        {    // Loop over each bit
          if ((crc & 1) != 0) 
          {   // If the LSB is set
            crc >>= 1;                // Shift right and XOR 0xA001
            crc ^= 0xA001;
          } 
          else            // Else LSB is not set
            crc >>= 1;                // Just shift right
        }
      }
      // Note, this number has low and high bytes swapped, so use it accordingly (or swap bytes)
      return crc;
    }

    /// <summary>
    /// The getters read with BitConverter in the host's byte order, which matches the
    /// low-byte-first layout of the setters on little-endian hosts. The guard checks only that
    /// index is below DataLength, so callers must keep index plus the value's width within Data.
    /// </summary>
    protected ushort GetUInt16Data(int index)
    {
      string methodName = "::GetUInt16Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      ushort value = BitConverter.ToUInt16(Data, index);
      return value;
    }

    /// <summary>
    /// Writes the low byte first: value 0x1234 at index 0 gives Data[0] = 0x34 and Data[1] = 0x12.
    /// </summary>
    protected void SetUInt16Data(int index, ushort value)
    {
      string methodName = "::SetUInt16Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      Data[index] = (byte)value;
      Data[index + 1] = (byte)(value >> 8);
    }

    protected short GetInt16Data(int index)
    {
      string methodName = "::GetInt16Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      // Reads the raw 16 bits and reinterprets them as signed, so bytes FE FF give 0xFFFE and then
      // -2.
      short value = (short)BitConverter.ToUInt16(Data, index);
      return value;
    }

    protected void SetInt16Data(int index, short value)
    {
      string methodName = "::SetUInt16Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      // The shift works on the sign-extended int and each byte cast keeps only the low 8 bits, so
      // -2 is stored as FE FF.
      Data[index] = (byte)value;
      Data[index + 1] = (byte)(value >> 8);
    }

    protected uint GetUInt32Data(int index)
    {
      string methodName = "::GetUInt32Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      uint value = BitConverter.ToUInt32(Data, index);
      return value;
    }

    protected void SetUInt32Data(int index, uint value)
    {
      string methodName = "::SetUInt32Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      // Stores the four bytes lowest first, so 0x11223344 becomes 44 33 22 11.
      Data[index] = (byte)value;
      Data[index + 1] = (byte)(value >> 8);
      Data[index + 2] = (byte)(value >> 16);
      Data[index + 3] = (byte)(value >> 24);
    }

    protected int GetInt32Data(int index)
    {
      string methodName = "::GetInt32Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      int value = BitConverter.ToInt32(Data, index);
      return value;
    }

    protected void SetInt32Data(int index, int value)
    {
      string methodName = "::SetUInt32Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      Data[index] = (byte)value;
      Data[index + 1] = (byte)(value >> 8);
      Data[index + 2] = (byte)(value >> 16);
      Data[index + 3] = (byte)(value >> 24);
    }

    protected long GetInt64Data(int index)
    {
      string methodName = "::GetInt64Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      long value = BitConverter.ToInt64(Data, index);
      return value;
    }

    protected void SetInt64Data(int index, long value)
    {
      string methodName = "::SetInt64Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      // Writes eight bytes lowest first, so index must leave room for all eight within Data.
      Data[index] = (byte)value;
      Data[index + 1] = (byte)(value >> 8);
      Data[index + 2] = (byte)(value >> 16);
      Data[index + 3] = (byte)(value >> 24);
      Data[index + 4] = (byte)(value >> 32);
      Data[index + 5] = (byte)(value >> 40);
      Data[index + 6] = (byte)(value >> 48);
      Data[index + 7] = (byte)(value >> 56);
    }

    protected ulong GetUInt64Data(int index)
    {
      string methodName = "::GetUInt64Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      ulong value = BitConverter.ToUInt64(Data, index);
      return value;
    }

    protected void SetUInt64Data(int index, ulong value)
    {
      string methodName = "::SetUInt64Data";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
      if (index >= DataLength)
        throw new IndexOutOfRangeException(className + methodName);

      Data[index] = (byte)value;
      Data[index + 1] = (byte)(value >> 8);
      Data[index + 2] = (byte)(value >> 16);
      Data[index + 3] = (byte)(value >> 24);
      Data[index + 4] = (byte)(value >> 32);
      Data[index + 5] = (byte)(value >> 40);
      Data[index + 6] = (byte)(value >> 48);
      Data[index + 7] = (byte)(value >> 56);
    }
    #endregion
    #endregion
  }
}
