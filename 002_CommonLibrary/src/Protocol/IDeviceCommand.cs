using System;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Interface for XML command base class
    /// </summary>
    public interface IDeviceCommand : IDeviceMessage
    {
        /// <summary>
        /// Command wait for response state
        /// </summary>
        bool IsUserCommand { get; }

        /// <summary>
        /// Device response
        /// </summary>
        IDeviceMessage Response { get; }

        /// <summary>
        /// Command wait for response state
        /// </summary>
        bool WaitingForResponse { get; }

        /// <summary>
        /// Create the device response
        /// </summary>
        /// <param name="dataBuffer">Data buffer with device response data</param>
        /// <param name="startIndex">Start Index of the data received</param>
        /// <param name="dataLength">Length of valid data in the data buffer</param>
        /// <returns>Index beyond last byte processed</returns>
        int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength);

        /// <summary>
        /// Command response end identifier, indicates end of ASCII command response string.
        /// This delimiter byte is used to detect the end of the device message response.
        /// </summary>
        bool IsEndOfResponseIndex(byte responseByte);

        /// <summary>
        /// Reset the command state to allow retries (without deletion and recreation)
        /// </summary>
        void Reset();
    }
}
