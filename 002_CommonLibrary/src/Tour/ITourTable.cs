/*
 * Defines an indexed collection of tour points that can be written to XML and JSON. It raises a
 * TourPointChanging and TourPointChanged pair and supports add, remove-by-index and clear.
 */
using System;
using System.Data;
using System.Xml.Schema;

using CommonLibrary.Protocol.JSON;
using System.Xml.Serialization;

namespace CommonLibrary.Tour
{
    /// <summary>
    ///     Provides the interface definition of a tour table.
    /// </summary>
    public interface ITourTable : IXmlSerializable, IJsonSerializable
    {
        #region Events

        event EventHandler<TourPointChangeEventArgs> TourPointChanging;

        event EventHandler<TourPointChangeEventArgs> TourPointChanged;

        #endregion

        int Count { get; }

        ITourPoint this[int idx] { get; }

        void AddTourPoint(ITourPoint tourPoint);

        void RemoveTourPoint(int index);

        /// <summary>
        /// Returns a DataRow rather than an ITourPoint, which the caller fills in as a new row.
        /// </summary>
        DataRow GetNewTourPoint();

        void Clear();
    }
}
