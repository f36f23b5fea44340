using System;

using System.Windows.Threading;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Runs an action on a dispatcher after a quiet period. One instance holds one pending timer,
    /// so Debounce and Throttle calls on the same instance cancel each other's pending action.
    /// </summary>
    public class DebounceDispatcher
    {
        private DispatcherTimer timer;

        private DateTime timerStarted { get; set; } = DateTime.UtcNow.AddYears(-1);

        public void Debounce(int interval, Action<object> action,
                   object param = null,
                   DispatcherPriority priority = DispatcherPriority.ApplicationIdle,
                   Dispatcher disp = null)
        {
            // kill pending timer and pending ticks
            timer?.Stop();
            timer = null;

            if (disp == null)
                disp = Dispatcher.CurrentDispatcher;

            // timer is recreated for each event and effectively
            // resets the timeout. Action only fires after timeout has fully
            // elapsed without other events firing in between
            timer = new DispatcherTimer(TimeSpan.FromMilliseconds(interval), priority, (s, e) =>
            {
                // A stopped timer can still have a tick queued, so a null timer means this tick
                // was cancelled and the action must not run.
                if (timer == null)
                    return;

                timer?.Stop();
                // Clearing the field before invoking lets the action call Debounce again without
                // the new timer being stopped here.
                timer = null;
                action.Invoke(param);

            }, disp);

            timer.Start();
        }


  
        /// <summary>
        /// Fires at most once per interval, measured from the call that began the current interval,
        /// using the latest action and param. Example: interval 500 and a call 200 ms into the
        /// current interval gives a 300 ms timer.
        /// </summary>
        public void Throttle(int interval, Action<object> action,
                           object param = null,
                           DispatcherPriority priority = DispatcherPriority.ApplicationIdle,
                           Dispatcher disp = null)
        {
 
            // A call made while an execution is pending stays in that execution's interval.
            var pending = timer != null;
            timer?.Stop();
            timer = null;
            if (disp == null)
                disp = Dispatcher.CurrentDispatcher;

            // UTC is used so that local clock changes such as daylight saving do not distort the
            // elapsed time.
            var curTime = DateTime.UtcNow;
            var newWindow = !pending && curTime.Subtract(timerStarted).TotalMilliseconds >= interval;

            // if timeout is not up yet - adjust timeout to fire 
            // with potentially new Action parameters           
            if (curTime.Subtract(timerStarted).TotalMilliseconds < interval)
                interval -= (int) curTime.Subtract(timerStarted).TotalMilliseconds;
            else if (pending)
                interval = 1;
           

            timer = new DispatcherTimer(TimeSpan.FromMilliseconds(interval), priority, (s, e) =>
            {
                if (timer == null)
                    return;

                timer?.Stop();
                timer = null;
                action.Invoke(param);

            }, disp);

            timer.Start();
            // Recorded only after the timer starts, and only when a new interval begins. The initial
            // value of one year ago makes the first call use the full interval.
            if (newWindow)
                timerStarted = curTime;
            
        }
    }
}
