/*
 * Holds one angle as signed fractional degrees and keeps a matching breakdown into whole degrees,
 * minutes and seconds. Every constructor goes through the FractionalDegrees setter. That setter
 * rounds to six decimal places and calls setFractionalMinutes, which derives Minutes and Seconds.
 * The sign lives only on the degree values, while minutes and seconds stay non-negative. The
 * minute and second setters check the 0 to 60 range through the assert methods and clamp after
 * logging a warning. Equality and hashing use the stored fractional degrees alone, and the string
 * methods format the breakdown at three levels of detail.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// Human readable latitude/longitude coordinates.
    /// </summary>
    public struct SexagesimalDataType 
    {
        #region Fields (4)

        private const string className = "SexagesimalDataType";			// for debugging purposes
        /// <summary>
        /// This is 60. It is the base for splitting degrees into minutes and minutes into seconds,
        /// and the upper clamp for both.
        /// </summary>
        private const int MAXIMUM = 0x3C;                                // from Earth's coordinate system
        /// <summary>
        /// Used only in the range error messages; the checks themselves compare with a literal
        /// zero.
        /// </summary>
        private const int MINIMUM = 0x0;                                // from Earth's coordinate system
        /// <summary>
        /// This is 1,000,000. Degrees are scaled by it and rounded to an int, which keeps six
        /// decimal places.
        /// </summary>
        private const int DEGREE_MULTIPLIER = 0xF4240;                  // includes six zeros appended to degrees to preserve precision when casting
        /// <summary>
        /// This is 10,000. Minutes are scaled by it and rounded, which keeps four decimal places.
        /// </summary>
        private const int MINUTE_MULTIPLIER = 0x2710;                   // includes four zeros appended to minutes to preserve precision when casting

        /// <summary>
        /// This is the signed master value. Degrees carries the same sign, while the minute and
        /// second fields hold magnitudes.
        /// </summary>
        private double _fractionalDegrees;
        private double _fractionalMinutes;
        private int _minutes;
        private double _seconds;

        #endregion Fields

        #region Properties (4)

        public int Degrees { get; private set;  }

        public double FractionalDegrees {
            get { return _fractionalDegrees; }
            // The breakdown is recomputed only on change. The zeroed start state already matches
            // 0, so assigning 0 to a fresh value leaves every field at zero.
            set { if ( _fractionalDegrees != value) { setFractionalDegrees(value); } }
        }
        public int Minutes {
            get { return _minutes; }
            private set { if (_minutes != value) { setMinutes(value); } }
        }

        public double FractionalMinutes {
            get { return _fractionalMinutes; }
            set
            {
                if (_fractionalMinutes != value)
                {
                    setFractionalMinutes(value);
                    // Rebuilds degrees from the whole-degree part and the new minutes, so Degrees
                    // 48 with 30 minutes gives 48.5. The sign is taken from the old fractional
                    // degrees rather than Degrees, so -0.5 with Degrees 0 stays negative. Degrees
                    // itself is not changed here.
                    double magnitude = Math.Abs(Degrees) + _fractionalMinutes / (double)MAXIMUM;
                    _fractionalDegrees = (_fractionalDegrees < 0.0) ? -magnitude : magnitude;
                }
            }
        }

        public double Seconds {
            get { return _seconds; }
            private set { if (_seconds != value) { setSeconds(value); } }
        }

        #endregion Properties

        #region Constructors (3)

        public SexagesimalDataType(double degrees)
            : this()    // zero degrees minutes seconds in this called constructor
        {
            string method = "::SexagesimalDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // After this() every field is zero, so the setter sees a change for any non-zero input
            // and builds minutes and seconds from it.
            FractionalDegrees = degrees; // init minute, second from degrees
        }

        public SexagesimalDataType(int degrees, double minutes)
            : this()    // zero degrees minutes seconds in this called constructor
        {
            string method = "::SexagesimalDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // The sign comes from degrees alone, and minutes are added to its magnitude: (-48,
            // 7.038) gives -48.1173 and (48, 7.038) gives 48.1173.
            if (degrees < 0)
            {
                FractionalDegrees = degrees - (double)minutes / 60.0;
            }
            else
            {
                FractionalDegrees = degrees + (double)minutes / 60.0;
            }
        }

        public SexagesimalDataType(int degrees, int minutes, double seconds)
            : this()    // zero degrees minutes seconds in this called constructor
        {
            string method = "::SexagesimalDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);

            // For example, (48, 7, 2.28) adds 7/60 and 2.28/3600 to give about 48.1173, which the
            // setter then rounds to six places.
            double fminutes = (double)minutes / 60.0;
            double fseconds = (double)seconds / 3600.0;
            if (degrees < 0)
            {
                FractionalDegrees = degrees - fminutes - fseconds;
            }
            else
            {
                FractionalDegrees = degrees + fminutes + fseconds;
            }
        }

        #endregion Constructors

        #region Methods (23)

        // Public Methods (14) 

        public override string ToString()
        {
            string method = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return FractionalDegrees.ToString();
        }

        public string ToMediumString()
        {
            string method = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // The minus sign comes from FractionalDegrees, so -0.5 prints as -0° 30.0000' even
            // though Degrees is 0.
            return (FractionalDegrees < 0.0 ? "-" : "") + Math.Abs(Degrees).ToString() + "° " + FractionalMinutes.ToString("f4") + "'";
        }

        public string ToLongString()
        {
            string method = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Follows the same sign rule, with whole minutes and seconds to two places, so 48.1173
            // prints as 48° 7' 2.28".
            return (FractionalDegrees < 0.0 ? "-" : "") + Math.Abs(Degrees).ToString() + "° " + Minutes.ToString() + "' " + Seconds.ToString("f2")+"\"";
        }

        #region Testing Interfaces (11)

        public static implicit operator decimal(SexagesimalDataType value)
        {
            string method = "::operator decimal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // The double-to-decimal cast throws OverflowException for NaN or infinity.
            return (decimal)value._fractionalDegrees;
        }

        public static implicit operator double(SexagesimalDataType value)
        {
            string method = "::operator decimal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return (double)value._fractionalDegrees;
        }

        public static bool operator ==(SexagesimalDataType a, SexagesimalDataType b)
        {
            string method = "::operator ==";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            if ((object)a == (object)b)
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            // Equality rests on the rounded fractional degrees, so 48° 7.038' and 48° 7' 2.28"
            // built by different constructors compare equal.
            return (a._fractionalDegrees == b._fractionalDegrees);
        }

        public static bool operator !=(SexagesimalDataType a, SexagesimalDataType b)
        {
            string method = "::operator !=";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            string method = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            if (obj == null)
            {
                return false;
            }

            // obj must box a SexagesimalDataType; any other type makes this unboxing cast throw
            // InvalidCastException.
            SexagesimalDataType value = (SexagesimalDataType)obj;
            if ((object)value == null)
            {
                return false;
            }
            return _fractionalDegrees == value._fractionalDegrees;
        }

        public bool Equals(SexagesimalDataType sexagesimalData)
        {
            string method = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            if ((object)sexagesimalData == null)
            {
                return false;
            }
            return _fractionalDegrees == sexagesimalData._fractionalDegrees;
        }

        public override int GetHashCode()
        {
            string method = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Truncates toward zero, so 48.1173 and 48.9 share hash 48 and -0.5 hashes to 0. Equal
            // values always share a hash.
            return (int)_fractionalDegrees;
        }

        #endregion Testing Interfaces


        // Public Methods (14) 
        // Private Methods (8) 

        private void setFractionalDegrees(double value)
        {
            string method = "::setFractionalDegree";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Works on the magnitude so that truncation and the minute split behave the same for
            // both signs; the sign is put back at the end.
            bool isNegative = false;
            if (value < 0.0)
            {
                isNegative = true;
                value = Math.Abs(value);
            }
            // Rounding to six places happens here. The scaled value must fit in an int, which
            // holds for magnitudes up to about 2147 degrees.
            int temp = (int)Math.Round(value * (double)DEGREE_MULTIPLIER);
            _fractionalDegrees = (double)temp / (double)DEGREE_MULTIPLIER;

            // Truncates to whole degrees, so 48.1173 gives 48.
            Degrees = (int)_fractionalDegrees;

            // The leftover millionths of a degree times 60 are millionths of a minute: (48117300 -
            // 48000000) * 60 = 7038000, which is passed on as 7.038 minutes.
            temp = (temp - (Degrees * DEGREE_MULTIPLIER)) * MAXIMUM;
            setFractionalMinutes((double)temp / (double)DEGREE_MULTIPLIER);
            // Minutes and seconds stay non-negative; only the two degree values get the sign back.
            if (isNegative)
            {//we need to restore the sign
                _fractionalDegrees *= -1.0;
                Degrees *= -1;
            }
       }

        private void setFractionalMinutes(double value)
        {
            string method = "::setFractionalMinutes";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Continuing the example, 7.038 scales to 70380, which keeps four decimal places of a
            // minute.
            int temp = (int)Math.Round(value * MINUTE_MULTIPLIER);
            _fractionalMinutes = (double)temp / (double)MINUTE_MULTIPLIER;

            // Goes through the Minutes setter so that the range check and clamping apply; 7.038
            // gives 7.
            Minutes = (int)_fractionalMinutes;

            // The rest, (70380 - 70000) * 60 = 22800, gives 2.28 seconds, which is stored through
            // the Seconds setter with its own check.
            temp = (temp - (Minutes * MINUTE_MULTIPLIER)) * MAXIMUM;
            Seconds = (double)temp / (double)MINUTE_MULTIPLIER;
        }

        /// <summary>
        /// Out-of-range input is logged and clamped instead of being thrown to the caller: 75
        /// becomes 60 and -3 becomes 0.
        /// </summary>
        private void setMinutes(int value)
        {
            string method = "::setMinute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            try
            {
                assertMinuteConstraints(value);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ResultConstraintError, className + method + ": "+e.ToString());
                if (value > MAXIMUM)
                {// if the value is too big, make it not bigger than the max
                    value = MAXIMUM;
                }
                else
                    if (value < 0)
                    {// if the value is too small make it zero
                        value = 0;
                    }
            }
            _minutes = value;
        }

        /// <summary>
        /// Same clamping as setMinutes, on a double, so 61.5 becomes 60.0 after the warning.
        /// </summary>
        private void setSeconds(double value)
        {
            string method = "::setSecond";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            try
            {
                assertSecondConstraints(value);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ResultConstraintError, className + method + ": " + e.ToString());
                if (value > (double)MAXIMUM)
                {// if the value is too big, make it not bigger than the max
                    value = (double)MAXIMUM;
                }
                else
                    if (value < 0.0)
                    {// if the value is too small make it zero
                        value = 0.0;
                    }
            }
            _seconds = value;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException above 60 or below 0. setMinutes, its caller here,
        /// catches it and clamps.
        /// </summary>
        private void assertMinuteConstraints(int value)
        {
            string method = "::assertMinuteConstraints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            if (value > MAXIMUM)
            {
                throw new ArgumentOutOfRangeException("value", "Minute value cannot be greater than " + MAXIMUM.ToString());
            }
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value", "Minute value cannot be less than " + MINIMUM.ToString());
            }
        }

        /// <summary>
        /// Range check for seconds, used by setSeconds, which catches the exception and clamps. 60
        /// itself passes.
        /// </summary>
        private void assertSecondConstraints(double value)
        {
            string method = "::assertSecondConstraints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            if (value > (double)MAXIMUM)
            {
                throw new ArgumentOutOfRangeException("value", "Second value cannot be greater than " + MAXIMUM.ToString());
            }
            if (value < 0.0)
            {
                throw new ArgumentOutOfRangeException("value", "Second value cannot be less than " + MINIMUM.ToString());
            }
        }
        #endregion Methods
    }
}
