using System.Xml.Serialization;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Interface for XML command base class
    /// </summary>
    public interface IDeviceMessage
    {
        /// <summary>
        /// Message data buffer
        /// </summary>
        byte[] Data { get; }

        /// <summary>
        /// Length of valid data
        /// </summary>
        int DataLength { get; }
            
        /// <summary>
        /// Command is an ASCII string
        /// </summary>
        bool IsString { get; }
        
        /// <summary>
        /// Command message string
        /// </summary>
        string Message { get; }
    }
}
