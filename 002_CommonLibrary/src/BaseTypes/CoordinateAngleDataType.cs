/*
 * Parses a coordinate given as degree-and-minute digits plus a direction letter. The digits become
 * a SexagesimalDataType held in a private field, and the letter becomes a DirectionDataType. The
 * constructor just runs ParseNmeaTllSentence, which can also be called again on an existing value
 * to replace both parts. The angle and the direction are stored separately, and ToString prints
 * only the angle.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// Human readable of latitude or longitude.
    /// </summary>
    public struct CoordinateAngleDataType
    {
        #region Fields (2)

        private const string className = "CoordinateAngleDataType";
        /// <summary>
        /// Because this is a struct field, the FractionalDegrees property writes it in place,
        /// whereas the CoordinateAngleInSexagesimal getter hands out a copy.
        /// </summary>
        private SexagesimalDataType sexagesimalCoordinate;

        #endregion Fields

        #region Properties (3)

        public double CoordinateAngleInFractionalDegrees 
        {
            get { return sexagesimalCoordinate.FractionalDegrees; }
            set { sexagesimalCoordinate.FractionalDegrees = value; }
        }
        public SexagesimalDataType CoordinateAngleInSexagesimal { get { return sexagesimalCoordinate; } private set { sexagesimalCoordinate = value; } }
        public DirectionDataType Direction { get; set; }
        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Chaining to this() zeroes every field before ParseNmeaTllSentence assigns them.
        /// </summary>
        public CoordinateAngleDataType(string tllCoordinate, string direction)
            : this()
        {
            string method = "::CoordinateAngleDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            ParseNmeaTllSentence(tllCoordinate, direction);
        }
        #endregion Constructors

        #region Methods (2)

        // Public Methods (1) 

        public void ParseNmeaTllSentence(string tllCoordinate, string direction)
        {
            string method = "::CoordinateAngleDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);

            // The two digits before the decimal point and everything after it are taken as
            // minutes and everything before them as degrees. Example: "4807.03800" gives 48° and
            // 7.038'. The degree part must be non-empty.
            int index = tllCoordinate.IndexOf('.') - 2;
            // A string with no '.' gives a negative index, and Substring throws
            // ArgumentOutOfRangeException. The degree digits are parsed in the current culture.
            int degrees = Int32.Parse(tllCoordinate.Substring(0, index));
            double minutes = Double.Parse(tllCoordinate.Substring(index), CultureInfo.InvariantCulture);
            // The sign of the angle comes only from the digits. A South or West letter is kept in
            // Direction and never negates the stored angle.
            sexagesimalCoordinate = new SexagesimalDataType(degrees, minutes);
            updateDirection(direction);
        }

        public override string ToString()
        {
            string method = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return sexagesimalCoordinate.ToString();
        }

        // Private Methods (1) 

        private void updateDirection(string direction)
        {
            string method = "::updateDirection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // The current-culture ToUpper makes the match case-insensitive, so "s" selects South.
            // A null direction throws NullReferenceException here.
            direction = direction.ToUpper();
            switch (direction)
            {
                case "E":
                    {
                        Direction = DirectionDataType.East;
                        break;
                    }
                case "N":
                    {
                        Direction = DirectionDataType.North;
                        break;
                    }
                case "S":
                    {
                        Direction = DirectionDataType.South;
                        break;
                    }
                case "W":
                    {
                        Direction = DirectionDataType.West;
                        break;
                    }
                // Anything else, including an empty string, is logged at Warning level and leaves
                // Direction at its previous value, which is zero after construction.
                default:
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ResultConstraintError, className + method + ": unknown direction: " + direction.ToString());
                        break;
                    }
            }
        }

        #endregion Methods
    }
}
