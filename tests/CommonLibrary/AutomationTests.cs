/*
 * Tests ScheduleTrigger's text form, its JSON and XML copies, and its timer. They cover one
 * firing, the clamped long wait, past starts and zero intervals. They also test EventDataTable's
 * JSON and XML copies, its typed row events, column order and insert bounds. XmlText writes an
 * object to XML and reads it back. Timer tests wait for callbacks in real time and dispose the
 * trigger at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading;
using CommonLibrary.Automation;
using Tests.Ports;
using Xunit;

namespace Tests.Library
{
    public class AutomationTests
    {
        [Fact]
        public void ScheduleTriggerTextParsesBack()
        {
            var start = new DateTime(2030, 1, 1, 8, 0, 0);
            // Each repeating type, with interval 5, must parse back from its own ToString text
            // with the same type, interval and start.
            foreach (var type in new[] { ScheduleType.minute, ScheduleType.hour, ScheduleType.day, ScheduleType.week })
            {
                var trigger = new ScheduleTrigger(start, type, 5);
                var parsed = new ScheduleTrigger();

                parsed.Parse(trigger.ToString());

                Assert.Equal(type, parsed.ScheduleType);
                Assert.Equal(5u, parsed.ScheduleInterval);
                Assert.Equal(start, parsed.ScheduleDateTime);
            }
            // A trigger made from a time alone is a one-time schedule.
            Assert.StartsWith("Schedule one time at ", new ScheduleTrigger(start).ToString());
        }

        [Fact]
        public void ScheduleTriggerParseRejectsOtherText()
        {
            var trigger = new ScheduleTrigger();

            // Empty text and text starting with another word both throw ArgumentNullException. The
            // third text starts with "schedule" and differs only in its interval "x", which must
            // raise ArgumentException instead.
            Assert.Throws<ArgumentNullException>(() => trigger.Parse(""));
            Assert.Throws<ArgumentNullException>(() => trigger.Parse("timer every 5 minutes starting at 1/1/2030 8:00:00 AM "));
            Assert.Throws<ArgumentException>(() => trigger.Parse("schedule every x minutes starting at 1/1/2030 8:00:00 AM "));
        }

        [Fact]
        public void ScheduleTriggerRoundTripsThroughXmlAndJson()
        {
            // A named trigger that repeats every 2 weeks from 8:00.
            var trigger = new ScheduleTrigger("backup", new DateTime(2030, 1, 1, 8, 0, 0), ScheduleType.week, 2);
            var fromJson = new ScheduleTrigger();

            fromJson.ParseJson(trigger.Stringify());
            // The XML copy goes through XmlText.Write and XmlText.Read. The JSON copy goes through
            // Stringify and ParseJson.
            var fromXml = XmlText.Read<ScheduleTrigger>(XmlText.Write(trigger));

            foreach (var copy in new[] { fromJson, fromXml })
            {
                Assert.Equal("backup", copy.Name);
                Assert.Equal(ScheduleType.week, copy.ScheduleType);
                Assert.Equal(2u, copy.ScheduleInterval);
                Assert.Equal(trigger.ScheduleDateTime, copy.ScheduleDateTime);
            }
        }

        [Fact]
        public void ArmedOneTimeTriggerFiresOnceAndDisarms()
        {
            var fired = new List<object>();
            // A one-time trigger due one second from now.
            var trigger = new ScheduleTrigger(DateTime.Now.AddSeconds(1));
            trigger.TimerElapsed = state => { lock (fired) fired.Add(state); };

            trigger.Arm(DateTime.Now);
            Assert.True(trigger.Armed);
            var deadline = DateTime.Now.AddSeconds(5);
            // Polls every 20 ms for up to 5 seconds. The extra 100 ms sleep leaves room for a
            // second firing, so Assert.Single shows the trigger fired exactly once.
            while (fired.Count == 0 && DateTime.Now < deadline)
                Thread.Sleep(20);
            Thread.Sleep(100);

            Assert.Single(fired);
            // The callback's state argument is the trigger itself.
            Assert.Same(trigger, fired[0]);
            Assert.False(trigger.Armed);
            trigger.Dispose();
        }

        [Fact]
        public void TriggerBeyondTheTimerCapOnlyReArmsAtTheCap()
        {
            var fired = new List<object>();
            // Two months away is longer than one timer can wait, so Arm sets the timer for the
            // capped time only.
            var trigger = new ScheduleTrigger(DateTime.Now.AddMonths(2));
            trigger.TimerElapsed = state => { lock (fired) fired.Add(state); };
            trigger.Arm(DateTime.Now);

            // The test cuts the wait of about 49.7 days short: the clamped timer elapses now.
            var timerField = typeof(ScheduleTrigger).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance);
            // Reads the private timer field by reflection, so the test can make the capped timer
            // elapse at once with Change(0, Infinite).
            var capped = (Timer)timerField.GetValue(trigger);
            capped.Change(0, Timeout.Infinite);
            // A new timer object in the field shows that the trigger armed itself again.
            Loopback.WaitUntil(() => timerField.GetValue(trigger) != null && timerField.GetValue(trigger) != capped, "the trigger to re-arm");

            // Nothing fired, because the target time is still two months away.
            Assert.Empty(fired);
            Assert.True(trigger.Armed);
            trigger.Dispose();
        }

        [Fact]
        public void RepeatingTriggerArmsForTheNextIntervalAfterAPastStart()
        {
            // The start lies in the past and repeats every minute. Arming 30 seconds after it must
            // still leave the trigger armed for a later interval.
            var trigger = new ScheduleTrigger(new DateTime(2020, 1, 1, 8, 0, 0), ScheduleType.minute, 1);

            trigger.Arm(new DateTime(2020, 1, 1, 8, 0, 30));

            Assert.True(trigger.Armed);
            trigger.Disarm();
            Assert.False(trigger.Armed);
        }

        [Fact]
        public void RepeatingTriggerWithZeroIntervalArmsWithoutHanging()
        {
            foreach (var type in new[] { ScheduleType.minute, ScheduleType.month })
            {
                var trigger = new ScheduleTrigger(new DateTime(2020, 1, 1, 8, 0, 0), type, 0);

                // Runs Arm on a task. If a zero interval made the search for the next time loop
                // forever, the 5-second Wait fails instead of blocking the test run.
                var arm = System.Threading.Tasks.Task.Run(() => trigger.Arm(new DateTime(2020, 1, 1, 8, 0, 30)));

                Assert.True(arm.Wait(5000));
                trigger.Dispose();
            }
        }

        /// <summary>
        /// Two rows with the same daily trigger text: "morning" is enabled and "evening" is not.
        /// </summary>
        static EventDataTable sampleTable()
        {
            var table = new EventDataTable();
            foreach (var name in new[] { "morning", "evening" })
            {
                var row = table.GetNewRow();
                row.Name = name;
                row.Trigger = "Schedule every day starting at 1/1/2030 8:00:00 AM ";
                row.Action = "record " + name;
                row.Enabled = name == "morning";
                table.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Compares the tables row by row by index, over the four columns.
        /// </summary>
        static void assertSameEvents(EventDataTable expected, EventDataTable actual)
        {
            Assert.Equal(expected.EventCount, actual.EventCount);
            for (int i = 0; i < expected.EventCount; i++)
            {
                Assert.Equal(expected[i].Name, actual[i].Name);
                Assert.Equal(expected[i].Enabled, actual[i].Enabled);
                Assert.Equal(expected[i].Trigger, actual[i].Trigger);
                Assert.Equal(expected[i].Action, actual[i].Action);
            }
        }

        [Fact]
        public void EventTableRoundTripsThroughJsonAndXml()
        {
            var table = sampleTable();
            var fromJson = new EventDataTable();

            fromJson.ParseJson(table.Stringify());
            var fromXml = XmlText.Read<EventDataTable>(XmlText.Write(table));

            assertSameEvents(table, fromJson);
            assertSameEvents(table, fromXml);
        }

        [Fact]
        public void EventTableRaisesTypedRowEventsAndKeepsTriggerReadOnly()
        {
            var table = sampleTable();
            var actions = new List<DataRowAction>();
            table.EventDataRowChanged += (sender, e) => actions.Add(e.Action);

            // Renaming row 0 raises a Change event. Inserting at index 2, which equals the row
            // count, appends a row and raises Add.
            table[0].Name = "dawn";
            table.InsertAt(table.GetNewRow(), 2);

            Assert.Equal(new List<DataRowAction> { DataRowAction.Change, DataRowAction.Add }, actions);
            // The columns come in the order Enabled, Name, Trigger, Action.
            Assert.Equal(new[] { "Enabled", "Name", "Trigger", "Action" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName, table.Columns[3].ColumnName });
            // Row 0 is already in the table, so setting its Trigger throws ReadOnlyException.
            // sampleTable sets Trigger on each row before adding it.
            Assert.Throws<ReadOnlyException>(() => table[0].Trigger = "other");
            // Index 9 is past the three rows now in the table.
            Assert.Throws<ArgumentOutOfRangeException>(() => table.InsertAt(table.GetNewRow(), 9));
        }
    }
}
