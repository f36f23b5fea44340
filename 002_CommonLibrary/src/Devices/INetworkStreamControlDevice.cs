using System.Collections.ObjectModel;

using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a network stream control device
    /// </summary>
    public interface INetworkStreamControlDevice : INetworkControlDevice
    {
        /// <summary>
        /// Stream source ip addresses
        /// </summary>
        ReadOnlyCollection<string> StreamSources { get; }

        /// <summary>
        /// Number of stream sources a device may support (fixed for a build)
        /// </summary>
        int MaximumStreamSourceCount { get; }

        /// <summary>
        /// Update device configuration parameters
        /// </summary>
        /// <param name="url1">Stream source one - the url is a string of characters that identifies a resource (stream source) and the transport protocol that is to be used to retrieve it</param>
        /// <param name="url2">Stream source two - (null if not used)</param>
        /// <param name="url3">Stream source three - (null if not used)</param>

        void UpdateStreamSourceList(string url1, string url2, string url3);
    }
}
