/*
 * Runs FtpUpLoader against a local FTP server from FtpPeer and checks each operation by looking
 * directly at the server's folder on disk. Local files go to the temp directory under a fresh GUID
 * name and are removed in finally blocks, so a failed assertion leaves none behind. The theories
 * cover how an existing target is handled for each FileTransferOption, and the last tests check
 * the configuration without a server: certificate lists, password masking and loading a
 * certificate file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using CommonLibrary;
using Xunit;

namespace Tests.Servers
{
	/// <summary>
	/// FtpUpLoader uploading, downloading, renaming and deleting on pyftpdlib on 127.0.0.1.
	/// </summary>
	public class FtpUpLoaderTests
	{
		/// <summary>
		/// Builds a unique temp path ending in the given name, so Path.GetFileName still yields
		/// that name; with text the file is written, without it only the path is returned, for a
		/// download to fill.
		/// </summary>
		static string Local(string name, string text = null)
		{
			string path = Path.Combine(Path.GetTempPath(), "servers-" + Guid.NewGuid().ToString("N") + "-" + name);
			if (text != null)
			{
				File.WriteAllText(path, text);
			}
			return path;
		}

		[Fact]
		public void UploaderUploadsDownloadsRenamesAndDeletesOnAnFtpServer()
		{
			using (FtpPeer peer = new FtpPeer())
			{
				Directory.CreateDirectory(Path.Combine(peer.Folder, "outbox"));
				string upload = Local("upload.txt", "measured values\n");
				string download = Local("download.txt");
				try
				{
					FtpUpLoader uploader = new FtpUpLoader(peer.Host, "/outbox/", FtpPeer.User, FtpPeer.Password);
					int lastProgress = -1;
					// The handler keeps only the last percentage, so 100 here shows the upload
					// reported completion.
					uploader.ProgressChanged += (sender, e) => lastProgress = e.ProgressPercentage;
					uploader.RemoteFileName = "values.txt";
					uploader.UpLoad(upload);
					Assert.Equal("measured values\n", File.ReadAllText(Path.Combine(peer.Folder, "outbox", "values.txt")));
					Assert.Equal(100, lastProgress);

					List<int> downloadProgress = new List<int>();
					// The first handler stays attached; this one records every download step so
					// the range and the final 100 can both be checked.
					uploader.ProgressChanged += (sender, e) => downloadProgress.Add(e.ProgressPercentage);
					uploader.LocalFilePath = download;
					uploader.Download();
					Assert.Equal("measured values\n", File.ReadAllText(download));
					Assert.All(downloadProgress, percent => Assert.InRange(percent, 0, 100));
					Assert.Equal(100, downloadProgress.Last());

					uploader.RenameTargetFile("values.txt", "archived.txt");
					// The rename leaves a single file, under the new name.
					Assert.Equal(new[] { "archived.txt" }, Directory.GetFiles(Path.Combine(peer.Folder, "outbox")).Select(Path.GetFileName));

					uploader.DeletTargetFile("archived.txt");
					Assert.Empty(Directory.GetFiles(Path.Combine(peer.Folder, "outbox")));

					// Takes no name: the assertion shows it removes the uploader's own target
					// folder, /outbox/.
					uploader.DeletTargetDirectory();
					Assert.False(Directory.Exists(Path.Combine(peer.Folder, "outbox")));
				}
				finally
				{
					File.Delete(upload);
					File.Delete(download);
				}
			}
		}

		[Fact]
		public void UploadByAPathWithSlashesLandsUnderItsFileName()
		{
			using (FtpPeer peer = new FtpPeer())
			{
				string upload = Local("b.txt", "by path");
				try
				{
					// No RemoteFileName is set, and the file lands under its bare file name in the
					// server root, not under its local path.
					new FtpUpLoader(peer.Host, "/", FtpPeer.User, FtpPeer.Password).UpLoad(upload);
					Assert.Equal("by path", File.ReadAllText(Path.Combine(peer.Folder, Path.GetFileName(upload))));
				}
				finally
				{
					File.Delete(upload);
				}
			}
		}

		/// <summary>
		/// Each row gives the option, the name both sides hold, the content expected under that
		/// name afterwards, and a pattern for the old file's new name or null when no other file
		/// may remain. With Rename the suffix goes before the last dot only: log.txt becomes
		/// log-…-….txt, a name with no dot just gets the suffix, and a name with several dots keeps
		/// all but the last part in front of it.
		/// </summary>
		[Theory]
		[InlineData(FileTransferOption.Abort, "log.txt", "old", null)]
		[InlineData(FileTransferOption.Overwrite, "log.txt", "new", null)]
		[InlineData(FileTransferOption.Rename, "log.txt", "new", "^log-[0-9]{8}-[0-9]{6}\\.txt$")]
		[InlineData(FileTransferOption.Rename, "log", "new", "^log-[0-9]{8}-[0-9]{6}$")]
		[InlineData(FileTransferOption.Rename, "log.2024.txt", "new", "^log\\.2024-[0-9]{8}-[0-9]{6}\\.txt$")]
		public void UploadOntoAnExistingFileFollowsItsOption(FileTransferOption option, string name, string stored, string keptAs)
		{
			using (FtpPeer peer = new FtpPeer())
			{
				File.WriteAllText(Path.Combine(peer.Folder, name), "old");
				string upload = Local(name, "new");
				try
				{
					FtpUpLoader uploader = new FtpUpLoader(peer.Host, "/", FtpPeer.User, FtpPeer.Password);
					uploader.LocalFilePath = upload;
					uploader.RemoteFileName = name;
					uploader.UpLoad(option);
					Assert.Equal(stored, File.ReadAllText(Path.Combine(peer.Folder, name)));
					// Every file in the server folder except the target.
					string[] others = Directory.GetFiles(peer.Folder).Where(file => Path.GetFileName(file) != name).ToArray();
					if (keptAs == null)
					{
						Assert.Empty(others);
					}
					else
					{
						// The old file is kept under its name with -yyyyMMdd-HHmmss before the extension.
						Assert.Matches(keptAs, Path.GetFileName(Assert.Single(others)));
						Assert.Equal("old", File.ReadAllText(others[0]));
					}
				}
				finally
				{
					File.Delete(upload);
				}
			}
		}

		[Theory]
		[InlineData("values.txt", "^values-[0-9]{8}-[0-9]{6}\\.txt$")]
		[InlineData("values", "^values-[0-9]{8}-[0-9]{6}$")]
		public void DownloadWithRenameKeepsTheOldLocalFileBesideIt(string name, string keptAs)
		{
			using (FtpPeer peer = new FtpPeer())
			{
				File.WriteAllText(Path.Combine(peer.Folder, name), "new");
				// The check that exactly one other file exists relies on this folder holding
				// nothing before the test.
				string folder = Peers.NewFolder();
				try
				{
					FtpUpLoader uploader = new FtpUpLoader(peer.Host, "/", FtpPeer.User, FtpPeer.Password);
					uploader.LocalFilePath = Path.Combine(folder, name);
					File.WriteAllText(uploader.LocalFilePath, "old");
					// On a download Rename acts on the local side: the old local file is kept
					// under a timestamped name and the new one takes its place.
					uploader.Download(FileTransferOption.Rename);
					Assert.Equal("new", File.ReadAllText(uploader.LocalFilePath));
					string kept = Assert.Single(Directory.GetFiles(folder).Where(file => Path.GetFileName(file) != name));
					Assert.Matches(keptAs, Path.GetFileName(kept));
					Assert.Equal("old", File.ReadAllText(kept));
				}
				finally
				{
					Directory.Delete(folder, true);
				}
			}
		}

		[Fact]
		public void RenameOrDeleteOfAMissingFileThrowsFileNotFound()
		{
			using (FtpPeer peer = new FtpPeer())
			{
				File.WriteAllText(Path.Combine(peer.Folder, "kept.txt"), "kept");
				FtpUpLoader uploader = new FtpUpLoader(peer.Host, "/", FtpPeer.User, FtpPeer.Password);
				Assert.Throws<FileNotFoundException>(() => uploader.RenameTargetFile("missing.txt", "other.txt"));
				Assert.Throws<FileNotFoundException>(() => uploader.DeletTargetFile("missing.txt"));
				// Both failed calls left the server untouched: the one file there keeps its
				// content.
				Assert.Equal("kept", File.ReadAllText(Path.Combine(peer.Folder, "kept.txt")));
				Assert.Single(Directory.GetFiles(peer.Folder));
			}
		}

		[Fact]
		public void UploadWithWrongCredentialsFails()
		{
			using (FtpPeer peer = new FtpPeer())
			{
				string upload = Local("data.txt", "data");
				try
				{
					FtpUpLoader uploader = new FtpUpLoader(peer.Host, "/", FtpPeer.User, "wrong");
					uploader.RemoteFileName = "data.txt";
					ApplicationException thrown = Assert.Throws<ApplicationException>(() => uploader.UpLoad(upload));
					// The FTP reply code 530, not logged in, sits two exceptions deep inside the
					// ApplicationException.
					Assert.Contains("530", thrown.InnerException.InnerException.Message);
					// Nothing was stored once the login had failed.
					Assert.Empty(Directory.GetFiles(peer.Folder));
				}
				finally
				{
					File.Delete(upload);
				}
			}
		}

		[Fact]
		public void CloneKeepsItsCertificatesOutOfOtherConfigurations()
		{
			FtpUpLoaderConfiguration configuration = new FtpUpLoaderConfiguration();
			configuration.ClientCertificates = new X509CertificateCollection { new X509Certificate() };
			FtpUpLoaderConfiguration copy = configuration.Clone();
			Assert.Single(copy.ClientCertificates);
			// A configuration made afterwards still starts with an empty list, so certificates
			// added to one configuration reach no other.
			Assert.Empty(new FtpUpLoaderConfiguration().ClientCertificates);
		}

		[Fact]
		public void UploaderTextMasksItsPassword()
		{
			string text = new FtpUpLoader("127.0.0.1", "/", FtpPeer.User, FtpPeer.Password).ToString();
			// ToString shows the password only as four asterisks.
			Assert.Contains("Password=****", text);
			Assert.DoesNotContain(FtpPeer.Password, text);
		}

		[Fact]
		public void ConfigurationLoadsItsClientCertificateFromTheNamedFile()
		{
			// A self-signed DER certificate for CN=ftp.
			string path = Local("client.cer");
			File.WriteAllBytes(path, Convert.FromBase64String("MIHYMIGLAhQ56SLlqiM5pb6iANFvnKQVI7E4nDAFBgMrZXAwDjEMMAoGA1UEAwwDZnRwMCAXDTI2MTIxNzE1NTYwOFoYDzIxMjYxMTIzMTU1NjA4WjAOMQwwCgYDVQQDDANmdHAwKjAFBgMrZXADIQCH6J5c0OYHvVl4g4sLqVfYA1AuSwGBk/uJcm2SigpVGzAFBgMrZXADQQA59Qqn0rqbVZJeTkgxH3EJEJWCMVbwKs9tkFd7RFGVup6gOJiE+8y/wLuuigLoJIG8UgVIvO6dEeNH9HpQM4gJ"));
			try
			{
				FtpUpLoaderConfiguration fromXml = new FtpUpLoaderConfiguration();
				// In XML the ClientCertificates element holds the path of a certificate file, and
				// ReadXml loads the certificate from it.
				string xml = "<FtpUpLoaderConfiguration><ClientCertificates>" + path + "</ClientCertificates></FtpUpLoaderConfiguration>";
				using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
				{
					fromXml.ReadXml(reader);
				}
				Assert.Equal("CN=ftp", ((X509Certificate)Assert.Single(fromXml.ClientCertificates)).Subject);

				FtpUpLoaderConfiguration fromTable = new FtpUpLoaderConfiguration();
				// The Hashtable route takes the same path under the XML_ClientCertificates key and
				// must yield the same single certificate.
				fromTable.FromHashtable(new Hashtable { { FtpUpLoaderConfiguration.XML_ClientCertificates, path } });
				Assert.Equal("CN=ftp", ((X509Certificate)Assert.Single(fromTable.ClientCertificates)).Subject);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
