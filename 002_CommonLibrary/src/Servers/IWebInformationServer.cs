/*
 * Defines a server contract that pairs an HTTP listener, set by scheme, host, path and port, with
 * a stream endpoint set by host and port. Incoming requests arrive through an event that carries
 * the listener request and a string form of it. Replies go back through
 * PostWebListenerClientResponse, and SendStreamData pushes text to the stream side.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Hands subscribers both the raw listener request object and a string taken from it.
    /// </summary>
    public delegate void ClientRequestReceivedEventHandler(object sender, HttpListenerRequest request, string requestString);

    public interface IWebInformationServer : IDisposable, INotifyPropertyChanged
    {
        event ErrorEventHandler WebListenerClientRequestError;

        event ClientRequestReceivedEventHandler WebListenerClientRequestReceived;

        bool IsRunning { get; }

        string WebListenerScheme { get; set; }

        string WebListenerHost { get; set; }

        string WebListenerPath { get; set; }

        string WebListenerPort { get; set; }

        Encoding Encoding { get; set; }

        string StreamHost { get; set; }

        int StreamPort { get; set; }

        bool WebServerEnabled { get; set; }

        bool StreamEnabled { get; set; }

        bool AllowSameIpMultipleConnections { get; set; }

        int HeartBeatCount { get; set; }

        void Start();

        void Stop();

        void PostWebListenerClientResponse(int statusCode, string statusDescription, string data);

        void SendStreamData(string data);

        void LoadOptionSettings();

        void SaveOptionSettings();
    }
}
