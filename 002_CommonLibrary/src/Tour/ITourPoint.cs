/*
 * Describes one tour entry by name, enabled flag and dwell, serializable to both XML and JSON.
 */
using System.Xml.Schema;

using CommonLibrary.Protocol.JSON;

using System.Xml.Serialization;

namespace CommonLibrary.Tour
{
    public interface ITourPoint : IXmlSerializable, IJsonSerializable
    {
        string Name { get; set; }

        bool Enabled { get; set; }

        int Dwell { get; set; }
    }
}
