/*
 * Holds a name/value pair that is read from and written to XML and hashtable form, with exact
 * equality and hashing plus a looser containment match. ParseXml fills ValueName or Value from the
 * child element that reader.Name selects. WriteXml writes both children and then closes the
 * element, so a subclass must open its own element before calling it. Equals and GetHashCode use
 * the two strings exactly. IsSimilar and GetDifferences treat this instance as a pattern whose
 * comma-separated parts only need to appear inside the other instance's strings.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.CAP
{
    public class Code : JsonSerializableBase
    {
        /// <summary>
        /// Prefix for every trace message from this class; each subclass declares its own
        /// className, which hides this one inside the subclass's methods.
        /// </summary>
        private const string className = "Code";

        #region members

        private const string XML_valueName = "valueName";
        private const string XML_value = "value";
        /// <summary>
        /// Protected so subclasses can compare ValueName against the SAME scheme name; the ==
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        protected const string XML_SAME = "SAME";

        #endregion


        #region properties

        /// <summary>
        /// Element names come from the same constants that ParseXml, WriteXml and the hashtable
        /// methods use, so changing a constant changes every one of these mappings together.
        /// </summary>
        [XmlElement(XML_valueName, IsNullable = false)]
        public string ValueName { get; set; }

        [XmlElement(XML_value, IsNullable = true)]
        public string Value { get; set; }

        #endregion

        public Code()
        {
            string methodName = "::Code";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // Subclass constructors run their own initializeProperties after this call, so these
            // base defaults are always in place first.
            initializeProperties();
        }

        /// <summary>
        /// <para>
        /// ReadXml
        /// </para>
        /// </summary>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // The name of the element the reader is on at entry is what the base reader receives
            // as its end-element name.
            string elementName = reader.Name;

            base.ReadXml(reader, elementName);

        }

        /// <summary>
        /// <para>
        /// WriteXml
        /// </para>
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);


            WriteString(writer, XML_valueName, ValueName);
            WriteString(writer, XML_value, Value);

            // Closes an element this method never opened: each subclass calls WriteStartElement
            // with its own name before base.WriteXml, so a plain Code needs its caller to open the
            // element first.
            writer.WriteEndElement();
        }

        /// <summary>
        /// <para>
        /// Equals()
        /// </para>
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            if (obj == null)
            {
                return false;
            }

            // Any Code subclass passes this cast, so a Geocode and an EventCode with the same two
            // strings compare equal; the runtime type is not compared.
            Code value = obj as Code;
            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }


        /// <summary>
        /// <para>
        /// Equals()
        /// </para>
        /// </summary>
        public virtual bool Equals(Code value)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// <para>
        /// GetHashCode()
        /// </para>
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // Combines both strings with the multiply-by-31 scheme, null counting as 0, which
            // agrees with equals: equal strings give equal hashes. Only null ValueName with null
            // Value gives 0*31+0 = 0. Both properties are settable, so a Code used as a dictionary
            // key must not be changed afterwards.
            int hash = ValueName == null ? 0 : ValueName.GetHashCode();
            return hash * 31 + (Value == null ? 0 : Value.GetHashCode());
        }

        /// <summary>
        /// <para>
        /// IsSimilar()
        /// </para>
        /// </summary>
        public bool IsSimilar(Code code)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            if (code == null)
            {
                return false;
            }

            // A null or empty ValueName here acts as a wildcard and matches anything in code.
            if (!string.IsNullOrEmpty(ValueName))
            {
                if (string.IsNullOrEmpty(code.ValueName))
                {
                    return false;
                }
                // A comma makes this ValueName a list of alternatives, and one part found anywhere
                // in code.ValueName is enough. Example: with "FIPS6,SAME" against "SAME", "FIPS6"
                // is not inside "SAME" but "SAME" is, so the check passes.
                if (ValueName.Contains(','))
                {
                    bool found = false;
                    string[] values = ValueName.Split(',');
                    foreach (string value in values)
                    {
                        if (code.ValueName.Contains(value))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
                else
                {
                    // This is a substring test, not equality: the pattern "0061" matches "006109".
                    if (!code.ValueName.Contains(ValueName))
                    {
                        return false;
                    }
                }
            }

            // Value follows the same rules as ValueName, and both checks must pass for the result
            // to be true.
            if (!string.IsNullOrEmpty(Value))
            {
                if (string.IsNullOrEmpty(code.Value))
                {
                    return false;
                }

                if (Value.Contains(','))
                {
                    bool found = false;
                    string[] values = Value.Split(',');
                    foreach (string value in values)
                    {
                        if (code.Value.Contains(value))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
                else
                {
                    if (!code.Value.Contains(Value))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// <para>
        /// GetDifferences()
        /// </para>
        /// </summary>
        public string GetDifferences(Code code)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // With no other code, the result is this instance's ToString() instead of a list of
            // fields.
            if (code == null)
            {
                return ToString();
            }

            // Collects one comma-terminated entry per failed field, using exactly IsSimilar's
            // tests, so for a non-null argument an empty result means IsSimilar returns true.
            string result = string.Empty;

            if (!string.IsNullOrEmpty(ValueName))
            {
                if (string.IsNullOrEmpty(code.ValueName))
                {
                    // ValueName entries carry no values, unlike the Value entries below.
                    result += "ValueName,";
                }
                else
                {
                    if (ValueName.Contains(','))
                    {
                        bool found = false;
                        string[] values = ValueName.Split(',');
                        foreach (string value in values)
                        {
                            if (code.ValueName.Contains(value))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            result += "ValueName,";
                        }
                    }
                    else
                    {
                        if (!code.ValueName.Contains(ValueName))
                        {
                            result += "ValueName,";
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(Value))
            {
                if (string.IsNullOrEmpty(code.Value))
                {
                    // An empty code.Value is also reported as null. Example: Value "006109"
                    // against "" gives "Value(006109,null),".
                    result += "Value(" + Value + ",null),";
                }
                else
                {
                    if (Value.Contains(','))
                    {
                        bool found = false;
                        string[] values = Value.Split(',');
                        foreach (string value in values)
                        {
                            if (code.Value.Contains(value))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            // Example: pattern "006109,006110" against "006111" matches neither
                            // part, giving "Value(006109,006110,006111),".
                            result += "Value(" + Value + "," + code.Value + "),";
                        }
                    }
                    else
                    {
                        if (!code.Value.Contains(Value))
                        {
                            // Example: "006109" against "006111" gives "Value(006109,006111),".
                            result += "Value(" + Value + "," + code.Value + "),";
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(result))
            {
                return string.Empty;
            }

            // Every entry ends with a comma, so this strips the last one. If both fields fail, the
            // result is "ValueName,Value(a,b)".
            if (result.LastIndexOf(',') == result.Length - 1)
            {
                return result.Substring(0, result.LastIndexOf(','));
            }
            return result;
        }

        #region protected

        /// <summary>
        /// <para>
        /// ParseXml()
        /// </para>
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // Called once per child element. Unknown element names are logged at Error level and
            // change no property.
            switch (reader.Name)
            {

                case XML_valueName:
                    ValueName = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.CAP, className + methodName + ":ValueName " + ValueName);
                    break;

                case XML_value:
                    Value = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.CAP, className + methodName + ":Value " + Value);
                    break;


                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceId.Error, className + methodName + ": unknown element: " + reader.Name);
                    break;
            }
        }

        /// <summary>
        /// <para>
        /// ToHashtable
        /// </para>
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // The keys are the XML element names so that FromHashtable can match them.
            // Hashtable.Add throws ArgumentException if the table already holds either key, so
            // pass a table without these entries.
            hashtable.Add(XML_valueName, ValueName);
            hashtable.Add(XML_value, Value);
        }

        /// <summary>
        /// <para>
        /// FromHashtable
        /// </para>
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // This cast throws InvalidCastException for a key that is not a string. The value
            // casts below accept null but throw for any other value that is not a string.
            string name = (string)entry.Key;

            switch (name)
            {
                case XML_valueName:
                    ValueName = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.CAP, className + methodName + ":ValueName " + ValueName);
                    break;

                case XML_value:
                    Value = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.CAP, className + methodName + ":Value " + Value);
                    break;

                // Unrecognised keys are logged and ignored, and leave both properties unchanged.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceId.Error, className + methodName + ": " + name);
                    break;

            };
        }

        #endregion

        #region private

        /// <summary>
        /// <para>
        /// initializeProperties()
        /// </para>
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // Sets the end-element name inherited from the base; the subclass constructors leave
            // it at "Code".
            ReadXmlEndElementName = className;

            // Both start as empty strings rather than null, so string methods such as StartsWith
            // in subclass readers work when no element set them.
            ValueName = string.Empty;
            Value = string.Empty;
        }

        #region equals

        private bool equals(Code a, Code b)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            // The string != operator compares contents ordinally and case-sensitively, so "same"
            // and "SAME" differ, and null differs from the empty string.
            if (a.ValueName != b.ValueName)
            {
                return false;
            }
            if (a.Value != b.Value)
            {
                return false;
            }

            return true;
        }


        #endregion
        #endregion

    }
}
