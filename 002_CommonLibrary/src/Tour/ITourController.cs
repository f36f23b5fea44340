/*
 * Defines control of a tour, a table of points run against a communications device. It offers
 * start, stop and single-point runs, and exposes a row index and a cycle number next to a settable
 * maximum cycle count. The same contract also edits, checks, loads and saves the table.
 */
using System;
using System.Xml.Schema;

using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace CommonLibrary.Tour
{
    public interface ITourController : IDisposable
    {
        event EventHandler<TourPointChangeEventArgs> TourPointChanged;

        ICommunicationsDevice Device { get; set; }

        int MaximumCycleCount { get; set; }

        int CurrentCycleNumber { get; }

        int TableIndex { get; }

        bool IsRunning { get; }

        int Count { get; }

        ITourTable TourTable { get; }

        void AddNewTourTableRow();

        void Clear();

        void RemoveTourTableRow(int index);

        void StartTour();

        void DoTourPoint(int index);

        void StopTour();

        void AssertTour();

        void LoadTour();

        void SaveTour();
    }
}
