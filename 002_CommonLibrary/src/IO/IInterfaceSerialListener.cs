using System.Xml.Serialization;
using System.IO.Ports;

using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for a listener port (multiple discovery model) and requester on serial interface.
    /// </summary>
    public interface IInterfaceSerialListener : IInterfaceSerial, IListenerPort
    {
        /// <summary>
        /// Consume the receiver buffer data
        /// </summary>
        void ConsumeUnsolicitedData();

        /// <summary>
        /// Consume the receiver buffer data after bytes have been successfully processed
        /// </summary>
        /// <param name="bytesProcessed">Number of bytes successfully processed by attached client</param>
        void ConsumeUnsolicitedData(int bytesProcessed);
    }
}
