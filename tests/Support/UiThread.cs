using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Tests.Support
{
	/// <summary>
	/// One WinForms thread for the whole test run: Run executes on it and returns what the body
	/// throws; PumpUntil processes window messages until a condition holds.
	/// </summary>
	public static class UiThread
	{
		private static Control marshal;

		static UiThread()
		{
			// The thread hands its control over through a local: a static field written from it
			// would wait for this static constructor, which waits for the thread.
			ManualResetEvent ready = new ManualResetEvent(false);
			Control created = null;
			Thread thread = new Thread(() =>
			{
				created = new Control();
				created.CreateControl();
				IntPtr handle = created.Handle;
				ready.Set();
				Application.Run();
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			ready.WaitOne();
			marshal = created;
		}

		public static void Run(Action body)
		{
			Exception failure = null;
			marshal.Invoke((MethodInvoker)(() =>
			{
				try { body(); }
				catch (Exception e) { failure = e; }
			}));
			if (failure != null) throw new Exception("UI thread: " + failure.Message, failure);
		}

		/// <summary>
		/// Call on the UI thread. Returns whether the condition held before the timeout.
		/// </summary>
		public static bool PumpUntil(Func<bool> condition, int timeoutMilliseconds)
		{
			Stopwatch stopwatch = Stopwatch.StartNew();
			while (!condition())
			{
				if (stopwatch.ElapsedMilliseconds > timeoutMilliseconds) return false;
				Application.DoEvents();
				Thread.Sleep(5);
			}
			return true;
		}
	}
}
