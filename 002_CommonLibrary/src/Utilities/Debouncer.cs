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
            // The old timer is stopped but not disposed. The null check in the handler keeps a
            // late tick from the old timer from running its action.
            timer = default;

            timer = new System.Timers.Timer(interval);

            timer.Elapsed += new ElapsedEventHandler((object s, ElapsedEventArgs e) =>
            {
                // A non-null field could be a newer timer, since the closure reads the field
                // rather than the timer it created.
                if (timer == default) return;
                timer?.Stop();
                timer = default;

                action();
            });
            timer.Start();
        }

        /// <summary>
        /// Executes <paramref name="action"/> after <paramref name="interval"/> milliseconds, shortened by the
        /// time passed since the previous call; each call replaces the pending action.
        /// </summary>
        /// <param name="interval"> in milliseconds, the least time between two executions.</param>
        /// <param name="action">the action to execute.</param>
        /// <param name="param">not passed to the action.</param>
        /// <param name="priority">dispatcher priority <see href="http://msdn.microsoft.com/en-us/library/system.windows.threading.dispatcherpriority(v=vs.110).aspx">System.Windows.Threading.DispatcherPriority</see></param>
        /// <param name="disp"><see cref="Dispatcher"/> null for the current thread</param>
        public void Throttle(int interval, Action action, object param = default,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher disp = null)
        {
            timer?.Stop();
            timer = default;
            // The dispatcher is resolved, but the action runs on a timer thread-pool thread, not
            // through the dispatcher.
            if (disp == null) disp = Dispatcher.CurrentDispatcher;
            var now = DateTime.UtcNow;

            // The wait is shortened by the time since the last call. For example, interval 500
            // with the last call 200 ms ago gives a 300 ms wait; a call 600 ms later waits the
            // full 500 ms.
            if (now.Subtract(timerStarted).TotalMilliseconds < interval)
                interval -= (int)now.Subtract(timerStarted).TotalMilliseconds;

            timer = new System.Timers.Timer(interval);

            timer.Elapsed += new ElapsedEventHandler((object s, ElapsedEventArgs e) =>
            {
                if (timer == default) return;
                timer?.Stop();
                timer = default;

                action();
            });
            timer.Start();
            // The time of this call is recorded, not the time of the last execution, so frequent
            // calls keep shortening the next wait.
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
