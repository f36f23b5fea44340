using System;
using System.Xml.Serialization;

using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for a stream port
    /// </summary>
    public interface IStreamPort : IInterfacePort
    {
        /// <summary>
        /// Unsolicted data received (terminal interface only)
        /// </summary>
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
    }
}
