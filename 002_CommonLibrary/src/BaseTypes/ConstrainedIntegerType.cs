/*
 * Keeps an int with a minimum and maximum fixed when the instance is built, and checks each
 * assignment to Value against them. The check only reports: an out-of-range value is stored
 * anyway, and AssertConstraints logs a Warning unless the value equals the last one it reported.
 * Implicit conversions to decimal, int and Int16 let callers use the wrapper as a plain number.
 * The equality operators and Equals overloads handle null and reference cases, then defer to the
 * private equals helper, which compares value, maximum and minimum in that order.
 */
using System;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
    public class ConstrainedIntegerType
    {
        #region Fields (2)

        private const string className = "ConstrainedIntegerType";
        private int _value;
        /// <summary>
        /// Holds the value most recently reported as out of range. Repeating it, even after
        /// in-range assignments, logs nothing; with maximum 10 the sequence 12, 5, 12 warns once.
        /// </summary>
        private int lastValue;

        #endregion Fields

        #region Properties (3)

        public int Value {
            get { return _value; }
            // Stores first and checks second, so callers cannot rely on Value lying within Minimum
            // and Maximum.
            set { _value = value; AssertConstraints(); }
        }
        public int Minimum { get; private set; }
        public int Maximum { get; private set; }

        #endregion Properties

        #region Constructors (1)

        public ConstrainedIntegerType(int value, int minimum, int maximum)
        {
            string method = "::ConstrainedIntegerType(int, int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Bounds must be assigned before Value, because the setter's check reads them and
            // would otherwise see 0 for both.
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
            // Reset after the first assignment, so a constructed out-of-range value does not mute
            // a later warning for the same number.
            lastValue = 0;
        }
        #endregion Constructors

        #region Methods (14)

        // Public Methods (11) 

        public ConstrainedIntegerType Clone()
        {
            // Copies value and bounds through the constructor, which re-runs the check. Cloning an
            // out-of-range instance therefore logs it again, and the clone's lastValue starts at
            // 0.
            string method = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return new ConstrainedIntegerType(Value, Minimum, Maximum);
        }

        public static implicit operator decimal(ConstrainedIntegerType value)
        {
            string method = "::operator decimal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Every int fits in decimal, so this conversion loses nothing. Only a null instance
            // fails, with NullReferenceException.
            return (decimal)value.Value;
        }

        public static implicit operator int(ConstrainedIntegerType value)
        {
            string method = "::operator int";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return value.Value;
        }

        public static implicit operator Int16(ConstrainedIntegerType value)
        {
            string method = "::operator Int16";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // This is a narrowing cast. In an unchecked context only the low 16 bits survive, so
            // 40000 becomes -25536; a checked context throws OverflowException instead.
            return (Int16)value.Value;
        }
        public override string ToString()
        {
            string method = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return Value.ToString();
        }

        #region Testing Interfaces (7)

        public static bool operator ==(ConstrainedIntegerType a, ConstrainedIntegerType b)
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
            return equals(a, b);
        }

        public static bool operator !=(ConstrainedIntegerType a, ConstrainedIntegerType b)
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

            ConstrainedIntegerType value = obj as ConstrainedIntegerType;
            if ((object)value == null)
            {
                return false;
            }
            return equals(this, value);
        }

        public bool Equals(ConstrainedIntegerType value)
        {
            string method = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            if ((object)value == null)
            {
                return false;
            }
            return equals(this, value);
        }

        public override int GetHashCode()
        {
            string method = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // The value is its own hash, so equal instances always share one. The bounds do not
            // take part.
            return Value;
        }

        #endregion Testing Interfaces


        // Public Methods (11) 
        // Protected Methods (1) 

        protected void AssertConstraints()
        {
            string method = "::AssertConstraints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // The first branch records lastValue, so the second cannot fire for the same value,
            // which gives at most one warning per assignment.
            if ((Value < Minimum) && (Value != lastValue))
            {
                lastValue = Value;
                string message = className + method + ": Value (" + Value.ToString() + ") is less than minimum constraint (" + Minimum.ToString() + ").";
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ResultConstraintError, message);
            }
            if ((Value > Maximum) && (Value != lastValue))
            {
                lastValue = Value;
                string message = className + method + ": Value (" + Value.ToString() + ") is greater than maximum constraint (" + Maximum.ToString() + ").";
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ResultConstraintError, message);
            }
        }

        private static bool equals(ConstrainedIntegerType a, ConstrainedIntegerType b)
        {
            string method = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // These null tests call the overloaded ==, which handles null operands without calling
            // back here. The public callers have already ruled null out.
            if ((a == null) && (b != null))
                return false;
            if ((a != null) && (b == null))
                return false;
            if ((a == null) && (b == null))
                return true;
            // A value mismatch returns silently. Equal values with different bounds are logged at
            // Information level before returning false, e.g. 5 in [0,10] against 5 in [0,20].
            if (a.Value != b.Value)
                return false;
            if (a.Maximum != b.Maximum)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.ResultConstraintError, className + method + ": Maximums: a: " + a.ToString() + ", b: " + b.ToString());
                return false;
            }
            if (a.Minimum != b.Minimum)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.ResultConstraintError, className + method + ": Minimums: a: " + a.ToString() + ", b: " + b.ToString());
                return false;
            }
            return true;
        }
        #endregion Methods
    }
}
