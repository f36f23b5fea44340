/*
 * Serves the user interface text from the CommonControls.StringResources table embedded in this
 * assembly, looked up in the current UI culture. One shared instance, reached through Instance,
 * exposes a property per text whose key is "String" followed by the property name, and
 * GetConnectionStateString builds such a key from a connection state; both go through the static
 * GetString. A key the table lacks comes back as null rather than failing, so callers get no
 * exception for a missing text.
 */
using System.Resources;
using CommonLibrary.Devices;

namespace CommonControls
{
	/// <summary>
	/// The user interface strings, read from the StringResources table of this assembly.
	/// </summary>
	public class StringResourceManager
	{
		/// <summary>
		/// Created once when the type is first used; the private constructor keeps it the only
		/// instance, so the instance-level text properties are reached through Instance.
		/// </summary>
		private static readonly StringResourceManager instance = new StringResourceManager();
		/// <summary>
		/// Named by the embedded resource's base name and resolved against this assembly; every
		/// lookup shares it, including the static GetString that callers can use without the
		/// instance.
		/// </summary>
		private static readonly ResourceManager resourceManager =
			new ResourceManager("CommonControls.StringResources", typeof(StringResourceManager).Assembly);

		private StringResourceManager()
		{
		}

		public static StringResourceManager Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// The string stored under key, or null when the table has no such key.
		/// </summary>
		public static string GetString(string key)
		{
			// Uses the current UI culture on each call, so a change of that culture shows on the
			// next read of any text property; this class keeps no copy of the text.
			return resourceManager.GetString(key);
		}

		/// <summary>
		/// The display text of a connection state, stored under "String" and the state's name
		/// without underscores (Not_Connected: StringNotConnected). With the spaces turned back
		/// into underscores the text parses as the state again.
		/// </summary>
		public string GetConnectionStateString(ConnectionStateType connectionState)
		{
			// Enum.ToString gives the member name, so Not_Connected becomes "Not_Connected", is
			// stripped to "NotConnected" and is read under "StringNotConnected", the key the
			// NotConnected property also uses. A value with no named member turns into its number,
			// giving a key such as "String7" that the table may lack, so the result can be null.
			return GetString("String" + connectionState.ToString().Replace("_", string.Empty));
		}

		/// <summary>
		/// Each property reads its key afresh on every get, the key being "String" plus the
		/// property name, so AddNew reads "StringAddNew"; a renamed property must keep its key text
		/// matching the table or it returns null.
		/// </summary>
		public string AddDeviceLocation { get { return GetString("StringAddDeviceLocation"); } }
		public string AddNew { get { return GetString("StringAddNew"); } }
		public string AddNewNetworkDevice { get { return GetString("StringAddNewNetworkDevice"); } }
		public string Advanced { get { return GetString("StringAdvanced"); } }
		public string AudioDevice { get { return GetString("StringAudioDevice"); } }
		public string AudioInput { get { return GetString("StringAudioInput"); } }
		public string BaseForm { get { return GetString("StringBaseForm"); } }
		public string Cancel { get { return GetString("StringCancel"); } }
		public string Connect { get { return GetString("StringConnect"); } }
		public string ConnectMicrophone { get { return GetString("StringConnectMicrophone"); } }
		public string ConnectionStatus { get { return GetString("StringConnectionStatus"); } }
		public string ControlPort { get { return GetString("StringControlPort"); } }
		public string DataModified { get { return GetString("StringDataModified"); } }
		public string Device { get { return GetString("StringDevice"); } }
		public string DeviceList { get { return GetString("StringDeviceList"); } }
		public string DeviceLocation { get { return GetString("StringDeviceLocation"); } }
		public string DeviceName { get { return GetString("StringDeviceName"); } }
		public string Disconnect { get { return GetString("StringDisconnect"); } }
		public string DiscoveredDevices { get { return GetString("StringDiscoveredDevices"); } }
		public string Error { get { return GetString("StringError"); } }
		public string ExitApplication { get { return GetString("StringExitApplication"); } }
		public string ExitWarning { get { return GetString("StringExitWarning"); } }
		public string Factor { get { return GetString("StringFactor"); } }
		public string General { get { return GetString("StringGeneral"); } }
		public string Grab { get { return GetString("StringGrab"); } }
		public string Heading { get { return GetString("StringHeading"); } }
		public string IpAddress { get { return GetString("StringIpAddress"); } }
		public string Latitude { get { return GetString("StringLatitude"); } }
		public string Longitude { get { return GetString("StringLongitude"); } }
		public string MacAddress { get { return GetString("StringMacAddress"); } }
		public string Mic { get { return GetString("StringMic"); } }
		public string Microphone { get { return GetString("StringMicrophone"); } }
		public string MicrophoneSettingsDirections { get { return GetString("StringMicrophoneSettingsDirections"); } }
		public string MicrophoneSettingsDirectionsXp { get { return GetString("StringMicrophoneSettingsDirectionsXp"); } }
		public string Multiselect { get { return GetString("StringMultiselect"); } }
		public string NotConnected { get { return GetString("StringNotConnected"); } }
		public string NotImplemented { get { return GetString("StringNotImplemented"); } }
		/// <summary>
		/// The key keeps the property's capitals, so it is "StringOK" and not "StringOk".
		/// </summary>
		public string OK { get { return GetString("StringOK"); } }
		public string OpenConfigurationWebPage { get { return GetString("StringOpenConfigurationWebPage"); } }
		public string OpenDeviceWebPage { get { return GetString("StringOpenDeviceWebPage"); } }
		public string PortName { get { return GetString("StringPortName"); } }
		public string PortSettings { get { return GetString("StringPortSettings"); } }
		public string PressOKToContinueOrCancelToQuit { get { return GetString("StringPressOKToContinueOrCancelToQuit"); } }
		public string Properties { get { return GetString("StringProperties"); } }
		public string Remove { get { return GetString("StringRemove"); } }
		public string Search { get { return GetString("StringSearch"); } }
		public string Select { get { return GetString("StringSelect"); } }
		public string SelectMap { get { return GetString("StringSelectMap"); } }
		public string StreamPort { get { return GetString("StringStreamPort"); } }
		public string Units { get { return GetString("StringUnits"); } }
		public string Warning { get { return GetString("StringWarning"); } }
		public string WebBrowser { get { return GetString("StringWebBrowser"); } }
	}
}
