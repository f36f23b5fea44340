using System;
using System.ComponentModel;
using System.Net;
using System.Net.Cache;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace CommonLibrary
{
	/// <summary>
	/// manages data xml files
	/// </summary>
	public interface IDataManager : INotifyPropertyChanged, IDisposable
	{
		void Load();
		void Save();
		void Reset();
		void Upgrade();
		void Import(string path);
		void Export(string path);
	}

	/// <summary>
	/// Unknown is the case when a listing line matches neither style.
	/// </summary>
	public enum FileListStyle { UnixStyle = 0, WindowsStyle = 1, Unknown = 2 }

	/// <summary>
	/// Action when the target file already exists.
	/// </summary>
	public enum FileTransferOption { Abort = 0, Overwrite = 1, Rename = 2 }

	/// <summary>
	/// Mirrors the FtpWebRequest properties, so values map across one to one.
	/// </summary>
	public interface IFtpUpLoaderConfiguration
	{
		string Password { get; set; }
		string UserName { get; set; }
		RequestCachePolicy DefaultCachePolicy { get; set; }
		X509CertificateCollection ClientCertificates { get; set; }
		bool EnableSsl { get; set; }
		bool KeepAlive { get; set; }
		IWebProxy Proxy { get; set; }
		/// <summary>
		/// Milliseconds, as FtpWebRequest uses.
		/// </summary>
		int ReadWriteTimeout { get; set; }
		int Timeout { get; set; }
		bool UseBinary { get; set; }
		bool UsePassive { get; set; }
	}

	public static class AsciiCharacters
	{
		/// <summary>
		/// Not ASCII despite the class name; '°' is U+00B0, so the encoding used matters when
		/// writing it.
		/// </summary>
		public const char Degree = '°';
	}

	public static class AsciiEscapeSequences
	{
		/// <summary>
		/// Defines the ASCII Bell character
		/// </summary>
		public const char BELL = '\a';

		/// <summary>
		/// Defines the ASCII Backspace character
		/// </summary>
		public const char BACKSPACE = '\b';

		/// <summary>
		/// Defines the ASCII Horizontal Tab character
		/// </summary>
		public const char HORIZONTAL_TAB = '\t';

		/// <summary>
		/// Defines the ASCII Line Feed character
		/// </summary>
		public const char LINE_FEED = '\n';

		/// <summary>
		/// Defines the ASCII Vertical Tab character
		/// </summary>
		public const char VERTICAL_TAB = '\v';

		/// <summary>
		/// Defines the ASCII Form Feed character
		/// </summary>
		public const char FORM_FEED = '\f';

		/// <summary>
		/// Defines the ASCII Carriage Return character
		/// </summary>
		public const char CARRIAGE_RETURN = '\r';

		/// <summary>
		/// Defines the ASCII Single Quotation Mark character
		/// </summary>
		public const char SINGLE_QUOTATION_MARK = '\'';

		/// <summary>
		/// Defines the ASCII Double Quotation Mark character
		/// </summary>
		public const char DOUBLE_QUOTATION_MARK = '\"';

		/// <summary>
		/// Defines the ASCII Backslash character
		/// </summary>
		public const char BACKSLASH = '\\';
	}
}
