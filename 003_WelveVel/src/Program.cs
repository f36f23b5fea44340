using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using System.Threading;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonControls.Forms;

namespace WelveVel
{
	static class Program
	{
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool IsIconic(IntPtr hWnd);

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			String methodName = "Main()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, methodName);

			try
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				// Create a named mutex that the calling thread owns immediately.
				// createdNew tells whether this is the first instance of the application.
				bool createdNew = true;
				String mutexName = "WelveVel";
				Mutex mutex = null;
				// The calling thread asks for ownership on creation; createdNew is false when
				// another process already holds this name, which is the single-instance test.
				mutex = new Mutex(true, mutexName, out createdNew);
				if (createdNew == false) // Instance already exists
				{
					bool restored = false;

					// check if there is already a process running
					restored = restoreProcess();

					// When the user declines or no other process is found, this copy starts anyway
					// as a second instance.
					if (restored == true)
					{
						//process is restored, close instance
						return;
					}
				}

				Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.mTRACE_START, methodName + ": Application Starting " + 
					DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
				Application.Run(new WelveVelMain());
				// Keeps the mutex reachable until the message loop ends, so the garbage collector
				// cannot release the name while the form runs.
				GC.KeepAlive(mutex);
			}
			catch (Exception ex)
			{
				String errorMsg = methodName + "\n\n" + ex.ToString();
				// Exception.ToString already includes the message, so it appears twice in the log;
				// the check only skips an empty message.
				if (!ex.Message.Equals(""))
					errorMsg += "\n" + ex.Message;
				if (ex.InnerException != null)
					errorMsg += "\n" + ex.InnerException.ToString();
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.mCRITICAL, methodName +
					": Critical Error: " + errorMsg);
			}
			finally
			{
				Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.mTRACE_STOP, methodName +
					": Application Exiting " + DateTime.Now.ToLongDateString() + " " +
					DateTime.Now.ToLongTimeString() + Environment.NewLine);
			}
		}

		/// <summary>
		/// Asks the user whether to switch to the running copy. Returns true only when the user
		/// answers Yes and another process with the same name has a window that was brought
		/// forward; false lets this copy go on starting.
		/// </summary>
		private static bool restoreProcess()
		{
			String methodName = "restoreProcess()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, methodName);

			// get current process
			Process instance = Process.GetCurrentProcess();
			String processNameOfCurrentInstance = instance.ProcessName;

			// Under the debugger host the process name carries a ".vshost" suffix, so it is cut
			// off to match the name of a normally started copy.
			if (processNameOfCurrentInstance.Contains(".vshost"))
				processNameOfCurrentInstance = processNameOfCurrentInstance.Remove(processNameOfCurrentInstance.IndexOf(".vshost"));

			String questionString = "Another instance of " + processNameOfCurrentInstance + " is running. Would you like to switch to that process?";
			String captionString = processNameOfCurrentInstance + " Is Already Running";
			MessageBoxIcon iconType = MessageBoxIcon.Asterisk;
			MessageBoxButtons buttonType = MessageBoxButtons.YesNo;

			MessageDialog dialog = new MessageDialog(questionString, captionString, buttonType, iconType);
			dialog.StartPosition = FormStartPosition.CenterScreen;
			DialogResult result = dialog.ShowDialog();

			// If anything but Yes is selected, this instance continues to run.
			if (result != DialogResult.Yes)
				return false;

			// switch to previous process, if the process is found.
			Process[] processes = Process.GetProcessesByName(processNameOfCurrentInstance);
			for (int index = 0; index < processes.Length; index++)
			{
				// GetProcessesByName also returns this process, so it is skipped by Id; the first
				// other match wins.
				if (processes[index].Id != instance.Id)
				{
					IntPtr hWnd = processes[index].MainWindowHandle;
					// if iconic, we need to restore the window
					if (IsIconic(hWnd))
						ShowWindowAsync(hWnd, /*SW_RESTORE*/ 9);
					SetForegroundWindow(hWnd);
					return true;
				}
			}
			// Prior process/module not found (maybe user killed it in Task Manager?)
			return false;
		}
	}
}
