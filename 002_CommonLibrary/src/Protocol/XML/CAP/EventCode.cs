/*
 * Specialises Code for the eventCode element. After the shared read, it logs which code scheme
 * ValueName names and tries to turn Value into a SameEventCodes member, exposed as SameEventCode.
 * Writing opens the eventCode element and leaves the children and the closing tag to Code.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
    [XmlRoot("eventCode", IsNullable = false)]
    public class EventCode : Code
    {
        private const string className = "EventCode";
        private const string XML_EventCode = "eventCode";

        #region members

        protected const string XML_NationalWeatherService = "NationalWeatherService";

        #endregion

        #region properties

        /// <summary>
        /// Not serialised; it is derived from Value on each ReadXml call and can be set only inside
        /// this class.
        /// </summary>
        [XmlIgnore]
        public SameEventCodes? SameEventCode { get; private set; }

        #endregion

        public EventCode()
        {
            string methodName = "::EventCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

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

            // Cleared before reading, so when Value fails to parse the property is null rather
            // than the result of an earlier read.
            SameEventCode = null;

            base.ReadXml(reader, endElementName);

            // The scheme check only logs; Value is parsed below whatever ValueName holds.
            if (ValueName == XML_SAME)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": EventCode SAME: " + ValueName);
            }
            else if (ValueName == XML_NationalWeatherService)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": EventCode NationalWeatherService: " + ValueName);
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown EventCode type: " + ValueName);
            }

            // Replace changes every "??", not just the leading one: "??A??" becomes "xxAxx".
            if(Value.StartsWith("??"))
            {
                Value = Value.Replace("??", "xx");
            }
            SameEventCodes value;
            // Enum.TryParse is case-sensitive here and also accepts numeric text, so "7" yields
            // (SameEventCodes)7 whether or not that value has a name. On failure the method
            // returns with SameEventCode still null.
            if(!Enum.TryParse(Value, out value))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown SAME EventCode value: " + Value);
                return;
            }
            SameEventCode = value;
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

            writer.WriteStartElement(XML_EventCode);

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

            SameEventCode = null;
        }
        #endregion

    }
}
