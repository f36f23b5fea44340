using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a geographic location object with a network socket interface
    /// </summary>
    public interface ILocationDevice : INetworkDevice, ISpatialCoordinate
    {
        /// <summary>
        /// This value is something other than the default value or the value has not been set.
        /// Indicates the location object direction in degrees [0 to 360]
        /// </summary>
        double Heading { get; set; }
    }
}
