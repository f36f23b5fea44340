using CommonLibrary.Protocol.JSON;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// unknown is -1 so that 0 and 1 stay Static and DHCP.
	/// </summary>
	public enum AddressConfigurationType { unknown = -1, Static = 0, DHCP = 1 }

	/// <summary>
	/// current state of communication device
	/// </summary>
	public enum ConnectionStateType { Cannot_Connect, Not_Connected, Connected, Connecting, Waiting, Online, Unavailable, Undefined }

	public enum DeviceManagerStateType
	{
		/// <summary>
		/// 	Waiting for port. Used for USB serial devices.
		/// </summary>
		Waiting_For_Port,

		/// <summary>
		/// 	Communication port is open, sending discovery message(s).
		/// </summary>
		Searching,

		/// <summary>
		/// 	Not connected.
		/// </summary>
		Not_Connected,

		/// <summary>
		/// 	Attempting connection.
		/// </summary>
		Connecting,

		/// <summary>
		/// 	Is connected.
		/// </summary>
		Connected,

		/// <summary>
		/// 	Device turned off.
		/// </summary>
		Power_Off,

		/// <summary>
		/// 	Discovery asked to start, the discovery has not begun its search yet.
		/// </summary>
		StartingDiscovery,

		/// <summary>
		/// 	Discovery is searching for devices.
		/// </summary>
		Discovering
	}

	public interface ICommunicationsDevice : IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
	{
		ConnectionStateType ConnectionState { get; }
		/// <summary>
		/// Separate from ConnectionState so callers can test one flag; keep it consistent with that
		/// state.
		/// </summary>
		bool NotConnected { get; }
		bool Reconnecting { get; }

		string DeviceName { get; set; }
		string DeviceDescription { get; set; }
		/// <summary>
		/// Null for a top-level device.
		/// </summary>
		ICommunicationsDevice Parent { get; set; }

		void Connect();

		void Reconnect();
		/// <summary>
		/// The delay is between successive attempts; the unit is set by the implementation.
		/// </summary>
		void Reconnect(int delayBetweenAttempts);
		/// <summary>
		/// The reason text is for logging and state reporting.
		/// </summary>
		void Close(string reason);

		/// <summary>
		/// 	Returns a System.String that represents the current System.Object.
		/// </summary>
		/// <returns>A System.String that represents the current System.Object.</returns>
		string ToString();

		/// <summary>
		/// 	Determines whether the specified System.Object is equal to the current System.Object.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current System.Object.</param>
		/// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
		bool Equals(object obj);

		/// <summary>
		/// 	Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current System.Object.</returns>
		int GetHashCode();

		/// <summary>
		/// extract string array from string list
		/// </summary>
		/// <returns>The extracted array.</returns>
		string[] ToStringArray();

		/// <summary>
		/// 	This function can change from breaking to non-breaking.
		/// 	If obsolete is set to false, can cause deadlock, as when a serial port is already in use.
		/// </summary>
		/// <param name="propertiesList">properties list</param>
		/// <param name="startIndex">start index</param>
		/// <returns>returns the next index</returns>
		[Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
		int InitializeProperties(StringCollection propertiesList, int startIndex);

		/// <summary>
		/// 	Loads the device option settings. Should be called within the constructor of "DerivedClassName" derived from IDeviceManager object within the object.
		/// </summary>
		void LoadOptionSettings();
	}
}
