/*
 * Tests start a WebListenerServer on a loopback prefix with a free port and send it requests
 * through HttpWebRequest. The server's request handler posts a 200 answer that echoes the HTTP
 * method and the request string, so each answer body shows what reached the handler. The tests
 * check that the server keeps listening after answers and after a method it does not handle, that
 * Basic authentication works, that a GET query arrives as text, and how logged requests are kept.
 * Each test disposes the server in finally. The logging test also restores the shared DataManager
 * settings it changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Authentication;
using System.Text;
using System.Timers;
using CommonLibrary;
using CommonLibrary.Servers;
using Tests.Ports;
using Xunit;

namespace Tests.Servers
{
	/// <summary>
	/// WebListenerServer answering HTTP requests on 127.0.0.1, with and without Basic
	/// authentication.
	/// </summary>
	public class WebListenerServerTests
	{
		static string Prefix(int port)
		{
			return "http://" + Loopback.Address + ":" + port + "/";
		}

		/// <summary>
		/// Sends the request and returns the status code and body of the answer.
		/// </summary>
		static Tuple<HttpStatusCode, string> Send(string url, string method, string body, NetworkCredential credentials = null)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			request.Timeout = 10000;
			request.Credentials = credentials;
			if (body != null)
			{
				byte[] data = Encoding.UTF8.GetBytes(body);
				request.ContentType = "text/plain; charset=utf-8";
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(data, 0, data.Length);
				}
			}
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				response = (HttpWebResponse)e.Response;
			}
			using (response)
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				return Tuple.Create(response.StatusCode, reader.ReadToEnd());
			}
		}

		static WebListenerServer EchoServer(int port)
		{
			WebListenerServer server = new WebListenerServer();
			// The handler answers through PostResponse; a POST of "hello listener" comes back as
			// "POST hello listener".
			server.ClientRequestReceived += (sender, request, requestString) =>
				server.PostResponse(200, "OK", request.HttpMethod + " " + requestString);
			return server;
		}

		[Fact]
		public void ListenerAnswersAPostedRequest()
		{
			int port = Peers.FreeTcpPort();
			WebListenerServer server = EchoServer(port);
			try
			{
				server.StartListening(new[] { Prefix(port) });
				Assert.True(server.IsListening);
				Tuple<HttpStatusCode, string> answer = Send(Prefix(port) + "alerts", "POST", "hello listener");
				Assert.Equal(HttpStatusCode.OK, answer.Item1);
				Assert.Equal("POST hello listener", answer.Item2);
				// It listens on after each answer.
				Assert.Equal("POST again", Send(Prefix(port), "POST", "again").Item2);
				server.StopListening();
				Assert.False(server.IsListening);
			}
			finally
			{
				server.Dispose();
			}
		}

		[Fact]
		public void ListenerAnswersAnUnhandledMethodAndListensOn()
		{
			int port = Peers.FreeTcpPort();
			WebListenerServer server = EchoServer(port);
			try
			{
				server.StartListening(new[] { Prefix(port) });
				// A PROPFIND is expected to get 405 without the handler answering, and the
				// following POST shows that the server still listens.
				Assert.Equal(HttpStatusCode.MethodNotAllowed, Send(Prefix(port), "PROPFIND", null).Item1);
				Assert.Equal("POST after", Send(Prefix(port), "POST", "after").Item2);
			}
			finally
			{
				server.Dispose();
			}
		}

		[Fact]
		public void ListenerWithBasicAuthenticationAnswersItsUserAndReportsAWrongPassword()
		{
			int port = Peers.FreeTcpPort();
			WebListenerServer server = EchoServer(port);
			Exception reported = null;
			// The error handler records the exception and posts the 401 answer itself, so the
			// wrong-password request below gets that status.
			server.ClientRequestError += (sender, e) =>
			{
				reported = e.GetException();
				server.PostResponse(401, "Unauthorized", "login failed");
			};
			try
			{
				server.AuthenticationScheme = AuthenticationSchemes.Basic;
				server.Username = "operator";
				server.Password = "right";
				server.StartListening(new[] { Prefix(port) });

				Tuple<HttpStatusCode, string> answer = Send(Prefix(port), "POST", "status", new NetworkCredential("operator", "right"));
				Assert.Equal(HttpStatusCode.OK, answer.Item1);
				Assert.Equal("POST status", answer.Item2);

				answer = Send(Prefix(port), "POST", "status", new NetworkCredential("operator", "wrong"));
				Assert.Equal(HttpStatusCode.Unauthorized, answer.Item1);
				Assert.IsType<AuthenticationException>(reported);
			}
			finally
			{
				server.Dispose();
			}
		}

		[Fact]
		public void GetRequestReachesTheHandlerAsItsUrlAndQuery()
		{
			int port = Peers.FreeTcpPort();
			WebListenerServer server = EchoServer(port);
			try
			{
				server.StartListening(new[] { Prefix(port) });
				// For a GET the handler's request string is the full URL, a comma and the query,
				// so "status?device=7&mode=full" echoes as "GET
				// <prefix>status?device=7&mode=full,device=7&mode=full".
				Assert.Equal("GET " + Prefix(port) + "status?device=7&mode=full,device=7&mode=full",
					Send(Prefix(port) + "status?device=7&mode=full", "GET", null).Item2);
			}
			finally
			{
				server.Dispose();
			}
		}

		/// <summary>
		/// Each request is logged to a file in a folder per day; a minute after a logged request
		/// the oldest day folder goes when the folders hold more megabytes than the limit.
		/// </summary>
		[Fact]
		public void LoggedRequestsKeepTheirFolderUnderItsSizeLimit()
		{
			// These shared settings are saved first so that finally can put them back for the
			// other tests.
			DataManager settings = DataManager.Instance;
			bool logRequests = settings.SettingLogWebListenerRequests;
			string documents = settings.SettingDefaultDocumentDirectory;
			long limit = settings.SettingWebListenerRequestFolderSizeLimit;
			string folder = Peers.NewFolder();
			int port = Peers.FreeTcpPort();
			WebListenerServer server = EchoServer(port);
			try
			{
				settings.SettingLogWebListenerRequests = true;
				settings.SettingDefaultDocumentDirectory = folder;
				// The limit is in megabytes, so 1 means that the 2,000,000-byte file below puts
				// the folders over it.
				settings.SettingWebListenerRequestFolderSizeLimit = 1;
				server.StartListening(new[] { Prefix(port) });
				Send(Prefix(port), "POST", "logged body");

				// The request is logged after its answer has gone, and the logging starts the
				// one-minute cleanup timer; the test then cuts the minute short.
				FieldInfo timerField = typeof(WebListenerServer).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance);
				// The private timer field becomes non-null once a request has been logged, which
				// is the sign that logging has happened.
				Loopback.WaitUntil(() => timerField.GetValue(server) != null, "the request to be logged");
				// Single also asserts that there is exactly one HttpListener folder and one day
				// folder.
				string root = Directory.GetDirectories(folder, "HttpListener", SearchOption.AllDirectories).Single();
				string today = Directory.GetDirectories(root).Single();
				Assert.Contains("logged body", File.ReadAllText(Directory.GetFiles(today).Single()));
				string oldDay = Path.Combine(root, "20000101");
				Directory.CreateDirectory(oldDay);
				File.WriteAllBytes(Path.Combine(oldDay, "000000.txt"), new byte[2000000]);
				// The write time is set after the file is written, because writing the file
				// updates the folder's time. This makes the added folder older than today's.
				Directory.SetLastWriteTime(oldDay, new DateTime(2000, 1, 1));

				((Timer)timerField.GetValue(server)).Interval = 1;
				Loopback.WaitUntil(() => !Directory.Exists(oldDay), "the oldest day folder to go");
				// Only the oldest day folder is removed; the folder holding the logged request
				// stays.
				Assert.True(Directory.Exists(today));
			}
			finally
			{
				server.Dispose();
				settings.SettingLogWebListenerRequests = logRequests;
				settings.SettingDefaultDocumentDirectory = documents;
				settings.SettingWebListenerRequestFolderSizeLimit = limit;
				Directory.Delete(folder, true);
			}
		}
	}
}
