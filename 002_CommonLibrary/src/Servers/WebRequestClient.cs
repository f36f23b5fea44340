/*
 * Performs HTTP and FTP transfers through WebRequest, either as one blocking POST that returns the
 * reply text or as asynchronous POST, GET and FTP download chains. Each operation starts in
 * createWebRequest, which builds a fresh HttpWebRequestState or FtpWebRequestState holding the
 * request, buffer, streams and counters. The static callbacks onRequest, onResponse and onRead
 * hand that state object along through AsyncState. Received bytes collect in the state's growing
 * Buffer and are also copied to an optional output file. Progress and completion pass from the
 * state's delegates to this client's events, and completion closes the client so the next
 * operation can start.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Diagnostics;

namespace CommonLibrary.Servers
{
    //--------------------------------------------------------------------------
    public class WebRequestClient : IDisposable
    {
        #region initiation

        #region properies
        const string className = "WebRequestClient";
        /// <summary>
        /// Length assumed for an HTTP response whose ContentLength is -1. It becomes the progress
        /// denominator and the cap for buffer growth.
        /// </summary>
        const int UNKNOWN_RESPONSE_LENGTH = 6000;

        /// <summary>
        /// Both fields are null between operations. createWebRequest refuses to run while either is
        /// set and Dispose clears them, so one client runs one operation at a time.
        /// </summary>
        WebRequest webRequest = null;
        WebRequestState webRequestState = null;

        /// <summary>
        /// Created once in the constructor and attached to each new state object, so the state's
        /// callbacks reach this client's instance handlers.
        /// </summary>
        ProgressChangedEventHandler progressChangedEventHandler;
        RunWorkerCompletedEventHandler runWorkerCompletedEventHandler;

        public Uri Uri { get; set; }

        string outputFilePath = String.Empty;

        /// <summary>
        /// The output file is created only when the next request is built, not when the path is
        /// set.
        /// </summary>
        public string OutputFilePath
        {
            get
            {
                return (outputFilePath);
            }
            set
            {
                // Assigning a different path deletes any existing file at that path right away;
                // assigning the same value again does nothing.
                if (outputFilePath != value)
                {
                    setOutputFilePath(value);
                }
            }
        }

        public String Username { get; set; }

        public String Password { get; set; }

        /// <summary>
        /// Encodes POST bodies and decodes the final asynchronous text; ASCII by default.
        /// </summary>
        public System.Text.Encoding Encoding { get; set; }

        public event ProgressChangedEventHandler ProgressChanged;

        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        #endregion

        #region constructors

        //----------------------------------------------------------------------
        public WebRequestClient()
        {
            String trace = "::WebRequestClient";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);
      

            webRequest = null;
            webRequestState = null;
            outputFilePath = String.Empty;

            progressChangedEventHandler = new System.ComponentModel.ProgressChangedEventHandler(webRequestState_ProgressChanged);
            runWorkerCompletedEventHandler = new RunWorkerCompletedEventHandler(webRequestState_RunWorkerCompleted);

            Encoding = Encoding.ASCII;
            Username = String.Empty;
            Password = String.Empty;
            Uri = null;
        }

        #endregion
        #endregion

        //----------------------------------------------------------------------
        public void Close()
        {
            String trace = "::Close";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            Dispose();
        }

        #region IDisposable Members

        //-----------------------------
        public void Dispose()
        {
            String trace = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            // Disposing resets the client for reuse: aborting the request and dropping both fields
            // lets createWebRequest run again.
            if (webRequest != null)
            {
                webRequest.Abort();
                webRequest = null;
            }

            // The streams are closed and nulled here before the state's own Dispose, which then
            // finds only the request and response left to release.
            if (webRequestState != null)
            {
                if (webRequestState.OutputStream != null)
                {
                    webRequestState.OutputStream.Close();
                    webRequestState.OutputStream.Dispose();
                    webRequestState.OutputStream = null;
                }

                if (webRequestState.ResponseStream != null)
                {
                    webRequestState.ResponseStream.Close();
                    webRequestState.ResponseStream.Dispose();
                    webRequestState.ResponseStream = null;
                }

                if (webRequestState.Response != null)
                {
                    webRequestState.Response.Close();
                }

                webRequestState.Dispose();

                webRequestState = null;
            }
        }

        #endregion

        #region synchronous

        //-----------------------------
        public string PostDataSynchronously(string postData)
        {
            String trace = "::PostDataSynchronously()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            // Posts without credentials, waits for the reply and reads it.
            return (PostDataSynchronously(postData, false, true));
        }
        //------------------------------------
        public string PostDataSynchronously(string postData, bool useCredentials, bool getResponse)
        {
            String trace = "::PostDataSynchronously(String, Boolean, Boolean)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            string responseString = string.Empty;

            try
            {
                // Throws if Uri is null or neither http nor ftp, or if an earlier operation has
                // not been closed.
                createWebRequest("POST");

                if (useCredentials)
                {
                    webRequestState.Request.Credentials = new NetworkCredential(Username, Password);
                }

                // The whole body is encoded at once, so with ASCII "a=1" gives 3 bytes.
                webRequestState.Buffer = Encoding.GetBytes(postData);
                webRequestState.TransferStart = DateTime.Now;
                webRequestState.GetResponse = getResponse;

                Debugging.TRACE_EVENT(TraceEventType.Start, 256,
                                    className + trace + ": " + DateTime.Now.ToLongTimeString());

                // Writing the body and disposing the stream completes the upload before the
                // response is requested.
                using (Stream requestStream = webRequestState.Request.GetRequestStream())
                {
                    requestStream.Write(webRequestState.Buffer, 0, webRequestState.Buffer.Length);
                }

                // With getResponse false the reply is never read and the method returns an empty
                // string.
                if (webRequestState.GetResponse == false)
                {
                    return (responseString);
                }

                HttpWebResponse httpWebResponse = (HttpWebResponse)webRequestState.Request.GetResponse();

                if (httpWebResponse == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error,
                                        2,
                                        className + trace + ":  response == null");
                    return (responseString);
                }

                Debugging.TRACE_EVENT(TraceEventType.Information,
                                      8,
                                      className + trace + ": " + httpWebResponse.StatusDescription);

                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(responseStream))
                    {
                        // The StreamReader decodes with its own default, UTF-8 with
                        // byte-order-mark detection, not with the client's Encoding property.
                        responseString = streamReader.ReadToEnd();
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw exception;
            }
            finally
            {
                // Close runs on success and on failure alike, so the client is ready for the next
                // call either way and any open output file is closed.
                Close();
            }

            return (responseString);
        }

        #endregion

        #region asynchronous
        //-----------------------------
        public void StartAsynchronousDataPost(string postData, bool useCredentials)
        {
            String trace = "::StartAsynchronousDataPost";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            // Nothing here closes the client. Completion reaches
            // webRequestState_RunWorkerCompleted, which calls Close. Exceptions from
            // createWebRequest or BeginGetRequestStream reach the caller directly.
            createWebRequest("POST");

            if (useCredentials)
            {
                webRequestState.Request.Credentials = new NetworkCredential(Username, Password);
            }

            webRequestState.Buffer = Encoding.GetBytes(postData);
            webRequestState.TransferStart = DateTime.Now;

            Debugging.TRACE_EVENT(TraceEventType.Start, 256,
                                    Uri + " WebRequestClient" + trace + ": " + DateTime.Now.ToLongTimeString());

            // onRequest continues on a callback thread: it writes the buffer and then asks for the
            // response.
            IAsyncResult result = webRequestState.Request.BeginGetRequestStream(new AsyncCallback(onRequest), webRequestState);
        }
        //-----------------------------
        public void StartAsynchronousDataGet(bool useCredentials)
        {
            String trace = "::StartAsynchronousDataPost";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            createWebRequest("GET");

            if (useCredentials)
            {
                webRequestState.Request.Credentials = new NetworkCredential(Username, Password);
            }

            webRequestState.TransferStart = DateTime.Now;

            Debugging.TRACE_EVENT(TraceEventType.Start, 256,
                                     Uri + " WebRequestClient" + trace + ": " + DateTime.Now.ToLongTimeString());

            // A GET skips the body and goes straight to onResponse. For http the state's Buffer is
            // still null, so onResponse sizes it.
            IAsyncResult result = webRequestState.Request.BeginGetResponse(new AsyncCallback(onResponse), webRequestState);
        }
        //-----------------------------
        public void StartAsynchronousDownloadRequest()
        {
            String trace = "::StartAsynchronousRequest";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

          
            // For ftp, SIZE equals WebRequestMethods.Ftp.GetFileSize. onResponse therefore learns
            // the file length first and then starts a second request that downloads the file.
            createWebRequest("SIZE");

            // Credentials are always set here from Username and Password, even when both are
            // empty.
            webRequest.Credentials = new NetworkCredential(Username, Password);

            webRequestState.TransferStart = DateTime.Now;

            Debugging.TRACE_EVENT(TraceEventType.Start, 256,
                           Uri + " WebRequestClient" + trace + ": " + DateTime.Now.ToLongTimeString());

            IAsyncResult result = webRequest.BeginGetResponse(new AsyncCallback(onResponse), webRequestState);
        }

        #endregion

        //-----------------------------
        private void createWebRequest(string webRequestMethod)
        {
            String trace = "::createWebRequest";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            if ((Uri == null) || (String.IsNullOrEmpty(Uri.ToString())))
            {
                throw new System.UriFormatException(className + trace + ": Null or empty ServerUri");
            }

            // Both guards stop a new operation from replacing the state of one still in progress;
            // Close or Dispose must run in between.
            if (webRequest != null)
            {
                throw new Exception( className + trace + ": webRequest != null");
            }

            if (webRequestState != null)
            {
                throw new Exception(className + trace + ": webRequestState != null");
            }

            // Schemes are compared by name, so an https Uri falls through to the final else and
            // throws a FormatException.
            if (Uri.Scheme == Uri.UriSchemeHttp)
            {
                webRequest = WebRequest.Create(Uri) as HttpWebRequest;
                webRequest.Method = webRequestMethod;
                webRequest.ContentType = "text/html";

                webRequestState = new HttpWebRequestState();
                webRequestState.Request = webRequest;
            }
            else if (Uri.Scheme == Uri.UriSchemeFtp)
            {
                webRequest = WebRequest.Create(Uri) as FtpWebRequest;
                webRequest.Method = webRequestMethod;

                webRequestState = new FtpWebRequestState();
                // The ftp buffer starts at 1448 bytes, so onResponse keeps it. The http state
                // leaves Buffer null for onResponse to size.
                webRequestState.Buffer = new byte[HttpListenerState.DEFAULT_BUFFER_SIZE];

                (webRequest as FtpWebRequest).KeepAlive = false;

                webRequestState.Request = webRequest;
            }
            else
            {
                throw new FormatException(className + trace + ": URL must be either http://xxx or ftp://xxxx");
            }

            webRequestState.Uri = Uri;

            // File.Create makes or truncates the output file now, before any data arrives. With an
            // empty path, received data is kept only in memory.
            if (!String.IsNullOrEmpty(outputFilePath))
            {
                webRequestState.OutputStream = File.Create(outputFilePath);
            }

            // These subscriptions forward the state's progress and completion to this client's
            // public events.
            webRequestState.ProgressChanged += progressChangedEventHandler;
            webRequestState.RunWorkerCompleted += runWorkerCompletedEventHandler;
        }

        #region events

        private void setOutputFilePath(String value)
        {
            String trace = "::setOutputFilePath";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            outputFilePath = value;

            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }
        }

        /// <summary>
        /// Runs when the request stream of an asynchronous POST is ready: it writes the whole body,
        /// then starts waiting for the response. It is started only by StartAsynchronousDataPost,
        /// and because it is static it finds the state through AsyncState.
        /// </summary>
        static void onRequest(IAsyncResult asyncResult)
        {
            String trace = "::onRequest";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            WebRequestState requestState = asyncResult.AsyncState as WebRequestState;
            HttpWebRequest request = requestState.Request as HttpWebRequest;

            try
            {
                using (Stream requestStream = request.EndGetRequestStream(asyncResult))
                {
                    requestStream.Write(requestState.Buffer, 0, requestState.Buffer.Length);

                    requestStream.Close();
                    // The answer gets a buffer of its own in onResponse.
                    requestState.Buffer = null;

                    IAsyncResult asyncRequest = request.BeginGetResponse(new AsyncCallback(onResponse), requestState);
                }
            }
            catch (System.Net.WebException webException)
            {
                // A failure ends the chain here by reporting the exception through the state's
                // completion delegate, which reaches the client's handler and closes the client.
                // WebException messages also include the inner exception's text.
                String webExceptionMessage = webException.Message;
                if (webException.InnerException != null)
                {
                    webExceptionMessage = webExceptionMessage + " " + webException.InnerException.Message;
                }
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                       className + trace + ": " + webExceptionMessage);

                if (requestState.RunWorkerCompleted != null)
                {
                    requestState.RunWorkerCompleted(requestState, new RunWorkerCompletedEventArgs(null, webException, false));
                }
            }
            catch (System.Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                       className + trace + ": " + exception.Message);

                if (requestState.RunWorkerCompleted != null)
                {
                    requestState.RunWorkerCompleted(requestState, new RunWorkerCompletedEventArgs(null, exception, false));
                }
            }
        }
        /// <summary>
        /// Handles each response in a chain. For http it records the response and length; for an
        /// ftp GetFileSize it records the length and starts a DownloadFile request that returns
        /// here; for an ftp DownloadFile it records the response. It then reports status once and,
        /// except after GetFileSize, starts reading the body through onRead.
        /// </summary>
        static void onResponse(IAsyncResult asyncResult)
        {
            String trace = "::onResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            // Stays at this text in log lines if the failure happens before the state's Uri is
            // read.
            String uri = "unknown uri";

            try
            {
                WebRequestState requestState = asyncResult.AsyncState as WebRequestState;
                if (requestState == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                          uri + " WebRequestClient" + trace + ": requestState == null");
                    return;
                }

                WebRequest request = requestState.Request as WebRequest;
                if (request == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                          uri + " WebRequestClient" + trace + ": request == null");
                    return;
                }

                uri = requestState.Uri.AbsoluteUri;

                String statusDescription = "";
                String totalBytes = "";

                if (requestState.Uri.Scheme == Uri.UriSchemeHttp)
                {
                    HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse;
                    requestState.Response = response;

                    if (request != null)
                    {
                        statusDescription = response.StatusDescription;
                    }
                    // A Content-Length of 2500 gives TotalBytes 2500.
                    requestState.TotalBytes = requestState.Response.ContentLength;
                    if (requestState.TotalBytes == -1)
                    {
                        // the server does not report the length of the response so make up some useful number
                        requestState.TotalBytes = UNKNOWN_RESPONSE_LENGTH;
                    }
                    totalBytes = requestState.TotalBytes.ToString();
                }
                else if (requestState.Uri.Scheme == Uri.UriSchemeFtp &&
                        request.Method == System.Net.WebRequestMethods.Ftp.GetFileSize)
                {
                    FtpWebResponse response = request.EndGetResponse(asyncResult) as FtpWebResponse;
                    statusDescription = response.StatusDescription;
                    // The SIZE reply carries the file length, which becomes the denominator for
                    // onRead's percentages.
                    requestState.TotalBytes = response.ContentLength;
                    totalBytes = response.ContentLength.ToString();
                }
                else if (requestState.Uri.Scheme == Uri.UriSchemeFtp &&
                request.Method == System.Net.WebRequestMethods.Ftp.DownloadFile)
                {
                    // This is the second ftp pass, so statusDescription and totalBytes stay empty
                    // and the progress report below carries two empty strings.
                    FtpWebResponse response = request.EndGetResponse(asyncResult) as FtpWebResponse;
                    requestState.Response = response;
                }
                else
                {
                    // Any other pairing of scheme and method closes what is open and throws; the
                    // catch below turns that into a completion carrying the error.
                    if (requestState.OutputStream != null)
                    {
                        requestState.OutputStream.Close();
                    }
                    if (requestState.Response != null)
                    {
                        requestState.Response.Close();
                    }

                    throw new ApplicationException("Unexpected URI");
                }

                if (requestState.ProgressChanged != null)
                {
                    // Percentage -1 marks a status report whose values are the status text and the
                    // length as a string. onRead's reports carry a byte count and a rate instead.
                    object[] values = new object[2] { statusDescription, totalBytes };
                    ProgressChangedEventArgs progressChangedEventArgs = new ProgressChangedEventArgs(-1, values);
                    requestState.ProgressChanged(requestState, progressChangedEventArgs);
                }

                if (requestState.Uri.Scheme == Uri.UriSchemeFtp &&
                    request.Method == System.Net.WebRequestMethods.Ftp.GetFileSize)
                {
                    // The download runs as a new request on the same state and reuses the
                    // credentials; binary mode keeps the bytes unchanged. Replacing
                    // requestState.Request means the state's Dispose aborts this new request.
                    FtpWebRequest ftpWebRequest = WebRequest.Create(requestState.Uri) as FtpWebRequest;
                    if (ftpWebRequest == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                            uri + " WebRequestClient" + trace + ": req2 == null");
                        return;
                    }
                    ftpWebRequest.Credentials = request.Credentials;
                    ftpWebRequest.UseBinary = true;
                    ftpWebRequest.KeepAlive = true;
                    ftpWebRequest.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;
                    requestState.Request = ftpWebRequest;

                    IAsyncResult asyncResultInner = ftpWebRequest.BeginGetResponse(new AsyncCallback(onResponse), requestState);
                }
                else
                {
                    // Reading starts at offset 0 with the whole buffer as room; onRead then keeps
                    // appending after the bytes already read.
                    Stream responseStream = requestState.Response.GetResponseStream();
                    requestState.ResponseStream = responseStream;

                    if (requestState.Buffer == null)
                    {
                        // TotalBytes 6000 gives a 1448-byte buffer and TotalBytes 500 gives 500
                        // bytes.
                        requestState.Buffer = new byte[Math.Min(requestState.TotalBytes, (long)WebRequestState.DEFAULT_BUFFER_SIZE)];
                    }
                    IAsyncResult asyncResultInner = responseStream.BeginRead(requestState.Buffer, 0, requestState.Buffer.Length, new AsyncCallback(onRead), requestState);
                }
            }
            catch (Exception e)
            {
                // Errors are logged, with the HTTP status code when the server sent an error
                // response, then reported through the state's completion delegate so the client
                // closes.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                     uri + " WebRequestClient" + trace + ": " + e.ToString());

                WebException webException = e as WebException;
                if (webException != null)
                {
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    if (response != null)
                    {
                        HttpStatusCode statusCode = response.StatusCode;
                        switch (statusCode)
                        {
                            case HttpStatusCode.NotFound:
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                                     uri + " WebRequestClient" + trace + ": HTTP status code: " + response.StatusCode.ToString());
                                break;
                            default:
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                                      uri + " WebRequestClient" + trace + ": HTTP status code: " + response.StatusCode.ToString());
                                break;
                        }
                    }
                }

                if (asyncResult == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                          uri + " WebRequestClient" + trace + "asyncResult == null");
                    return;
                }

                WebRequestState requestState = asyncResult.AsyncState as WebRequestState;
                if (requestState == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                          uri + " WebRequestClient" + trace + ": requestState == null");
                    return;
                }

                if (requestState.RunWorkerCompleted != null)
                {
                    requestState.RunWorkerCompleted(requestState, new RunWorkerCompletedEventArgs(null, e, false));
                }
            }
        }
        /// <summary>
        /// Completes one read and either queues the next or finishes. A positive count is added to
        /// BytesRead, reported as progress, written to the output file and followed by another
        /// BeginRead after the data already held. A count of 0 means the stream ended, and the
        /// completion delegate fires with no error and no result.
        /// </summary>
        static void onRead(IAsyncResult asyncResult)
        {
            String trace = "::onRead";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                                                     className + trace);
            String uri = "unknown uri";

            try
            {
                WebRequestState requestState = asyncResult.AsyncState as WebRequestState;
                if (requestState == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                         uri + " WebRequestClient" + trace + ": requestState == null");
                    return;
                }

                Stream responseStream = requestState.ResponseStream;
                if (responseStream == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                          uri + " WebRequestClient" + trace + ": responseStream == null");
                    return;
                }

                int bytesRead = responseStream.EndRead(asyncResult);

                Debugging.TRACE_EVENT(TraceEventType.Information, 8,
                                     uri + " WebRequestClient" + trace + ": bytesRead=" + bytesRead.ToString());

                if (bytesRead > 0)
                {
                    requestState.BytesRead += bytesRead;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8,
                        uri + " WebRequestClient" + trace + ": requestState.BytesRead=" + requestState.BytesRead.ToString());

                    // 2896 of 6000 bytes gives 48.27, reported as 48 after the int cast.
                    double progressPercentage = (double)requestState.BytesRead / (double)requestState.TotalBytes * 100.0;

                    TimeSpan timeSpan = DateTime.Now - requestState.TransferStart;
                    // Average rate since TransferStart in KiB per second: 2048 bytes after 500 ms
                    // gives 2048000 / 512000 = 4.0.
                    double kiloBytesPerSecond = (requestState.BytesRead * 1000.0) / (timeSpan.TotalMilliseconds * 1024);
                 
                    if (requestState.ProgressChanged != null)
                    {
                        object[] values = new object[2] { requestState.BytesRead, kiloBytesPerSecond };
                        ProgressChangedEventArgs progressChangedEventArgs = new ProgressChangedEventArgs((int)progressPercentage, values);
                        requestState.ProgressChanged(requestState, progressChangedEventArgs);
                    }

                    if (requestState.OutputStream != null)
                    {
                        // The new bytes sit just before BytesRead: a read of 1000 bytes after 1448
                        // raises BytesRead to 2448 and is written from offset 1448.
                        requestState.OutputStream.Write(requestState.Buffer, requestState.BytesRead - bytesRead, bytesRead);
                    }

                    // A full buffer doubles, capped at TotalBytes; e.g. 1448 full with 6000
                    // expected gives 2896.
                    if ((requestState.BytesRead == requestState.Buffer.Length) &&
                        (requestState.BytesRead < requestState.TotalBytes))
                    {
                        // Copying all BytesRead bytes keeps everything received so far, because
                        // the buffer holds the whole reply and not just the last read.
                        byte[] grownBuffer = new byte[Math.Min(requestState.TotalBytes, 2L * requestState.Buffer.Length)];
                        Array.Copy(requestState.Buffer, grownBuffer, requestState.BytesRead);
                        requestState.Buffer = grownBuffer;
                    }

                    // The next read lands after the received data and fills the room left, so a
                    // 2896-byte buffer holding 1448 bytes offers 1448 more.
                    IAsyncResult asyncResultInner = responseStream.BeginRead(requestState.Buffer, requestState.BytesRead, requestState.Buffer.Length - requestState.BytesRead, new AsyncCallback(onRead), requestState);
                }
                else
                {
                    // The null result here is replaced in webRequestState_RunWorkerCompleted,
                    // which decodes the buffer into text.
                    if (requestState.RunWorkerCompleted != null)
                    {
                        requestState.RunWorkerCompleted(requestState, new RunWorkerCompletedEventArgs(null, null, false));
                    }
                }
            }
            catch (Exception e)
            {
                // Same handling as in onResponse: log, add the HTTP status if there is one, and
                // report the error as completion.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                      uri + " WebRequestClient"  + trace + ": " + e.ToString());

                WebException webException = e as WebException;
                if (webException != null)
                {
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    if (response != null)
                    {
                        HttpStatusCode statusCode = response.StatusCode;
                        switch (statusCode)
                        {
                            case HttpStatusCode.NotFound:
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                                     uri + " WebRequestClient" + trace + ": HTTP status code: " + response.StatusCode.ToString());
                                break;
                            default:
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                                      uri + " WebRequestClient" + trace + ": HTTP status code: " + response.StatusCode.ToString());
                                break;
                        }
                    }
                }
                if (asyncResult == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                          uri + " WebRequestClient" + trace + "asyncResult == null");
                    return;
                }

                WebRequestState requestState = asyncResult.AsyncState as WebRequestState;
                if (requestState == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                          uri + " WebRequestClient" + trace + ": requestState == null");
                    return;
                }

                if (requestState.RunWorkerCompleted != null)
                {
                    requestState.RunWorkerCompleted(requestState, new RunWorkerCompletedEventArgs(null, e, false));
                }
            }
        }

        /// <summary>
        /// Passes state progress straight to ProgressChanged subscribers on the same thread the
        /// callback runs on, with no marshalling.
        /// </summary>
        private void webRequestState_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            String trace = "::webRequestState_ProgressChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                                                     className + trace);

            if (ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }

        /// <summary>
        /// Final step of each asynchronous chain that reports completion. It turns the buffer into
        /// text for a successful result, forwards other results unchanged, and closes the client
        /// afterwards whether or not anyone subscribed.
        /// </summary>
        private void webRequestState_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            String trace = "::webRequestState_RunWorkerCompleted";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                                                     className + trace);

            Debugging.TRACE_EVENT(TraceEventType.Stop, 512,
                                     Uri + " WebRequestClient"  + trace + ": " + DateTime.Now.ToLongTimeString());
            if (RunWorkerCompleted != null)
            {
                // Text is built only for a success with a buffer present; errors, cancellations or
                // a missing buffer pass the original arguments on.
                if ((webRequestState != null) &&
                    (webRequestState.Buffer != null) &&
                    (e.Cancelled == false) &&
                    (e.Error == null))
                {
                    int count = 0;

                    // The text ends at the first zero byte or at the buffer's end. A 2896-byte
                    // buffer holding 2500 received bytes followed by zeros gives count 2500.
                    while (count < webRequestState.Buffer.Length)
                    {
                        if (webRequestState.Buffer[count] == 0) break;
                        count++;
                    }

                    // A count equal to the buffer length means no zero byte followed the data. It
                    // is logged as an error, but the text is still produced.
                    if (count >= webRequestState.Buffer.Length)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                     Uri + " WebRequestClient"  + trace + ": count (" +
                                     count.ToString() + ") >= webRequestState.Buffer.Length (" +
                                     webRequestState.Buffer.Length.ToString() + ")");
                    }

                    // A mismatch, such as a zero byte inside the data, is only logged as a
                    // warning, and the text still stops at count.
                    if (count != webRequestState.BytesRead)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                                              Uri + " WebRequestClient" + trace + ": count (" +
                                              count.ToString() + ") != webRequestState.BytesRead (" + webRequestState.BytesRead + ")");
                    }

                    // Decoded with the client's Encoding property, ASCII unless changed.
                    String text = Encoding.GetString(webRequestState.Buffer, 0, count);

                    RunWorkerCompletedEventArgs runWorkerCompletedEventArgs =
                            new RunWorkerCompletedEventArgs(text, e.Error, e.Cancelled);

                    RunWorkerCompleted(sender, runWorkerCompletedEventArgs);
                }
                else
                {
                    RunWorkerCompleted(sender, e);
                }
            }

            // Closing disposes the state and clears both fields, which lets the next Start call
            // pass createWebRequest's guards.
            Close();
        }
        #endregion
    }
    //--------------------------------------------------------------------------
    public abstract class WebRequestState : IDisposable
    {
        const string className = "WebRequestState";

        /// <summary>
        /// Upper bound for the first receive buffer that onResponse allocates.
        /// </summary>
        public const int DEFAULT_BUFFER_SIZE = 1448;

        bool disposed = false;

        WebRequest request = null;
        WebResponse response = null;

        /// <summary>
        /// Holds the POST body before sending and, once reading starts, the whole received reply,
        /// enlarged by onRead as it fills.
        /// </summary>
        public Byte[] Buffer { get; set; }
        /// <summary>
        /// Running total of received bytes, which is also the offset where the next read lands.
        /// </summary>
        public int BytesRead { get; set; }

        public FileStream OutputStream { get; set; }

        /// <summary>
        /// Plain delegate fields filled by createWebRequest. The static callbacks invoke them with
        /// the state as sender.
        /// </summary>
        public ProgressChangedEventHandler ProgressChanged;
        public RunWorkerCompletedEventHandler RunWorkerCompleted;

        public double ProgressIncrement { get; set; }

        public virtual WebRequest Request
        {
            get
            {
                return (null);
            }
            set
            {
                request = value;
            }
        }

        public virtual WebResponse Response
        {
            get
            {
                return (null);
            }
            set
            {
                response = value;
            }
        }
        public Uri Uri { get; set; }
        public Stream ResponseStream { get; set; }
        public DateTime TransferStart { get; set; }
        /// <summary>
        /// Expected length, used for percentages and as the cap on buffer growth.
        /// </summary>
        public long TotalBytes { get; set; }
        /// <summary>
        /// Read only by PostDataSynchronously; defaults to true.
        /// </summary>
        public bool GetResponse { get; set; }
        //-----------------------------------
        public WebRequestState()
        {
            String trace = "::WebRequestState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            disposed = false;

            BytesRead = 0;
            ResponseStream = null;
            GetResponse = true;
        }

        //-----------------------------
        public void Dispose()
        {
            String trace = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            // The client's Dispose usually closes and nulls both streams before calling this.
            if (disposed) return;

            disposed = true;

            if (OutputStream != null)
            {
                OutputStream.Dispose();
                OutputStream = null;
            }

            if (ResponseStream != null)
            {
                ResponseStream.Dispose();
                ResponseStream = null;
            }

            // Request and Response are read through the subclass overrides, so the typed request
            // is aborted and the typed response closed.
            if (Request != null)
            {
                Request.Abort();
                Request = null;
            }

            if (Response != null)
            {
                Response.Close();
                Response = null;
            }

        }
    }
    //--------------------------------------------------------------------------
    public class HttpWebRequestState : WebRequestState
    {
        const string className = "HttpWebRequestState";

        /// <summary>
        /// The as casts in the setters store null when given another kind, such as an
        /// FtpWebRequest.
        /// </summary>
        HttpWebRequest request = null;
        HttpWebResponse response = null;
        //-----------------------------------
        public override WebRequest Request
        {
            get
            {
                return (request);
            }
            set
            {
                request = value as HttpWebRequest;
            }
        }
        //-----------------------------------
        public override WebResponse Response
        {
            get
            {
                return (response);
            }
            set
            {
                response = value as HttpWebResponse;
            }
        }
        //-----------------------------------
        public HttpWebRequestState() : base()
        {
            String trace = "::HttpWebRequestState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);
        }
    }
    //--------------------------------------------------------------------------
    public class FtpWebRequestState : WebRequestState
    {
        const string className = "FtpWebRequestState";

        FtpWebRequest request = null;
        FtpWebResponse response = null;
        //-----------------------------------
        public override WebRequest Request
        {
            get
            {
                return (request);
            }
            set
            {
                request = value as FtpWebRequest;
            }
        }
        //-----------------------------------
        public override WebResponse Response
        {
            get
            {
                return (response);
            }
            set
            {
                response = value as FtpWebResponse;
            }
        }
        //-----------------------------------
        public FtpWebRequestState() : base()
        {
            String trace = "::FtpWebRequestState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);
        }
    }
}
