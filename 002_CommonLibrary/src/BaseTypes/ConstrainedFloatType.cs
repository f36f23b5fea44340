/*
 * Wraps a float together with a lower and upper bound fixed at construction, and checks every
 * assignment to Value against those bounds. An out-of-range value is still stored.
 * AssertConstraints only reports it through Debugging.TRACE_EVENT at Warning level, and lastValue
 * keeps the same out-of-range value from being reported twice. Implicit conversions let the
 * wrapper stand in for decimal, double, float or int. The equality operators and both Equals
 * overloads first settle null and reference cases, then pass to the private equals helper, which
 * compares value, maximum and minimum.
 */
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
    public class ConstrainedFloatType
    {
        #region Fields (2)

        private const string className = "ConstrainedFloatType";
        private float _value;
        /// <summary>
        /// Holds the last out-of-range value that produced a warning, and an assignment equal to it
        /// is not reported again. With maximum 100, setting 120 twice logs one warning.
        /// </summary>
        private float lastValue;

        #endregion Fields

        #region Properties (3)

        public float Value { 
            get { return _value; }
            // The check runs after the store, so the field already holds the new value when
            // AssertConstraints reads Value, and nothing here rejects or clamps it.
            set { _value = value; AssertConstraints(); }
        }
        /// <summary>
        /// Both bounds have private setters, and in this class only the constructor writes them, so
        /// they stay fixed for the instance's life.
        /// </summary>
        public float Minimum { get; private set;  }
        public float Maximum { get; private set;  }

        #endregion Properties

        #region Constructors (1)

        public ConstrainedFloatType(float value, float minimum, float maximum)
        {
            string method = "::ConstrainedFloatType(float, float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Bounds are set before Value because the Value setter checks against them. In the
            // other order the check would compare with 0 and 0.
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
            // Clears whatever the initial assignment recorded, so a later assignment of that same
            // out-of-range value warns again.
            lastValue = 0;
        }
        #endregion Constructors

        #region Methods (14)

        // Public Methods (11) 

        public ConstrainedFloatType Clone()
        {
            // Builds a new instance from the current value and bounds. Because the constructor
            // runs the Value setter, cloning an out-of-range instance logs its warning again.
            string method = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return new ConstrainedFloatType(Value, Minimum, Maximum);
        }

        public static implicit operator decimal(ConstrainedFloatType value)
        {
            string method = "::operator decimal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // A float outside decimal's range, or NaN or infinity, makes this cast throw
            // OverflowException. A null instance throws NullReferenceException on the Value read.
            return (decimal)value.Value;
        }

        public static implicit operator double(ConstrainedFloatType value)
        {
            string method = "::operator double";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return value.Value;
        }

        public static implicit operator float(ConstrainedFloatType value)
        {
            string method = "::operator float";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            return value.Value;
        }

        public static implicit operator int(ConstrainedFloatType value)
        {
            string method = "::operator int";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Truncates toward zero, so 7.9 becomes 7 and -2.7 becomes -2.
            return (int)value.Value;
        }
        public override string ToString()
        {
            string method = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Uses two fixed decimals in the current culture, so 3.14159 prints as 3.14. The
            // equality trace messages use this form, so the bounds do not appear in them.
            return Value.ToString("f2");
        }

        #region Testing Interfaces (7)

        public static bool operator ==(ConstrainedFloatType a, ConstrainedFloatType b)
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

        public static bool operator !=(ConstrainedFloatType a, ConstrainedFloatType b)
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

            // as yields null for any other type, so such objects compare unequal instead of
            // throwing.
            ConstrainedFloatType value = obj as ConstrainedFloatType;
            if ((object)value == null)
            {
                return false;
            }
            return equals(this, value);
        }

        public bool Equals(ConstrainedFloatType value)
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
            // Truncates the value, so instances that are equal (same Value) share a hash, while
            // 3.2 and 3.9 both hash to 3 and fall back to Equals.
            return (int)Value;
        }

        #endregion Testing Interfaces


        // Public Methods (11) 
        // Protected Methods (1) 

        protected void AssertConstraints()
        {
            string method = "::AssertConstraints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // Each bound is tested separately. A warning is suppressed whenever the value equals
            // the last reported one, even with in-range assignments in between. With minimum 0,
            // assigning -5, 3, -5, -7 logs -5 once and then -7.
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
        private static bool equals(ConstrainedFloatType a, ConstrainedFloatType b)
        {
            string method = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ResultSuccess, className + method);
            // These null tests go through the overloaded ==, which settles null operands itself
            // before reaching equals, so they do not recurse.
            if ((a == null) && (b != null))
                return false;
            if ((a != null) && (b == null))
                return false;
            if ((a == null) && (b == null))
                return true;
            // A value mismatch returns silently. Only equal values with differing bounds are
            // traced, at Information level, e.g. 5 in [0,10] against 5 in [0,20].
            if (a.Value != b.Value)
                return false;
            if (a.Maximum != b.Maximum)
             { Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.ResultConstraintError, className + method + ": Maximums: a: "+a.ToString() + ", b: " + b.ToString());
                return false;}
            if (a.Minimum != b.Minimum)
            {Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.ResultConstraintError, className + method + ": Minimums: a: "+a.ToString() + ", b: " + b.ToString());
                return false;}
            return true;
        }
        #endregion Methods
    }
}
