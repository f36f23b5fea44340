/*
 * Tests drive TelnetConnection against a TelnetPeer made fresh for each test. The peer listens on
 * a free loopback port, asks for a login, runs each command line through /bin/sh in its own folder
 * and records the client's option answers. Each test logs in and then checks the command output,
 * the files left in the peer's folder, or the recorded answers. The connection is closed in
 * finally before the using block disposes the peer, which stops the listener and deletes the
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using CommonLibrary;
using Tests.Ports;
using Xunit;

namespace Tests.Servers
{
	/// <summary>
	/// TelnetConnection logging in to a small telnet server on 127.0.0.1 and running commands.
	/// </summary>
	public class TelnetConnectionTests
	{
		/// <summary>
		/// Reads until the shell prompt comes, as a caller waits for a command to finish.
		/// </summary>
		static string ReadToPrompt(TelnetConnection connection)
		{
			string text = string.Empty;
			// One Read may return only part of the output, so the text is kept across reads until
			// it ends with the "$ " that the peer sends after every command's output.
			Loopback.WaitUntil(() => (text += connection.Read()).EndsWith("$ "), "the shell prompt");
			return text;
		}

		[Fact]
		public void ConnectionLogsInAndRunsACommand()
		{
			using (TelnetPeer peer = new TelnetPeer("admin", "s3cret"))
			{
				TelnetConnection connection = new TelnetConnection(Loopback.Address, peer.Port);
				try
				{
					Assert.True(connection.IsConnected);
					string greeting = connection.Login("admin", "s3cret", 300);
					Assert.EndsWith("Welcome\r\n$ ", greeting);

					// The backslash escapes the star, so expr receives a literal * and prints 42.
					// The peer turns "\n" into "\r\n", giving "42\r\n$ ", while sh writes note.txt
					// itself with a plain "\n".
					connection.WriteLine("echo telnet > note.txt; expr 6 \\* 7");
					Assert.Equal("42\r\n$ ", ReadToPrompt(connection));
					Assert.Equal("telnet\n", File.ReadAllText(Path.Combine(peer.Folder, "note.txt")));
				}
				finally
				{
					connection.Close();
				}
			}
		}

		[Fact]
		public void ConnectionRenamesAFileWhenPsListsNoRootLine()
		{
			using (TelnetPeer peer = new TelnetPeer("admin", "s3cret"))
			{
				TelnetConnection connection = new TelnetConnection(Loopback.Address, peer.Port);
				try
				{
					connection.Login("admin", "s3cret", 300);
					File.WriteAllText(Path.Combine(peer.Folder, "daemon-7.old"), "x");

					connection.Rename("", "daemon-7.old", "daemon-7.new");
					// The peer's shell runs on the peer's own task, so the renamed file is waited
					// for rather than checked once.
					Loopback.WaitUntil(() => File.Exists(Path.Combine(peer.Folder, "daemon-7.new")), "the renamed file");
				}
				finally
				{
					connection.Close();
				}
			}
		}

		[Fact]
		public void ConnectionAgreesOnlyToSuppressGoAhead()
		{
			using (TelnetPeer peer = new TelnetPeer("admin", "s3cret"))
			{
				TelnetConnection connection = new TelnetConnection(Loopback.Address, peer.Port);
				try
				{
					connection.Login("admin", "s3cret", 300);
					// The peer offered WILL 1, WILL 3 and DO 24, so this expects acceptance of 3
					// only and refusal of 1 and 24. The answers are sorted so that their arrival
					// order does not matter.
					Assert.Equal(new[] { "DO 3", "DONT 1", "WONT 24" }, peer.Answers.OrderBy(answer => answer));
				}
				finally
				{
					connection.Close();
				}
			}
		}

		[Fact]
		public void ConnectionFailsOnAWrongPasswordOrWithNoServer()
		{
			using (TelnetPeer peer = new TelnetPeer("admin", "s3cret"))
			{
				TelnetConnection connection = new TelnetConnection(Loopback.Address, peer.Port);
				try
				{
					// The peer answers a wrong password with "Login incorrect" and prompts again;
					// Login is expected to give up with a plain Exception.
					Exception failed = Assert.Throws<Exception>(() => connection.Login("admin", "guess", 300));
					Assert.Equal("Connection failed", failed.Message);
				}
				finally
				{
					connection.Close();
				}
			}
			// Constructing the connection to a port with no listener is expected to throw at once.
			Assert.Throws<SocketException>(() => new TelnetConnection(Loopback.Address, Peers.FreeTcpPort()));
		}
	}
}
