/*
 * Holds a longitude as a signed angle in a sexagesimal value, plus an East/West direction, and
 * keeps them consistent. A negative angle means West. Setting the angle chooses the direction from
 * its sign, and setting the direction forces the stored angle's sign to match. Input comes from a
 * signed double or from degree-and-minute text with a compass letter, and angles set through the
 * property are clamped to -180..180 with a warning trace. The degrees setter and the direction
 * setter call each other, and they stop once neither value changes. Conversions, equality, hashing
 * and formatting all read the same two fields.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace CommonLibrary.BaseTypes
{
    public struct LongitudeCoordinateAngleDataType : ICoordinateAngle
    {
        /// <summary>
        /// Signed degrees, negative for West. Writing the current value is a no-op, which is what
        /// ends the mutual calls with the direction setter.
        /// </summary>
        public double CoordinateAngleInFractionalDegrees
        {
            get
            {
                return (double)sexagesimalCoordinate;
            }
            set
            {
                if ((double)sexagesimalCoordinate != value)
                {
                    setCoordinateAngleInFractionalDegrees(value);
                }
            }
        }

        /// <summary>
        /// The private setter assigns only when the value differs and skips the clamp and the
        /// direction update.
        /// </summary>
        public SexagesimalDataType CoordinateAngleInSexagesimal
        {
            get
            {
                return sexagesimalCoordinate;
            }
            private set
            {
                if (sexagesimalCoordinate != value)
                {
                    sexagesimalCoordinate = value;
                }
            }
        }

        /// <summary>
        /// A change here re-signs the stored angle. Writing the current direction does nothing, so
        /// the degrees setter can assign it back without looping.
        /// </summary>
        public DirectionDataType CoordinateDirection
        {
            get
            {
                return coordinateDirection;
            }
            set
            {
                if (coordinateDirection != value)
                {
                    setCoordinateDirection(value);
                }
            }
        }

        /// <summary>
        /// Builds the value from degree-and-minute text and a compass letter; throws on text
        /// too short to hold degrees and minutes, unparsable numbers or a letter other than E or W.
        /// </summary>
        public LongitudeCoordinateAngleDataType(string tllCoordinate, string direction)
            : this()
        {
            string subName = "::LongitudeCoordinateAngleDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            ParseNmeaTllSentence(tllCoordinate, direction);
        }

        public LongitudeCoordinateAngleDataType(double coordinate)
            : this()
        {
            string subName = "::LongitudeCoordinateAngleDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Kept as passed in, outside the clamp in the degrees setter; only the sign is then
            // checked against the direction.
            sexagesimalCoordinate = new SexagesimalDataType(coordinate);

            DirectionDataType dir = DirectionDataType.East;
            if (coordinate < 0.0) dir = DirectionDataType.West;

            // dir already matches the sign, so the re-signing yields the same angle and nothing
            // changes, e.g. -122.3 gives West and stays -122.3.
            setCoordinateDirection(dir);
        }

        /// <summary>
        /// The two digits before the decimal point and everything after it are minutes and the
        /// rest are whole degrees; for "01131.0000"
        /// that gives 11 degrees and 31.0000 minutes, so three-digit degrees fit as well. The text
        /// carries no sign, so the compass letter alone decides East or West. Numbers are parsed
        /// with the invariant culture.
        /// </summary>
        public void ParseNmeaTllSentence(string tllCoordinate, string direction)
        {
            string subName = "::LongitudeCoordinateAngleDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // If the text has no '.', IndexOf returns -1, the length becomes -3 and Substring
            // throws; "5.0" gives -1 and throws too.
            int degreesLength = tllCoordinate.IndexOf('.') - 2;
            int degrees = Int32.Parse(tllCoordinate.Substring(0, degreesLength), CultureInfo.InvariantCulture);
            double minutes = double.Parse(tllCoordinate.Substring(degreesLength), CultureInfo.InvariantCulture);

            // Degrees and minutes are unsigned here; the direction call that follows makes the
            // angle negative when the letter is "W" or "w".
            sexagesimalCoordinate = new SexagesimalDataType(degrees, minutes);
            setCoordinateDirection(direction);
        }

        public override string ToString()
        {
            string subName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Delegates to the sexagesimal value alone; no compass letter is appended, unlike
            // ToReallyLongString.
            return sexagesimalCoordinate.ToString();
        }

        public string ToMediumString()
        {
            string subName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            return sexagesimalCoordinate.ToMediumString();
        }

        public string ToLongString()
        {
            string subName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            return sexagesimalCoordinate.ToLongString();
        }

        public string ToReallyLongString()
        {
            string subName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Absolute degrees, minutes with five decimals and the first letter of the direction's
            // enum name, e.g. 11 degrees and 31 minutes East give "11° 31.00000' E". The minutes
            // use the current culture's decimal separator.
            return Math.Abs(sexagesimalCoordinate.Degrees).ToString() + "° " + sexagesimalCoordinate.FractionalMinutes.ToString("f05") + "' " + CoordinateDirection.ToString().ToCharArray()[0].ToString();
        }


        public static implicit operator decimal(LongitudeCoordinateAngleDataType value)
        {
            string subName = "::operator decimal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Routes through the degrees property; a NaN or infinite angle makes the decimal
            // conversion throw OverflowException.
            return (decimal)value.CoordinateAngleInFractionalDegrees;
        }

        public static implicit operator double(LongitudeCoordinateAngleDataType value)
        {
            string subName = "::operator decimal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Reads FractionalDegrees straight from the sexagesimal value, not through the degrees
            // property.
            return value.sexagesimalCoordinate.FractionalDegrees;
        }

        public static bool operator ==(LongitudeCoordinateAngleDataType a, LongitudeCoordinateAngleDataType b)
        {
            string subName = "::operator ==";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Compares the signed angle with exact double equality plus the direction, so tiny
            // rounding differences make two values unequal.
            bool isEquals = (a.CoordinateAngleInFractionalDegrees == b.CoordinateAngleInFractionalDegrees) && (a.CoordinateDirection == b.coordinateDirection);

            // Return true if the fields match:
            return isEquals;
        }
        public static bool operator !=(LongitudeCoordinateAngleDataType a, LongitudeCoordinateAngleDataType b)
        {
            string subName = "::operator !=";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            string subName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Only a boxed longitude passes; a latitude holding the same number is unequal.
            if (!(obj is LongitudeCoordinateAngleDataType))
            {
                return false;
            }

            LongitudeCoordinateAngleDataType sexagesimalData = (LongitudeCoordinateAngleDataType)obj;

            if ((Object)sexagesimalData == null)
            {
                return false;
            }

            bool isEquals = (CoordinateAngleInFractionalDegrees == sexagesimalData.CoordinateAngleInFractionalDegrees) && (CoordinateDirection == sexagesimalData.coordinateDirection);

            // Return true if the fields match:
            return (isEquals);
        }

        public bool Equals(LongitudeCoordinateAngleDataType sexagesimalData)
        {
            string subName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            if ((Object)sexagesimalData == null)
            {
                return false;
            }

            bool isEquals = (CoordinateAngleInFractionalDegrees == sexagesimalData.CoordinateAngleInFractionalDegrees) && (CoordinateDirection == sexagesimalData.coordinateDirection);

            // Return true if the fields match:
            return isEquals;
        }

        public override int GetHashCode()
        {
            string subName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Truncation toward zero: 11.2 and 11.9 both hash to 11, and -0.4 and 0.4 both hash to
            // 0. Equal values still hash the same.
            return (int)CoordinateAngleInFractionalDegrees;
        }

        private void setCoordinateAngleInFractionalDegrees(double value)
        {
            string subName = "::setCoordinateAngleInFractionalDegrees";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            try
            {
                // NaN gets past this check, since comparisons with it are false, and ends up as
                // East.
                assertLongitudeConstraints(value);
            }
            catch (Exception exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + subName + 
                    ": " + exc.ToString());
                // Clamps to the nearer bound, e.g. 200 becomes 180 and -190 becomes -180.
                if (value > MAXIMUM_ANGLE)
                {
                    value = MAXIMUM_ANGLE;
                }
                else if (value < MINIMUM_ANGLE)
                {
                    value = MINIMUM_ANGLE;
                }
            }

            // The direction is assigned before the new angle. That call re-signs the old angle
            // through a nested pass here, and the final store then replaces it: setting 20 on -5
            // West first stores 5, then 20.
            if (value < 0.0)
            {
                CoordinateDirection = DirectionDataType.West;
            }
            else
            {
                CoordinateDirection = DirectionDataType.East;
            }

            sexagesimalCoordinate.FractionalDegrees = value;
        }

        /// <summary>
        /// An unknown enum value is logged and replaced by West instead of throwing.
        /// </summary>
        private void setCoordinateDirection(DirectionDataType value)
        {
            string subName = "::setCoordinateDirection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            try
            {
                assertCoordinateDirectionConstraints(value);
            }
            catch (Exception exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + subName +
                    ": " + exc.ToString());
                value = DirectionDataType.West;
            }

            // The field is written first so the degrees setter, on its way back through
            // CoordinateDirection, finds no change and stops. E.g. West on 11.5 stores West, then
            // -11.5.
            coordinateDirection = value;
            if (value == DirectionDataType.East)
            {
                CoordinateAngleInFractionalDegrees = Math.Abs(CoordinateAngleInFractionalDegrees);
            }
            else
            {
                // Zero cannot carry the sign: -0.0 equals 0.0, so the degrees setter does nothing,
                // and West stays paired with a zero angle.
                CoordinateAngleInFractionalDegrees = Math.Abs(CoordinateAngleInFractionalDegrees) * -1.0;
            }
        }
        private void setCoordinateDirection(string value)
        {
            string subName = "::setCoordinateDirection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Upper-casing lets "e" and "w" through, using the current culture; a null letter
            // throws NullReferenceException.
            value = value.ToUpper();
            switch (value)
            {
                case "E":
                    setCoordinateDirection(DirectionDataType.East);
                    break;

                case "W":
                    setCoordinateDirection(DirectionDataType.West);
                    break;

                default:
                    string message = "Invalid Longitude direction: " + value.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + subName + message);
                    throw new ArgumentOutOfRangeException("value", message);
            }
        }

        /// <summary>
        /// Allows East and West only; anything else throws, and setCoordinateDirection substitutes
        /// West.
        /// </summary>
        private void assertCoordinateDirectionConstraints(DirectionDataType value)
        {
            string subName = "::assertCoordinateDirectionConstraints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            switch (value)
            {
                case DirectionDataType.East:
                    break;
                case DirectionDataType.West:
                    break;
                default:
                    string message = "Invalid Longitude direction: " + value.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + subName + message);
                    throw new ArgumentOutOfRangeException("value", message);
            }
        }

        /// <summary>
        /// Inclusive bounds: exactly 180 or -180 is accepted.
        /// </summary>
        private void assertLongitudeConstraints(double value)
        {
            string subName = "::assertLongitudeConstraints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            if (value > MAXIMUM_ANGLE)
            {
                throw new ArgumentOutOfRangeException("value", "Longitude value cannot be greater than " + MAXIMUM_ANGLE.ToString());
            }
            if (value < MINIMUM_ANGLE)
            {
                throw new ArgumentOutOfRangeException("value", "Longitude value cannot be less than " + MINIMUM_ANGLE.ToString());
            }
        }

        const string className = "LongitudeCoordinateAngleDataType";

        /// <summary>
        /// Integer limits compared with doubles; they cap the signed angle at -180..180 when it is
        /// set through the degrees property.
        /// </summary>
        const int MAXIMUM_ANGLE = 180;
        const int MINIMUM_ANGLE = -180;

        /// <summary>
        /// Signed angle whose sign the setters keep in line with coordinateDirection.
        /// </summary>
        private SexagesimalDataType sexagesimalCoordinate;
        private DirectionDataType coordinateDirection;
    }
}
