using System;
using System.Threading;
using System.Timers;
using System.Windows.Threading;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Restricts the maximal event execution rate to one event per interval.
    /// </summary>
    public class Debouncer : IDisposable
    {
        private System.Timers.Timer timer;

        /// <summary>
        /// The start value one year in the past makes the first Throttle call wait the full
        /// interval.
        /// </summary>
        private DateTime timerStarted { get; set; } = DateTime.UtcNow.AddYears(-1);

        /// <summary>
        /// Executes <paramref name="action"/> once <paramref name="interval"/> milliseconds have passed
        /// without another call; each call replaces the pending action and restarts the wait.
        /// </summary>
        /// <param name="interval">interval in milliseconds to wait before the action is executed.</param>
        /// <param name="action">the action to execute.</param>
        public void Debounce(int interval, Action action)
        {
            timer?.Stop();
            // The old timer is stopped but not disposed. The sender check in the handler keeps a
            // late tick from the old timer from running its action.
            timer = default;

            timer = new System.Timers.Timer(interval);

            timer.Elapsed += new ElapsedEventHandler((object s, ElapsedEventArgs e) =>
            {
                // A tick from a timer other than the current one is ignored.
                if (timer != s) return;
                timer?.Stop();
                timer = default;

                action();
            });
            timer.Start();
        }

        /// <summary>
        /// Executes <paramref name="action"/> after <paramref name="interval"/> milliseconds, shortened by the
        /// time passed since the call that began the current interval; each call replaces the pending
        /// action.
        /// </summary>
        /// <param name="interval"> in milliseconds, the least time between two executions.</param>
        /// <param name="action">the action to execute.</param>
        /// <param name="param">not passed to the action.</param>
        /// <param name="priority">dispatcher priority <see href="http://msdn.microsoft.com/en-us/library/system.windows.threading.dispatcherpriority(v=vs.110).aspx">System.Windows.Threading.DispatcherPriority</see></param>
        /// <param name="disp"><see cref="Dispatcher"/> null for the current thread</param>
        public void Throttle(int interval, Action action, object param = default,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher disp = null)
        {
            // A call made while an execution is pending stays in that execution's interval.
            var pending = timer != null;
            timer?.Stop();
            timer = default;
            // The action runs through the given dispatcher, or the calling thread's one if it has
            // one, at the given priority; without a dispatcher it runs on the timer thread.
            if (disp == null) disp = Dispatcher.FromThread(Thread.CurrentThread);
            var now = DateTime.UtcNow;
            var newWindow = !pending && now.Subtract(timerStarted).TotalMilliseconds >= interval;

            // The wait is shortened by the time since the call that began the current interval.
            // For example, interval 500 with that call 200 ms ago gives a 300 ms wait; a call
            // 600 ms later waits the full 500 ms.
            if (now.Subtract(timerStarted).TotalMilliseconds < interval)
                interval -= (int)now.Subtract(timerStarted).TotalMilliseconds;
            else if (pending)
                interval = 1;

            timer = new System.Timers.Timer(interval);

            timer.Elapsed += new ElapsedEventHandler((object s, ElapsedEventArgs e) =>
            {
                if (timer != s) return;
                timer?.Stop();
                timer = default;

                if (disp == null) action();
                else disp.BeginInvoke(action, priority);
            });
            timer.Start();
            // The time of this call is recorded only when a new interval begins, so frequent calls
            // do not push the next execution back.
            if (newWindow)
                this.timerStarted = now;
        }

        /// <summary>
        /// Stops the <see cref="System.Timers.ElapsedEventHandler"/> timer if it's waiting.
        /// </summary>
        public void Dispose()
        {
            timer?.Dispose();
            timer = default;
        }
    }
}
