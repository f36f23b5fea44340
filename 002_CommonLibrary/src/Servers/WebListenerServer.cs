/*
 * Accepts HTTP requests through an HttpListener, hands each one to subscribers and sends their
 * reply, and can also write every request to per-day log folders that are later compressed and
 * pruned. StartListening sets the prefixes and starts the listener. beginGetContext then queues an
 * asynchronous accept whose callback, handleAvailableClientRequest, reads the body, checks Basic
 * credentials and invokes the shared state object's RunWorkerCompleted delegate, which leads to
 * webListenerState_RunWorkerCompleted. That handler traces the request and dispatches by HTTP
 * method to OnClientRequestReceived. A subscriber answers with PostResponse, which writes to the
 * stored response field and then queues the next accept or stops according to AutoReset, so in the
 * normal flow requests are taken one at a time. Logging a request arms a one-shot 60-second timer
 * whose handler archives the .txt logs and deletes the oldest day folder when the size limit is
 * exceeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web;

namespace CommonLibrary.Servers
{
	/// <summary>
	/// Communication by HTTP using WebListener (listener-type HTTP service).
	/// <a href="https://msdn.microsoft.com/en-us/library/system.net.httplistener(v=vs.110).aspx">HttpListener</a>
	/// </summary>
	public class WebListenerServer
	{
		#region Fields
		/// <summary>
		/// Prefix for every trace message written by this class.
		/// </summary>
		private const string className = "WebListenerServer";
		private const int UNKNOWN_RESPONSE_LENGTH = 6000;
		/// <summary>
		/// One-shot cleanup timer armed by logDebugInfo and torn down in timer_Elapsed or Dispose;
		/// null means no cleanup is pending, so at most one is scheduled at a time.
		/// </summary>
		private System.Timers.Timer timer;
		/// <summary>
		/// Root of the request log folders, reassigned by logDebugInfo each time a request is
		/// logged; the cleanup timer works on it, and it stays empty until a request has been
		/// logged.
		/// </summary>
		private string root;
		/// <summary>
		/// Compared with the Basic identity of each request in handleAvailableClientRequest, using
		/// an ordinal, case-sensitive comparison.
		/// </summary>
		private string username;
		private string password;
		private AuthenticationSchemes authenticationScheme;
		/// <summary>
		/// True until the first logged request has traced its folder path, so that path is traced
		/// once per instance.
		/// </summary>
		private bool logDebugDirectory;
		/// <summary>
		/// Replaced by a fresh listener when Start fails and set to null by Dispose;
		/// httpListenerState.HttpListener must point to the same instance, because the accept loop
		/// reads the listener from there.
		/// </summary>
		private HttpListener httpListener;
		/// <summary>
		/// Single state object passed as the async state of every BeginGetContext call; each
		/// request overwrites its context and body, and its RunWorkerCompleted delegate routes
		/// results to webListenerState_RunWorkerCompleted.
		/// </summary>
		private HttpListenerState httpListenerState;
		/// <summary>
		/// Response of the request waiting for a reply: set when a request has been read and
		/// cleared by PostResponse once the reply is sent; null means there is nothing to reply to.
		/// </summary>
		private HttpListenerResponse response;
		#endregion

		#region Events
		/// <summary>
		/// A client request has been received.
		/// </summary>
		public event ClientRequestReceivedEventHandler ClientRequestReceived;

		/// <summary>
		/// An error occurred while handling a client request.
		/// </summary>
		public event ErrorEventHandler ClientRequestError;

		/// <summary>
		/// PropertyChanged.
		/// </summary>
		public PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Properties
		/// <summary>
		/// <c>true</c> to start listening again after completing a client request.
		/// </summary>
		public bool AutoReset
		{
			// Read after each reply, unhandled request or unhandled error: true queues the next
			// accept, false stops the listener.
			get; set;
		}

		/// <summary>
		/// <c>true</c> if the httpListener is listening, <c>false</c> otherwise.
		/// </summary>
		public bool IsListening
		{
			get
			{
				// Null after Dispose, so this reports false instead of throwing.
				if (httpListener == null)
				{
					return false;
				}
				return httpListener.IsListening;
			}
		}

		/// <summary>
		/// HTTP authentication scheme.
		/// Supports Anonymous, Basic, and None.
		/// </summary>
		public AuthenticationSchemes AuthenticationScheme
		{
			get
			{
				return authenticationScheme;
			}
			set
			{
				// The scheme is copied to the listener only when listening starts, so the setter
				// refuses changes while it is running.
				if (IsListening)
				{
					throw new InvalidOperationException("Cannot change authentication scheme while listening.");
				}

				// The check uses equality, so a combined flag value such as Basic | Anonymous is
				// rejected along with every other scheme.
				if (value != AuthenticationSchemes.Basic &&
				    value != AuthenticationSchemes.Anonymous &&
				    value != AuthenticationSchemes.None)
				{
					throw new InvalidOperationException("Authentication scheme not supported. Only Anonymous, Basic, and None schemes are supported.");
				}

				authenticationScheme = value;
				// Raised on every successful set, even when the value is unchanged.
				OnPropertyChanged("AuthenticationScheme");
			}
		}

		/// <summary>
		/// Username for HTTP authentication.
		/// </summary>
		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				if (IsListening)
				{
					throw new InvalidOperationException("Cannot change username while listening.");
				}

				username = value;
				OnPropertyChanged("Username");
			}
		}

		/// <summary>
		/// Password for HTTP authentication.
		/// </summary>
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				if (IsListening)
				{
					throw new InvalidOperationException("Cannot change password while listening.");
				}

				password = value;
				OnPropertyChanged("Password");
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public WebListenerServer()
		{
			string methodName = "::WebListenerServer";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// Starts true so that logDebugInfo traces its log folder once, on the first logged
			// request.
			logDebugDirectory = true;
			AutoReset = true;
			httpListener = new HttpListener();
			httpListenerState = new HttpListenerState();
			// Subscribed once here; every request accepted during this instance's lifetime reaches
			// webListenerState_RunWorkerCompleted through this delegate.
			httpListenerState.RunWorkerCompleted += webListenerState_RunWorkerCompleted;
			httpListenerState.HttpListener = httpListener;
			// Set through the property so that the supported-scheme check runs; the new listener
			// is not listening yet, so the setter cannot throw.
			AuthenticationScheme = AuthenticationSchemes.Anonymous;
			Username = string.Empty;
			Password = string.Empty;
			this.root = string.Empty;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Start listening for clients at the prefixes (name portions of the URI to monitor).
		/// </summary>
		public void StartListening(string[] prefixes)
		{
			string methodName = "::StartListening";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// These checks fail once Dispose has nulled the fields.
			if (httpListener == null)
			{
				throw new Exception(className + methodName + ": " + "httpListener == null");
			}

			if (httpListenerState == null)
			{
				throw new Exception(className + methodName + ": " + "httpListenerState == null");
			}

			// A null or empty array is rejected here; HttpListener checks the format of each
			// prefix when it is added.
			if (prefixes == null || prefixes.Length == 0)
			{
				throw new ArgumentException();
			}

			// startAsynchronousReceive does nothing if the listener is already running, so it is
			// stopped first to let the new prefixes take effect.
			StopListening();
			httpListener.Prefixes.Clear();

			foreach (string prefix in prefixes)
			{
				httpListener.Prefixes.Add(prefix);
			}

			// May rethrow an HttpListenerException from Start, for example when a prefix cannot be
			// registered.
			startAsynchronousReceive();
		}

		/// <summary>
		/// Stop listening for client connections.
		/// </summary>
		public void StopListening()
		{
			string methodName = "::StopListening";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// Also covers a listener that Dispose has nulled.
			if (!IsListening)
			{
				return;
			}

			// Stopping also completes the pending accept; handleAvailableClientRequest then sees a
			// listener that is not listening, raises the IsListening change and queues nothing
			// more.
			httpListener.Stop();
			string prefixes = string.Empty;

			if (httpListener != null)
			{
				foreach (string prefix in httpListener.Prefixes)
				{
					prefixes += prefix + ", ";
				}
			}

			Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.Constants.TRACE_EVENT_STOP, "WebListenerServer " + (DateTime.Now.ToLongTimeString()) + ", prefixes: " + prefixes.Remove(prefixes.LastIndexOf(", ")));
		}

		/// <summary>
		/// Send a string to the client.
		/// </summary>
		/// <remarks>UTF8 encoding will be used.</remarks>
		public void PostResponse(int statusCode, string statusDescription, string data)
		{
			string methodName = "::PostResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// Defaults the text encoding to UTF-8 for the string overload below.
			PostResponse(statusCode, statusDescription, data, Encoding.UTF8);
		}

		/// <summary>
		/// Send a string to the client.
		/// </summary>
		public void PostResponse(int statusCode, string statusDescription, string data, Encoding encoding)
		{
			string methodName = "::PostResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// With no reply pending it only logs a warning: nothing is sent and listening is
			// neither resumed nor stopped.
			if (response == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "response == null");
			}
			else if (string.IsNullOrEmpty(data))
			{
				PostResponse(statusCode, statusDescription, new byte[0]);
			}
			else
			{
				PostResponse(statusCode, statusDescription, encoding.GetBytes(data));
			}
		}

		/// <summary>
		/// Send an array of bytes to the client.
		/// </summary>
		public void PostResponse(int statusCode, string statusDescription, byte[] buffer)
		{
			string methodName = "::PostResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			try
			{
				//Add CORS response headers to enable client browser to send GET and POST requests to the REST services.
				//https://en.wikipedia.org/wiki/Cross-origin_resource_sharing
				//https://developer.mozilla.org/en-US/docs/Web/HTTP/Access_control_CORS
				response.AppendHeader("Access-Control-Allow-Origin", "*");
				response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, OPTIONS, DELETE");
				response.AppendHeader("Access-Control-Allow-Headers", "X-Requested-With");
				response.AppendHeader("Access-Control-Max-Age", "86400"); //1 day

				response.StatusCode = statusCode;
				response.StatusDescription = statusDescription;
				// Setting the length before writing sends the body with a Content-Length header
				// instead of chunked encoding.
				response.ContentLength64 = buffer.Length;
				response.OutputStream.Write(buffer, 0, buffer.Length);
				// Closing the stream and the response completes the exchange; clearing the field
				// marks that no reply is pending.
				response.OutputStream.Close();
				response.Close();
				response = null;
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "exception: " + ex.Message);
			}

			try
			{
				// In the normal flow this is where the next request gets accepted; with AutoReset
				// false the listener stops after this single reply.
				if (AutoReset)
				{
					beginGetContext();
				}
				else
				{
					httpListener.Stop();
				}
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "exception: " + ex.Message);
			}
		}

		/// <summary>
		/// Close HttpListener socket.
		/// </summary>
		/// <remarks>
		/// Should be called before this object destruction.
		/// </remarks>
		public void Dispose()
		{
			string methodName = "::Close";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// Stopping the timer first prevents a cleanup from starting after the object has been
			// torn down.
			if (timer != null)
			{
				timer.Stop();
				timer.Dispose();
				timer = null;
			}

			// Abort closes the listener at once and drops any requests still queued.
			if (IsListening)
			{
				httpListener.Abort();
			}

			// A reply still pending is closed with no body sent.
			if (response != null)
			{
				response.Close();
				response = null;
			}

			if (httpListenerState != null)
			{
				httpListenerState.Dispose();
				httpListenerState = null;
			}

			// After this IsListening reports false, and StartListening throws because the listener
			// is null.
			httpListener = null;
		}

		/// <summary>
		/// Get string representation.
		/// </summary>
		/// <returns>String representation.</returns>
		public override string ToString()
		{
			string methodName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			string prefixes = string.Empty;

			if (httpListener != null)
			{
				foreach (string prefix in httpListener.Prefixes)
				{
					prefixes += prefix + ", ";
				}
			}

			if (string.IsNullOrEmpty(prefixes))
			{
				// With no prefixes this falls back to the default type name.
				return base.ToString();
			}

			return prefixes;
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Fires the ClientRequestReceived event.
		/// </summary>
		protected virtual void OnClientRequestReceived(HttpListenerRequest request, string requestString)
		{
			string methodName = "::OnClientRequestReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// The listener is not resumed here; no further request is accepted until the
			// subscriber's PostResponse reaches its resume step.
			if (ClientRequestReceived != null)
			{
				//Delegate notified instance of this class must send response.
				ClientRequestReceived(this, request, requestString);
			}
			else if (!AutoReset)
			{
				httpListener.Stop();
			}
			else
			{
				beginGetContext();
			}
		}

		/// <summary>
		/// Fires the ClientRequestError event.
		/// </summary>
		protected virtual void OnClientRequestError(ErrorEventArgs e)
		{
			string methodName = "::OnClientRequestError";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// With a subscriber nothing here resumes the listener; the next accept is queued only
			// by a PostResponse that reaches its resume step or by StartListening.
			if (ClientRequestError != null)
			{
				ClientRequestError(this, e);
			}
			else if (!AutoReset)
			{
				httpListener.Stop();
			}
			else
			{
				beginGetContext();
			}
		}

		/// <summary>
		/// PropertyChanged.
		/// </summary>
		protected virtual void OnPropertyChanged(string properyName)
		{
			string methodName = "::OnPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// PropertyChanged is a public delegate field, so the null check guards the case where
			// nothing has been assigned.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(properyName));
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Start listening for HTTP client requests.
		/// </summary>
		private void startAsynchronousReceive()
		{
			string methodName = "::startAsynchronousReceive";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// Returns without starting when already listening, which is why StartListening stops
			// the listener first.
			if (IsListening)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "IsListening == true");
				return;
			}

			if (httpListener == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "httpListener == null");
				return;
			}

			// Builds a comma-separated prefix list for the trace only, e.g. "a/, b/, " is trimmed
			// to "a/, b/".
			string prefixes = string.Empty;

			foreach (string prefix in httpListener.Prefixes)
			{
				prefixes += prefix + ", ";
			}

			if (prefixes.Contains(", "))
			{
				prefixes = prefixes.Remove(prefixes.LastIndexOf(", "));
			}

			try
			{
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "prefix(es): " + prefixes);

				// The scheme is copied to the listener only at this point, which is why the setter
				// forbids changes while listening.
				httpListener.AuthenticationSchemes = AuthenticationScheme;
				httpListener.UnsafeConnectionNtlmAuthentication = true;
				// Write failures to a disconnected client are ignored instead of raising
				// exceptions from the output stream.
				httpListener.IgnoreWriteExceptions = true;

				// Start must come before beginGetContext, which queues nothing unless the listener
				// is listening.
				httpListener.Start();
				beginGetContext();
			}
			catch (HttpListenerException ex)
			{
				// An aborted listener cannot be reused, so it is replaced with a new one. The
				// state object is pointed at the same new instance so the accept loop reads it.
				// The new listener has no prefixes; StartListening adds them again on each call.
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + ex.ToString() + ", prefixes: " + prefixes);

				httpListener.Abort();
				httpListener = new HttpListener();
				httpListenerState.HttpListener = httpListener;

				throw ex;
			}

			// Raised only after a successful start; a failed start leaves by the exception above.
			OnPropertyChanged("IsListening");
		}

		/// <summary>
		/// Request another client request.
		/// </summary>
		private void beginGetContext()
		{
			string methodName = "::beginGetContext";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// These guards end the accept loop quietly after Dispose or Stop.
			if (httpListenerState == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "httpListenerState == null");
				return;
			}

			if (httpListenerState.HttpListener == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "HttpListener == null");
				return;
			}

			if (!IsListening)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "IsListening == false");
				return;
			}

			// Records when the wait for the next request began.
			httpListenerState.TransferStart = DateTime.Now;
			Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.Constants.TRACE_EVENT_START, "WebListenerServer " + (DateTime.Now.ToLongTimeString()));
			
			//see handleAvailableClientRequest()
			IAsyncResult asyncResult = httpListenerState.HttpListener.BeginGetContext(handleAvailableClientRequest, httpListenerState);
		}

		/// <summary>
		/// Called when an HTTP client request is received.
		/// </summary>
		/// <param name="asyncResult"></param>
		private void handleAvailableClientRequest(IAsyncResult asyncResult)
		{
			string methodName = "::handleAvailableClientRequest";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			try
			{
				// This is the shared httpListenerState that beginGetContext passed as async state.
				HttpListenerState listenerState = asyncResult.AsyncState as HttpListenerState;

				if (listenerState == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + "listenerState == null");
					return;
				}

				HttpListener listener = listenerState.HttpListener;

				if (listener == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + "listener == null");
					return;
				}

				// Stop or Abort also completes the pending accept; arriving here with a listener
				// that is no longer listening announces the change and ends the loop without an
				// error.
				if (!listener.IsListening)
				{
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "listener.IsListening == false");
					OnPropertyChanged("IsListening");
					return;
				}

				Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName);

				//see startAsynchronousReceive()
				listenerState.HttpListenerContext = listener.EndGetContext(asyncResult);

				if (listenerState.HttpListenerContext == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + "HttpListenerContext == null");
					return;
				}

				Thread.Sleep(10); //allow time for the request to be sent or UTF8 can get messed up

				// The body is decoded with the request's declared content encoding and read into
				// memory in full; a request without a body yields an empty string.
				using (StreamReader reader = new StreamReader(listenerState.HttpListenerContext.Request.InputStream, listenerState.HttpListenerContext.Request.ContentEncoding))
				{
					//read in from client
					listenerState.RequestString = reader.ReadToEnd();
				}

				// Stored before the credential check, so a failed login still leaves a response
				// that an error subscriber can answer with PostResponse.
				response = listenerState.HttpListenerContext.Response;

				//check username/password if HTTP authentication Basic is being used.
				if (AuthenticationScheme == AuthenticationSchemes.Basic)
				{
					// Under Basic, HttpListener answers requests without credentials with a 401
					// challenge before they get here, so the identity is present and its name and
					// password are compared exactly.
					HttpListenerBasicIdentity identity = (HttpListenerBasicIdentity)listenerState.HttpListenerContext.User.Identity;

					if (Username != identity.Name ||
						Password != identity.Password)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "Login failed: " + identity.Name);
						// Caught below and forwarded as an error, so the request goes to
						// ClientRequestError instead of ClientRequestReceived.
						throw new AuthenticationException("Login failed");
					}
					else
					{
						Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "Login succeeded");
					}
				}

				// Success path: the completion delegate runs synchronously on this thread, with no
				// error and no cancellation.
				listenerState.RunWorkerCompleted(listenerState, new RunWorkerCompletedEventArgs(null, null, false));
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + ex.ToString());

				// The WebException branch only adds the HTTP status to the trace; both switch arms
				// log the same message.
				WebException webException = ex as WebException;

				if (webException != null)
				{
					HttpWebResponse httpResponse = webException.Response as HttpWebResponse;

					if (httpResponse != null)
					{
						HttpStatusCode statusCode = httpResponse.StatusCode;

						switch (statusCode)
						{
							case HttpStatusCode.NotFound:
								Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + "HTTP status code: " + httpResponse.StatusCode.ToString());
								break;
							default:
								Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + "HTTP status code: " + httpResponse.StatusCode.ToString());
								break;
						}
					}
				}

				if (asyncResult == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + "asyncResult == null");
					return;
				}

				// The exception is passed as Error in the completion arguments, which sends
				// webListenerState_RunWorkerCompleted down its error path to OnClientRequestError.
				HttpListenerState requestState = asyncResult.AsyncState as HttpListenerState;

				if (requestState == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + "requestState == null");
					return;
				}

				if (requestState.RunWorkerCompleted != null)
				{
					requestState.RunWorkerCompleted(requestState, new RunWorkerCompletedEventArgs(null, ex, false));
				}
			}
		}

		/// <summary>
		/// Called when a client request has been processed by handleAvailableClientRequest.
		/// </summary>
		private void webListenerState_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			string methodName = "::webListenerState_RunWorkerCompleted";
			Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.Constants.TRACE_EVENT_STOP, className + methodName + ": " + DateTime.Now.ToLongTimeString());

			HttpListenerState requestState = sender as HttpListenerState;

			// Any of these conditions skips dispatch and logging and goes to OnClientRequestError
			// instead.
			if (requestState == null || e.Cancelled || e.Error != null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "requestState == null || e.Cancelled == true || e.Error != null");
				OnClientRequestError(new ErrorEventArgs(e.Error));
				return;
			}

			// Connection details are traced for every request that gets past the error check.
			string attributes = string.Empty;
			attributes = string.Format("KeepAlive: {0}", requestState.HttpListenerContext.Request.KeepAlive);
			attributes += string.Format(", Local end point: {0}", requestState.HttpListenerContext.Request.LocalEndPoint.ToString());
			attributes += string.Format(", Remote end point: {0}", requestState.HttpListenerContext.Request.RemoteEndPoint.ToString());
			attributes += string.Format(", Is local? {0}", requestState.HttpListenerContext.Request.IsLocal);
			attributes += string.Format(", HTTP method: {0}", requestState.HttpListenerContext.Request.HttpMethod);
			attributes += string.Format(", Protocol version: {0}", requestState.HttpListenerContext.Request.ProtocolVersion);
			attributes += string.Format(", Is authenticated: {0}", requestState.HttpListenerContext.Request.IsAuthenticated);
			attributes += string.Format(", Is secure: {0}", requestState.HttpListenerContext.Request.IsSecureConnection);
			Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + attributes);

			// Only traced; an empty body is normal for GET and continues to dispatch.
			if (string.IsNullOrEmpty(requestState.RequestString))
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "requestState.RequestString == null");
			}

			string requestStringLine = string.Empty;

			// The trace line is the URL, a comma, then the body cut to 512 characters. Example: a
			// 600-character body gives "<url>,<first 512 chars> (plus 88 more bytes)", and an
			// empty body leaves "<url>," whose trailing comma is removed below.
			if (requestState.HttpListenerContext != null && requestState.HttpListenerContext.Request != null && !string.IsNullOrEmpty(requestState.HttpListenerContext.Request.RawUrl))
			{
				requestStringLine = requestState.HttpListenerContext.Request.Url.ToString() + ",";
			}

			if (requestState.RequestString.Length > 512)
			{
				requestStringLine += requestState.RequestString.Substring(0, 512) + " (plus " + (requestState.RequestString.Length - 512).ToString() + " more bytes)";
			}
			else
			{
				requestStringLine += requestState.RequestString;
			}

			if (!string.IsNullOrEmpty(requestStringLine) && requestStringLine.EndsWith(","))
			{
				requestStringLine = requestStringLine.Substring(0, requestStringLine.LastIndexOf(","));
			}

			// Matching is exact and case-sensitive. POST, DELETE, PUT, HEAD, PATCH and OPTIONS
			// pass the raw body to subscribers, while GET passes a string rebuilt from the URL and
			// the query.
			switch (requestState.HttpListenerContext.Request.HttpMethod)
			{
				case "POST":
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ":POST: " + requestStringLine);
					OnClientRequestReceived(requestState.HttpListenerContext.Request, requestState.RequestString);
					break;
				case "GET":
					string getString = string.Empty;
					getString = string.Empty;

					if (requestState.HttpListenerContext != null && requestState.HttpListenerContext.Request != null && !string.IsNullOrEmpty(requestState.HttpListenerContext.Request.RawUrl))
					{
						getString = requestState.HttpListenerContext.Request.Url.ToString() + ",";
					}

					for (int i = 0; i < requestState.HttpListenerContext.Request.QueryString.Count; i++)
					{
						getString += requestState.HttpListenerContext.Request.QueryString.GetKey(i) + "=" + requestState.HttpListenerContext.Request.QueryString[i] + "&";
					}

					if (getString.Contains('&'))
					{
						getString = getString.Substring(0, getString.Length - 1);
					}

					if (!string.IsNullOrEmpty(getString) && getString.EndsWith(","))
					{
						getString = getString.Substring(0, getString.LastIndexOf(","));
					}

					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ":GET: " + getString);
					OnClientRequestReceived(requestState.HttpListenerContext.Request, getString);
					break;
				case "DELETE":
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ":DELETE: " + requestStringLine);
					OnClientRequestReceived(requestState.HttpListenerContext.Request, requestState.RequestString);
					break;
				case "PUT":
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ":PUT: " + requestStringLine);
					OnClientRequestReceived(requestState.HttpListenerContext.Request, requestState.RequestString);
					break;
				case "HEAD":
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ":HEAD: " + requestStringLine);
					OnClientRequestReceived(requestState.HttpListenerContext.Request, requestState.RequestString);
					break;
				case "PATCH":
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ":PATCH: " + requestStringLine);
					OnClientRequestReceived(requestState.HttpListenerContext.Request, requestState.RequestString);
					break;
				case "OPTIONS":
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ":OPTIONS: " + requestStringLine);
					OnClientRequestReceived(requestState.HttpListenerContext.Request, requestState.RequestString);
					break;
				// Other methods get no handler call; a Method Not Allowed response is posted here,
				// which also resumes or stops listening according to AutoReset.
				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "HttpMethod not supported: " + requestState.HttpListenerContext.Request.HttpMethod);
					PostResponse((int)HttpStatusCode.MethodNotAllowed, "Method Not Allowed", string.Empty);
					break;
			}

			// Runs after the subscriber has returned, so a reply sent synchronously by the handler
			// is not held up by the file write; requests that took the error path are not logged.
			logDebugInfo(requestState);
		}

		/// <summary>
		/// Gets the HTTP message from the request.
		/// </summary>
		/// <param name="request">HTTP request.</param>
		/// <returns>HTTP message.</returns>
		private string getRequestString(HttpListenerRequest request)
		{
			// Reads the body to the end and URL-decodes it, turning '+' into a space and %XX
			// sequences into characters, e.g. "a%3D1+b" becomes "a=1 b". The stream yields the
			// body only if nothing has read it before.
			string methodName = "::getRequestString";
			Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.Constants.TRACE_EVENT_STOP, className + methodName + ": " + DateTime.Now.ToLongTimeString());

			if (request == null)
			{
				//It's a malformed HTTP request
				throw new ArgumentNullException("Null HTTP listener request");
			}

			using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
			{
				string str = reader.ReadToEnd();
				string urlDecodedString = HttpUtility.UrlDecode(str);
				return urlDecodedString;
			}
		}

		/// <summary>
		/// Log stuff in a file for debugging.
		/// </summary>
		private void logDebugInfo(HttpListenerState requestState)
		{
			string methodName = "::logDebugInfo";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			try
			{
				// With request logging switched off this returns at once; the finally block still
				// traces the elapsed time.
				if (!DataManager.Instance.SettingLogWebListenerRequests)
				{
					return;
				}

				// Folder layout: document directory, separator, a fixed subfolder name (added
				// unless the path already contains it), then "HttpListener". An empty setting
				// falls back to drive C.
				string directory = DataManager.Instance.SettingDefaultDocumentDirectory;

				if (string.IsNullOrEmpty(directory))
				{
					directory = @"C:";
				}
				else
				{
					if (directory[directory.Length - 1] != '\\')
					{
						directory += @"\";
					}

					if (!directory.Contains("telvotec"))
					{
						directory += @"telvotec\";
					}
				}

				directory += "HttpListener";
				// Recorded for the cleanup timer, which archives and prunes everything below this
				// root.
				root = directory;
				// One subfolder per day, named with the yyyyMMdd pattern, so reduceDirectorySize
				// can delete whole days.
				directory = directory + "\\" + DateTime.Now.ToString("yyyyMMdd");

				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}

				if (logDebugDirectory)
				{
					logDebugDirectory = false;
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + directory);
				}

				string attributeString = string.Empty;
				attributeString = string.Format("KeepAlive: {0}", requestState.HttpListenerContext.Request.KeepAlive);
				attributeString += string.Format(", Local end point: {0}", requestState.HttpListenerContext.Request.LocalEndPoint.ToString());
				attributeString += string.Format(", Remote end point: {0}", requestState.HttpListenerContext.Request.RemoteEndPoint.ToString());
				attributeString += string.Format(", Is local? {0}", requestState.HttpListenerContext.Request.IsLocal);
				attributeString += string.Format(", HTTP method: {0}", requestState.HttpListenerContext.Request.HttpMethod);
				attributeString += string.Format(", Protocol version: {0}", requestState.HttpListenerContext.Request.ProtocolVersion);
				attributeString += string.Format(", Is authenticated: {0}", requestState.HttpListenerContext.Request.IsAuthenticated);
				attributeString += string.Format(", Is secure: {0}", requestState.HttpListenerContext.Request.IsSecureConnection);
				// One file per second, named HHmmss; requests logged within the same second append
				// to the same file.
				string file = directory + "\\" + DateTime.Now.ToString("HHmmss") + ".txt";

				if (!File.Exists(file))
				{
					File.WriteAllText(file, attributeString);
				}
				else
				{
					File.AppendAllText(file, attributeString);
				}

				// The body is appended straight after the attribute line with no separator.
				File.AppendAllText(file, requestState.RequestString);

				if (timer == null)
				{
					// Armed only when no cleanup is pending: the first request logged after a
					// cleanup schedules the next one 60 seconds later, and further requests within
					// that window do not postpone it.
					timer = new System.Timers.Timer(60000); //60 seconds
					timer.AutoReset = false;
					timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
					timer.Start();
				}
			}
			catch (Exception ex)
			{
				// Any logging failure is only traced; the request and its reply are not affected.
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, "Failed to save CAP input to file: " + ex.Message);
			}
			finally
			{
				stopwatch.Stop();
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "ElapsedMilliseconds: " + (stopwatch.ElapsedMilliseconds).ToString());
			}
		}

		/// <summary>
		/// Periodically clean up log files.
		/// </summary>
		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			string methodName = "::timer_Elapsed";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			// The timer is disposed here, so the next logged request creates a new one; this
			// handler runs on a thread-pool thread.
			if (timer != null)
			{
				timer.Stop();
				timer.Dispose();
				timer = null;
			}

			// Archiving runs before pruning, so the size check measures the folder after the text
			// files have been replaced by archives.
			recursivelyCompressAndDelete(root);
			// The limit is compared with the size in whole megabytes that getDirectorySize
			// returns.
			reduceDirectorySize(root, DataManager.Instance.SettingWebListenerRequestFolderSizeLimit);
		}

		/// <summary>
		/// Recursively compress and delete .TXT files.
		/// </summary>
		/// <param name="path">Full path of log file directory.</param>
		private void recursivelyCompressAndDelete(string path)
		{
			string methodName = "::recursivelyCompressAndDelete";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			try
			{
				if (!Directory.Exists(path))
				{
					return;
				}

				// Without the archiver executable at this fixed path nothing is archived and the
				// .txt files are left in place.
				string sevenZipLocation = "C:\\Program Files\\7-Zip\\7zG.exe";

				if (!File.Exists(sevenZipLocation))
				{
					return;
				}

				DirectoryInfo directoryInfo = new DirectoryInfo(path);

				if (directoryInfo == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "DirectoryInfo == null: " + path);
					return;
				}

				// Walks every subfolder below the root; the extension comparison is
				// case-sensitive, so only lowercase ".txt" files are processed.
				IEnumerable<FileInfo> fileInfos = directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories);

				foreach (FileInfo fileInfo in fileInfos)
				{
					if (fileInfo.Extension != ".txt")
					{
						continue;
					}

					compressAndDelete(fileInfo.FullName);
				}
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + ex.Message);
			}
			finally
			{
				stopwatch.Stop();
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "ElapsedMilliseconds: " + (stopwatch.ElapsedMilliseconds).ToString());
			}
		}

		/// <summary>
		/// Compress and delete a single file.
		/// </summary>
		/// <param name="file">Full path and name of file.</param>
		private void compressAndDelete(string file)
		{
			string methodName = "::compressAndDelete";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			try
			{
				if (!File.Exists(file))
				{
					return;
				}

				//download at http://www.7-zip.org
				string sevenZipLocation = "C:\\Program Files\\7-Zip\\7zG.exe";

				if (!File.Exists(sevenZipLocation))
				{
					return;
				}

				// The archive is named after the text file without its extension, beside it; the
				// code looks for a matching .zip to detect a name clash.
				string directory = Path.GetDirectoryName(file);
				string fileNameNoExtension = directory + "\\" + Path.GetFileNameWithoutExtension(file);

				if (File.Exists(fileNameNoExtension + ".zip"))
				{
					// On a clash the current tick count is appended, e.g. "123000" becomes
					// "123000-<ticks>", so an existing archive is not touched.
					fileNameNoExtension = fileNameNoExtension + "-" + DateTime.Now.Ticks;
				}

				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				processStartInfo.FileName = @"C:\Program Files\7-Zip\7zG.exe";
				// Adds the file to a zip archive at that name and answers yes to any prompt; the
				// window is hidden.
				processStartInfo.Arguments = "a \"" + fileNameNoExtension + "\" -y -tzip \"" + file + "\"";
				Process process = Process.Start(processStartInfo);
				// Blocks the timer thread until the archiver exits, so files are processed one
				// after another.
				process.WaitForExit();

				if (process != null)
				{
					process.Dispose();
					process = null;
				}

				Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.Constants.TRACE_EVENT_STOP, className + methodName + ": 7-Zip compressed file: " + fileNameNoExtension + ".zip");

				// The text file is deleted only if it still exists after archiving.
				if (!File.Exists(file))
				{
					return;
				}

				File.Delete(file);
				Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.Constants.TRACE_EVENT_STOP, className + methodName + ": Deleted file: " + file);
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + ex.Message);
			}
			finally
			{
				stopwatch.Stop();
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "ElapsedMilliseconds: " + (stopwatch.ElapsedMilliseconds).ToString());
			}
		}

		/// <summary>
		/// To reduce the size of a directory of files.
		/// </summary>
		/// <param name="path">Directory.</param>
		/// <param name="size">Maximum allowed size.</param>
		private void reduceDirectorySize(string path, long size)
		{
			string methodName = "::reduceDirectorySize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			try
			{
				// A limit of zero or less turns pruning off.
				if (size <= 0)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "size <= 0");
					return;
				}

				if (string.IsNullOrEmpty(path))
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "path == null");
					return;
				}

				if (!Directory.Exists(path))
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "path does not exist: " + path);
					return;
				}

				// Example: a tree holding 1,250,000,000 bytes measures 1250; with a limit of 1000
				// one folder is deleted.
				int directorySize = getDirectorySize(path);

				if (directorySize <= size)
				{
					return;
				}

				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, "Directory size exceeded (MB): " + directorySize.ToString() + " > " + size.ToString() + "," + path);

				DirectoryInfo info = null;
				DateTime lastWriteTime = DateTime.MaxValue;
				DirectoryInfo directory = new DirectoryInfo(path);

				if (directory == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "DirectoryInfo == null: " + path);
					return;
				}

				// Picks the immediate subfolder with the earliest LastWriteTime; a strictly
				// earlier time replaces the current pick, so on a tie the first one enumerated is
				// kept.
				foreach (DirectoryInfo subdirectory in directory.EnumerateDirectories())
				{
					if (lastWriteTime > subdirectory.LastWriteTime)
					{
						lastWriteTime = subdirectory.LastWriteTime;
						info = subdirectory;
					}
				}

				// With no subfolders there is nothing to delete; files directly under the root are
				// never removed here.
				if (info == null)
				{
					return;
				}

				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, "Deleting directory: " + info.FullName);

				// Only one day folder is removed per timer run, so a folder still over the limit
				// shrinks further on later runs; the size is measured again for the trace only.
				Directory.Delete(info.FullName, true);
				directorySize = getDirectorySize(path);
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, "New directory size (MB): " + directorySize.ToString() + "," + path);
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Constants.TRACE_EVENT_ERROR, className + methodName + ": " + ex.Message);
			}
			finally
			{
				stopwatch.Stop();
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Constants.TRACE_EVENT_INFORMATION, className + methodName + ": " + "ElapsedMilliseconds: " + (stopwatch.ElapsedMilliseconds).ToString());
			}
		}

		/// <summary>
		/// Gets the directory size including all subdirectories.
		/// </summary>
		/// <param name="path">Directory path.</param>
		/// <returns>Directory size in megabytes.</returns>
		private int getDirectorySize(string path)
		{
			string methodName = "::getDirectorySize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Constants.TRACE_EVENT_VERBOSE_METHODNAMES, className + methodName);

			DirectoryInfo directoryInfo = new DirectoryInfo(path);

			if (directoryInfo == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Constants.TRACE_EVENT_WARNING, className + methodName + ": " + "DirectoryInfo == null: " + path);
				return 0;
			}

			// Files at the top level plus every file under each subfolder tree add up to the whole
			// tree.
			IEnumerable<FileInfo> fileInfos = directoryInfo.EnumerateFiles("*", SearchOption.TopDirectoryOnly);
			long length = fileInfos.Sum(fi => fi.Length);

			IEnumerable<DirectoryInfo> directoryInfos = directoryInfo.EnumerateDirectories();

			foreach (DirectoryInfo subdirectory in directoryInfos)
			{
				fileInfos = subdirectory.EnumerateFiles("*", SearchOption.AllDirectories);
				length += fileInfos.Sum(fi => fi.Length);
			}

			// Divides by 1,000,000 with integer truncation, e.g. 2,999,999 bytes gives 2.
			return (int)(length / 1000000);
		}
		#endregion
	}
}
