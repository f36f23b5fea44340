/*
 * Specialises Code for the geocode element. After the shared read, it splits Value into a state
 * code and a county number according to the scheme that ValueName names. FIPS6 and SAME values are
 * read as three state digits followed by county digits. UGC values are read as two state letters,
 * a kind letter and digits. Both derived properties are reset before each read, so StateCode stays
 * null and CountyCode stays -1 wherever parsing fails or the scheme is unknown.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
    [XmlRoot("geocode", IsNullable = false)]
    public class Geocode : Code
    {
        private const string XML_Geocode = "geocode";
        private const string className = "Geocode";

        #region members

        protected const string XML_FIPS6 = "FIPS6";
        protected const string XML_UGC = "UGC";

        #endregion

        #region properties

        [XmlIgnore]
        public FipsStateCodes? StateCode { get; private set; }

        /// <summary>
        /// The value -1 marks a county number that was not parsed.
        /// </summary>
        [XmlIgnore]
        public int CountyCode { get; private set; }

        #endregion

        public Geocode()
        {
            string methodName = "::Geocode";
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

            StateCode = null;
            CountyCode = -1;

            base.ReadXml(reader, endElementName);

            // The comparison is ordinal and case-sensitive; any other ValueName keeps the reset
            // values.
            if (ValueName == XML_FIPS6 || ValueName == XML_SAME)
            {
                parseFips6Codes();
            }
            else if (ValueName == XML_UGC)
            {
                parseUgc();
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown Geocode type: " + ValueName);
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

            writer.WriteStartElement(XML_Geocode);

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

            StateCode = null;
            CountyCode = -1;
        }

        /// <summary>
        /// <para>
        /// parseFips6Codes()
        /// </para>
        /// </summary>
        private void parseFips6Codes()
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // Expects Value to have at least three characters. Otherwise this Substring call,
            // which sits outside the try, throws ArgumentOutOfRangeException out of ReadXml.
            // Example: "006109" gives "006".
            string value = Value.Substring(0, 3);
            try
            {
                // int.Parse turns "006" into 6, and the cast does not check that 6 is a named
                // FipsStateCodes member. Text that is not digits throws FormatException, which is
                // caught, so StateCode stays null.
                StateCode = (FipsStateCodes)int.Parse(value);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown state code: " + value);
            }

            // Takes everything after the third character: "006109" gives "109" and CountyCode 109,
            // while text that is not numeric leaves CountyCode at -1.
            string cValue = Value.Substring(3);
            try
            {
                int v;
                if (int.TryParse(cValue, out v))
                {
                    CountyCode = v;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown county code: " + cValue);
            }
        }

        /// <summary>
        /// <para>
        /// parseUgc()
        /// </para>
        /// </summary>
        private void parseUgc()
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceId.CAP, className + methodName);

            // Needs at least two characters. Enum.TryParse matches these two letters against
            // member names, and also accepts numeric text; on failure StateCode stays null.
            string value = Value.Substring(0, 2);

            FipsStateCodes stateCode;
            if (Enum.TryParse(value, out stateCode))
            {
                StateCode = stateCode;
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown state code: " + value);
            }

            // A value shorter than four characters has no number part, so the method stops after
            // the state code.
            if (Value.Length < 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": Value.Length < 4");
                return;
            }

            string cValue = Value.Substring(3);
            // The third character selects the kind of number. 'C' means the digits from index 3
            // are a county number: "XXC109" gives 109.
            if(Value[2] == 'C')
            {
                try
                {
                    int v;
                    if (int.TryParse(cValue, out v))
                    {
                        CountyCode = v;
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceId.Warning, className + methodName + ": unknown county code: " + cValue);
                }
            }
            else if(Value[2] == 'Z') // zone
            {
                // Zone numbers are only logged and CountyCode stays -1; any other kind letter also
                // leaves it at -1, without a log entry.
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceId.NationalWeatherService, className + methodName + ": unknown county code: " + cValue);
            }
        }
        #endregion

    }
}
