using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Configuration;
using CommonLibrary;

namespace WelveVel
{
    public partial class UserControlAbout : CommonControls.UserControls.UserControlAbout
    {
        /// <summary>
        /// Prefixed to every trace message so entries from this control can be told apart in the
        /// log.
        /// </summary>
        private const string className = "UserControlAbout";

        private bool testMode;

        // ------------------------------------------------------------
        // Settings
        // ------------------------------------------------------------

        public bool ShowOptionsTab
        {
            // No separate field backs this flag: it reads the check box directly, so it always
            // matches what the UI shows.
            get
            {
                return checkBoxShowAdvancedOptions.Checked;
            }
            // The setter is private, so only LoadSettings changes the flag from code. Assigning a
            // different value raises CheckedChanged, which in turn raises ShowOptionsTabChanged.
            private set
            {
                checkBoxShowAdvancedOptions.Checked = value;
            }
        }

        // ------------------------------------------------------------
        // Events
        // ------------------------------------------------------------

        public event EventHandler ShowOptionsTabChanged;

        // ------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------

        public UserControlAbout()
            : base()
        {
            String methodName = "::UserControlAbout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            // Must run before LoadSettings, because LoadSettings reads and writes the check box
            // through ShowOptionsTab.
            InitializeComponent();

            // While the constructor runs, no outside handler can be subscribed yet, so the event
            // raised here reaches nobody. LoadSettings is public so an owner can call it again
            // after subscribing.
            LoadSettings();
        }

        // ------------------------------------------------------------
        // Load/Save Functions
        // ------------------------------------------------------------

        public void LoadSettings()
        {
            String methodName = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            // A failure to read the settings is traced and swallowed. The check box then keeps its
            // current state and no event is raised.
            try
            {
                bool showOptionsTabSetting =
                    Properties.Settings.Default.SettingShowOptionsTab;
    			// Setting Checked to the value it already has does not raise CheckedChanged, so
    			// the event is raised directly. Subscribers are notified exactly once on either
    			// path. Example: the box starts unchecked (false) and the saved setting is true,
    			// so the assignment fires CheckedChanged, which raises the event.
    			if (showOptionsTabSetting == ShowOptionsTab)
                    OnShowOptionsTabChanged(null);
                else
                    ShowOptionsTab = showOptionsTabSetting;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 
                    Debugging.mTRACE_ERROR, className + methodName +
                    ": Error loading settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Unlike LoadSettings, this has no try block, so an exception from Save reaches the
        /// caller.
        /// </summary>
        public void SaveSettings()
        {
            String methodName = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            Properties.Settings.Default.SettingShowOptionsTab = ShowOptionsTab;
            Properties.Settings.Default.Save();
        }

        // ------------------------------------------------------------
        // User Control Functions
        // ------------------------------------------------------------

        protected override string GetAssemblyTitleAttribute()
        {
            String methodName = "::GetAssemblyTitleAttribute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            Assembly assembly = Assembly.GetExecutingAssembly();

            // Passing false for inherit only affects inherited members, so for an assembly it
            // simply returns the attributes declared on it.
            object[] attributes = assembly.
                GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (attributes.Length != 0)
            {
                AssemblyTitleAttribute titleAttribute =
                    (AssemblyTitleAttribute)attributes[0];
                // An empty title counts as missing and falls through to the file-name fallback.
                if (titleAttribute.Title != "")
                    return titleAttribute.Title;
            }
            return System.IO.Path.GetFileNameWithoutExtension(
                assembly.CodeBase);
        }

        protected override string GetAssemblyVersionAttribute()
        {
            String methodName = "::GetAssemblyVersionAttribute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            Assembly assembly = Assembly.GetExecutingAssembly();

            return assembly.GetName().Version.ToString();
        }

        protected override String GetAssemblyDescriptionAttribute()
        {
            String methodName = "::GetAssemblyDescriptionAttribute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            Assembly assembly = Assembly.GetExecutingAssembly();

            object[] attributes = assembly.
                GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            if (attributes.Length == 0)
                return "";
            return ((AssemblyDescriptionAttribute)attributes[0]).Description;
        }

        protected override string GetAssemblyProductAttribute()
        {
            String methodName = "::GetAssemblyProductAttribute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            Assembly assembly = Assembly.GetExecutingAssembly();

            object[] attributes = assembly.
                GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (attributes.Length == 0)
                return "";
            return ((AssemblyProductAttribute)attributes[0]).Product;
        }

        protected override string GetAssemblyCopyrightAttribute()
        {
            String methodName = "::GetAssemblyCopyrightAttribute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            Assembly assembly = Assembly.GetExecutingAssembly();

            object[] attributes = assembly.
                GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (attributes.Length == 0)
                return "";
            return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }

        protected override string GetAssemblyCompanyAttribute()
        {
            String methodName = "::GetAssemblyCompanyAttribute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 
                Debugging.mTRACE_VERBOSE, className + methodName);

            Assembly assembly = Assembly.GetExecutingAssembly();

            object[] attributes = assembly.
                GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            if (attributes.Length == 0)
                return "";
            return ((AssemblyCompanyAttribute)attributes[0]).Company;
        }

        // ------------------------------------------------------------

        protected void OnShowOptionsTabChanged(EventArgs e)
        {
            String methodName = "::OnShowOptionsTabChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, className + methodName);

            // The null check avoids a NullReferenceException when nobody is subscribed. Both
            // callers in this class pass null, so handlers receive null event arguments.
            if (ShowOptionsTabChanged != null)
            {
                ShowOptionsTabChanged(this, e);
            }
        }

        // ============================================================
        // Delegate Functions
        // ============================================================

        protected override void OnLayout(LayoutEventArgs e)
        {
            String methodName = "::OnLayout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, className + methodName);

            // Only adds a verbose trace entry; layout itself is left entirely to the base control.
            base.OnLayout(e);
        }

        // ============================================================
        // Control Functions
        // ============================================================

		private void checkBoxShowAdvancedOptions_CheckedChanged(object sender, EventArgs e)
		{
			String methodName = "::checkBoxShowAdvancedOptions_CheckedChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, className + methodName);

            // Fires for every change of the check box, whether the user clicks it or the private
            // ShowOptionsTab setter changes it.
            OnShowOptionsTabChanged(null);
		}

        private void buttonOpenTraceLogFolder_Click(object sender, EventArgs e)
        {
			String methodName = "::buttonOpenTraceLogFolder_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, className + methodName);

            // The path may be null or empty when no trace log location is found. Directory.Exists
            // returns false for both, which sends execution to the else branch.
            String path = Debugging.GET_TRACE_LOGFILE_PATH();
            if (Directory.Exists(path))
            {
                Process process = null;
                try
                {
                    // Starting a process on a directory path opens that folder in the shell's file
                    // browser.
                    process = Process.Start(path);
                }
                catch (Exception ex)
                {
                    String message = "An error occurred trying to open the following directory in Windows Explorer: " + 
                        path + Environment.NewLine + " Exception: " + ex.Message;
                    String caption = "Directory Error";
                    MessageBoxIcon icon = MessageBoxIcon.Error;
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    DialogResult result = ShowMessageDialog(message, caption, buttons, icon);

                    if (process != null)
                    {
                        process.Close();
                    }
                }
            }
            else
            {
                String message = string.Empty;
                // An empty path means no log was found, so the message lists both locations that
                // were searched instead of the empty path.
                if( String.IsNullOrEmpty( path) )
                {
                    message = "No trace log files in the following directories:" + Environment.NewLine + 
                        Debugging.GET_APPLICATION_FILE_PATH() + Environment.NewLine + 
                        Debugging.GET_ISOLATED_STORAGE_FILE_PATH();
                }
                else
                {
                    message = "An error occurred trying to open the following directory in Windows Explorer: " + path;
                }
                String caption = "Directory Error";
                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                DialogResult result = ShowMessageDialog(message, caption, buttons, icon);
            }
        }

        private void buttonOpenSettingsFolder_Click(object sender, EventArgs e)
        {
			String methodName = "::buttonOpenSettingsFolder_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, className + methodName);

            // PerUserRoamingAndLocal yields the local per-user user.config path, where saved user
            // settings are written.
            Configuration config = ConfigurationManager.OpenExeConfiguration(
                ConfigurationUserLevel.PerUserRoamingAndLocal);

            String path = config.FilePath.Substring(0, config.FilePath.LastIndexOf('\\'));
            if (Directory.Exists(path))
            {
                Process process = null;
                try
                {
                    process = Process.Start(path);
                }
                catch (Exception ex)
                {
                    String message = "An error occurred trying to open the following directory in Windows Explorer: " +
                        path + Environment.NewLine + " Exception: " + ex.Message;
                    String caption = "Directory Error";
                    MessageBoxIcon icon = MessageBoxIcon.Error;
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    DialogResult result = ShowMessageDialog(message, caption, buttons, icon);

                    if (process != null)
                    {
                        process.Close();
                    }
                }
            }
            else
            {
                // The folder may not exist yet, for example before any settings have been saved.
                String message = "An error occurred trying to open the following directory in Windows Explorer: " + path;
                String caption = "Directory Error";
                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                DialogResult result = ShowMessageDialog(message, caption, buttons, icon);
            }
        }

        /// <summary>
        /// Only writes a verbose trace entry; a change in the button's visibility does nothing else
        /// here.
        /// </summary>
        private void buttonOpenTraceLogFolder_VisibleChanged(object sender, EventArgs e)
        {
            String methodName = "::UserControlAbout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, className + methodName);
        }
    }
}
