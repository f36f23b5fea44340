using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using CommonLibrary.Protocol.JSON;



namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// IP endpoint which defines a network adress and port.
    /// </summary>
    public class NetworkDeviceEndPoint : IPEndPoint, IXmlSerializable, IJsonSerializable
    {
        #region Member Variables

        /// <summary>
        /// className is the default root element and JSON key for this type; derived classes
        /// replace it through ReadXmlEndElementName.
        /// </summary>
        private const string className = "NetworkDeviceEndPoint";
        private const int TO_STRING_ARRAY_LENGTH = 2;


        #endregion // Member Variables

        #region Properties

        /// <summary>
        /// setter/getter for Address (string)
        /// getter returns empty string if ip address is null
        /// </summary>
        [XmlIgnore]
        public string AddressString
        {
            // The address is reported as an empty string when null, so the XML and JSON writers
            // never receive null.
            get
            {
                if(Address == null)
                {
                    return String.Empty;
                }
                else
                {
                    return Address.ToString();
                }
            }

            set
            {
                string currentIp = String.Empty;
                if(Address != null)
                {
                    currentIp = Address.ToString();
                }

                // An unchanged value is skipped, so reassigning the same text does not trigger a
                // DNS lookup.
                if(currentIp != value)
                {
                    IPAddress newIp = IPAddress.Any;
                    if(!String.IsNullOrEmpty(value))
                    {
                        // Text that is not a literal IP is resolved through DNS and the first
                        // address returned is used. This call blocks and throws if the name cannot
                        // be resolved.
                        if(!IPAddress.TryParse(value, out newIp))
                        {
                            // hostname
                            newIp = Dns.GetHostEntry(value).AddressList[0];
                        }
                    }

                    Address = newIp;
                }
            }
        }


        #endregion

        #region Constructor

        // for XML file mapping
        protected string ReadXmlEndElementName;

        private const string XML_Address = "Address";
        private const string XML_Port = "Port";


        /// <summary>
        /// The endpoint starts at IPAddress.Any and port 0 until XML or JSON fills it in.
        /// </summary>
        public NetworkDeviceEndPoint() :
            base(IPAddress.Any, 0)
        {
            var methodName = "::NetworkDeviceEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Creates a new instance using the specified address and port number.
        /// </summary>
        /// <param name="address">IP address as string</param>
        /// <param name="port">Port number</param>
		public NetworkDeviceEndPoint(string address, int port) : 
            base(IPAddress.Parse(address), port)
		{
            var methodName = "::NetworkDeviceEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            ReadXmlEndElementName = className;
        }

        public NetworkDeviceEndPoint(IPAddress address, int port) : 
            base(address, port)
        {
            var methodName = "::NetworkDeviceEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            ReadXmlEndElementName = className;
        }

        public NetworkDeviceEndPoint(long address, int port) : 
            base(address, port)
        {
            var methodName = "::NetworkDeviceEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            ReadXmlEndElementName = className;
        }

        public static NetworkDeviceEndPoint Parse(string endPoint)
        {
            var methodName = "::Parse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // This throws NullReferenceException on a null endPoint. Split never returns an empty
            // array, so that branch is not reached.
            string[] hostPort = endPoint.Split(':');
            if(hostPort == null || hostPort.Length == 0)
            {
                throw new System.FormatException("Invalid endpoint format");
            }

            if(hostPort.Length < 2)
            {
                // only have ip, no port
                return Parse(hostPort[0], 0);
            }

            string ipAddress = hostPort[0];
            // With more than one colon, every field except the last is rejoined as the address.
            // "fe80::1:8080" gives the address "fe80::1" with port 8080. When those fields are no
            // address or the last is no port, as in "fe80::1", the whole text is the address.
            if(hostPort.Length > 2)
            {
                // ipv6
                ipAddress = String.Join(":", hostPort, 0, hostPort.Length - 1);
                IPAddress address;
                int lastPort;
                if(!IPAddress.TryParse(ipAddress, out address) ||
                    !int.TryParse(hostPort[hostPort.Length - 1], NumberStyles.None, NumberFormatInfo.CurrentInfo, out lastPort))
                {
                    return Parse(endPoint, 0);
                }
            }

            int port;
            // NumberStyles.None rejects signs and surrounding spaces, so "-1" or " 80" is an
            // invalid port.
            if(!int.TryParse(
                hostPort[hostPort.Length - 1],
                NumberStyles.None,
                NumberFormatInfo.CurrentInfo,
                out port))
            {
                throw new System.FormatException("Invalid port");
            }
            return Parse(ipAddress, port);
        }

        /// <summary>
        /// This rebuilds the value as a plain NetworkDeviceEndPoint, so multicast fields are never
        /// produced here.
        /// </summary>
        public static NetworkDeviceEndPoint Parse(string ipAddress, int port)
        {
            var methodName = "::Parse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            IPAddress address = IPAddress.Parse(ipAddress);
            return new NetworkDeviceEndPoint(address, port);
        }



        #endregion Constructor

        #region Public Methods

        public override string ToString()
        {
            var methodName = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Port 0 is left out, so a text with no port round-trips through Parse back to port 0.
            if(Port == 0)
            {
                return AddressString;
            }

            return AddressString + ":" + Port.ToString();
        }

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

            NetworkDeviceEndPoint other = obj as NetworkDeviceEndPoint;
            if(other == null)
            {
                return false;
            }

            // IPEndPoint.Equals compares address and port only, so a NetworkDeviceEndPoint and a
            // MulticastEndPoint with the same address and port compare equal from this side.
            if(!base.Equals(other))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="value">An object to compare with this object.</param>
        public virtual bool Equals(NetworkDeviceEndPoint value)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if(value == null)
            {
                return false;
            }

            if(!base.Equals(value))
            {
                return false;
            }

            return true;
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

            return base.GetHashCode();
        }

        /// <summary>
        ///     Get the type of a property by its name
        /// </summary>
        /// <param name="name">Property Name</param>
        /// <returns>Property Type</returns>
        public Type GetPropertyType(string name)
        {
            var methodName = "::GetPropteryType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Get the Property info
            PropertyInfo prop = this.GetType().GetProperty(name);
            if(prop == null)
            {
                return null;
            }

            return prop.PropertyType;
        }

        /// <summary>
        ///     Gets the value of a property
        /// </summary>
        /// <param name="name">Property Name</param>
        /// <returns>Object/Value</returns>
        public object GetPropertyValue(string name)
        {
            var methodName = "::GetPropteryValue";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Get the property info
            PropertyInfo prop = this.GetType().GetProperty(name);
            if(prop == null)
            {
                return null;
            }

            // A property that is not found returns null, which cannot be told apart from a
            // property whose value is null.
            return prop.GetValue(this, null);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>NetworkDeviceEndPoint</returns>
        public NetworkDeviceEndPoint Clone()
        {
            var methodName = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // IPAddress.Address is the IPv4-only long form and throws for IPv6 addresses. The copy
            // is always the base type, even when this is a derived type.
            NetworkDeviceEndPoint newEndPoint = new NetworkDeviceEndPoint(
                Address.Address, Port);
            return newEndPoint;
        }

        /// <summary>
        /// wrties class data as a string array
        /// this method is deprecated
        /// </summary>
        /// <returns>string array</returns>
        [ObsoleteAttribute("ToStringArray is deprecated, please use Stringify instead.", false)]
        public virtual string[] ToStringArray()
        {
            var methodName = "::ToStringArray";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            var strings = new string[TO_STRING_ARRAY_LENGTH];
            strings[0] = AddressString;
            strings[1] = Port.ToString();
            return strings;
        }

        /// <summary>
        /// Initializes the properties of this instance from a StringCollection.
        /// this method is deprecated
        /// </summary>
        [ObsoleteAttribute("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public virtual int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            var methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                Debugging.ERROR, className + methodName);

            throw new NotImplementedException(className + methodName);
        }

        #region IXmlSerializable Members
        /// <summary>
        /// This method is reserved and should not be used
        /// When implementing the IXmlSerializable interface, you should return null.
        /// </summary>
        public XmlSchema GetSchema()
        {
            var methodName = "::GetSchema";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            var methodName = "::ReadXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // The end tag name comes from the runtime type; the read stops at the closing tag of
            // the element it started on.
            ReadXml(reader, ReadXmlEndElementName);
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer"></param>
        public virtual void WriteXml(XmlWriter writer)
        {
            var methodName = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Only child elements are written. The surrounding element is written by the
            // XmlSerializer or by the caller.
            WriteString(writer, XML_Address, AddressString);
            WriteString(writer, XML_Port, Port.ToString());
        }
        #endregion IXmlSerializable Members

        /// <summary>
        /// serialize object to JSON format string
        /// </summary>
        /// <returns>string - JSON encoded string</returns>
        public string Stringify()
        {
            var methodName = "::Stringify";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            Hashtable outerMap = new Hashtable();
            outerMap.Add(ReadXmlEndElementName, ToHashtable());
            return Json.JsonEncode(outerMap);
        }

        /// <summary>
        /// Parse a JSON string and initialize the properties of the instance
        /// </summary>
        /// <param name="json">JSON encoded string</param>
        public void ParseJson(string json)
        {
            var methodName = "::ParseJson";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            var outerMap = (Hashtable)Json.JsonDecode(json);
            // Input that is missing, invalid, or keyed for another type is only logged, and the
            // instance keeps its current values.
            if(outerMap == null ||
                !outerMap.ContainsKey((object)ReadXmlEndElementName))
            {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                        Debugging.WARNING, className + methodName);
            }
            else
            {
                FromHashtable((Hashtable)outerMap[ReadXmlEndElementName]);
            }
        }

        /// <summary>
        /// Converts an instance of the object to a Hashtable and returns it.
        /// </summary>
        /// <returns>Hashtable - the newly created Hashtable</returns>
        public Hashtable ToHashtable()
        {
            var methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            Hashtable table = new Hashtable();
            ToHashtable(table);

            return table;
        }

        /// <summary>
        /// Parse a Hashtable and generate class instance
        /// </summary>
        /// <param name="hashtable">Hashtable of key-value pairs to use to initialize this instance.</param>
        public void FromHashtable(Hashtable hashtable)
        {
            var methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if(hashtable == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                    Debugging.ERROR, className + methodName);
                return;
            }

            try
            {
                foreach(DictionaryEntry entry in hashtable)
                {
                    FromHashtable(entry);
                }
            }
            catch(Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                    Debugging.ERROR, e.ToString());
                // "throw e" resets the stack trace to this point. The values applied before the
                // failing entry stay set.
                throw e;
            }
        }
        #endregion // Public Methods

        #region Protected Methods

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">source XML</param>
        /// <param name="endElementName">element name marking the end of this element</param>
        protected void ReadXml(XmlReader reader, string endElementName)
        {
            var methodName = "::ReadXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            try
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                    8, "namespace: " + reader.NamespaceURI);

                // Reads start after the content node, so each Element found after it is a child
                // that ParseXml receives.
                reader.MoveToContent();
                int startDepth = reader.Depth;
                if(reader.IsEmptyElement)
                {
                    reader.Read();
                    return;
                }
                while(reader.Read())
                {
                    if(reader.NodeType == XmlNodeType.Element)
                    {
                        ParseXml(reader);
                    }
                    else if(reader.NodeType == XmlNodeType.EndElement && 
                            reader.Depth == startDepth)
                    {
                        // reach the end of the detail element, exit loop
                        break;
                    }

                } // while()
            }
            catch(Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                    Debugging.ERROR, e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Handles an XML element event generated by the parser.
        /// override this to process specific element
        /// </summary>
        /// <param name="reader"></param>
        protected virtual void ParseXml(XmlReader reader)
        {
            var methodName = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            string text = string.Empty;
            switch(reader.Name)
            {
                case XML_Address:
                    {
                        // Assigning here goes through the AddressString setter, so hostnames in
                        // XML are resolved through DNS.
                        AddressString = GetXmlText(reader);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16, 
                            className + methodName + ": " + reader.Name + ": " + AddressString);
                        break;
                    }

                case XML_Port:
                    {
                        text = GetXmlText(reader);
                        // Int32.Parse throws on an empty or missing value. IPEndPoint throws
                        // ArgumentOutOfRangeException outside 0 to 65535.
                        Port = Int32.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16, 
                            className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    }

                default:
                    {
                        // Unknown elements are consumed by GetXmlText and logged, so extra tags do
                        // not stop the read.
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + GetXmlText(reader));
                        break;
                    }
            }
        }

        protected string GetXmlText(XmlReader reader)
        {
            var methodName = "::GetXmlText";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // This advances the shared reader by one node. For an empty or self-closing element it
            // returns an empty string without consuming the text of any other node.
            reader.Read();
            if(reader.NodeType != XmlNodeType.Text)
            {
                return String.Empty;
            }
            return reader.Value;
        }

        protected void WriteString(XmlWriter writer, string localName, string text)
        {
            var methodName = "::WriteString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            writer.WriteStartElement(localName);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Adds the properties of this instance to the specified Hashtable.
        /// </summary>
        protected virtual void ToHashtable(Hashtable hashtable)
        {
            var methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            hashtable.Add(XML_Address, AddressString);
            hashtable.Add(XML_Port, Port);
        }

        /// <summary>
        /// Initializes an instance of the object using a specified Hashtable.
        /// </summary>
        /// <param name="entry">key-value pair to use to initialize this instance.</param>
        protected virtual void FromHashtable(DictionaryEntry entry)
        {
            var methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            string key = (string)entry.Key;
            switch(key)
            {
                case XML_Address:
                    {
                        AddressString = (string)entry.Value;
                        break;
                    }
                case XML_Port:
                    {
                        // The decoder returns numbers as double, so 502 arrives as 502.0 and the
                        // fraction is truncated. A value of any other type throws
                        // InvalidCastException.
                        Port = (int)(double)entry.Value;
                        break;
                    }
                default:
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                            Debugging.ERROR,
                            className + methodName + ": unknown key: " + key);
                        break;
                    } 
            } // end - switch()
        }


        #endregion // Protected Methods
    }
}
