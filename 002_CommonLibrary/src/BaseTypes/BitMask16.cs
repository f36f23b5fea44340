/*
 * Wraps a 16-bit unsigned value as a set of individually addressable flags and moves it to and
 * from XML and a hashtable form. All state lives in RawMask: the indexer, the Bit1 to Bit16
 * properties, the operators and the conversions each read or rebuild that one number. The bitwise
 * and shift operators return a new instance and leave their operands untouched. Equality and
 * hashing compare RawMask only. The XML path carries just the decimal RawMask, while ToHashtable
 * writes both the number and a 16-entry boolean list, and FromHashtable accepts either key.
 */
using System;
using System.Collections;
using System.Linq;
using CommonLibrary.Protocol.JSON;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// Only RawMask reaches XML because every other public property and the indexer are marked
    /// XmlIgnore.
    /// </summary>
    [XmlRoot("BitMask16")]
    public class BitMask16 : JsonSerializableBase
    {
        public const string className = "BitMask16";

        private const int DEFAULT_MASK = 0;
        /// <summary>
        /// Number of addressable bits; the indexer, ToArrayList and FromArrayList all bound their
        /// indexes by it through Count.
        /// </summary>
        private const int COUNT = 16;

        /// <summary>
        /// Serves both as the XML element name and as the hashtable key for the numeric value,
        /// while XML_Mask keys the boolean list in the hashtable.
        /// </summary>
        private const string XML_RawMask = "RawMask";
        private const string XML_Mask = "Mask";

        #region Static Methods
        /// <summary>
        /// Yields the underlying number so a BitMask16 can be used where a UInt16 is expected; a
        /// null reference throws NullReferenceException because RawMask is read directly.
        /// </summary>
        public static implicit operator UInt16(BitMask16 value)
        {
            return value.RawMask;
        }

        public static implicit operator BitMask16(UInt16 value)
        {
            return new BitMask16(value);
        }

        /// <summary>
        /// Combines the two raw values into a new instance, e.g. 0x0005 | 0x0003 gives 0x0007 and
        /// 0x0005 &amp; 0x0003 gives 0x0001.
        /// </summary>
        public static BitMask16 operator |(BitMask16 a, BitMask16 b)
        {
            return new BitMask16((UInt16)(a.RawMask | b.RawMask));
        }

        public static BitMask16 operator &(BitMask16 a, BitMask16 b)
        {
            return new BitMask16((UInt16)(a.RawMask & b.RawMask));
        }

        /// <summary>
        /// The UInt16 is widened to int before shifting and, in the default unchecked context, the
        /// cast back keeps the low 16 bits, so 0x8001 &lt;&lt; 1 is 0x10002 as an int and becomes
        /// 0x0002. C# uses only the low five bits of an int shift count, so shifting by 32 leaves
        /// the mask unchanged.
        /// </summary>
        public static BitMask16 operator <<(BitMask16 a, int b)
        {
            return new BitMask16((UInt16)(a.RawMask << b));
        }

        /// <summary>
        /// The widened value is never negative, so zeros fill from the top and low bits fall off:
        /// 0x8000 &gt;&gt; 15 gives 0x0001.
        /// </summary>
        public static BitMask16 operator >>(BitMask16 a, int b)
        {
            return new BitMask16((UInt16)(a.RawMask >> b));
        }

        /// <summary>
        /// Orders masks by numeric value, not by which flags are set; unlike == and != these read
        /// RawMask directly, so a null operand throws NullReferenceException.
        /// </summary>
        public static bool operator <(BitMask16 a, BitMask16 b)
        {
            return a.RawMask < b.RawMask;
        }

        public static bool operator >(BitMask16 a, BitMask16 b)
        {
            return a.RawMask > b.RawMask;
        }

        public static bool operator <=(BitMask16 a, BitMask16 b)
        {
            return a.RawMask <= b.RawMask;
        }

        public static bool operator >=(BitMask16 a, BitMask16 b)
        {
            return a.RawMask >= b.RawMask;
        }

        /// <summary>
        /// Casting to object makes the null tests compare references; writing a == null here would
        /// call this operator again and recurse without end. Two nulls are equal, one null is
        /// unequal, otherwise the raw values decide.
        /// </summary>
        public static bool operator ==(BitMask16 a, BitMask16 b)
        {
            if ((object)a == null)
            {
                return (object)b == null;
            }

            if ((object)b == null)
            {
                return (object)a == null;
            }

            return a.RawMask == b.RawMask;
        }

        /// <summary>
        /// Mirror of ==, with the same object casts: true when exactly one side is null or when
        /// both raw values differ.
        /// </summary>
        public static bool operator !=(BitMask16 a, BitMask16 b)
        {
            if ((object)a == null)
            {
                return (object)b != null;
            }

            if ((object)b == null)
            {
                return (object)a != null;
            }

            return !(a.RawMask == b.RawMask);
        }
        #endregion

        #region Indexers
        /// <summary>
        /// Index 0 is the least significant bit; indexes outside 0 to Count - 1 throw
        /// ArgumentOutOfRangeException on both get and set.
        /// </summary>
        [XmlIgnore]
        public bool this[int index]
        {
            get
            {
                if (index < 0 ||
                    index >= Count)
                {
                    throw new System.ArgumentOutOfRangeException();
                }

                // Single-bit mask for the index, e.g. index 3 gives 0x0008; the bit counts as set
                // when ANDing with RawMask leaves that mask intact.
                UInt16 mask = (UInt16)(1 << index);

                if ((mask & RawMask) == mask)
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (index < 0 ||
                    index >= Count)
                {
                    throw new System.ArgumentOutOfRangeException();
                }

                // Setting ORs the mask in and clearing ANDs with its complement, so only the
                // addressed bit changes: with RawMask 0x000F, clearing index 1 gives 0x000D.
                UInt16 mask = (UInt16)(1 << index);

                if (value)
                {
                    RawMask = (UInt16)(RawMask | mask);
                }
                else
                {
                    RawMask = (UInt16)(RawMask & ~mask);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Sole storage for the flags; every other member reads or writes through it.
        /// </summary>
        [XmlElement(XML_RawMask, IsNullable=false)]
        public UInt16 RawMask { get; set; }

        /// <summary>
        /// The same bits viewed as BitFlag16; it has no setter, so changes go through RawMask, the
        /// indexer or the Bit properties.
        /// </summary>
        [XmlIgnore]
        public BitFlag16 Mask
        {
            get { return (BitFlag16)(RawMask); }
        }

        /// <summary>
        /// Fixed at COUNT for every instance; it is the width of the mask, not the number of set
        /// bits.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get { return COUNT; }
        }

        /// <summary>
        /// Bit properties count from one while the indexer counts from zero, so BitK maps to index
        /// K - 1: Bit1 is the value 0x0001 and Bit16 is 0x8000.
        /// </summary>
        [XmlIgnore]
        public bool Bit1
        {
            get { return this[0]; }
            set { this[0] = value; }
        }

        [XmlIgnore]
        public bool Bit2
        {
            get { return this[1]; }
            set { this[1] = value; }
        }

        [XmlIgnore]
        public bool Bit3
        {
            get { return this[2]; }
            set { this[2] = value; }
        }

        [XmlIgnore]
        public bool Bit4
        {
            get { return this[3]; }
            set { this[3] = value; }
        }

        [XmlIgnore]
        public bool Bit5
        {
            get { return this[4]; }
            set { this[4] = value; }
        }

        [XmlIgnore]
        public bool Bit6
        {
            get { return this[5]; }
            set { this[5] = value; }
        }

        [XmlIgnore]
        public bool Bit7
        {
            get { return this[6]; }
            set { this[6] = value; }
        }

        [XmlIgnore]
        public bool Bit8
        {
            get { return this[7]; }
            set { this[7] = value; }
        }

        [XmlIgnore]
        public bool Bit9
        {
            get { return this[8]; }
            set { this[8] = value; }
        }

        [XmlIgnore]
        public bool Bit10
        {
            get { return this[9]; }
            set { this[9] = value; }
        }

        [XmlIgnore]
        public bool Bit11
        {
            get { return this[10]; }
            set { this[10] = value; }
        }

        [XmlIgnore]
        public bool Bit12
        {
            get { return this[11]; }
            set { this[11] = value; }
        }

        [XmlIgnore]
        public bool Bit13
        {
            get { return this[12]; }
            set { this[12] = value; }
        }

        [XmlIgnore]
        public bool Bit14
        {
            get { return this[13]; }
            set { this[13] = value; }
        }

        [XmlIgnore]
        public bool Bit15
        {
            get { return this[14]; }
            set { this[14] = value; }
        }

        [XmlIgnore]
        public bool Bit16
        {
            get { return this[15]; }
            set { this[15] = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with no bits set; overload resolution prefers a candidate that needs no default
        /// arguments, so new BitMask16() runs this constructor rather than the UInt16 one.
        /// </summary>
        public BitMask16()
        {
            string TRACE_TAG = className + "::BitMask16()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            RawMask = DEFAULT_MASK;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so creation traces twice, then replaces the
        /// zero mask with the given value.
        /// </summary>
        public BitMask16(UInt16 rawMask = DEFAULT_MASK)
            : this()
        {
            string TRACE_TAG = className + "::BitMask16(UInt16, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            this.RawMask = rawMask;
        }

        /// <summary>
        /// A null source leaves the zero mask from the parameterless constructor instead of
        /// throwing.
        /// </summary>
        public BitMask16(BitMask16 value):
            this()
        {
            string TRACE_TAG = className + "::BitMask16(BitMask16)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (value != null)
            {
                RawMask = value.RawMask;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns a separate instance holding the same RawMask, so later changes to either one do
        /// not reach the other.
        /// </summary>
        public BitMask16 Clone()
        {
            string TRACE_TAG = className + "::Clone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            return new BitMask16(this);
        }

        /// <summary>
        /// Text comes from the BitFlag16 view, with any underscores in it replaced by spaces.
        /// </summary>
        public override string ToString()
        {
            string TRACE_TAG = className + "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            return this.Mask.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// Formats the raw number with a numeric format string, e.g. "X4" turns 10 into "000A".
        /// </summary>
        public string ToString(string format)
        {
            string TRACE_TAG = className + "::ToString(string)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            return RawMask.ToString(format);
        }

        /// <summary>
        /// Only BitMask16 instances, subclasses included through the as cast, can compare equal;
        /// null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            string TRACE_TAG = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (obj == null)
            {
                return false;
            }

            BitMask16 bitmask = obj as BitMask16;
            if (bitmask == null)
            {
                return false;
            }

            return this.equals(this, bitmask);
        }

        /// <summary>
        /// The null test goes through the overloaded ==, which checks a null operand by reference
        /// without dereferencing it.
        /// </summary>
        public virtual bool Equals(BitMask16 value)
        {
            string TRACE_TAG = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (value == null)
            {
                return false;
            }

            return this.equals(this, value);
        }

        /// <summary>
        /// Matches equality by hashing RawMask alone; because RawMask is settable, the hash changes
        /// whenever the bits do.
        /// </summary>
        public override int GetHashCode()
        {
            string TRACE_TAG = className + "::GetHashCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            return RawMask.GetHashCode();
        }

        #region JsonSerializableBase
        /// <summary>
        /// Simply write out the class value.
        /// </summary>
        /// <param name="writer"></param>
        public override void WriteXml(XmlWriter writer)
        {
            string TRACE_TAG = className + "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            // Writes one RawMask element with the decimal value, e.g. 40960 when only Bit14 and
            // Bit16 are set; ParseXml reads the same element back.
            WriteString(writer, XML_RawMask, RawMask.ToString());
        }

        /// <summary>
        /// Lists the lowest count bits as booleans, index 0 first, e.g. RawMask 5 with count 4
        /// gives true, false, true, false. A count above Count throws, and zero or a negative count
        /// yields an empty list.
        /// </summary>
        public ArrayList ToArrayList(int count = COUNT)
        {
            string TRACE_TAG = className + "::ToArrayList";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (Count < count)
            {
                throw new System.ArgumentOutOfRangeException(TRACE_TAG + ": this.Count < count");
            }

            ArrayList al = new ArrayList();

            for (int index = 0; index < count; ++index)
            {
                al.Add(this[index]);
            }

            return al;
        }

        /// <summary>
        /// Rebuilds the whole mask from booleans, index 0 first: listed positions take the list
        /// values and every later bit is cleared, so true, true gives RawMask 3 whatever the
        /// previous value was.
        /// </summary>
        public void FromArrayList(ArrayList al)
        {
            string TRACE_TAG = className + "::FromArrayList";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (al == null)
            {
                throw new System.ArgumentNullException(TRACE_TAG + ": al == null");
            }

            // A list longer than Count is rejected before any bit is touched, so that failure
            // leaves the mask as it was.
            if (Count < al.Count)
            {
                throw new System.ArgumentOutOfRangeException(TRACE_TAG + ": this.Count < al.Count");
            }

            int index = 0;

            while (index < al.Count)
            {
                // Each element must be a boxed bool; any other type throws InvalidCastException
                // after the earlier bits have already been overwritten.
                this[index] = (bool)(al[index]);
                ++index;
            }

            while (index < Count)
            {
                this[index] = false;
                ++index;
            }
        }

        /// <summary>
        /// Only an element named RawMask changes state; UInt16.Parse throws on text that is not a
        /// decimal number or exceeds 65535, and any other element is logged as an error and
        /// ignored.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string TRACE_TAG = className + "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            string value = string.Empty;

            switch (reader.Name)
            {
                case (XML_RawMask):
                    value = GetXmlText(reader);
                    RawMask = UInt16.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.ID_METHOD, TRACE_TAG + ": " + reader.Name + ": " + value);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ID_BAD_PARAMETER, TRACE_TAG +
                                        ": " + reader.Value.ToString() +
                                        ": " + GetXmlText(reader));
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string TRACE_TAG = className + "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            // Hashtable.Add throws ArgumentException if the RawMask or Mask key is already present
            // in the table.
            hashtable.Add(XML_RawMask, RawMask);

            ArrayList mask = ToArrayList(COUNT);

            hashtable.Add(XML_Mask, mask);
        }

        /// <summary>
        /// Handles one entry per call, keyed by the names ToHashtable writes; unknown keys are
        /// logged as errors and ignored.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string TRACE_TAG = className + "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            switch ((string)(entry.Key))
            {
                case XML_RawMask:
                    // The boxed value must be exactly a Double or the unboxing cast throws
                    // InvalidCastException; the double is then truncated toward zero, e.g. 5.0
                    // gives 5.
                    RawMask = (UInt16)((Double)entry.Value);
                    break;
                case XML_Mask:
                    // A Mask list rewrites every bit, so whichever of the RawMask and Mask entries
                    // is applied last decides the result.
                    ArrayList mask = (ArrayList)(entry.Value);
                    FromArrayList(mask);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ID_BAD_PARAMETER, TRACE_TAG);
                    break;
            }
        }
        #endregion
        #endregion

        #region Privates Methods
        /// <summary>
        /// Shared by both Equals overloads: two nulls count as equal, one null as unequal,
        /// otherwise only RawMask is compared. The null tests use the overloaded ==, which tests by
        /// reference and does not call back here.
        /// </summary>
        private bool equals(BitMask16 a, BitMask16 b)
        {
            string TRACE_TAG = className + "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (a == null &&
                b == null)
            {
                return true;
            }
            
            if (a == null ||
                b == null)
            {
                return false;
            }
            
            if (a.RawMask != b.RawMask)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
