/*
 * Wraps one byte as eight flags held only in RawMask, so every operator, indexer, conversion and
 * comparison reads or writes that single byte. Bit1 to Bit8 map to bit positions 0 to 7 through
 * the indexer. Persistence goes through the JSON/XML base class: WriteXml and ParseXml carry
 * RawMask as decimal text, while ToHashtable emits both the raw byte and an eight-entry bool list,
 * and FromHashtable accepts either key. Equality, hashing and the relational operators all compare
 * RawMask numerically.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
	[XmlRoot("BitMask8")]
public class BitMask8 : Protocol.JSON.JsonSerializableBase
{
	public const string className = "BitMask8";
	private const int DEFAULT_MASK = 0;
	/// <summary>
	/// Fixed width: the indexer, Count, ToArrayList and FromArrayList all limit bit positions to
	/// 0..7.
	/// </summary>
	private const int COUNT = 8;

	#region XML constants

	private const string XML_RawMask = "RawMask";
	/// <summary>
	/// Hashtable key for the bool-list form; only ToHashtable and FromHashtable use it, and it
	/// never appears in XML.
	/// </summary>
	private const string XML_Mask = "Mask";

	#endregion XML constants
	#region cast operators

	/// <summary>
	/// Lets a byte be used wherever a BitMask8 is expected and back again; each conversion to
	/// BitMask8 builds a new instance.
	/// </summary>
	public static implicit operator byte(BitMask8 value) { return (value.RawMask); }
	public static implicit operator BitMask8(byte value) { return new BitMask8(value); }

	#endregion cast operators
	#region logical/numerical operators

	/// <summary>
	/// Bitwise results are always new instances, so both operands are left unchanged.
	/// </summary>
	public static BitMask8 operator |(BitMask8 a, BitMask8 b) { return new BitMask8((byte)(a.RawMask | b.RawMask)); }
	public static BitMask8 operator &(BitMask8 a, BitMask8 b) { return new BitMask8((byte)(a.RawMask & b.RawMask)); }
	/// <summary>
	/// The shift is done on int and then truncated to byte, so bits pushed past position 7 are
	/// lost: 0x81 &lt;&lt; 1 gives 0x102, which is stored as 0x02.
	/// </summary>
	public static BitMask8 operator <<(BitMask8 a, int b) { return new BitMask8((byte)(a.RawMask << b)); }
	public static BitMask8 operator >>(BitMask8 a, int b) { return new BitMask8((byte)(a.RawMask >> b)); }
	public static bool    operator < (BitMask8 a, BitMask8 b) { return (a.RawMask <  b.RawMask); }
	public static bool    operator > (BitMask8 a, BitMask8 b) { return (a.RawMask >  b.RawMask); }
	public static bool    operator <=(BitMask8 a, BitMask8 b) { return (a.RawMask <= b.RawMask); }
	public static bool    operator >=(BitMask8 a, BitMask8 b) { return (a.RawMask >= b.RawMask); }
	/// <summary>
	/// Two nulls are equal, a null and a non-null are unequal, and otherwise the raw bytes decide.
	/// The casts to object keep these null checks from calling this operator again.
	/// </summary>
	public static bool    operator ==(BitMask8 a, BitMask8 b)
	{
		if ((object)a == null)
		{
			return (object)b == null;
		}
		else if ((object)b == null)
		{
			return (object)a == null;
		}

		return (a.RawMask == b.RawMask);
	}
	/// <summary>
	/// Mirrors == with each result negated and the same null handling.
	/// </summary>
	public static bool operator !=(BitMask8 a, BitMask8 b)
	{
		if ((object)a == null)
		{
			return (object)b != null;
		}
		else if ((object)b == null)
		{
			return (object)a != null;
		}

		return (!(a.RawMask == b.RawMask));
	}
	#endregion logical/numerical operators
	#region indexer

	[XmlIgnore]
	public bool this[int index]
	{
		get
		{
			// Valid positions are 0 through 7, and position 0 is the least significant bit.
			if(index < 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException();
			}

			// Example: index 2 gives mask 0x04. With RawMask 0x05, 0x04 & 0x05 equals 0x04, so the
			// getter returns true.
			byte mask = (byte)(1 << index);
			if ((mask & (RawMask)) == mask)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		set
		{
			if(index < 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException();
			}

			byte mask = (byte)(1 << index);
			if (value)
			{
				RawMask |= mask;
			}
			else
			{
				// Clearing ANDs with the inverted mask: index 2 with RawMask 0x07 gives 0x07 &
				// 0xFB = 0x03.
				RawMask &= (byte)~mask;
			}
		}
	}

	#endregion indexer
	#region XML-serializable properties

	/// <summary>
	/// The only stored state. It is serialized under the same element name that WriteXml writes and
	/// ParseXml matches.
	/// </summary>
	[XmlElement(XML_RawMask, IsNullable = false)]
	public byte RawMask { get; set; }

	#endregion XML-serializable properties
	#region properties

	[XmlIgnore]
	public BitFlag8 Mask { get { return (BitFlag8)RawMask; } }
	[XmlIgnore]
	public int Count { get { return COUNT; } }
	[XmlIgnore]
	public bool Bit1 { get { return this[0]; } set { this[0] = value; } }
	[XmlIgnore]
	public bool Bit2 { get { return this[1]; } set { this[1] = value; } }
	[XmlIgnore]
	public bool Bit3 { get { return this[2]; } set { this[2] = value; } }
	[XmlIgnore]
	public bool Bit4 { get { return this[3]; } set { this[3] = value; } }
	[XmlIgnore]
	public bool Bit5 { get { return this[4]; } set { this[4] = value; } }
	[XmlIgnore]
	public bool Bit6 { get { return this[5]; } set { this[5] = value; } }
	[XmlIgnore]
	public bool Bit7 { get { return this[6]; } set { this[6] = value; } }
	[XmlIgnore]
	public bool Bit8 { get { return this[7]; } set { this[7] = value; } }

	#endregion properties
	#region class constructors

	public BitMask8()
	{
		string methodName = "::BitMask8()";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Starts cleared; the other constructors chain here first and then overwrite RawMask.
		RawMask = DEFAULT_MASK;
	}
	/// <summary>
	/// A call with no arguments binds to the parameterless constructor, so this overload runs only
	/// when a byte is passed.
	/// </summary>
	public BitMask8(byte rawMask = DEFAULT_MASK) : this()
	{
		string methodName = "::BitMask8(byte, int)";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		RawMask = rawMask;
	}
	public BitMask8(BitMask8 value) : this()
	{
		string methodName = "::BitMask8(BitMask8)";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// A null source leaves the mask at 0 instead of throwing.
		if (value != null)
		{
			RawMask = value.RawMask;
		}
	}

	#endregion class constructors
	#region class methods - operator overrides

	public BitMask8 Clone()
	{
		string methodName = "::Clone";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Copies only the byte, so the clone and the original change independently.
		return new BitMask8(this);
	}
	public override string ToString()
	{
		string methodName = "::ToString";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Underscores in the BitFlag8 name become spaces for display.
		return Mask.ToString().Replace('_', ' ');
	}
	public string ToString(string format)
	{
		string methodName = "::ToString(string)";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Formats the byte itself with a numeric format string; for example, "X2" turns 0x0A into
		// "0A".
		return RawMask.ToString(format);
	}
	/// <summary>
	/// Objects that are not BitMask8, including boxed bytes, compare unequal even when the value
	/// matches, because as applies no user-defined conversion.
	/// </summary>
	public override bool Equals(object obj)
	{
		string methodName = "::Equals";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if (obj == null)
		{
			return false;
		}

		BitMask8 temp = obj as BitMask8;
		if ((object)temp == null)
		{
			return false;
		}

		return equals(this, temp);
	}
	public virtual bool Equals(BitMask8 value)
	{
		string methodName = "::Equals";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if ((object)value == null)
		{
			return false;
		}

		return equals(this, value);
	}
	public override int GetHashCode()
	{
		string methodName = "::GetHashCode";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Hashing only RawMask keeps GetHashCode consistent with Equals, which also compares only
		// RawMask.
		return RawMask.GetHashCode();
	}

	#endregion class methods - operator overrides
	#region class methods - serialization

	public override void WriteXml(XmlWriter writer)
	{
		string methodName = "::WriteXml";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Writes only the raw byte as decimal text; the bool-list form is never written to XML.
		WriteString(writer, XML_RawMask, RawMask.ToString());
	}
	/// <summary>
	/// Returns the lowest count bits as bools, index 0 first. A count above 8 throws. Example:
	/// count 3 with RawMask 0x05 gives true, false, true.
	/// </summary>
	public ArrayList ToArrayList(int count = COUNT)
	{
		string methodName = "::ToArrayList";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if (Count < count)
		{
			throw new ArgumentOutOfRangeException(className + methodName + ": this.Count < count");
		}

		ArrayList temp = new ArrayList();
		for (int index = 0; index < count; ++index)
		{
			temp.Add(this[index]);
		}

		return temp;
	}
	/// <summary>
	/// Overwrites all eight bits: list items set the low positions, and any positions past the end
	/// of the list are cleared.
	/// </summary>
	public void FromArrayList(ArrayList al)
	{
		string methodName = "::FromArrayList";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if (al == null)
		{
			throw new ArgumentNullException(className + methodName + ": al == null");
		}
		if (Count < al.Count)
		{
			throw new ArgumentOutOfRangeException(className + methodName + ": this.Count < al.Count");
		}

		int index = 0;
		for (; index < al.Count; ++index)
		{
			// Each item must be a boxed bool, or the cast throws.
			this[index] = (bool)al[index];
		}
		// Example: the two-item list true, false leaves RawMask at 0x01, whatever it held before.
		for (; index < Count; ++index)
		{
			this[index] = false;
		}
	}

	// all child classes will parse data they understand and pass everything else to their base classes
	protected override void ParseXml(XmlReader reader)
	{
		string methodName = "::ParseXml";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		string value = string.Empty;
		// Unknown element names are logged as errors and skipped instead of thrown.
		switch (reader.Name)
		{
		case XML_RawMask:
			value = GetXmlText(reader);
			// byte.Parse throws on non-numeric text or on values outside 0..255, and that
			// exception propagates out of ParseXml.
			RawMask = byte.Parse(value);
			Debugging.TRACE_EVENT(TraceEventType.Information, 
				(int)TraceEventType.Verbose, 
				className + methodName + ": " + reader.Name + ": " + value);
			break;
		default:
			Debugging.TRACE_EVENT(TraceEventType.Error, 
				(int)TraceEventType.Error, 
				className + methodName + ": " + reader.Value + ": " + GetXmlText(reader));
			break;
		}
	}
	protected override void ToHashtable(Hashtable hashtable)
	{
		string methodName = "::ToHashtable";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Both forms are written, so a reader gets the same bits twice. Hashtable.Add throws if
		// either key is already present.
		hashtable.Add(XML_RawMask, RawMask);

		ArrayList temp = ToArrayList(COUNT);
		hashtable.Add(XML_Mask, temp);
	}
	protected override void FromHashtable(DictionaryEntry entry)
	{
		string methodName = "::FromHashtable";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Each of RawMask and Mask sets all eight bits, so whichever entry is applied last decides
		// the final value.
		switch ((string)entry.Key)
		{
		case XML_RawMask:
			// The value must be boxed as a double; a value boxed as any other type fails this
			// unboxing cast.
			RawMask = (byte)((double)entry.Value);
			break;
		case XML_Mask:
			ArrayList temp = (ArrayList)entry.Value;
			FromArrayList(temp);
			break;
		default:
			Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName);
			break;
		}
	}

	#endregion class methods - serialization
	#region class methods - private

	/// <summary>
	/// Uses the same null rules as operator ==. Both Equals overloads pass non-null arguments, so
	/// for them only the byte comparison matters.
	/// </summary>
	private bool equals(BitMask8 a, BitMask8 b)
	{
		string methodName = "::equals";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if ((object)a == null && (object)b == null)
		{
			return true;
		}
		if ((object)a == null || (object)b == null)
		{
			return false;
		}
		if (a.RawMask != b.RawMask)
		{
			return false;
		}
		return true;
	}

	#endregion class methods - private
}
}
