/*
 * Holds a latitude as a signed angle in a sexagesimal value, plus a North/South direction, and
 * keeps the two in step. Setting the angle picks the direction from its sign, and setting the
 * direction rewrites the sign of the stored angle. Values come from a signed double or from
 * degree-and-minute text with a compass letter. Angles set through the property are pulled into
 * -90..90 with a warning trace instead of an exception. The angle setter and the direction setter
 * call each other, and the calls stop because each one acts only when its value actually changes.
 * Conversions, equality and the string formats all read the same two fields.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace CommonLibrary.BaseTypes
{
    public struct LatitudeCoordinateAngleDataType : ICoordinateAngle
    {
        /// <summary>
        /// Signed degrees, negative for South. The setter does nothing when the value is unchanged,
        /// and that check is also what ends the back-and-forth between this setter and the
        /// direction setter.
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
        /// The private setter assigns only on change and bypasses both the range clamp and the
        /// direction update that the degrees setter performs.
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
        /// Setting this also rewrites the sign of the stored angle. An unchanged value is ignored,
        /// which stops re-entry when the angle setter writes the same direction back.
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
        /// too short to hold degrees and minutes, unparsable numbers or a letter other than N or S.
        /// </summary>
        public LatitudeCoordinateAngleDataType(string tllCoordinate, string direction)
            : this()
        {
            string subName = "::LatitudeCoordinateAngleDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            ParseNmeaTllSentence(tllCoordinate, direction);
        }

        public LatitudeCoordinateAngleDataType(double coordinate)
            : this()
        {
            string subName = "::LatitudeCoordinateAngleDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Stored as given, without passing through the clamp in the degrees setter; only the
            // sign is then checked against the direction.
            sexagesimalCoordinate = new SexagesimalDataType(coordinate);

            DirectionDataType dir = DirectionDataType.North;
            if (coordinate < 0.0) dir = DirectionDataType.South;

            // Because dir was taken from the sign, the sign rewrite in setCoordinateDirection
            // yields the same angle and changes nothing, e.g. -33.5 gives South and stays -33.5.
            setCoordinateDirection(dir);
        }

        /// <summary>
        /// The two digits before the decimal point and everything after it are minutes and the
        /// rest are whole degrees; for "4807.0380"
        /// that gives 48 degrees and 07.0380 minutes. The text carries no sign, so the compass
        /// letter alone decides North or South. Minutes are parsed with the invariant culture.
        /// </summary>
        public void ParseNmeaTllSentence(string tllCoordinate, string direction)
        {
            string subName = "::LatitudeCoordinateAngleDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Without a '.', IndexOf gives -1, so the length is -3 and Substring throws. The same
            // happens with fewer than two digits before the point, e.g. "7.5" gives -1.
            int degreesLength = tllCoordinate.IndexOf('.') - 2;
            int degrees = Int32.Parse(tllCoordinate.Substring(0, degreesLength));
            double minutes = double.Parse(tllCoordinate.Substring(degreesLength), CultureInfo.InvariantCulture);

            // The parsed degrees carry no sign; the direction call that follows negates the whole
            // angle when the letter is "S" or "s".
            sexagesimalCoordinate = new SexagesimalDataType(degrees, minutes);
            setCoordinateDirection(direction);
        }

        public override string ToString()
        {
            string subName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Delegates entirely to the sexagesimal value; no compass letter is added here, unlike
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

            // Absolute degrees, minutes to five decimals and the first letter of the direction's
            // enum name, e.g. 48 degrees and 7.038 minutes North give "48° 7.03800' N". The
            // minutes use the current culture's decimal separator.
            return Math.Abs(sexagesimalCoordinate.Degrees).ToString() + "° " +
                    sexagesimalCoordinate.FractionalMinutes.ToString("f05") + "' " + 
                    CoordinateDirection.ToString().ToCharArray()[0].ToString();
        }

        public static implicit operator decimal(LatitudeCoordinateAngleDataType value)
        {
            string subName = "::operator decimal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Goes through the degrees property and then to decimal; a NaN or infinite angle makes
            // the decimal conversion throw OverflowException.
            return (decimal)value.CoordinateAngleInFractionalDegrees;
        }

        public static implicit operator double(LatitudeCoordinateAngleDataType value)
        {
            string subName = "::operator decimal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Reads FractionalDegrees directly instead of going through the degrees property.
            return value.sexagesimalCoordinate.FractionalDegrees;
        }

        public static bool operator ==(LatitudeCoordinateAngleDataType a, LatitudeCoordinateAngleDataType b)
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

            // Exact double comparison of the signed angle plus the direction, so 48.1 and
            // 48.1000000001 are unequal.
            bool isEquals = (a.CoordinateAngleInFractionalDegrees == b.CoordinateAngleInFractionalDegrees) && (a.CoordinateDirection == b.coordinateDirection);

            // Return true if the fields match:
            return isEquals;
        }
        public static bool operator !=(LatitudeCoordinateAngleDataType a, LatitudeCoordinateAngleDataType b)
        {
            string subName = "::operator !=";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            string subName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Only a boxed latitude passes; a longitude holding the same number is unequal.
            if (!(obj is LatitudeCoordinateAngleDataType))
            {
                return false;
            }

            LatitudeCoordinateAngleDataType sexagesimalData = (LatitudeCoordinateAngleDataType)obj;

            if ((Object)sexagesimalData == null)
            {
                return false;
            }

            bool isEquals = (CoordinateAngleInFractionalDegrees == sexagesimalData.CoordinateAngleInFractionalDegrees) && (CoordinateDirection == sexagesimalData.coordinateDirection);

            // Return true if the fields match:
            return (isEquals);
        }

        public bool Equals(LatitudeCoordinateAngleDataType sexagesimalData)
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

            // Truncates toward zero, so 48.1 and 48.9 share 48, and 0.5 and -0.5 both give 0.
            // Equal values still get equal hashes, because equality requires the same angle.
            return (int)CoordinateAngleInFractionalDegrees;
        }

        private void setCoordinateAngleInFractionalDegrees(double value)
        {
            string subName = "::setCoordinateAngleInFractionalDegrees";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // NaN passes this check, since every comparison with it is false, and is then treated
            // as North.
            try
            {
                assertLatitudeConstraints(value);
            }
            catch (Exception exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + subName +
                    ": " + exc.ToString());
                // Out-of-range input is pulled to the nearer bound, e.g. 95 becomes 90 and -120
                // becomes -90.
                if (value > MAXIMUM_ANGLE)
                {
                    value = MAXIMUM_ANGLE;
                }
                else if (value < MINIMUM_ANGLE)
                {
                    value = MINIMUM_ANGLE;
                }
            }

            // The direction is set before the new angle is stored. That call re-signs the old
            // angle through a nested pass here, and the assignment below then overwrites it:
            // setting 30 on -10 South first stores 10, then 30.
            if (value < 0.0)
            {
                CoordinateDirection = DirectionDataType.South;
            }
            else
            {
                CoordinateDirection = DirectionDataType.North;
            }

            sexagesimalCoordinate.FractionalDegrees = value;
        }

        private void setCoordinateDirection(string value)
        {
            string subName = "::setCoordinateDirection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            // Upper-casing lets "n" and "s" through, using the current culture; a null letter
            // throws NullReferenceException.
            value = value.ToUpper();
            switch (value)
            {
                case "N":
                    setCoordinateDirection(DirectionDataType.North);
                    break;

                case "S":
                    setCoordinateDirection(DirectionDataType.South);
                    break;

                default:
                    string message = "Invalid Latitude direction: " + value.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + subName + message);
                    throw new ArgumentOutOfRangeException("value", message);
            }
        }

        /// <summary>
        /// An enum value other than North or South is logged and replaced by North instead of
        /// throwing.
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
                value = DirectionDataType.North;
            }

            // The field is written before the angle is re-signed, so when the degrees setter
            // reaches CoordinateDirection again it sees no change and does not come back. E.g.
            // South on 48.1 stores South, then -48.1.
            coordinateDirection = value;
            if (value == DirectionDataType.North)
            {
                CoordinateAngleInFractionalDegrees = Math.Abs(CoordinateAngleInFractionalDegrees);
            }
            else
            {
                // A zero angle stays unsigned: -0.0 equals 0.0, so the degrees setter sees no
                // change, leaving South with a zero angle.
                CoordinateAngleInFractionalDegrees = Math.Abs(CoordinateAngleInFractionalDegrees) * -1.0;
            }
        }

        /// <summary>
        /// Accepts North and South only; any other enum value throws, and the caller turns it into
        /// North.
        /// </summary>
        private void assertCoordinateDirectionConstraints(DirectionDataType value)
        {
            string subName = "::assertCoordinateDirectionConstraints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            switch (value)
            {
                case DirectionDataType.North:
                    break;
                case DirectionDataType.South:
                    break;
                default:
                    string message = "Invalid Latitude direction: " + value.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + subName + message);
                    throw new ArgumentOutOfRangeException("value", message);
            }
        }

        /// <summary>
        /// The bounds are inclusive, so exactly 90 or -90 passes.
        /// </summary>
        private void assertLatitudeConstraints(double value)
        {
            string subName = "::assertLatitudeConstraints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + subName);

            if (value > MAXIMUM_ANGLE)
            {
                throw new ArgumentOutOfRangeException("value", "Latitude value cannot be greater than " + MAXIMUM_ANGLE.ToString());
            }
            if (value < MINIMUM_ANGLE)
            {
                throw new ArgumentOutOfRangeException("value", "Latitude value cannot be less than " + MINIMUM_ANGLE.ToString());
            }
        }

        const string className = "LatitudeCoordinateAngleDataType";

        /// <summary>
        /// Integer bounds compared against doubles; they limit the signed angle to -90..90 when it
        /// is set through the degrees property.
        /// </summary>
        const int MAXIMUM_ANGLE = 90;
        const int MINIMUM_ANGLE = -90;

        /// <summary>
        /// Signed angle; the setters keep its sign matching coordinateDirection.
        /// </summary>
        private SexagesimalDataType sexagesimalCoordinate;
        private DirectionDataType coordinateDirection;
    }
}
