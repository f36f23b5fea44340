using System.Xml.Serialization;
using System.IO.Ports;

using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for a control port (multiple discovery model driven unicast request/response endpoint) and requester on serial interface.
    /// </summary>
    public interface IInterfaceSerialControl : IInterfaceSerial, IControlPort
    {
        /// <summary>
        /// Delay between transmits - in milliseconds the delay between issuing command.
        /// </summary>
        int DelayBetweenTransmits { get; set; }
    }
}
