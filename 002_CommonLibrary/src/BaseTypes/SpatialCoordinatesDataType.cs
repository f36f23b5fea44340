/*
 * A value type for a position: latitude and longitude in degrees plus a course. Equality compares
 * all three doubles exactly, and the == and != operators route through Equals. ToString prints the
 * three numbers the same way under every culture.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// A position on the earth: latitude and longitude in signed decimal degrees, and the course
    /// (heading) in degrees. Two values are equal when all three numbers are equal.
    /// </summary>
    public struct SpatialCoordinatesDataType : ISpatialCoordinate, IEquatable<SpatialCoordinatesDataType>
    {
        private const string className = "SpatialCoordinatesDataType";

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Course { get; set; }

        /// <summary>
        /// A position made without a course gets a course of 0.0.
        /// </summary>
        public SpatialCoordinatesDataType(double latitude, double longitude)
            : this(latitude, longitude, 0.0)
        {
        }

        /// <summary>
        /// Calling this() zeroes the struct first, which C# before version 11 requires before a
        /// struct constructor may set auto-properties.
        /// </summary>
        public SpatialCoordinatesDataType(double latitude, double longitude, double course)
            : this()
        {
            Latitude = latitude;
            Longitude = longitude;
            Course = course;
        }

        public bool Equals(SpatialCoordinatesDataType value)
        {
            // The comparison uses plain double ==, so a coordinate holding NaN makes the value
            // unequal even to itself, and 0.0 equals -0.0.
            return (Latitude == value.Latitude) && (Longitude == value.Longitude) && (Course == value.Course);
        }

        public override bool Equals(object obj)
        {
            return (obj is SpatialCoordinatesDataType) && Equals((SpatialCoordinatesDataType)obj);
        }

        public override int GetHashCode()
        {
            // XOR is symmetric, so swapping latitude and longitude gives the same hash: (10, 20,
            // 0) and (20, 10, 0) collide, although Equals still tells them apart.
            return Latitude.GetHashCode() ^ Longitude.GetHashCode() ^ Course.GetHashCode();
        }

        public static bool operator ==(SpatialCoordinatesDataType a, SpatialCoordinatesDataType b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(SpatialCoordinatesDataType a, SpatialCoordinatesDataType b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// "latitude, longitude, course" in invariant decimal degrees.
        /// </summary>
        public override string ToString()
        {
            string method = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Example: (47.5, -122.25, 90) gives "47.5, -122.25, 90" even under a culture whose
            // decimal separator is a comma, which would otherwise give "47,5".
            return Latitude.ToString(CultureInfo.InvariantCulture) + ", " +
                Longitude.ToString(CultureInfo.InvariantCulture) + ", " +
                Course.ToString(CultureInfo.InvariantCulture);
        }
    }
}
