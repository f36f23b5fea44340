/*
 * Wraps a 32-bit unsigned value as a set of individually addressable flags and converts it to and
 * from XML and a hashtable form. RawMask is the only state; the indexer, the Bit1 to Bit32
 * properties, the operators and the implicit conversions all read it or build a new instance from
 * it. The bitwise and shift operators never modify an operand. Equality and the hash use RawMask
 * alone. XML carries only the decimal number, while the hashtable form holds both the number and a
 * 32-entry boolean list, either of which FromHashtable can restore.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// Every public property except RawMask, and the indexer, is marked XmlIgnore, so the XML body
    /// is just the one number.
    /// </summary>
    [XmlRoot("BitMask32")]
    public class BitMask32: JsonSerializableBase
    {
        public const string className = "BitMask32";

        private const int DEFAULT_MASK = 0;
        /// <summary>
        /// Width of the mask; Count returns it and the indexer and list conversions check indexes
        /// against it.
        /// </summary>
        private const int COUNT = 32;

        /// <summary>
        /// Element name in XML and key in the hashtable for the number; XML_Mask is only used as
        /// the hashtable key for the boolean list.
        /// </summary>
        private const string XML_RawMask = "RawMask";
        private const string XML_Mask = "Mask";

        #region Static Methods
        /// <summary>
        /// Lets a BitMask32 stand in for a UInt32; RawMask is read directly, so a null reference
        /// throws NullReferenceException.
        /// </summary>
        public static implicit operator UInt32(BitMask32 value)
        {
            return value.RawMask;
        }

        /// <summary>
        /// Builds a new instance around the number.
        /// </summary>
        public static implicit operator BitMask32(UInt32 value)
        {
            return new BitMask32(value);
        }

        /// <summary>
        /// Produces a new instance from the combined raw values, e.g. 0x000000F0 | 0x0000000F gives
        /// 0x000000FF and 0x000000F0 &amp; 0x0000003C gives 0x00000030.
        /// </summary>
        public static BitMask32 operator |(BitMask32 a, BitMask32 b)
        {
            return new BitMask32((UInt32)(a.RawMask | b.RawMask));
        }

        public static BitMask32 operator &(BitMask32 a, BitMask32 b)
        {
            return new BitMask32((UInt32)(a.RawMask & b.RawMask));
        }

        /// <summary>
        /// The shift runs on UInt32 itself, so bits pushed past bit 31 are lost: 0x80000001
        /// &lt;&lt; 1 gives 0x00000002. Only the low five bits of the shift count are used, so
        /// shifting by 32 returns the same value and shifting by 33 acts like shifting by 1.
        /// </summary>
        public static BitMask32 operator <<(BitMask32 a, int b)
        {
            return new BitMask32((UInt32)(a.RawMask << b));
        }

        /// <summary>
        /// Unsigned right shift fills with zeros from the top: 0x80000000 &gt;&gt; 31 gives
        /// 0x00000001.
        /// </summary>
        public static BitMask32 operator >>(BitMask32 a, int b)
        {
            return new BitMask32((UInt32)(a.RawMask >> b));
        }

        /// <summary>
        /// Ranks masks by numeric value rather than by which flags are set; these operators have no
        /// null handling, so a null operand throws NullReferenceException.
        /// </summary>
        public static bool operator <(BitMask32 a, BitMask32 b)
        {
            return a.RawMask < b.RawMask;
        }

        public static bool operator >(BitMask32 a, BitMask32 b)
        {
            return a.RawMask > b.RawMask;
        }

        public static bool operator <=(BitMask32 a, BitMask32 b)
        {
            return a.RawMask <= b.RawMask;
        }

        public static bool operator >=(BitMask32 a, BitMask32 b)
        {
            return a.RawMask >= b.RawMask;
        }

        /// <summary>
        /// The object casts force reference comparison; a == null without them would call this same
        /// operator and recurse without end. Two nulls are equal, a single null is unequal, and
        /// otherwise the raw values are compared.
        /// </summary>
        public static bool operator ==(BitMask32 a, BitMask32 b)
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
        /// Same null rules as == with the result inverted: true when exactly one side is null or
        /// the raw values differ.
        /// </summary>
        public static bool operator !=(BitMask32 a, BitMask32 b)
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
        /// Index 0 is the least significant bit and index 31 the most significant; any index
        /// outside 0 to Count - 1 throws ArgumentOutOfRangeException when reading or writing.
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

                // Single-bit mask for the index, e.g. index 5 gives 0x00000020; the bit is set
                // when ANDing it with RawMask returns the whole mask.
                UInt32 mask = (UInt32)(1 << index);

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

                // The setter changes only the addressed bit: ORing sets it and ANDing with the
                // complement clears it, so clearing index 0 of 0x00000007 gives 0x00000006.
                UInt32 mask = (UInt32)(1 << index);

                if (value)
                {
                    RawMask = (UInt32)(RawMask | mask);
                }
                else
                {
                    RawMask = (UInt32)(RawMask & ~mask);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Holds every flag; all other members read or write through it.
        /// </summary>
        [XmlElement(XML_RawMask, IsNullable = false)]
        public UInt32 RawMask { get; set; }

        /// <summary>
        /// A read-only BitFlag32 view of the same bits; changes go through RawMask, the indexer or
        /// the Bit properties.
        /// </summary>
        [XmlIgnore]
        public BitFlag32 Mask
        {
            get { return (BitFlag32)(RawMask); }
        }

        /// <summary>
        /// Always COUNT; it is the width of the mask, not how many bits are set.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get { return COUNT; }
        }

        /// <summary>
        /// Names count from one and indexes from zero, so BitK reads index K - 1: Bit1 is
        /// 0x00000001 and Bit32 is 0x80000000.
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

        [XmlIgnore]
        public bool Bit17
        {
            get { return this[16]; }
            set { this[16] = value; }
        }

        [XmlIgnore]
        public bool Bit18
        {
            get { return this[17]; }
            set { this[17] = value; }
        }

        [XmlIgnore]
        public bool Bit19
        {
            get { return this[18]; }
            set { this[18] = value; }
        }

        [XmlIgnore]
        public bool Bit20
        {
            get { return this[19]; }
            set { this[19] = value; }
        }

        [XmlIgnore]
        public bool Bit21
        {
            get { return this[20]; }
            set { this[20] = value; }
        }

        [XmlIgnore]
        public bool Bit22
        {
            get { return this[21]; }
            set { this[21] = value; }
        }

        [XmlIgnore]
        public bool Bit23
        {
            get { return this[22]; }
            set { this[22] = value; }
        }

        [XmlIgnore]
        public bool Bit24
        {
            get { return this[23]; }
            set { this[23] = value; }
        }

        [XmlIgnore]
        public bool Bit25
        {
            get { return this[24]; }
            set { this[24] = value; }
        }

        [XmlIgnore]
        public bool Bit26
        {
            get { return this[25]; }
            set { this[25] = value; }
        }

        [XmlIgnore]
        public bool Bit27
        {
            get { return this[26]; }
            set { this[26] = value; }
        }

        [XmlIgnore]
        public bool Bit28
        {
            get { return this[27]; }
            set { this[27] = value; }
        }

        [XmlIgnore]
        public bool Bit29
        {
            get { return this[28]; }
            set { this[28] = value; }
        }

        [XmlIgnore]
        public bool Bit30
        {
            get { return this[29]; }
            set { this[29] = value; }
        }

        [XmlIgnore]
        public bool Bit31
        {
            get { return this[30]; }
            set { this[30] = value; }
        }

        [XmlIgnore]
        public bool Bit32
        {
            get { return this[31]; }
            set { this[31] = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with every bit clear; new BitMask32() binds here because overload resolution
        /// prefers the constructor that needs no default arguments.
        /// </summary>
        public BitMask32()
        {
            string TRACE_TAG = className + "::BitMask32()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            RawMask = DEFAULT_MASK;
        }

        /// <summary>
        /// Chains to the parameterless constructor, which sets zero and traces once, and then
        /// stores the given value.
        /// </summary>
        public BitMask32(UInt32 rawMask = DEFAULT_MASK) : this()
        {
            string TRACE_TAG = className + "::BitMask32(UInt32, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            this.RawMask = rawMask;
        }

        /// <summary>
        /// With a null source the mask stays zero rather than throwing.
        /// </summary>
        public BitMask32(BitMask32 value) : this()
        {
            string TRACE_TAG = className + "::BitMask32(BitMask32)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (value != null)
            {
                RawMask = value.RawMask;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The copy holds the same RawMask but is a different object, so setting bits on one leaves
        /// the other as it was.
        /// </summary>
        public BitMask32 Clone()
        {
            string TRACE_TAG = className + "::Clone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            return new BitMask32(this);
        }

        /// <summary>
        /// Text is the BitFlag32 view's string form with underscores turned into spaces.
        /// </summary>
        public override string ToString()
        {
            string TRACE_TAG = className + "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            return this.Mask.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// Passes the format straight to UInt32 formatting, e.g. "X8" turns 10 into "0000000A".
        /// </summary>
        public string ToString(string format)
        {
            string TRACE_TAG = className + "::ToString(string)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            return RawMask.ToString(format);
        }

        /// <summary>
        /// Non-BitMask32 arguments and null give false; a subclass instance passes the as cast and
        /// is compared by RawMask.
        /// </summary>
        public override bool Equals(object obj)
        {
            string TRACE_TAG = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (obj == null)
            {
                return false;
            }

            BitMask32 bitmask = obj as BitMask32;
            if (bitmask == null)
            {
                return false;
            }

            return this.equals(this, bitmask);
        }

        /// <summary>
        /// The null check uses the overloaded ==, which detects a null operand by reference.
        /// </summary>
        public virtual bool Equals(BitMask32 value)
        {
            string TRACE_TAG = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (value == null)
            {
                return false;
            }

            return this.equals(this, value);
        }

        public override int GetHashCode()
        {
            string TRACE_TAG = className + "::GetHashCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            // Equal masks share a hash because only RawMask feeds it; the hash follows the bits,
            // so it changes whenever RawMask is set.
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

            // Writes a single RawMask element in decimal, e.g. 2147483649 when Bit1 and Bit32 are
            // set; ParseXml reads that element back.
            WriteString(writer, XML_RawMask, RawMask.ToString());
        }

        /// <summary>
        /// Returns the lowest count bits as booleans, index 0 first, e.g. RawMask 6 with count 3
        /// gives false, true, true. A count above Count throws and a count of zero or less gives an
        /// empty list.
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
        /// Replaces the whole mask: positions covered by the list take its values and all higher
        /// bits are cleared, so false, true, true sets RawMask to 6 regardless of its prior value.
        /// </summary>
        public void FromArrayList(ArrayList al)
        {
            string TRACE_TAG = className + "::FromArrayList";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (al == null)
            {
                throw new System.ArgumentNullException(TRACE_TAG + ": al == null");
            }

            // Both argument checks run before any bit changes, so a null or over-long list leaves
            // the mask untouched.
            if (Count < al.Count)
            {
                throw new System.ArgumentOutOfRangeException(TRACE_TAG + ": this.Count < al.Count");
            }

            int index = 0;

            while (index < al.Count)
            {
                // Elements must be boxed bools; another type throws InvalidCastException once the
                // preceding bits have already been written.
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
        /// Only an element named RawMask updates the mask; UInt32.Parse throws on non-numeric text
        /// or a value above 4294967295, and other elements are only logged as errors.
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
                    RawMask = UInt32.Parse(value);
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

            // Both keys are added with Hashtable.Add, which throws ArgumentException when the
            // table already has that key.
            hashtable.Add(XML_RawMask, RawMask);

            ArrayList mask = ToArrayList(COUNT);

            hashtable.Add(XML_Mask, mask);
        }

        /// <summary>
        /// Processes a single entry per call using the key names ToHashtable writes; an
        /// unrecognized key is logged and otherwise ignored.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string TRACE_TAG = className + "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            switch ((string)(entry.Key))
            {
                case XML_RawMask:
                    // Unboxing succeeds only for a boxed Double, any other numeric type throws
                    // InvalidCastException; the double is then truncated toward zero before it is
                    // stored.
                    RawMask = (UInt32)((Double)entry.Value);
                    break;
                case XML_Mask:
                    // The list resets every bit, so whichever of the RawMask and Mask entries is
                    // handled last determines the final mask.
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
        /// Common comparison for both Equals overloads: two nulls are equal, one null is not,
        /// otherwise only RawMask matters. Its null tests use the overloaded ==, which compares
        /// through object casts and does not call back into this method.
        /// </summary>
        private bool equals(BitMask32 a, BitMask32 b)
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
