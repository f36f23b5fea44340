/*
 * Exercises the timing helpers: Debouncer on worker threads, DebounceDispatcher on a WPF
 * Dispatcher, and a sample aggregator that reports the minimum and maximum of each batch. Debounce
 * must run only once a burst of calls has gone quiet, while Throttle must run at most once per
 * interval, even during a steady stream of calls. Timing bounds are wide because thread and timer
 * scheduling vary. The dispatcher tests create a dispatcher on a thread of their own, pump it with
 * Dispatcher.Run and end it with InvokeShutdown from a timer. The aggregator tests trace exact
 * batch ranges.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using CommonLibrary;
using CommonLibrary.Utilities;
using Xunit;

namespace Tests.Library
{
    public class TimingTests
    {
        [Fact]
        public void DebouncerRunsOnceAfterTheLastCallOfABurst()
        {
            int runs = 0;
            long lastCall = 0, ran = 0;
            // The Stopwatch gives one clock for both the last call and the run, so their
            // difference measures the delay directly.
            var clock = Stopwatch.StartNew();
            using (var debouncer = new Debouncer())
            {
                for (int i = 0; i < 5; i++)
                {
                    lastCall = clock.ElapsedMilliseconds;
                    // Each call restarts the 300 ms wait. Five calls 50 ms apart therefore leave
                    // only the last one, which should run about 300 ms after that call.
                    debouncer.Debounce(300, () => { ran = clock.ElapsedMilliseconds; Interlocked.Increment(ref runs); });
                    Thread.Sleep(50);
                }
                // The wait is longer than the interval, so the pending run fires before the
                // Debouncer is disposed.
                Thread.Sleep(700);
            }

            Assert.Equal(1, runs);
            // 250–650 ms around the nominal 300 ms allows for timer and scheduling jitter.
            Assert.InRange(ran - lastCall, 250, 650);
        }

        [Fact]
        public void DebouncerThrottleRunsTheBurstOnceWithinTheInterval()
        {
            int runs = 0;
            long ran = 0;
            var clock = Stopwatch.StartNew();
            using (var debouncer = new Debouncer())
            {
                // The first call opens a 300 ms window. The second call, 100 ms later, falls
                // inside it and is merged, so there is one run, about 300 ms after the start.
                debouncer.Throttle(300, () => { ran = clock.ElapsedMilliseconds; Interlocked.Increment(ref runs); });
                Thread.Sleep(100);
                debouncer.Throttle(300, () => { ran = clock.ElapsedMilliseconds; Interlocked.Increment(ref runs); });
                Thread.Sleep(700);
            }

            Assert.Equal(1, runs);
            Assert.InRange(ran, 250, 650);
        }

        [Fact]
        public void DebouncerThrottleRunsDuringASteadyStreamOfCalls()
        {
            int runs = 0, runsWhileCalling;
            using (var debouncer = new Debouncer())
            {
                // Twenty-five calls 50 ms apart span about 1250 ms, several 300 ms intervals. A
                // throttle keeps firing during that time, where a debounce would wait for quiet.
                for (int i = 0; i < 25; i++)
                {
                    debouncer.Throttle(300, () => Interlocked.Increment(ref runs));
                    Thread.Sleep(50);
                }
                runsWhileCalling = runs;
            }

            Assert.True(runsWhileCalling >= 2);
        }

        [Fact]
        public void DispatcherDebounceRunsOnceOnTheDispatcherThreadWithItsParameter()
        {
            var results = new List<object>();
            int dispatcherThread = 0, actionThread = -1;
            // Dispatcher.CurrentDispatcher ties a dispatcher to the calling thread, so a fresh
            // thread is used, and Dispatcher.Run blocks there until InvokeShutdown.
            var thread = new Thread(() =>
            {
                var dispatcher = Dispatcher.CurrentDispatcher;
                dispatcherThread = Thread.CurrentThread.ManagedThreadId;
                var debouncer = new DebounceDispatcher();
                for (int i = 0; i < 3; i++)
                {
                    // Three calls pass the parameters 0, 1 and 2. Only the last call survives the
                    // debounce, so the action gets 2 and runs on the dispatcher's thread.
                    debouncer.Debounce(200, p => { results.Add(p); actionThread = Thread.CurrentThread.ManagedThreadId; }, i, DispatcherPriority.Normal, dispatcher);
                }
                // The timer stops itself: a tick after the shutdown would throw on a pool thread.
                var stop = new DispatcherTimer(TimeSpan.FromMilliseconds(600), DispatcherPriority.Normal, (s, e) => { ((DispatcherTimer)s).Stop(); dispatcher.InvokeShutdown(); }, dispatcher);
                stop.Start();
                Dispatcher.Run();
            });
            thread.Start();
            // The Join timeout turns a dispatcher that never shuts down into a failed assertion
            // instead of a hang.
            Assert.True(thread.Join(5000));

            Assert.Equal(new List<object> { 2 }, results);
            Assert.Equal(dispatcherThread, actionThread);
        }

        [Fact]
        public void DispatcherThrottleRunsDuringASteadyStreamOfCalls()
        {
            int runs = 0, calls = 0, runsWhileCalling = 0;
            var thread = new Thread(() =>
            {
                var dispatcher = Dispatcher.CurrentDispatcher;
                var debouncer = new DebounceDispatcher();
                // Twenty-five calls 40 ms apart, then a quiet spell longer than the interval before
                // the shutdown, so no throttle tick is left pending.
                var caller = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Normal, (s, e) =>
                {
                    // Throttle is called on ticks 1–25 only, and ticks 26–38 give the quiet spell.
                    // The runs are counted at tick 25, while calls were still arriving.
                    calls++;
                    if (calls <= 25)
                        debouncer.Throttle(300, p => runs++, null, DispatcherPriority.Normal, dispatcher);
                    if (calls == 25)
                        runsWhileCalling = runs;
                    if (calls == 38)
                    {
                        ((DispatcherTimer)s).Stop();
                        dispatcher.InvokeShutdown();
                    }
                }, dispatcher);
                caller.Start();
                Dispatcher.Run();
            });
            thread.Start();
            Assert.True(thread.Join(10000));

            Assert.True(runsWhileCalling >= 2);
        }

        [Fact]
        public void SampleAggregatorReportsEachBatchRange()
        {
            // With NotificationCount 4, the eight samples form two batches, each reported once its
            // fourth sample arrives.
            var aggregator = new SampleAggregatorType { NotificationCount = 4 };
            var reports = new List<Tuple<float, float>>();
            aggregator.MaximumCalculated += (sender, e) => reports.Add(Tuple.Create(e.MinSample, e.MaxSample));

            foreach (var sample in new[] { 0.2f, -0.5f, 0.7f, 0.1f, 0.3f, 0.4f, 0.35f, 0.3f })
                aggregator.Add(sample);

            // Batch one (0.2, −0.5, 0.7, 0.1) reports −0.5..0.7. Batch two is all positive
            // (0.3..0.4), yet it reports a minimum of 0, which shows that each batch's range
            // starts from 0.
            Assert.Equal(new List<Tuple<float, float>> { Tuple.Create(-0.5f, 0.7f), Tuple.Create(0f, 0.4f) }, reports);
        }

        [Fact]
        public void SampleAggregatorClearReportsThePartialBatchRange()
        {
            var aggregator = new SampleAggregatorType { NotificationCount = 4 };
            var reports = new List<Tuple<float, float>>();
            aggregator.MaximumCalculated += (sender, e) => reports.Add(Tuple.Create(e.MinSample, e.MaxSample));

            aggregator.Add(-0.5f);
            aggregator.Add(0.7f);
            // Clear reports the two samples of the unfinished batch, −0.5..0.7, before resetting.
            aggregator.Clear();

            Assert.Equal(new List<Tuple<float, float>> { Tuple.Create(-0.5f, 0.7f) }, reports);
        }

        [Fact]
        public void SampleAggregatorWithoutCountReportsOnlyOnClear()
        {
            var aggregator = new SampleAggregatorType();
            int reports = 0;
            // The handler throws. Any report raised by Add would fail the test, and the Clear line
            // passes only because the handler's exception does not come out of Clear.
            aggregator.MaximumCalculated += (sender, e) => { reports++; throw new InvalidOperationException(); };

            aggregator.Add(0.9f);
            aggregator.Add(0.9f);
            // Without NotificationCount, Add never reports, however many samples arrive.
            Assert.Equal(0, reports);
            aggregator.Clear();

            Assert.Equal(1, reports);
        }
    }
}
