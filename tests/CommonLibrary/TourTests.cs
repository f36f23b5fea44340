/*
 * Exercises a tour controller through test doubles: a stub device, a table whose rows are
 * PresetPoint, and a tour that records each visited point's name and raises the device's Position
 * change. tourOf builds a tour with a connected device and one named row per argument. The running
 * tests call StartTour, then poll IsRunning for up to five seconds and check what was visited. The
 * other tests cover refusal of bad tours, dwell validation, saving and loading through the
 * DataManager settings, and XML and JSON round trips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Tour;
using Xunit;

namespace Tests.Library
{
    public class TourTests
    {
        /// <summary>
        /// A connected device that reports a property change when asked to move.
        /// </summary>
        class ConnectedDevice : ICommunicationsDevice
        {
            /// <summary>
            /// Only Arrived raises this event, with the property name "Position".
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Starts Connected so NotConnected is false; the refusal test sets Not_Connected to
            /// make a device count as disconnected.
            /// </summary>
            public ConnectionStateType ConnectionState { get; set; } = ConnectionStateType.Connected;
            public bool NotConnected => ConnectionState != ConnectionStateType.Connected;
            public bool Reconnecting => false;
            public string DeviceName { get; set; } = "pan-tilt";
            public string DeviceDescription { get; set; }
            public ICommunicationsDevice Parent { get; set; }
            public void Arrived() { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Position")); }
            public void Connect() { }
            public void Reconnect() { }
            public void Reconnect(int delayBetweenAttempts) { }
            public void Close(string reason) { }
            public string[] ToStringArray() { throw new NotImplementedException(); }
            public int InitializeProperties(StringCollection propertiesList, int startIndex) { throw new NotImplementedException(); }
            public void LoadOptionSettings() { }
            public void Dispose() { }
            public XmlSchema GetSchema() { return null; }
            public void ReadXml(XmlReader reader) { throw new NotImplementedException(); }
            public void WriteXml(XmlWriter writer) { throw new NotImplementedException(); }
            public string Stringify() { throw new NotImplementedException(); }
            public void ParseJson(string json) { throw new NotImplementedException(); }
            public void FromHashtable(Hashtable hashtable) { throw new NotImplementedException(); }
            public Hashtable ToHashtable() { throw new NotImplementedException(); }
            public Type GetPropertyType(string name) { throw new NotImplementedException(); }
            public object GetPropertyValue(string name) { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Only forwards the builder, so the table can create rows of this type.
        /// </summary>
        class PresetPoint : TourPointBase
        {
            public PresetPoint(DataRowBuilder builder) : base(builder) { }
        }

        class PresetTable : TourTableBase
        {
            /// <summary>
            /// Makes every row the table creates a PresetPoint, which is what the casts to
            /// ITourPoint in this class rely on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new PresetPoint(builder); }
        }

        /// <summary>
        /// Moves the device to each point as the tour reaches it, as a pan-tilt controller would.
        /// </summary>
        class PresetTour : TourControllerBase
        {
            /// <summary>
            /// Holds point names in the order DoTourPoint ran; duplicates are expected across
            /// cycles.
            /// </summary>
            public readonly List<string> Visited = new List<string>();

            /// <summary>
            /// The controller gets its table here, before any row is added.
            /// </summary>
            public PresetTour() { TourTable = new PresetTable(); }

            public override void AddNewTourTableRow() { TourTable.AddTourPoint((ITourPoint)TourTable.GetNewTourPoint()); }

            /// <summary>
            /// Records the name before moving the device; the cast needs Device to be a
            /// ConnectedDevice, which tourOf ensures.
            /// </summary>
            public override void DoTourPoint(int index)
            {
                // Adds under a lock on the list itself.
                lock (Visited) Visited.Add(TourTable[index].Name);
                ((ConnectedDevice)Device).Arrived();
            }
        }

        /// <summary>
        /// With no names this returns a tour with an empty table, which the refusal test expects
        /// AssertTour to reject.
        /// </summary>
        static PresetTour tourOf(params string[] names)
        {
            var tour = new PresetTour();
            tour.Device = new ConnectedDevice();
            foreach (var name in names)
            {
                tour.AddNewTourTableRow();
                // Count - 1 is the row AddNewTourTableRow just appended.
                tour.TourTable[tour.Count - 1].Name = name;
            }
            return tour;
        }

        [Fact]
        public void TourVisitsEnabledPointsForItsCyclesThenStops()
        {
            var tour = tourOf("door", "gate", "yard");
            // With "gate" disabled, two cycles should visit door, yard, door, yard: four entries,
            // none of them "gate".
            tour.TourTable[1].Enabled = false;
            tour.MaximumCycleCount = 2;

            tour.StartTour();
            // The five-second deadline keeps a tour that never stops from hanging the test; the
            // assert below then fails instead.
            var deadline = DateTime.Now.AddSeconds(5);
            while (tour.IsRunning && DateTime.Now < deadline)
                Thread.Sleep(10);

            Assert.False(tour.IsRunning);
            Assert.Equal(new List<string> { "door", "yard", "door", "yard" }, tour.Visited);
            tour.Dispose();
        }

        [Fact]
        public void EndlessTourWithEveryPointDisabledStops()
        {
            var tour = tourOf("door", "gate");
            tour.TourTable[0].Enabled = false;
            tour.TourTable[1].Enabled = false;
            // Every point is disabled and MaximumCycleCount is 0; the test expects the tour to end
            // by itself within the deadline.
            tour.MaximumCycleCount = 0;

            tour.StartTour();
            var deadline = DateTime.Now.AddSeconds(5);
            while (tour.IsRunning && DateTime.Now < deadline)
                Thread.Sleep(10);

            Assert.False(tour.IsRunning);
            tour.Dispose();
        }

        [Fact]
        public void DeviceMovingWhileTheTourIsStoppedDoesNotStartIt()
        {
            var tour = tourOf("door", "gate");

            ((ConnectedDevice)tour.Device).Arrived();
            // Allows 200 ms for any reaction to the Position change before checking that nothing
            // ran.
            Thread.Sleep(200);

            Assert.False(tour.IsRunning);
            Assert.Empty(tour.Visited);
            tour.Dispose();
        }

        [Fact]
        public void TourIsRefusedWithoutAConnectedDeviceOrRows()
        {
            var tour = tourOf("door");
            tour.Device = null;

            // Assert.Throws<Exception> passes only when the thrown type is exactly Exception, not
            // a subclass.
            Assert.Throws<Exception>(() => tour.StartTour());
            tour.Device = new ConnectedDevice { ConnectionState = ConnectionStateType.Not_Connected };
            Assert.Throws<Exception>(() => tour.AssertTour());
            // A tour built with no rows must also be rejected.
            Assert.Throws<Exception>(() => tourOf().AssertTour());
            Assert.False(tour.IsRunning);
        }

        [Fact]
        public void EditingAPointToANegativeDwellIsRefused()
        {
            var tour = tourOf("door");

            // The setter must throw, and the next line checks that the rejected value left the
            // default dwell of 0 in place.
            Assert.Throws<ArgumentOutOfRangeException>(() => tour.TourTable[0].Dwell = -1);
            Assert.Equal(0, tour.TourTable[0].Dwell);
        }

        [Fact]
        public void SavedTourLoadsBackFromSettings()
        {
            // SaveTour and LoadTour go through this shared setting, so the finally block puts the
            // earlier value back and saves it.
            string saved = DataManager.Instance.SettingDefaultTour;
            try
            {
                var tour = tourOf("door", "gate");
                tour.TourTable[1].Dwell = 7;
                tour.SaveTour();
                // Starting from one row, "old", a count of 2 after loading means the load replaced
                // the rows; appending would give 3.
                var loaded = tourOf("old");

                loaded.LoadTour();

                Assert.Equal(2, loaded.Count);
                Assert.Equal("gate", loaded.TourTable[1].Name);
                Assert.Equal(7, loaded.TourTable[1].Dwell);
            }
            finally
            {
                DataManager.Instance.SettingDefaultTour = saved;
                DataManager.Instance.Save();
            }
        }

        [Fact]
        public void TourTableReadsBackTheRowsItWrites()
        {
            var table = new PresetTable();
            foreach (var name in new[] { "door", "gate" })
            {
                table.AddTourPoint((ITourPoint)table.GetNewTourPoint());
                table[table.Count - 1].Name = name;
            }
            table[1].Dwell = 7;
            table[1].Enabled = false;
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text))
            {
                // The rows are wrapped in a single Tour element so the written XML has one root
                // for the reader.
                writer.WriteStartElement("Tour");
                table.WriteXml(writer);
                writer.WriteEndElement();
            }
            var loaded = new PresetTable();
            // The blank row is put in first so that a count of 2 shows ReadXml replaced the
            // existing rows instead of adding to them.
            loaded.AddTourPoint((ITourPoint)loaded.GetNewTourPoint());

            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                loaded.ReadXml(reader);
            }

            Assert.Equal(2, loaded.Count);
            Assert.Equal("door", loaded[0].Name);
            Assert.Equal("gate", loaded[1].Name);
            Assert.Equal(7, loaded[1].Dwell);
            Assert.False(loaded[1].Enabled);
        }

        [Fact]
        public void TourPointRoundTripsThroughJson()
        {
            var table = new PresetTable();
            var point = (ITourPoint)table.GetNewTourPoint();
            point.Name = "gate";
            point.Dwell = 12;
            point.Enabled = false;
            // The copy starts with the table's defaults, so matching values can only come from the
            // parsed JSON; neither point is added to the table.
            var copy = (ITourPoint)table.GetNewTourPoint();

            copy.ParseJson(point.Stringify());

            Assert.Equal("gate", copy.Name);
            Assert.Equal(12, copy.Dwell);
            Assert.False(copy.Enabled);
        }
    }
}
