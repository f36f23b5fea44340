/*
 * Provides a static tracing layer over a TraceSource named "Debugging" and the static Trace
 * listeners, and rotates size-capped trace log files. TRACE_EVENT is the main entry point: on its
 * first call it runs INITIALIZE, which builds the source and reads listener filters, then
 * CHECK_SIZE, which backs up and deletes an oversized TraceLogLocal.txt or TraceLogGlobal.txt,
 * then a one-time environment dump and test events. Shared static flags coordinate this: backingUp
 * makes the entry points return while logs are closed for rotation, Initialized and OkToTrace gate
 * writing, and closed and traceSource record what trace_close has shut. Calls to methods marked
 * Conditional("TRACE") are dropped from callers built without the TRACE symbol. The closing region
 * holds integer event ids for callers, each one a TraceEventType flag value.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Configuration;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.IO.IsolatedStorage;
using CommonLibrary.Properties;

namespace CommonLibrary
{
    public class Debugging
    {
        public const long DEFAULT_MAXIMUM_FILE_LENGTH = 5000000; //5,000,000 bytes
        /// <summary>
        /// Aliases of the TraceEventType members with the same values, so callers can pass
        /// Debugging.Error and the like straight to TRACE_EVENT.
        /// </summary>
        public const TraceEventType Critical = TraceEventType.Critical;
        public const TraceEventType Error = TraceEventType.Error;
        public const TraceEventType Information = TraceEventType.Information;
        public const TraceEventType Resume = TraceEventType.Resume;
        public const TraceEventType Start = TraceEventType.Start;
        public const TraceEventType Stop = TraceEventType.Stop;
        public const TraceEventType Suspend = TraceEventType.Suspend;
        public const TraceEventType Transfer = TraceEventType.Transfer;
        public const TraceEventType Verbose = TraceEventType.Verbose;
        public const TraceEventType Warning = TraceEventType.Warning;

        private static bool debug = false;
        public static bool Debug
        {
            get
            {
                return debug;
            }
        }

        /// <summary>
        /// INITIALIZE builds the TraceSource under this name, and its listeners and switch level
        /// come from the system.diagnostics source entry with the same name, so renaming it
        /// detaches the configured listeners.
        /// </summary>
        static string TraceSourceName = "Debugging";
        static string ProductName = "", CompanyName = "";
        /// <summary>
        /// Initialized is set by INITIALIZE and cleared by TRACE_CLOSE; while it is false, the next
        /// TRACE_EVENT runs the startup sequence. OkToTrace gates every write in TRACE_EVENT and is
        /// cleared by a listener without a filter or by an IOException while writing.
        /// </summary>
        public static bool Initialized = false;
        public static bool OkToTrace = false;
        /// <summary>
        /// Copied by INITIALIZE from the EventTypeFilter of a TextWriterTraceListener that is not a
        /// ConsoleTraceListener; the last such listener scanned wins, and it stays Off if none has
        /// that filter.
        /// </summary>
        public static SourceLevels EventType = SourceLevels.Off;

        /// <summary>
        /// Null until INITIALIZE and again after trace_close; TRACE_EVENT returns without writing
        /// while it is null.
        /// </summary>
        static TraceSource traceSource = null;
        /// <summary>
        /// True only while CHECK_SIZE is rotating logs; TRACE_EVENT returns at once, and the
        /// methods taking _override return unless passed true, so rotation's own reinitialization
        /// can run while other calls are held off.
        /// </summary>
        static bool backingUp = false;
        /// <summary>
        /// One-shot flag for the environment dump and test events that TRACE_EVENT emits after the
        /// first initialization; CHECK_SIZE saves it, clears it while working and restores it if
        /// nothing was rotated.
        /// </summary>
        static bool showInitializationData = true;

        /// <summary>
        /// Creates a fresh TraceSource, records the directory of a file-backed text listener, then
        /// checks each static Trace listener for an EventTypeFilter before enabling writes. It also
        /// resets closed so that a later trace_close closes the Trace listeners again. The early
        /// return keeps it from reopening logs during rotation; CHECK_SIZE and DELETE_TRACELOG pass
        /// true to reinitialize after closing them.
        /// </summary>
        [Conditional("TRACE")]
        public static void INITIALIZE(bool _override = false)
        {
            if (backingUp && (!_override)) return;

            Initialized = true;
            closed = false;

            // Cached for message prefixes; ProductName is placed before each Critical, Start, Stop
            // and similar line that TRACE_EVENT writes.
            CompanyName = Application.CompanyName;
            ProductName = Application.ProductName;

            traceSource = new TraceSource(TraceSourceName);
            if (traceSource != null)
            {
                // Every TextWriterTraceListener is examined, and its filter is read before the
                // writer checks below, so a listener writing to a non-file stream still supplies
                // EventType.
                foreach (TraceListener item in traceSource.Listeners)
                {
                    if (!(item is TextWriterTraceListener))
                        continue;

                    TextWriterTraceListener item2 = item as TextWriterTraceListener;
                    if (!(item2 is ConsoleTraceListener) && item2.Filter is EventTypeFilter) EventType = ((EventTypeFilter)item2.Filter).EventType;

                    //Using a TextWriterTraceListener we can write the trace information to any stream, file or stand out writer.
                    //Because the TextWriterTraceListener also has a Writer property that exposes the underlying TextWriter,
                    //you can gain access to it to check the stream type to ensure that data can get written.
                    //Access the TextWriterTraceListener writer property to check type & if file get the file naame and directory
                    if (!(item2.Writer is StreamWriter))
                        continue;

                    StreamWriter Writer = item2.Writer as StreamWriter;

                    // Narrowing to a FileStream is what makes the Name read below a path on disk;
                    // writers over other kinds of stream are skipped.
                    if (!(Writer.BaseStream is FileStream))
                        continue;

                    // FileStream.Name is the full file name; it is cut to its directory, which
                    // GET_TRACE_LOGFILE_PATH searches last for TraceLogLocal.txt. With several
                    // file listeners the last one scanned sets it.
                    textWriterTraceListenerPath = ((FileStream)Writer.BaseStream).Name; //full path & file name
                    if (!String.IsNullOrEmpty(textWriterTraceListenerPath))
                        textWriterTraceListenerPath = Path.GetDirectoryName(textWriterTraceListenerPath);
                }
            }

            // Writing is enabled before the listener scan; the first Trace listener whose filter
            // is null turns it off again and ends the scan, so later listeners go unreported. Each
            // listener that passes is announced once through Trace.WriteLine and once as a
            // Critical event with id 1 on the source.
            OkToTrace = true;
            Trace.WriteLine("Build Configuration: Release");
            foreach (TraceListener item in Trace.Listeners)
            {
                EventTypeFilter evType = (EventTypeFilter)item.Filter;
                if (evType == null)
                {
                    Trace.WriteLine(ProductName + " " + TraceEventType.Critical.ToString() + ": NULL TraceListener filter. Check App.config file. Trace listener: " + item.ToString());
                    OkToTrace = false;
                    return;
                }
                string message = " Trace listener: " + item.ToString() + ", Filter: " + evType.ToString() + ", initializeData: " + evType.EventType.ToString();
                Trace.WriteLine(ProductName + message);
                traceSource.TraceEvent(TraceEventType.Critical, 1, message);
            }
        }
        /// <summary>
        /// Managed layout of the structure RtlGetVersion fills; field order and sizes must stay as
        /// they are, with CSDVersion marshalled inline as 128 UTF-16 characters, because the native
        /// side writes each field at a fixed offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct OSVERSIONINFOEX
        {
            internal int OSVersionInfoSize;
            internal int MajorVersion;
            internal int MinorVersion;
            internal int BuildNumber;
            internal int PlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string CSDVersion;
            internal ushort ServicePackMajor;
            internal ushort ServicePackMinor;
            internal short SuiteMask;
            internal byte ProductType;
            internal byte Reserved;
        };

        /// <summary>
        /// Imported from ntdll; it returns an NTSTATUS, where zero means success, and getOsVersion
        /// calls it to read the OS version.
        /// </summary>
        [DllImport("ntdll.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [System.Security.SecurityCritical]
        internal static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

        /// <summary>
        /// Main write path. It returns at once during rotation. On the first call after startup or
        /// TRACE_CLOSE it initializes and checks log sizes, and at most once per run it dumps
        /// environment data and test events. Each event is then written twice: a form chosen by its
        /// type goes to the static Trace listeners, and the raw message with its id goes to the
        /// TraceSource, whose own switch and filters decide what is kept.
        /// </summary>
        [Conditional("TRACE")]
        public static void TRACE_EVENT(TraceEventType traceEventType, int id, string message)
        {
            if (backingUp) return;
            if (!Initialized)
            {
                INITIALIZE(false);
                // CHECK_SIZE runs after INITIALIZE so the trace source exists when it closes and
                // reopens the logs; if it rotated, it has already re-dumped the data and left
                // showInitializationData false, which skips the block below.
                CHECK_SIZE(false);
                if (showInitializationData)
                {
                    // Cleared before the calls below because TRACE_TEST re-enters TRACE_EVENT; by
                    // then Initialized is true, so each nested call goes straight to writing.
                    showInitializationData = false;
                    SHOW_TRACE_DATA(false);
                    TRACE_TEST(false);
                }
            }


            // Both checks are needed: OkToTrace may be false after a filterless listener or an
            // IOException, and traceSource is null after trace_close until the next INITIALIZE.
            if (!OkToTrace) return;
            if (traceSource == null) return;

            try
            {
                // Critical and the activity types Start, Stop, Suspend, Resume and Transfer become
                // "ProductName Type: message" lines; e.g. Start with "Loading" under a product
                // named App gives "App Start: Loading". Error, Warning and Information use the
                // matching Trace helpers, and Verbose writes nothing to the Trace listeners,
                // reaching only the TraceSource below.
                switch (traceEventType)
                {
                    case TraceEventType.Critical:
                        Trace.WriteLine(ProductName + " " + TraceEventType.Critical.ToString() + ": " + message);
                        break;
                    case TraceEventType.Error:
                        Trace.TraceError(message);
                        break;
                    case TraceEventType.Warning:
                        // The message is passed as plain text, so braces in it are written as they
                        // are.
                        Trace.TraceWarning(message);
                        break;
                    case TraceEventType.Information:
                        Trace.TraceInformation(TraceEventType.Information.ToString() + ": " + message);
                        break;
                    case TraceEventType.Verbose:
                        break;
                    case TraceEventType.Resume:
                        Trace.WriteLine(ProductName + " " + TraceEventType.Resume.ToString() + ": " + message);
                        break;
                    case TraceEventType.Start:
                        Trace.WriteLine(ProductName + " " + TraceEventType.Start.ToString() + ": " + message);
                        break;
                    case TraceEventType.Stop:
                        Trace.WriteLine(ProductName + " " + TraceEventType.Stop.ToString() + ": " + message);
                        break;
                    case TraceEventType.Suspend:
                        Trace.WriteLine(ProductName + " " + TraceEventType.Suspend.ToString() + ": " + message);
                        break;
                    case TraceEventType.Transfer:
                        Trace.WriteLine(ProductName + " " + TraceEventType.Transfer.ToString() + ": " + message);
                        break;
                    default:
                        Trace.WriteLine("default: " + message);
                        break;
                }
                // Runs for every type, Verbose included, and passes the caller's id unchanged.
                traceSource.TraceEvent(traceEventType, id, message);
            }
            catch (IOException ioe)
            {
                OkToTrace = false; //release to stop error loop
                // Only IOException is caught here; other exceptions from listeners reach the
                // caller. The application is asked to exit first, and the error box, which carries
                // the IO message, is shown after that request.
                string errmsg = "An error occurred while writing to a file. Please free up some disk space and launch the application again." + Environment.NewLine + Application.ProductName.ToString() + " will now exit." + Environment.NewLine + "Error:" + Environment.NewLine + ioe.Message;
                String msg2 = "Error Writing to File";
                MessageBoxIcon img = MessageBoxIcon.Error;
                MessageBoxButtons btn = MessageBoxButtons.OK;
                Application.Exit();
                System.Windows.Forms.MessageBox.Show(errmsg, msg2, btn, img);
            }
        }

        /// <summary>
        /// Instance wrapper whose ten settable properties start at the matching TraceEventType
        /// values. Constructing one logs a Verbose event with id 16, which runs first-use
        /// initialization if tracing has not started. Inside the class these property names hide
        /// the outer constants of the same names.
        /// </summary>
        public class TraceEvents
        {
            private const string className = "TraceEvents";
            public TraceEvents()
            {
                string methodName = "::TraceEvents";
                TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

                Critical = System.Diagnostics.TraceEventType.Critical;
                Error = System.Diagnostics.TraceEventType.Error;
                Information = System.Diagnostics.TraceEventType.Information;
                Resume = System.Diagnostics.TraceEventType.Resume;
                Start = System.Diagnostics.TraceEventType.Start;
                Stop = System.Diagnostics.TraceEventType.Stop;
                Suspend = System.Diagnostics.TraceEventType.Suspend;
                Transfer = System.Diagnostics.TraceEventType.Transfer;
                Verbose = System.Diagnostics.TraceEventType.Verbose;
                Warning = System.Diagnostics.TraceEventType.Warning;
            }
            public TraceEventType Critical { get; set; }
            public TraceEventType Error { get; set; }
            public TraceEventType Information { get; set; }
            public TraceEventType Resume { get; set; }
            public TraceEventType Start { get; set; }
            public TraceEventType Stop { get; set; }
            public TraceEventType Suspend { get; set; }
            public TraceEventType Transfer { get; set; }
            public TraceEventType Verbose { get; set; }
            public TraceEventType Warning { get; set; }
        }

        /// <summary>
        /// Emits one event of each of the ten TraceEventType values through TRACE_EVENT, each with
        /// an id equal to that type's flag value, from Critical 1 to Transfer 4096, so the log
        /// shows which severities the configured filters let through. The Verbose test reaches only
        /// the TraceSource, since TRACE_EVENT writes nothing to Trace for Verbose.
        /// </summary>
        [Conditional("TRACE")]
        public static void TRACE_TEST(bool _override = false)
        {
            if (backingUp && (!_override)) return;
            TRACE_EVENT(TraceEventType.Critical, 1, "Critical Trace Test");
            TRACE_EVENT(TraceEventType.Error, 2, "Error Trace Test");
            TRACE_EVENT(TraceEventType.Warning, 4, "Warning Trace Test");
            TRACE_EVENT(TraceEventType.Information, 8, "Information Trace Test");
            TRACE_EVENT(TraceEventType.Verbose, 16, "Verbose Trace Test");
            TRACE_EVENT(TraceEventType.Stop, 512, "Stop Trace Test");
            TRACE_EVENT(TraceEventType.Start, 256, "Start Trace Test");
            TRACE_EVENT(TraceEventType.Suspend, 1024, "Suspend Trace Test");
            TRACE_EVENT(TraceEventType.Transfer, 4096, "Transfer Trace Test");
            TRACE_EVENT(TraceEventType.Resume, 2048, "Resume Trace Test");
        }
        /// <summary>
        /// Pairs each TRACE_EVENT test with direct calls to the static Trace methods, so output of
        /// the two paths lands side by side in the same listeners. Trace.WriteLine with a second
        /// argument prefixes the line with that category, e.g. "Stop: Stop Trace Test (Old
        /// Trace.Write Interface)". TraceError, TraceWarning and TraceInformation take the type
        /// name here as a format argument, and the text has no placeholder for it, so it does not
        /// appear.
        /// </summary>
        [Conditional("TRACE")]
        public static void TRACE_DIAGNOSTICS(bool _override = false)
        {
            if (backingUp && (!_override)) return;
            Trace.WriteLine("Critical Trace Test (Old Trace.Write Interface)", TraceEventType.Critical.ToString());
            TRACE_EVENT(TraceEventType.Critical, 1, "Critical Trace Test");

            Trace.TraceError("Error Trace Test (Old Trace.TraceError Interface)", TraceEventType.Error.ToString());
            Trace.WriteLine("Error Trace Test (Old Trace.Write Interface)", TraceEventType.Error.ToString());
            TRACE_EVENT(TraceEventType.Error, 2, "Error Trace Test");

            Trace.TraceWarning("Warning Trace Test (Old Trace.TraceWarning Interface)", TraceEventType.Warning.ToString());
            Trace.WriteLine("Warning Trace Test (Old Trace.Write Interface)", TraceEventType.Warning.ToString());
            TRACE_EVENT(TraceEventType.Warning, 4, "Warning Trace Test");

            Trace.TraceInformation("Information Trace Test (Old Trace.TraceInformation Interface)", TraceEventType.Verbose.ToString());
            Trace.WriteLine("Information Trace Test (Old Trace.Write Interface)", TraceEventType.Verbose.ToString());
            TRACE_EVENT(TraceEventType.Verbose, 16, "Information Trace Test");

            Trace.WriteLine("Verbose Trace Test (Old Trace.Write Interface)", TraceEventType.Verbose.ToString());
            TRACE_EVENT(TraceEventType.Verbose, 16, "Verbose Trace Test");

            Trace.WriteLine("Stop Trace Test (Old Trace.Write Interface)", TraceEventType.Stop.ToString());
            TRACE_EVENT(TraceEventType.Stop, 512, "Stop Trace Test");

            Trace.WriteLine("Start Trace Test (Old Trace.Write Interface)", TraceEventType.Start.ToString());
            TRACE_EVENT(TraceEventType.Start, 256, "Start Trace Test");

            Trace.WriteLine("Suspend Trace Test (Old Trace.Write Interface)", TraceEventType.Suspend.ToString());
            TRACE_EVENT(TraceEventType.Suspend, 1024, "Suspend Trace Test");

            Trace.WriteLine("Transfer Trace Test (Old Trace.Write Interface)", TraceEventType.Transfer.ToString());
            TRACE_EVENT(TraceEventType.Transfer, 4096, "Transfer Trace Test");

            Trace.WriteLine("Resume Trace Test (Old Trace.Write Interface)", TraceEventType.Resume.ToString());
            TRACE_EVENT(TraceEventType.Resume, 2048, "Resume Trace Test");

        }
        /// <summary>
        /// Builds one multi-line report of OS, application, path and tracing state and writes it as
        /// a single Critical event with id 1 straight to the TraceSource. This bypasses TRACE_EVENT
        /// and its backingUp check, which lets CHECK_SIZE call it mid-rotation. Each try block
        /// appends an error line instead of throwing, so a failure loses the rest of its own block
        /// while later blocks still run.
        /// </summary>
        [Conditional("TRACE")]
        public static void SHOW_TRACE_DATA(bool _override = false)
        {
            if (backingUp && (!_override)) return;

            string message = String.Empty;
            try
            {
                message += Environment.NewLine + "OS Version: " + getOsVersion();
                message += Environment.NewLine + "Application.CompanyName: " + Application.CompanyName;
                message += Environment.NewLine + "Application.ProductName: " + Application.ProductName;
                message += Environment.NewLine + "Application.ProductVersion: " + Application.ProductVersion;
                message += Environment.NewLine + "Application.ExecutablePath: " + Environment.NewLine + Application.ExecutablePath;
                message += Environment.NewLine + "Application.StartupPath: " + Environment.NewLine + Application.StartupPath;
                // The Application app-data path properties create their folders when missing; they
                // are read only when no debugger is attached, and a marker line is written
                // otherwise.
                if (!System.Diagnostics.Debugger.IsAttached)
                {
                    message += Environment.NewLine + "Application.CommonAppDataPath: " + Environment.NewLine + Application.CommonAppDataPath;
                    message += Environment.NewLine + "Application.LocalUserAppDataPath: " + Environment.NewLine + Application.LocalUserAppDataPath;
                    message += Environment.NewLine + "Application.UserAppDataPath: " + Environment.NewLine + Application.UserAppDataPath;
                }
                else
                {
                    message += Environment.NewLine + "System.Diagnostics.Debugger.IsAttached == true";
                }
                message += Environment.NewLine + "TempPath: " + Environment.NewLine + Path.GetTempPath();
                message += Environment.NewLine + "TraceSourceName: " + TraceSourceName;
                message += Environment.NewLine + "OkToTrace: " + OkToTrace.ToString();
                message += Environment.NewLine + "Initialized: " + Initialized.ToString();
                // traceSource is dereferenced here; if it is null, the exception lands in the
                // catch below, and the lines from here to the end of this block are replaced by
                // one error line.
                message += Environment.NewLine + "traceSource: " + traceSource.ToString();
                message += Environment.NewLine + "traceSource.Name: " + traceSource.Name.ToString();
                message += Environment.NewLine + "traceSource.Switch: " + traceSource.Switch.ToString();
                message += Environment.NewLine + "textWriterTraceListenerPath: " + textWriterTraceListenerPath;
                message += Environment.NewLine + "IsolatedStorageFile.IsEnabled: " + IsolatedStorageFile.IsEnabled.ToString();
                if (IsolatedStorageFile.IsEnabled)
                {
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // VirtualStore mirror of the install folder: Substring(2) drops the drive
                    // letter and colon, so a StartupPath of C:\Program Files\App gives
                    // LocalApplicationData\VirtualStore\Program Files\App.
                    // GET_ISOLATED_STORAGE_FILE_PATH builds the same string.
                    message += Environment.NewLine + "IsolatedStorageFile location: " + folder + "\\VirtualStore" + Application.StartupPath.Substring(2);
                }
            }
            catch (Exception e)
            {
                message += Environment.NewLine + "Error: " + e.Message;
            }
            try
            {
                // Opens the per-user configuration and reports the folder holding its file,
                // cutting FilePath at the last backslash.
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                string folder = config.FilePath.Substring(0, config.FilePath.LastIndexOf('\\'));
                message += Environment.NewLine + "ConfigurationUserLevel location: " + folder;
            }
            catch (ConfigurationErrorsException cce)
            {
                // The exception names the config file that failed to load; if that file exists, it
                // is deleted, the SettingUpgrade setting is set true and saved, and the
                // configuration is opened again to report its folder. A failure during this
                // recovery is appended to the report rather than thrown.
                message += Environment.NewLine + "ConfigurationUserLevel location: error: " + cce.Message;
                if (File.Exists(cce.Filename))
                {
                    try
                    {
                        message += Environment.NewLine + "ConfigurationUserLevel location: deleting file: " + cce.Filename;
                        File.Delete(cce.Filename);
                        message += Environment.NewLine + "ConfigurationUserLevel location: force upgrade from previous version";
                        Settings.Default.SettingUpgrade = true;
                        Settings.Default.Save();
                        Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                        string folder = config.FilePath.Substring(0, config.FilePath.LastIndexOf('\\'));
                        message += Environment.NewLine + "ConfigurationUserLevel location: " + folder;
                    }
                    catch (Exception e)
                    {
                        message += Environment.NewLine + "ConfigurationUserLevel location: error: " + e.Message;
                    }
                }

            }
            catch (Exception e)
            {
                message += Environment.NewLine + "ConfigurationUserLevel location: error: " + e.Message;
            }

            try
            {
                foreach (StringDictionary stringDictionary in traceSource.Attributes)
                    message += Environment.NewLine + "traceSource.Attributes: " + stringDictionary.ToString();

                // Same filter report as INITIALIZE, except that a listener without a filter is
                // noted and the scan continues instead of tracing being disabled.
                foreach (TraceListener item in Trace.Listeners)
                {
                    EventTypeFilter evType = (EventTypeFilter)item.Filter;
                    if (evType == null)
                    {
                        message += Environment.NewLine + "NULL TraceListener filter. Check App.config file. Trace listener: " + item.ToString();
                        continue;
                    }
                    message += Environment.NewLine + "Trace listener: " + item.ToString() + ", Filter: " + evType.ToString() + ", initializeData: " + evType.EventType.ToString();
                }
            }
            catch (Exception e)
            {
                message += Environment.NewLine + "Error: " + e.Message;
            }

            try
            {
                // The whole report goes out as one event, so it appears as a single multi-line
                // entry in each listener that accepts Critical.
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 1, message);
            }
            catch (Exception e)
            {
                message += Environment.NewLine + "Trace listener: Error: " + e.Message;
            }
        }

        /// <summary>
        /// Returns "major.minor.build" from RtlGetVersion; e.g. 10, 0 and 19045 give "10.0.19045".
        /// The size field must be set before the call, since the native side reads it to know which
        /// structure it was given. A non-zero status, or any exception such as failure to load the
        /// entry point, falls back to Environment.OSVersion.Version.
        /// </summary>
        private static string getOsVersion()
        {
            try
            {
                OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
                osVersionInfo.OSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                int errorCode = RtlGetVersion(ref osVersionInfo);
                if (errorCode != 0)
                    return Environment.OSVersion.Version.ToString();
                else
                    return String.Format("{0}.{1}.{2}", osVersionInfo.MajorVersion, osVersionInfo.MinorVersion, osVersionInfo.BuildNumber);
            }
            catch (Exception)
            {
                return Environment.OSVersion.Version.ToString();
            }
        }
        /// <summary>
        /// File names looked for in each candidate folder; GET_TRACE_LOGFILE_PATH prefers the local
        /// name over the global one, and CHECK_SIZE checks both.
        /// </summary>
        public const string DEFAULT_TRACE_FILE_LOCAL_NAME = "TraceLogLocal.txt";
        public const string DEFAULT_TRACE_FILE_GLOBAL_NAME = "TraceLogGlobal.txt";

        /// <summary>
        /// Default size cap in bytes, used by CHECK_TRACELOG_SIZE when the configured maximum is
        /// zero or negative.
        /// </summary>
        public const long MAXIMUM_TRACE_FILE_LENGTH = 5000000;

        /// <summary>
        /// Returns the folder of the first log found in this order: the local name in the
        /// VirtualStore folder, then in the install folder, the global name in VirtualStore, then
        /// in the install folder, and last the local name in the listener directory INITIALIZE
        /// recorded. It returns an empty string when none exists, and callers then join it to a
        /// file name with a leading backslash, giving e.g. "\TraceLogLocal.txt".
        /// </summary>
        public static string GET_TRACE_LOGFILE_PATH()
        {
            //set default path
            string folder = string.Empty; 

            string installFolder = GET_APPLICATION_FILE_PATH();
            string isolatedFolder = GET_ISOLATED_STORAGE_FILE_PATH();

            if (File.Exists(isolatedFolder + @"\" + DEFAULT_TRACE_FILE_LOCAL_NAME)) folder = isolatedFolder; //creator/user folder
            else if (File.Exists(installFolder + @"\" + DEFAULT_TRACE_FILE_LOCAL_NAME)) folder = installFolder;
            else if (File.Exists(isolatedFolder + @"\" + DEFAULT_TRACE_FILE_GLOBAL_NAME)) folder = isolatedFolder;
            else if (File.Exists(installFolder + @"\" + DEFAULT_TRACE_FILE_GLOBAL_NAME)) folder = installFolder;
            else if (File.Exists(textWriterTraceListenerPath + @"\" + DEFAULT_TRACE_FILE_LOCAL_NAME)) folder = textWriterTraceListenerPath;

            return folder;
        }
        /// <summary>
        /// Install folder, taken from Application.StartupPath.
        /// </summary>
        public static string GET_APPLICATION_FILE_PATH()
        {
            return Application.StartupPath;
        }
        /// <summary>
        /// Mirror of the install folder under LocalApplicationData\VirtualStore, built the same way
        /// as in SHOW_TRACE_DATA; the path is returned without checking that it exists.
        /// </summary>
        public static string GET_ISOLATED_STORAGE_FILE_PATH()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string path = folder + "\\VirtualStore" + Application.StartupPath.Substring(2);
            return path;
        }
        /// <summary>
        /// Rotates the local and global logs in the folder GET_TRACE_LOGFILE_PATH picks, each when
        /// it has reached the size cap. backingUp is set for the whole run, so TRACE_EVENT and
        /// calls without override return while files are closed. Tracing is closed before each
        /// deletion and reinitialized once at the end if anything was closed; otherwise the saved
        /// showInitializationData is restored, since this method cleared it to hold off the startup
        /// dump while working.
        /// </summary>
        [Conditional("TRACE")]
        public static void CHECK_SIZE(bool _override = false)
        {
            if (backingUp && (!_override)) return;
            backingUp = true;
            bool isClosed = false;
            bool initData = showInitializationData;
            showInitializationData = false;
            string folder = GET_TRACE_LOGFILE_PATH();
            string path = folder + @"\" + DEFAULT_TRACE_FILE_LOCAL_NAME;
            bool itemExists = CHECK_TRACELOG_SIZE(path);
            if (itemExists)
            {
                isClosed = trace_close(); //close tracelogs for delete and create
                DELETE_TRACELOG(path, true);
            }
            path = folder + @"\" + DEFAULT_TRACE_FILE_GLOBAL_NAME;
            itemExists = CHECK_TRACELOG_SIZE(path);
            if (itemExists)
            {
                // The OR keeps a true from the first log: if both logs are oversized, this second
                // trace_close finds everything already closed and returns false, and the OR keeps
                // isClosed true so the reinitialization below still runs.
                isClosed = trace_close() || isClosed; //close tracelogs for delete and create
                DELETE_TRACELOG(path, true);
            }
            // Every call below passes true because backingUp is still set; showInitializationData
            // stays false, so TRACE_EVENT does not repeat this dump afterwards.
            if (isClosed)
            {
                isClosed = false;
                INITIALIZE(true);
                SHOW_TRACE_DATA(true);
                TRACE_TEST(true);
            }
            else showInitializationData = initData;
            backingUp = false;
        }
        /// <summary>
        /// Returns true only for an existing file whose length has reached the cap. The cap comes
        /// from DataManager.Instance.SettingEventLogMaximumFileLength and is replaced by
        /// MAXIMUM_TRACE_FILE_LENGTH when not positive; e.g. a 5,000,000-byte file against a
        /// configured 0 is checked against 5,000,000 and returns true, since its length is not
        /// below the cap.
        /// </summary>
        private static bool CHECK_TRACELOG_SIZE(string traceLogName)
        {
            if (!File.Exists(traceLogName))
                return false;

            long maximumFileSize = DataManager.Instance.SettingEventLogMaximumFileLength;
            if (!(maximumFileSize > 0)) maximumFileSize = MAXIMUM_TRACE_FILE_LENGTH;

            FileInfo info = new FileInfo(traceLogName);
            long traceLogLength = info.Length;
            if (traceLogLength < maximumFileSize)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Keeps one backup generation: an existing .bak is deleted, the log is copied to it, then
        /// the log is deleted, so TraceLogLocal.txt becomes TraceLogLocal.txt.bak. Tracing is
        /// closed first so no listener holds the file open. Failures go to the console, since the
        /// trace listeners are closed at this point, and a failed backup does not stop the
        /// deletion. It reinitializes only if its own trace_close shut something, which does not
        /// happen when CHECK_SIZE has already closed everything.
        /// </summary>
        [Conditional("TRACE")]
        static void DELETE_TRACELOG(string traceLogName, bool backup = true)
        {
            bool needReinit = trace_close();
            string backupName = traceLogName + ".bak";
            try
            {
                if (backup)
                {
                    if (File.Exists(backupName))
                    {
                        File.Delete(backupName);
                    }
                    File.Copy(traceLogName, backupName);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to create backup " + backupName + ", " + e.Message);
            }
            try
            {
                File.Delete(traceLogName);
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to delete " + traceLogName + ", " + e.Message);
            }

            if (needReinit)
            {
                //REINITIALIZE TRACING CLOSED LOGS
                needReinit = false;
                INITIALIZE(true);
                showInitializationData = false;
                SHOW_TRACE_DATA(true);
                TRACE_TEST(true);
            }
        }
        /// <summary>
        /// Public shutdown: closes the source and the Trace listeners and clears Initialized, so
        /// the next TRACE_EVENT runs INITIALIZE and CHECK_SIZE again; the startup dump is not
        /// repeated once it has been shown.
        /// </summary>
        [Conditional("TRACE")]
        public static void TRACE_CLOSE()
        {
            Initialized = false;
            trace_close();
        }
        /// <summary>
        /// closed records that Trace.Close has run since the last INITIALIZE, so it is not run
        /// twice; textWriterTraceListenerPath holds the directory INITIALIZE found and is empty
        /// until then.
        /// </summary>
        static bool closed = false;
        static string textWriterTraceListenerPath = String.Empty;
        /// <summary>
        /// Flushes and closes the TraceSource and then the static Trace listeners, each at most
        /// once until INITIALIZE resets them, and returns true if this call closed either. Setting
        /// traceSource to null is what makes TRACE_EVENT skip writing until the next
        /// initialization.
        /// </summary>
        static private bool trace_close()
        {
            bool isClosed = false;
            if (traceSource != null)
            {
                isClosed = true;
                traceSource.Flush();
                traceSource.Close();
                traceSource = null;
                GC.Collect();
                Thread.Sleep(10);    // force preemption of thread to allow file data to get written and flushed before close.
            }
            if (!closed)
            {
                isClosed = true;
                Trace.Flush();
                Trace.Close();
                closed = true;
            }
            return isClosed;
        }
            /// <summary>
        /// Same as TRACE_EVENT(TraceEventType, int, string), with the line number of the caller's
        /// frame as the event id.
        /// </summary>
        [Conditional("TRACE")]
        public static void TRACE_EVENT(TraceEventType traceEventType, StackTrace stackTrace, string message)
        {
            // A null stack trace or a missing frame 0 gives id 0; GetFileLineNumber also yields 0
            // when the trace was captured without file information or symbols are absent.
            StackFrame frame = (stackTrace == null) ? null : stackTrace.GetFrame(0);
            TRACE_EVENT(traceEventType, (frame == null) ? 0 : frame.GetFileLineNumber(), message);
        }

        #region Trace event ids
        // Event ids the callers pass to TRACE_EVENT. Severity names carry the flag value of their
        // TraceEventType, as TRACE_TEST writes them: Critical 1, Error 2, Warning 4,
        // Information 8, Verbose 16, Start 256, Stop 512, Resume 2048.
        public const int mCRITICAL = 1;
        public const int mTRACE_ERROR = 2;
        public const int mTRACE_VERBOSE = 16;
        public const int mTRACE_START = 256;
        public const int mTRACE_STOP = 512;

        /// <summary>
        /// The aliases below reuse the same few values, so an id in the log does not tell which
        /// constant the caller used: ID_METHOD, ResultSuccess, DEBUG and MAX_TRACE all write 16,
        /// and ERROR, EXCEPTION and FAILED_ASSERT all write 2.
        /// </summary>
        public const int ID_METHOD = 16;
        public const int ID_BAD_PARAMETER = 2;
        public const int ResultSuccess = 16;
        public const int ResultConstraintError = 4;
        public const int ERROR = 2;
        public const int WARNING = 4;
        public const int STOP = 512;
        public const int EXCEPTION = 2;
        public const int FAILED_ASSERT = 2;
        public const int MAX_TRACE = 16;
        public const int NORMAL_TRACE = 8;
        public const int ERROR_TRACE = 2;
        public const int TRACE_CRITICAL = 1;
        public const int TRACE_ERROR = 2;
        public const int TRACE_INFO = 8;
        public const int TRACE_POINT = 16;
        public const int TRACE_SIP = 16;
        public const int TRACE_FSM = 16;
        public const int TRACE_STATUS_ERROR = 2;
        public const int TRACE_STATUS_PARAM_ERR = 2;
        public const int TRACE_STATUS_NORMAL = 8;
        public const int TRACE_STATUS_ASSERTED = 16;
        public const int TRACE_STATUS_CLOSE = 512;
        public const int DEBUG = 16;
        public const int FEC = 16;
        public const int TALK = 8;
        public const int DEBUG_ERROR = 2;
        public const int DEBUG_USER_ERROR = 2;
        public const int DEBUG_IO = 16;
        public const int DEBUG_PARAMETERS = 16;
        public const int DEBUG_DEEP_INFO = 16;
        public const int DEBUG_VERY_DEEP_INFO = 16;
        public const int LOW_VERBOSITY = 16;
        public const int MEDIUM_VERBOSITY = 8;
        public const int HIGH_VERBOSITY = 4;
        public const int MOST_VERBOSITY = 2;
        public const int EVENT_GENERIC_MESSAGE = 16;
        public const int EVENT_COMPLETED_OK = 8;
        public const int TraceEventIdMethodStartEnd = 16;
        public const int TraceEventIdWarning = 4;
        public const int debugTraceEventIdMethodException = 2;

        /// <summary>
        /// Nested static classes group the same id values under further names; they hold only int
        /// constants and keep no state.
        /// </summary>
        public static class TRACE_MSGTYPE
        {
            public const int APPLICATION_ERROR = 2;
            public const int APPLICATION_EXCEPTION = 2;
            public const int APPLICATION_INFO = 8;
            public const int METHOD_ENTER = 16;
            public const int APPLICATION_START = 256;
            public const int APPLICATION_STOP = 512;
            public const int APPLICATION_RESUME = 2048;
        }

        public static class EventIdentifier
        {
            public const int MethodError = 2;
            public const int MethodParameterValidation = 4;
            public const int MethodEnter = 16;
        }

        public static class TraceEventCode
        {
            public const int exception = 2;
            public const int operationFailed = 4;
            public const int operation = 8;
            public const int function = 16;
        }

        /// <summary>
        /// Enum ids reach TRACE_EVENT through a cast to int, e.g. (int)TraceEventIds.WARNING is 4.
        /// </summary>
        public enum TraceEventIds { ERROR = 2, WARNING = 4, USER_INTERFACE = 16 }

        public enum peTRACE_MESSAGE_TYPES { MSG_ERROR = 2, MSG_WARNING = 4, MSG_INFORMATION = 8, MSG_METHODS_START_STOP = 16 }

        public static class EventIdNumber
        {
            public const int NotifyUser = 4;
            public const int StatusBrokered = 8;
            public const int EnteringRoutine = 16;
            public const int NotifyProgrammer = 16;
        }

        public static class EventID
        {
            public const int DEFAULT_INITIALIZATION = 8;
            public const int METHOD_ENTRY = 16;
            public const int METHOD_EXIT = 16;
        }

        /// <summary>
        /// Values match TraceEventType member for member, so a cast such as
        /// (TraceEventType)PermissionLevel.Warning yields TraceEventType.Warning.
        /// </summary>
        public enum PermissionLevel { Critical = 1, Error = 2, Warning = 4, Information = 8, Verbose = 16, Start = 256, Stop = 512 }

        public static class Constants
        {
            public const int TRACE_EVENT_ERROR = 2;
            public const int TRACE_EVENT_WARNING = 4;
            public const int TRACE_EVENT_INFORMATION = 8;
            public const int TRACE_EVENT_VERBOSE_METHODNAMES = 16;
            public const int TRACE_EVENT_START = 256;
            public const int TRACE_EVENT_STOP = 512;
        }

        public enum EventIdEnum { GenericError = 2, GenericWarning = 4, GenericData = 16 }

        public static class TRC_LVL
        {
            public const int CRITICAL_ERROR = 1;
            public const int ERROR = 2;
            public const int COMMUNICATIONS = 8;
            public const int SUBROUTINE = 16;
        }

        public static class MyEventEntry
        {
            public const int Warning = 4;
            public const int Test = 8;
            public const int Component = 16;
            public const int Param = 16;
        }

        public static class MsgId
        {
            public const int LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED = 16;
        }
        #endregion
    }
}
