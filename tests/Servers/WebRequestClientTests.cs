using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonLibrary.Servers;
using Tests.Ports;
using Xunit;

namespace Tests.Servers
{
	/// <summary>
	/// WebRequestClient posting to and getting from an HTTP server on 127.0.0.1, and downloading a
	/// file from an FTP server.
	/// </summary>
	public class WebRequestClientTests
	{
		/// <summary>
		/// An HTTP server on 127.0.0.1: a POST is answered with "got " and its body, a GET with the
		/// text given for its path.
		/// </summary>
		sealed class HttpPeer : IDisposable
		{
			private readonly HttpListener listener = new HttpListener();
			private readonly Task serving;

			public HttpPeer(string getAnswer)
			{
				Port = Peers.FreeTcpPort();
				listener.Prefixes.Add(Url);
				listener.Start();
				serving = Task.Run(() =>
				{
					while (listener.IsListening)
					{
						HttpListenerContext context;
						try
						{
							context = listener.GetContext();
						}
						catch (Exception)
						{
							return;
						}
						string answer = getAnswer;
						if (context.Request.HttpMethod == "POST")
						{
							using (StreamReader reader = new StreamReader(context.Request.InputStream))
							{
								answer = "got " + reader.ReadToEnd();
							}
						}
						byte[] data = Encoding.ASCII.GetBytes(answer);
						context.Response.ContentLength64 = data.Length;
						context.Response.OutputStream.Write(data, 0, data.Length);
						context.Response.Close();
					}
				});
			}

			public int Port { get; private set; }

			public string Url
			{
				get { return "http://" + Loopback.Address + ":" + Port + "/"; }
			}

			public void Dispose()
			{
				listener.Close();
				serving.Wait(5000);
			}
		}

		/// <summary>
		/// Runs an asynchronous request of the client and returns how it completed.
		/// </summary>
		static RunWorkerCompletedEventArgs Complete(WebRequestClient client, Action start)
		{
			RunWorkerCompletedEventArgs completed = null;
			ManualResetEvent done = new ManualResetEvent(false);
			client.RunWorkerCompleted += (sender, e) =>
			{
				completed = e;
				done.Set();
			};
			// The client closes only after its completion handlers have returned, so a start just
			// after the previous request completed is tried again until the client takes it.
			Loopback.WaitUntil(() =>
			{
				try
				{
					start();
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}, "the client to take the request");
			Assert.True(done.WaitOne(10000), "the request did not complete");
			return completed;
		}

		[Fact]
		public void ClientPostsAndGetsAgainstAnHttpServer()
		{
			using (HttpPeer peer = new HttpPeer("status ok"))
			using (WebRequestClient client = new WebRequestClient())
			{
				client.Uri = new Uri(peer.Url);
				Assert.Equal("got first post", client.PostDataSynchronously("first post"));

				RunWorkerCompletedEventArgs posted = Complete(client, () => client.StartAsynchronousDataPost("second post", false));
				Assert.Null(posted.Error);
				Assert.Equal("got second post", posted.Result);

				RunWorkerCompletedEventArgs got = Complete(client, () => client.StartAsynchronousDataGet(false));
				Assert.Null(got.Error);
				Assert.Equal("status ok", got.Result);

				// The peer answers in ASCII, so this UTF-8 body of 9 bytes comes back as 7.
				client.Encoding = Encoding.UTF8;
				posted = Complete(client, () => client.StartAsynchronousDataPost("\u20ac\u20ac\u20ac", false));
				Assert.Equal("got ???", (string)posted.Result);
			}
		}

		[Fact]
		public void ClientDownloadsAFileFromAnFtpServer()
		{
			using (FtpPeer peer = new FtpPeer())
			using (WebRequestClient client = new WebRequestClient())
			{
				File.WriteAllText(Path.Combine(peer.Folder, "report.txt"), "line one\nline two\n");
				string target = Path.Combine(peer.Folder, "downloaded.txt");
				client.Uri = new Uri("ftp://" + peer.Host + "/report.txt");
				client.Username = FtpPeer.User;
				client.Password = FtpPeer.Password;
				client.OutputFilePath = target;

				RunWorkerCompletedEventArgs completed = Complete(client, client.StartAsynchronousDownloadRequest);
				Assert.Null(completed.Error);
				Assert.Equal("line one\nline two\n", completed.Result);
				Assert.Equal("line one\nline two\n", ReadWhenClosed(target));
			}
		}

		[Fact]
		public void DownloadOverHttpLongerThanOneBufferArrivesWhole()
		{
			string answer = new string('a', 3000) + new string('b', 3000);
			string target = Path.Combine(Path.GetTempPath(), "servers-" + Guid.NewGuid().ToString("N") + ".txt");
			using (HttpPeer peer = new HttpPeer(answer))
			using (WebRequestClient client = new WebRequestClient())
			{
				client.Uri = new Uri(peer.Url);
				client.OutputFilePath = target;
				Assert.Null(Complete(client, client.StartAsynchronousDownloadRequest).Error);
				Assert.Equal(answer, ReadWhenClosed(target));
			}
			File.Delete(target);
		}

		/// <summary>
		/// The text of a downloaded file, read once the client has closed it after its completion
		/// handlers have run.
		/// </summary>
		static string ReadWhenClosed(string path)
		{
			string written = null;
			Loopback.WaitUntil(() =>
			{
				try
				{
					written = File.ReadAllText(path);
					return true;
				}
				catch (IOException)
				{
					return false;
				}
			}, "the downloaded file to be closed");
			return written;
		}

		[Fact]
		public void GetOfAnAnswerLongerThanOneBufferArrivesWhole()
		{
			string answer = new string('a', 5000) + new string('b', 5000);
			using (HttpPeer peer = new HttpPeer(answer))
			using (WebRequestClient client = new WebRequestClient())
			{
				client.Uri = new Uri(peer.Url);
				Assert.Equal(answer, Complete(client, () => client.StartAsynchronousDataGet(false)).Result);
			}
		}

		[Fact]
		public void ClientReportsAServerThatIsGone()
		{
			using (WebRequestClient client = new WebRequestClient())
			{
				client.Uri = new Uri("http://" + Loopback.Address + ":" + Peers.FreeTcpPort() + "/");
				WebException thrown = Assert.Throws<WebException>(() => client.PostDataSynchronously("lost"));
				Assert.Equal(WebExceptionStatus.ConnectFailure, thrown.Status);

				RunWorkerCompletedEventArgs posted = Complete(client, () => client.StartAsynchronousDataPost("lost", false));
				Assert.IsType<WebException>(posted.Error);

				RunWorkerCompletedEventArgs got = Complete(client, () => client.StartAsynchronousDataGet(false));
				Assert.IsType<WebException>(got.Error);
			}
		}
	}
}
