/*
 * Specialises Code for the parameter element. After the shared read, it looks ValueName up in a
 * fixed list of known parameter names and traces the pair, checking HSAS and NTAS values against
 * their enums. Nothing from this check is stored: ValueName and Value stay as read, and the class
 * adds no properties, so equality and matching come unchanged from Code. Writing opens the
 * parameter element and leaves the children and the closing tag to Code.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
    [XmlRoot("parameter", IsNullable = false)]
    public class Parameter : Code
    {
        /// <summary>
        /// Same name as the XmlRoot above, so written elements carry the root name this class is
        /// declared with.
        /// </summary>
        private const string XML_Parameter = "parameter";
        private const string className = "Parameter";

        #region members

        /// <summary>
        /// Only these two names get their values checked against an enum in ReadXml. They are
        /// private, while the remaining names are protected for subclasses.
        /// </summary>
        private const string XML_HSAS = "HSAS";
        private const string XML_NTAS = "NTAS";
        /// <summary>
        /// Known parameter names, compared exactly against ValueName. A name missing from this list
        /// is still read normally but is logged as unknown at Warning level.
        /// </summary>
        protected const string XML_WMOHEADER = "WMOHEADER";
        protected const string XML_UGC = "UGC";
        protected const string XML_VTEC = "VTEC";
        /// <summary>
        /// The dots are literal characters, not a pattern; the whole string must match.
        /// </summary>
        protected const string XML_TIMEMOTLOC = "TIME...MOT...LOC";
        protected const string XML_BLOCKCHANNEL = "BLOCKCHANNEL";
        protected const string XML_PIL = "PIL";
        protected const string XML_EAS_ORG = "EAS-ORG";
        /// <summary>
        /// Names are case-sensitive: "NWSheadline" matches, but "NWSHEADLINE" falls through to the
        /// unknown branch.
        /// </summary>
        protected const string XML_NWSheadline = "NWSheadline";
        protected const string XML_windGust = "windGust";
        protected const string XML_eventMotionDescription = "eventMotionDescription";
        protected const string XML_eventEndingTime = "eventEndingTime";
        protected const string XML_CMAMtext = "CMAMtext";
        protected const string XML_hailSize = "hailSize";
        protected const string XML_waterspoutDetection = "waterspoutDetection";
        protected const string XML_AssignedAddress = "AssignedAddress";
        protected const string XML_UserName = "UserName";
        protected const string XML_OriginatingSystem = "OriginatingSystem";
        protected const string XML_ShortText = "ShortText";
        protected const string XML_MessagePriority = "MessagePriority";
        protected const string XML_EASHeader = "EASHeader";
        protected const string XML_ReceiptsRequested = "ReceiptsRequested";
        protected const string XML_OriginationCode = "OriginationCode";
        protected const string XML_StationID = "StationID";
        protected const string XML_SirenDuration = "SirenDuration";
        protected const string XML_VoiceRepeat = "VoiceRepeat";
        protected const string XML_AlertTone = "AlertTone";
        protected const string XML_AudioSource = "AudioSource";
        protected const string XML_NWSText = "NWSText";
        protected const string XML_PVTEC = "PVTEC";
        protected const string XML_HVTEC = "HVTEC";
        protected const string XML_EASText = "EASText";

        #endregion

        public Parameter()
        {
            string methodName = "::Parameter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // Parameter has no state of its own, so its initialization only traces.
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

            // Must run first, because ValueName and Value hold the default or previous strings
            // until the base read fills them.
            base.ReadXml(reader, endElementName);

            // The names are all distinct, so the order of the branches never changes which one
            // runs. A new name needs its constant and an else-if before the final else.
            if (ValueName == XML_HSAS)
            {
                HSAS value;
                // Enum.TryParse is case-sensitive by default and also accepts numeric text, so "3"
                // passes as (HSAS)3 even if no member has that value. A failure only logs a
                // warning, and Value is kept as read.
                if (!Enum.TryParse(Value, out value))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown HSAS Parameter value: " + Value);
                }
                else
                {
                    // The parsed enum is logged by name and then discarded.
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": HSAS: " + value.ToString());

                }
            }
            else if (ValueName == XML_NTAS)
            {
                NTAS value;
                // Follows the same rule as HSAS: a failure logs a warning, and the parsed value is
                // not kept.
                if (!Enum.TryParse(Value, out value))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown NTAS Parameter value: " + Value);
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + value.ToString());
                }
            }
            else if (ValueName == XML_WMOHEADER)
            {
                // From here on, each known name only traces the raw pair under the
                // NationalWeatherService trace id; none of these values is parsed or validated.
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);

            }
            else if (ValueName == XML_UGC)
            {
                // Unlike Geocode, this class does not split a UGC parameter's value into state and
                // county; the value is only logged.
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_VTEC)
            {
                // VTEC, PVTEC and HVTEC strings are logged whole, not decoded.
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_TIMEMOTLOC)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_BLOCKCHANNEL)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_PIL)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_EAS_ORG)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_NWSheadline)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_windGust)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_eventMotionDescription)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_eventEndingTime)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_CMAMtext)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_hailSize)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_waterspoutDetection)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_AssignedAddress)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_UserName)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_OriginatingSystem)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_ShortText)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_MessagePriority)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_EASHeader)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_ReceiptsRequested)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_OriginationCode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_StationID)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_SirenDuration)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_VoiceRepeat)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_AlertTone)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_AudioSource)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_NWSText)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_PVTEC)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_HVTEC)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }
            else if (ValueName == XML_EASText)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": " + ValueName + ": " + Value);
            }

            else
            {
                // Unknown names log both strings at Warning level; the object still holds both
                // strings and behaves like any other Parameter.
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown Parameter type: " + ValueName + ", value: " + Value);
            }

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

            // Opens the element that Code.WriteXml closes after writing the valueName and value
            // children.
            writer.WriteStartElement(XML_Parameter);

            base.WriteXml(writer);
        }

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
        }
        #endregion

    }
}
