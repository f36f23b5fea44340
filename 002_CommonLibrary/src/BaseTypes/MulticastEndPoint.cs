/*
 * Extends the network endpoint with an on/off flag and a group name for a multicast session, and
 * carries both through equality and the XML, hashtable and JSON forms the base class offers. Each
 * constructor lets the base class set the address and port, then sets the two extra values and
 * replaces ReadXmlEndElementName with this class's name, which the base uses as the outer key in
 * Stringify and ParseJson. The serialization overrides follow one pattern: the base writes or
 * reads Address and Port, and this class handles only its own two names, passing any other element
 * or hashtable key down to the base.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;
using System.Xml;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// Multicast endpiont class which defines the listening end point of a multicasting session.
    /// </summary>
    public class MulticastEndPoint : NetworkDeviceEndPoint
    {
        #region Member Variables

        private const string className = "MulticastEndPoint";
        /// <summary>
        /// Fixed size of the ToStringArray result, which holds Enabled, GroupName, address and port
        /// in that order.
        /// </summary>
        private const int TO_STRING_ARRAY_LENGTH = 4;
        /// <summary>
        /// Values the first four constructors give the two multicast properties; only the
        /// five-argument constructor takes them from the caller.
        /// </summary>
        public const bool DEFAULT_MULTICAST_ENABLED_STATE = false;
        public const string DEFAULT_MULTICAST_GROUP_NAME = "group";



        #endregion // Member Variables

        #region Properties

        /// <summary>
        /// Neither property is checked when set. Both take part in Equals but not in GetHashCode.
        /// </summary>
        public bool Enabled { get; set; }
        public string GroupName { get; set; }



        #endregion Properties

        #region Constructor

        /// <summary>
        /// Used as element names in WriteXml and ParseXml and as keys in ToHashtable and
        /// FromHashtable, so each name must match across all four methods.
        /// </summary>
        private const string XML_Enabled = "Enabled";
        private const string XML_GroupName = "GroupName";



        public MulticastEndPoint()
        {
            var methodName = "::MulticastEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            Enabled = DEFAULT_MULTICAST_ENABLED_STATE;
            GroupName = DEFAULT_MULTICAST_GROUP_NAME;
            // Runs after the base constructor has stored its own class name in this field. Without
            // this line, Stringify would nest the data under "NetworkDeviceEndPoint" and ParseJson
            // would look for that key instead.
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// The base turns address into an IPAddress with IPAddress.Parse, so a host name or
        /// malformed text throws FormatException here, unlike the AddressString setter, which falls
        /// back to a DNS lookup.
        /// </summary>
        public MulticastEndPoint(string address, int port) :
            base(address, port)
        {
            var methodName = "::MulticastEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            Enabled = DEFAULT_MULTICAST_ENABLED_STATE;
            GroupName = DEFAULT_MULTICAST_GROUP_NAME;
            ReadXmlEndElementName = className;
        }

        public MulticastEndPoint(IPAddress address, int port) :
            base(address, port)
        {
            var methodName = "::MulticastEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            Enabled = DEFAULT_MULTICAST_ENABLED_STATE;
            GroupName = DEFAULT_MULTICAST_GROUP_NAME;
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// The long is handed to the IPEndPoint constructor as a numeric IPv4 address.
        /// </summary>
        public MulticastEndPoint(long address, int port) :
            base(address, port)
        {
            var methodName = "::MulticastEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            Enabled = DEFAULT_MULTICAST_ENABLED_STATE;
            GroupName = DEFAULT_MULTICAST_GROUP_NAME;
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// groupName is stored as given, including null or an empty string.
        /// </summary>
        public MulticastEndPoint(bool enabled, string groupName, string address, int port) :
            base(address, port)
        {
            var methodName = "::MulticastEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            Enabled = enabled;
            GroupName = groupName;
            ReadXmlEndElementName = className;
        }



        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        public override bool Equals(object obj)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if(obj == null)
            {
                return false;
            }
            
            // Any object that is not a MulticastEndPoint, including a plain NetworkDeviceEndPoint
            // with the same address and port, is unequal from this side.
            MulticastEndPoint other = obj as MulticastEndPoint;
            if(other == null)
            {
                return false;
            }

            // base.Equals binds to the NetworkDeviceEndPoint overload, which compares address and
            // port through IPEndPoint. Enabled and GroupName are compared only when those match.
            if(!base.Equals(other))
            {
                return false;
            }

            return equals(this, other);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="value">An object to compare with this object.</param>
        public virtual bool Equals(MulticastEndPoint value)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Same steps as Equals(object) without the type test, which the parameter type already
            // makes.
            if(value == null)
            {
                return false;
            }

            if(!base.Equals(value))
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// wrties class data as a string array
        /// this method is deprecated
        /// </summary>
        /// <returns>string array</returns>
        [ObsoleteAttribute("ToStringArray is deprecated, please use Stringify instead.", false)]
        public override string[] ToStringArray()
        {
            var methodName = "::ToStringArray";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            var strings = new string[TO_STRING_ARRAY_LENGTH];

            strings[0] = Enabled.ToString();
            strings[1] = GroupName;
            strings[2] = AddressString;
            strings[3] = Port.ToString();
            return strings;
        }

        /// <summary>
        /// Initializes the properties of this instance from a StringCollection.
        /// this method is deprecated
        /// </summary>
        [ObsoleteAttribute("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            // Always throws after logging at error level, so JSON input has to go through
            // ParseJson.
            var methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                Debugging.ERROR, className + methodName);

            // have to implement, because this methods is declared virtual in base class
            throw new NotImplementedException(className + methodName);
        }

        /// <summary>
        /// Converts an instance of this class to its XML equivalent form.
        /// </summary>
        /// <param name="writer"></param>
        public override void WriteXml(XmlWriter writer)
        {
            var methodName = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // The base elements come first, so the output order is Address, Port, Enabled,
            // GroupName. No wrapping element is written here.
            base.WriteXml(writer);

            // bool.ToString gives "True" or "False", which Boolean.Parse in ParseXml reads back.
            WriteString(writer, XML_Enabled, Enabled.ToString());
            WriteString(writer, XML_GroupName, GroupName);
        }

        /// <summary>
        /// Gets the hash code for this instance.
        /// </summary>
        /// <returns>int</returns>
        public override int GetHashCode()
        {
            var methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Only address and port feed the hash. Objects that are equal under Equals always
            // share a hash, and endpoints that differ only in Enabled or GroupName collide.
            return base.GetHashCode();
        }

        #endregion // Public Methods

        #region Protected Methods

        /// <summary>
        /// Handles an XML element event generated by the parser.
        /// override this to process specific element
        /// </summary>
        /// <param name="reader">XmlReader instance currently in use</param>
        protected override void ParseXml(XmlReader reader)
        {
            var methodName = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            string text = string.Empty;
            // Called from the base ReadXml loop at each child element start; GetXmlText then moves
            // the reader onto the element's text node.
            switch(reader.Name)
            {
                case XML_Enabled:
                    {
                        text = GetXmlText(reader);
                        // Boolean.Parse accepts only true or false, ignoring case and surrounding
                        // white space. An empty element yields String.Empty, and text such as "1"
                        // throws FormatException, which the base ReadXml logs and rethrows.
                        Enabled = Boolean.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    }

                case XML_GroupName:
                    {
                        GroupName = GetXmlText(reader);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + GroupName);
                        break;
                    }

                default:
                    {
                        // The base handles Address and Port; it logs any other name and skips its
                        // text.
                        base.ParseXml(reader);
                        break;
                    }
            }
        }

        /// <summary>
        /// Adds the properties of this instance to the specified Hashtable.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            var methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Hashtable.Add throws on a duplicate key, so these names must stay distinct from the
            // base's Address and Port.
            base.ToHashtable(hashtable);

            hashtable.Add(XML_Enabled, Enabled);
            hashtable.Add(XML_GroupName, GroupName);
        }

        /// <summary>
        /// Initializes an instance of the object using a specified Hashtable.
        /// </summary>
        /// <param name="entry">key-value pair to use to initialize this instance.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            var methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            string key = (string)entry.Key;
            switch(key)
            {
                case XML_Enabled:
                    {
                        // This is a direct unboxing, so the value must be a boxed bool or
                        // InvalidCastException is thrown; the base FromHashtable(Hashtable) logs
                        // and rethrows it. The base's Port entry, by contrast, must be a boxed
                        // double.
                        Enabled = (bool)entry.Value;
                        break;
                    }

                case XML_GroupName:
                    {
                        GroupName = (string)entry.Value;
                        break;
                    }

                default:
                    {
                        // Address goes through the AddressString setter and Port through a
                        // double-to-int cast; the base only logs any other key.
                        base.FromHashtable(entry);
                        break;
                    } 
            } // end - switch()
        }

        #endregion // Protected Methods


        #region Private Methods

        /// <summary>
        /// Compares only the two multicast fields, because both callers have already checked
        /// address and port. GroupName uses string equality, which is case-sensitive, so "Group"
        /// and "group" differ.
        /// </summary>
        bool equals(MulticastEndPoint a, MulticastEndPoint b)
        {
            var methodName = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if(a == null && b == null)
            {
                return true;
            }
            if(a == null || b == null)
            {
                return false;
            }
            if(a.Enabled != b.Enabled)
            {
                return false;
            }
            if(a.GroupName != b.GroupName)
            {
                return false;
            }
            return true;
        }


        #endregion
    }
}
