using System;

using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// Interface for a device that sends a raw data stream through its port and passes on the data
	/// it receives.
	/// </summary>
	public interface IStreamInterfaceDevice : ICommunicationsDevice
	{
		/// <summary>
		/// Data received from the remote end.
		/// </summary>
		event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

		/// <summary>
		/// Sends the first dataLength bytes of dataToSend; returns the number of bytes sent.
		/// </summary>
		int Send(byte[] dataToSend, int dataLength);

		bool Equals(IStreamInterfaceDevice value);
	}
}
