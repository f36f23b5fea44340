/*
 * Holds one info block of an alert message as plain string properties plus arrays of event codes,
 * parameters, resources and areas, and converts it to and from XML and to and from a Hashtable
 * used on the JSON side. ReadXml and the public FromHashtable first clear four private lists and
 * then call the base method. Whatever the ParseXml or FromHashtable(entry) overrides collect into
 * those lists during that call is then copied into the array properties. WriteXml and ToHashtable
 * go the other way, emitting fields in one fixed order and skipping most null ones. Equals
 * compares every property exactly, while IsSimilar and GetDifferences treat this object as a
 * pattern whose empty fields match anything.
 */
namespace CommonLibrary.Protocol.XML.CAP
{
    using System;
    using System.Xml.Serialization;

    using CommonLibrary.Protocol.JSON;

    /// <summary>
    /// The root name is the same text as XML_info, which WriteXml opens and initializeProperties
    /// stores in ReadXmlEndElementName, so all three must change together.
    /// </summary>
    [XmlRoot("info", IsNullable = false)]
    public class Info : JsonSerializableBase
    {
        #region types

        /// <summary>
        /// Named values for the category field; the Category property itself holds the text as a
        /// string.
        /// </summary>
        public enum CategoryTypes
        {
            Geo,
            Met,
            Safety,
            Security,
            Rescue,
            Fire,
            Health,
            Env,
            Transport,
            Infra,
            CBRNE,
            Other
        }

        /// <summary>
        /// Named values for the certainty field; the Certainty property holds the text as a string.
        /// </summary>
        public enum CertaintyTypes
        {
            Observed,
            Likely,
            Possible,
            Unlikely,
            Unknown
        }

        /// <summary>
        /// Named values for the response type field; the ResponseType property holds a single
        /// string.
        /// </summary>
        public enum ResponseTypeTypes
        {
            Shelter,
            Evacuate,
            Prepare,
            Execute,
            Avoid,
            Monitor,
            Assess,
            AllClear
        }

        /// <summary>
        /// Named values for the severity field; the Severity property holds the text as a string.
        /// </summary>
        public enum SeverityTypes
        {
            Extreme,
            Severe,
            Moderate,
            Minor,
            Unknown
        }

        /// <summary>
        /// Named values for the urgency field; the Urgency property holds the text as a string.
        /// </summary>
        public enum UrgencyTypes
        {
            Immediate,
            Expected,
            Future,
            Past,
            Unknown
        }

        #endregion

        #region private data

        /// <summary>
        /// Prefix joined with each method's own name to build the message text passed to every
        /// trace call in this class.
        /// </summary>
        private const string className = "Info";
        /// <summary>
        /// Scratch buffer for eventCode children. The reading entry points clear it, ParseXml and
        /// FromHashtable(entry) append to it, and the entry point then turns it into the EventCode
        /// array. initializeProperties creates it once and nothing replaces it afterwards, so it
        /// must exist before any read.
        /// </summary>
        private System.Collections.Generic.List<EventCode> eventCodeList;

        /// <summary>
        /// Scratch buffer for parameter children, used in the same clear, fill and copy order as
        /// eventCodeList.
        /// </summary>
        private System.Collections.Generic.List<Parameter> parameterList;
        /// <summary>
        /// Scratch buffer for resource children. It is filled under the literal key "resource",
        /// because there is no name constant for it.
        /// </summary>
        private System.Collections.Generic.List<Resource> resourceList;
        /// <summary>
        /// Scratch buffer for area children. It is filled under the literal key "area", because
        /// there is no name constant for it.
        /// </summary>
        private System.Collections.Generic.List<Area> areaList;

        /// <summary>
        /// Public, unlike the other name constants. Within this class it names the element WriteXml
        /// opens, the ParseXml and FromHashtable(entry) case that only logs, and the value stored
        /// in ReadXmlEndElementName.
        /// </summary>
        public const string XML_info = "info";
        /// <summary>
        /// Element names, which also serve as hashtable keys. Each constant is used for writing,
        /// parsing and both hashtable directions, so changing one keeps XML and hashtable output in
        /// step.
        /// </summary>
        private const string XML_language = "language";
        private const string XML_category = "category";
        private const string XML_event = "event";
        private const string XML_responseType = "responseType";
        private const string XML_urgency = "urgency";
        private const string XML_severity = "severity";
        private const string XML_certainty = "certainty";
        private const string XML_audience = "audience";
        private const string XML_eventCode = "eventCode";
        private const string XML_effective = "effective";
        private const string XML_onset = "onset";
        private const string XML_expires = "expires";
        private const string XML_senderName = "senderName";
        private const string XML_headline = "headline";
        private const string XML_description = "description";
        private const string XML_instruction = "instruction";
        private const string XML_web = "web";
        private const string XML_contact = "contact";
        private const string XML_parameter = "parameter";
        #endregion

        /// <summary>
        /// Starts null. WriteXml and ToHashtable emit it only when it is non-null.
        /// </summary>
        [XmlElement("language", IsNullable = false)]
        public string Language { get; set; }

        /// <summary>
        /// One of five properties marked IsNullable = true. With XmlSerializer that means a null is
        /// written as an element flagged xsi:nil instead of being left out. The same five start as
        /// empty strings and are always emitted by WriteXml and ToHashtable.
        /// </summary>
        [XmlElement("category", IsNullable = true)]
        public string Category { get; set; }

        /// <summary>
        /// Always emitted by WriteXml and ToHashtable, even when empty, and starts as an empty
        /// string.
        /// </summary>
        [XmlElement("event", IsNullable = true)]
        public string Event { get; set; }

        /// <summary>
        /// Starts null and is emitted only when it is set.
        /// </summary>
        [XmlElement("responseType", IsNullable = false)]
        public string ResponseType { get; set; }

        /// <summary>
        /// Always emitted by WriteXml and ToHashtable, and starts as an empty string.
        /// </summary>
        [XmlElement("urgency", IsNullable = true)]
        public string Urgency { get; set; }

        [XmlElement("severity", IsNullable = true)]
        public string Severity { get; set; }

        [XmlElement("certainty", IsNullable = true)]
        public string Certainty { get; set; }

        /// <summary>
        /// Starts null and is emitted only when it is set.
        /// </summary>
        [XmlElement("audience", IsNullable = false)]
        public string Audience { get; set; }

        /// <summary>
        /// Stays null until a read collects at least one eventCode child. WriteXml and ToHashtable
        /// skip it when it is null or has length zero.
        /// </summary>
        [XmlElement("eventCode", IsNullable = false)]
        public EventCode[] EventCode { get; set; }

        /// <summary>
        /// Kept as raw text. Nothing in this class parses it as a date, so Equals, IsSimilar and
        /// GetDifferences compare the exact characters. For example, the same moment written with a
        /// different offset counts as different.
        /// </summary>
        [XmlElement("effective", IsNullable = false)]
        public string Effective { get; set; }

        [XmlElement("onset", IsNullable = false)]
        public string Onset { get; set; }

        [XmlElement("expires", IsNullable = false)]
        public string Expires { get; set; }

        [XmlElement("senderName", IsNullable = false)]
        public string SenderName { get; set; }

        [XmlElement("headline", IsNullable = false)]
        public string Headline { get; set; }

        [XmlElement("description", IsNullable = false)]
        public string Description { get; set; }

        [XmlElement("instruction", IsNullable = false)]
        public string Instruction { get; set; }

        [XmlElement("web", IsNullable = false)]
        public string Web { get; set; }

        [XmlElement("contact", IsNullable = false)]
        public string Contact { get; set; }

        /// <summary>
        /// Filled from parameterList after a read. WriteXml writes each element through the child's
        /// own WriteXml.
        /// </summary>
        [XmlElement("parameter", IsNullable = false)]
        public Parameter[] Parameter { get; set; }

        /// <summary>
        /// Filled from resourceList after a read. It appears under "resource" in XML and in the
        /// hashtable.
        /// </summary>
        [XmlElement("resource", IsNullable = false)]
        public Resource[] Resource { get; set; }

        /// <summary>
        /// Filled from areaList after a read. It appears under "area" in XML and in the hashtable.
        /// </summary>
        [XmlElement("area", IsNullable = false)]
        public Area[] Area { get; set; }

        /// <summary>
        /// The only constructor. It must run initializeProperties, because ReadXml and
        /// FromHashtable call Clear on the lists created there and would throw
        /// NullReferenceException if those lists were null.
        /// </summary>
        public Info()
        {
            string methodName = "::Info";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            initializeProperties();
        }

        /// <summary>
        /// Reads one info element and fills the array properties from the children collected while
        /// the base reader runs. The scalar properties are set directly by ParseXml as their
        /// elements are met, so a property whose element is absent keeps whatever value it had
        /// before.
        /// </summary>
        public override void ReadXml(System.Xml.XmlReader reader, string endElementName)
        {
            string methodName = "::ReadXml";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Clearing first means a second read on the same object does not append to the
            // children of the first.
            eventCodeList.Clear();
            parameterList.Clear();
            resourceList.Clear();
            areaList.Clear();

            // Any eventCode, parameter, resource or area elements that ParseXml handles during
            // this call end up in the four lists.
            base.ReadXml(reader, endElementName);

            // For example, an info element with two area children leaves areaList with two
            // entries, so Area becomes a two-element array. When a list stays empty, the matching
            // array is not assigned and keeps its earlier value, which is null on a new object.
            if (eventCodeList.Count > 0)
            {
                EventCode = eventCodeList.ToArray();
            }
            if (parameterList.Count > 0)
            {
                Parameter = parameterList.ToArray();
            }
            if (resourceList.Count > 0)
            {
                Resource = resourceList.ToArray();
            }
            if (areaList.Count > 0)
            {
                Area = areaList.ToArray();
            }
        }

        /// <summary>
        /// Writes one info element with its children in the fixed order language, category, event,
        /// responseType, urgency, severity, certainty, audience, eventCode, effective, onset,
        /// expires, senderName, headline, description, instruction, web, contact, parameter,
        /// resource, area. ParseXml switches on the name, so reading accepts the elements in any
        /// order.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            string methodName = "::WriteXml";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Opens the element that the WriteEndElement at the end closes. Every child write in
            // between must leave the writer back at this level for that close to match.
            writer.WriteStartElement(XML_info);

            // Language is written only when it is non-null; an empty string is still written.
            if (Language != null)
            {
                base.WriteString(writer, XML_language, Language);
            }
            // Category and event are passed to WriteString whatever their value. Their defaults
            // are empty strings, so a new object still produces these two elements.
            base.WriteString(writer, XML_category, Category);
            base.WriteString(writer, XML_event, Event);
            if (ResponseType != null)
            {
                base.WriteString(writer, XML_responseType, ResponseType);
            }
            // Urgency, severity and certainty are written unconditionally, like category and
            // event.
            base.WriteString(writer, XML_urgency, Urgency);
            base.WriteString(writer, XML_severity, Severity);
            base.WriteString(writer, XML_certainty, Certainty);
            if (Audience != null)
            {
                base.WriteString(writer, XML_audience, Audience);
            }
            // Each code writes its own element inside info. A null or zero-length array writes
            // nothing, which matches what a read of an info element without eventCode children
            // collects.
            if (EventCode != null && EventCode.Length > 0)
            {
                foreach (EventCode val in EventCode)
                {
                    val.WriteXml(writer);
                }
            }
            // The remaining string fields from effective to contact are written only when they are
            // non-null, in the order shown.
            if (Effective != null)
            {
                base.WriteString(writer, XML_effective, Effective);
            }
            if (Onset != null)
            {
                base.WriteString(writer, XML_onset, Onset);
            }
            if (Expires != null)
            {
                base.WriteString(writer, XML_expires, Expires);
            }
            if (SenderName != null)
            {
                base.WriteString(writer, XML_senderName, SenderName);
            }
            if (Headline != null)
            {
                base.WriteString(writer, XML_headline, Headline);
            }
            if (Description != null)
            {
                base.WriteString(writer, XML_description, Description);
            }
            if (Instruction != null)
            {
                base.WriteString(writer, XML_instruction, Instruction);
            }
            if (Web != null)
            {
                base.WriteString(writer, XML_web, Web);
            }
            if (Contact != null)
            {
                base.WriteString(writer, XML_contact, Contact);
            }
            // Parameters, then resources, then areas are each written by the child's own WriteXml,
            // after all the string fields.
            if (Parameter != null && Parameter.Length > 0)
            {
                foreach (Parameter parameter in Parameter)
                {
                    parameter.WriteXml(writer);
                }
            }
            if (Resource != null && Resource.Length > 0)
            {
                foreach (Resource resource in Resource)
                {
                    resource.WriteXml(writer);
                }
            }
            if (Area != null && Area.Length > 0)
            {
                foreach (Area area in Area)
                {
                    area.WriteXml(writer);
                }
            }
            // Closes the info element opened at the top.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Rebuilds this object from a hashtable, using the same clear, call base, copy order as
        /// ReadXml. The entries for child arrays reach FromHashtable(entry), which fills the lists
        /// that are copied below.
        /// </summary>
        public override void FromHashtable(System.Collections.Hashtable hashtable)
        {
            string methodName = "::FromHashtable";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // The lists are cleared so that children from an earlier read or hashtable load are
            // not mixed into this one.
            eventCodeList.Clear();
            parameterList.Clear();
            resourceList.Clear();
            areaList.Clear();

            base.FromHashtable(hashtable);

            // Arrays are assigned only when the matching list gained entries. Otherwise they keep
            // their current value, just as in ReadXml.
            if (eventCodeList.Count > 0)
            {
                EventCode = eventCodeList.ToArray();
            }
            if (parameterList.Count > 0)
            {
                Parameter = parameterList.ToArray();
            }
            if (resourceList.Count > 0)
            {
                Resource = resourceList.ToArray();
            }
            if (areaList.Count > 0)
            {
                Area = areaList.ToArray();
            }
        }

        /// <summary>
        /// Returns false for null and for objects that are not Info, and otherwise hands off to the
        /// private equals for the field-by-field check.
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = "::Equals";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if (obj == null)
            {
                return false;
            }

            Info Info = obj as Info;
            if (Info == null)
            {
                return false;
            }

            return equals(this, Info);
        }

        /// <summary>
        /// Typed overload with the same null rule. Because it is virtual, a subclass can replace it
        /// without affecting Equals(object), which calls equals directly.
        /// </summary>
        public virtual bool Equals(Info value)
        {
            string methodName = "::Equals";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Hashes only Language, Category, Event and Headline. Objects that differ only in other
        /// fields get the same number, and Equals then tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // The value is built from string fields that Equals compares exactly, so equal
            // objects give the same number.
            unchecked
            {
                // Seed 17 and multiplier 31, with overflow wrapping inside unchecked. With all
                // four fields null, each step adds 0, giving 17×31×31×31×31 = 15699857.
                int hash = 17;
                hash = hash * 31 + (Language != null ? Language.GetHashCode() : 0);
                hash = hash * 31 + (Category != null ? Category.GetHashCode() : 0);
                hash = hash * 31 + (Event != null ? Event.GetHashCode() : 0);
                hash = hash * 31 + (Headline != null ? Headline.GetHashCode() : 0);
                return hash;
            }
        }

        /// <summary>
        /// Treats this object as a pattern. A string field that is null or empty here matches
        /// anything in info, and a non-empty one must equal info's value exactly. For example, a
        /// pattern with only Event = "Flood" set matches any info whose Event is "Flood",
        /// regardless of its other fields. A null info never matches.
        /// </summary>
        public bool IsSimilar(Info info)
        {
            string methodName = "::IsSimilar";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if (info == null)
            {
                return false;
            }
            // The string != operator compares values ordinally and case-sensitively, so "en-US"
            // and "en-us" do not match.
            if (!String.IsNullOrEmpty(Language) &&
               Language != info.Language)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Category) &&
               Category != info.Category)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Event) &&
               Event != info.Event)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(ResponseType) &&
               ResponseType != info.ResponseType)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Urgency) &&
               Urgency != info.Urgency)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Severity) &&
               Severity != info.Severity)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Certainty) &&
               Certainty != info.Certainty)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Audience) &&
               Audience != info.Audience)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Effective) &&
               Effective != info.Effective)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Onset) &&
               Onset != info.Onset)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Expires) &&
               Expires != info.Expires)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(SenderName) &&
               SenderName != info.SenderName)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Headline) &&
               Headline != info.Headline)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Description) &&
               Description != info.Description)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Instruction) &&
               Instruction != info.Instruction)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Web) &&
               Web != info.Web)
            {
                return false;
            }
            if (!String.IsNullOrEmpty(Contact) &&
               Contact != info.Contact)
            {
                return false;
            }

            // An empty or null EventCode array here places no requirement on info. A non-empty one
            // requires info to have codes, and at least one of this object's codes must be similar
            // to at least one of info's.
            if (EventCode != null && EventCode.Length > 0)
            {
                if (info.EventCode == null)
                {
                    return false;
                }
                bool found = false;
                // The outer loop walks info's codes and the inner loop walks this object's codes.
                // A zero-length array on info leaves found false and fails the check.
                for (int i = 0; i < info.EventCode.Length; i++)
                {
                    for (int j = 0; j < EventCode.Length; j++)
                    {
                        if (EventCode[j].IsSimilar(info.EventCode[i]))
                        {
                            found = true;
                            // The break leaves only the inner loop. The outer loop moves on to
                            // info's next code, but once found is true nothing sets it back to
                            // false.
                            j = EventCode.Length;
                            break;
                        }
                    }
                }
                // Reached with found still false only when no pair of codes matched at all.
                if (found == false)
                {
                    return false;
                }
            }
            // Same one-pair rule as for event codes, applied to parameters through
            // Parameter.IsSimilar.
            if (Parameter != null && Parameter.Length > 0)
            {
                if (info.Parameter == null)
                {
                    return false;
                }
                bool found = false;
                for (int i = 0; i < info.Parameter.Length; i++)
                {
                    for (int j = 0; j < Parameter.Length; j++)
                    {
                        if (Parameter[j].IsSimilar(info.Parameter[i]))
                        {
                            found = true;
                            j = Parameter.Length;
                            break;
                        }
                    }
                }
                if (found == false)
                {
                    return false;
                }
            }
            // Same one-pair rule, applied to resources.
            if (Resource != null && Resource.Length > 0)
            {
                if (info.Resource == null)
                {
                    return false;
                }
                bool found = false;
                for (int i = 0; i < info.Resource.Length; i++)
                {
                    for (int j = 0; j < Resource.Length; j++)
                    {
                        if (Resource[j].IsSimilar(info.Resource[i]))
                        {
                            found = true;
                            j = Resource.Length;
                            break;
                        }
                    }
                }
                if (found == false)
                {
                    return false;
                }
            }
            // Same one-pair rule, applied to areas. This is the last check; passing it means every
            // rule above held.
            if (Area != null && Area.Length > 0)
            {
                if (info.Area == null)
                {
                    return false;
                }
                bool found = false;
                for (int i = 0; i < info.Area.Length; i++)
                {
                    for (int j = 0; j < Area.Length; j++)
                    {
                        if (Area[j].IsSimilar(info.Area[i]))
                        {
                            found = true;
                            j = Area.Length;
                            break;
                        }
                    }
                }
                if (found == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Lists the names of the fields where IsSimilar would fail, as comma-separated text, using
        /// the same pattern rule in which fields that are empty here are ignored. It returns an
        /// empty string when IsSimilar would return true for the same info.
        /// </summary>
        public string GetDifferences(Info info)
        {
            string methodName = "::GetDifferences";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // With no info to compare against, the result is this object's ToString() text instead
            // of a list of names.
            if (info == null)
            {
                return ToString();
            }
            // Each failing string field appends its name and a comma. For example, if Language and
            // Headline differ, the text becomes "Language,Headline," before the trailing comma is
            // trimmed at the end.
            String differences = String.Empty;
            if (!String.IsNullOrEmpty(Language) &&
               Language != info.Language)
            {
                differences += "Language,";
            }
            if (!String.IsNullOrEmpty(Category) &&
               Category != info.Category)
            {
                differences += "Category,";
            }
            if (!String.IsNullOrEmpty(Event) &&
               Event != info.Event)
            {
                differences += "Event,";
            }
            if (!String.IsNullOrEmpty(ResponseType) &&
               ResponseType != info.ResponseType)
            {
                differences += "ResponseType,";
            }
            if (!String.IsNullOrEmpty(Urgency) &&
               Urgency != info.Urgency)
            {
                differences += "Urgency,";
            }
            if (!String.IsNullOrEmpty(Severity) &&
               Severity != info.Severity)
            {
                differences += "Severity,";
            }
            if (!String.IsNullOrEmpty(Certainty) &&
               Certainty != info.Certainty)
            {
                differences += "Certainty,";
            }
            if (!String.IsNullOrEmpty(Audience) &&
               Audience != info.Audience)
            {
                differences += "Audience,";
            }
            if (!String.IsNullOrEmpty(Effective) &&
               Effective != info.Effective)
            {
                differences += "Effective,";
            }
            if (!String.IsNullOrEmpty(Onset) &&
               Onset != info.Onset)
            {
                differences += "Onset,";
            }
            if (!String.IsNullOrEmpty(Expires) &&
               Expires != info.Expires)
            {
                differences += "Expires,";
            }

            if (!String.IsNullOrEmpty(SenderName) &&
               SenderName != info.SenderName)
            {
                differences += "SenderName,";
            }
            if (!String.IsNullOrEmpty(Headline) &&
               Headline != info.Headline)
            {
                differences += "Headline,";
            }
            if (!String.IsNullOrEmpty(Description) &&
               Description != info.Description)
            {
                differences += "Description,";
            }
            if (!String.IsNullOrEmpty(Instruction) &&
               Instruction != info.Instruction)
            {
                differences += "Instruction,";
            }
            if (!String.IsNullOrEmpty(Web) &&
               Web != info.Web)
            {
                differences += "Web,";
            }
            if (!String.IsNullOrEmpty(Contact) &&
               Contact != info.Contact)
            {
                differences += "Contact,";
            }

            // If info has no codes, only the name is added. If codes exist but none is similar,
            // the result gets "EventCode:" followed by the children's own GetDifferences output
            // for every pair, with no separators between the pieces.
            if (EventCode != null && EventCode.Length > 0)
            {
                if (info.EventCode == null)
                {
                    differences += "EventCode,";
                }
                else
                {
                    bool found = false;
                    for (int i = 0; i < info.EventCode.Length; i++)
                    {
                        for (int j = 0; j < EventCode.Length; j++)
                        {
                            if (EventCode[j].IsSimilar(info.EventCode[i]))
                            {
                                found = true;
                                j = EventCode.Length;
                                break;
                            }
                        }
                    }
                    if (found == false)
                    {
                        differences += "EventCode:";
                        // This covers every pair, including pairs whose differences are empty, so
                        // the output grows with the product of the two array lengths.
                        for (int i = 0; i < info.EventCode.Length; i++)
                        {
                            for (int j = 0; j < EventCode.Length; j++)
                            {
                                differences += EventCode[j].GetDifferences(info.EventCode[i]);
                            }
                        }
                    }
                }
            }
            // Parameters and resources report only their name, with no detail from the children.
            if (Parameter != null && Parameter.Length > 0)
            {
                if (info.Parameter == null)
                {
                    differences += "Parameter,";
                }
                else
                {
                    bool found = false;
                    for (int i = 0; i < info.Parameter.Length; i++)
                    {
                        for (int j = 0; j < Parameter.Length; j++)
                        {
                            if (Parameter[j].IsSimilar(info.Parameter[i]))
                            {
                                found = true;
                                j = Parameter.Length;
                                break;
                            }
                        }
                    }
                    if (found == false)
                    {
                        differences += "Parameter,";
                    }
                }
            }
            if (Resource != null && Resource.Length > 0)
            {
                if (info.Resource == null)
                {
                    differences += "Resource,";
                }
                else
                {
                    bool found = false;
                    for (int i = 0; i < info.Resource.Length; i++)
                    {
                        for (int j = 0; j < Resource.Length; j++)
                        {
                            if (Resource[j].IsSimilar(info.Resource[i]))
                            {
                                found = true;
                                j = Resource.Length;
                                break;
                            }
                        }
                    }
                    if (found == false)
                    {
                        differences += "Resource,";
                    }
                }
            }
            // For areas there is no "Area" label. When no area is similar, each pair's own
            // GetDifferences text is appended, followed by a comma.
            if (Area != null && Area.Length > 0)
            {
                if (info.Area == null)
                {
                    differences += "Area,";
                }
                else
                {
                    bool found = false;
                    for (int i = 0; i < info.Area.Length; i++)
                    {
                        for (int j = 0; j < Area.Length; j++)
                        {
                            if (Area[j].IsSimilar(info.Area[i]))
                            {
                                found = true;
                                j = Area.Length;
                                break;
                            }
                        }
                    }
                    if (found == false)
                    {
                        for (int i = 0; i < info.Area.Length; i++)
                        {
                            for (int j = 0; j < Area.Length; j++)
                            {
                                differences += Area[j].GetDifferences(info.Area[i]) + ",";
                            }
                        }
                    }
                }
            }

            // No fields differed, so the caller gets an empty string rather than a lone separator.
            if (string.IsNullOrEmpty(differences))
            {
                return string.Empty;
            }

            // Only a single trailing comma is removed, so "Language,Headline," becomes
            // "Language,Headline". Text that ends in anything else, such as the "EventCode:"
            // label, is returned as it is.
            if (differences.LastIndexOf(',') == differences.Length - 1)
            {
                return differences.Substring(0,
                    differences.LastIndexOf(','));
            }

            return differences;
        }

        #region private functions

        /// <summary>
        /// Handles one element inside info, chosen by reader.Name. Simple fields take the element's
        /// text, and child elements build a new object that reads from the same reader and is then
        /// added to its list, for the caller to copy into the arrays.
        /// </summary>
        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            switch (reader.Name)
            {
                // The info element itself carries no field, so it is only traced.
                case XML_info:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":info " + reader.Value);
                    break;
                case XML_language:
                    // The element's text replaces Language, so if the element appears twice the
                    // last value wins.
                    Language = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Language " + Language);
                    break;
                case XML_category:
                    Category = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Category " + Category);
                    break;
                case XML_event:
                    Event = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Event " + Event);
                    break;
                case XML_responseType:
                    ResponseType = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":ResponseType " + ResponseType);
                    break;
                case XML_urgency:
                    Urgency = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Urgency " + Urgency);
                    break;
                case XML_severity:
                    Severity = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Severity " + Severity);
                    break;
                case XML_certainty:
                    Certainty = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Certainty " + Certainty);
                    break;
                case XML_audience:
                    Audience = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Audience " + Audience);
                    break;
                // The braces scope val, so each child case can declare its own. The new EventCode
                // reads from the reader while it is positioned on its element, and is then queued
                // in eventCodeList.
                case XML_eventCode:
                    {
                        EventCode val = new EventCode();
                        val.ReadXml(reader);
                        eventCodeList.Add(val);
                    }
                    break;
                case XML_effective:
                    Effective = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Effective " + Effective);
                    break;
                case XML_onset:
                    Onset = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Onset " + Onset);
                    break;
                case XML_expires:
                    Expires = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Expires " + Expires);
                    break;
                case XML_senderName:
                    SenderName = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":SenderName " + SenderName);
                    break;
                case XML_headline:
                    Headline = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Headline " + Headline);
                    break;
                case XML_description:
                    Description = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Description " + Description);
                    break;
                case XML_instruction:
                    Instruction = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Instruction " + Instruction);
                    break;
                case XML_web:
                    Web = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Web " + Web);
                    break;
                case XML_contact:
                    Contact = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Contact " + Contact);
                    break;
                case XML_parameter:
                    {
                        Parameter val = new Parameter();
                        val.ReadXml(reader);
                        parameterList.Add(val);
                    }
                    break;
                // Resource and area are matched by literal names that must stay equal to their
                // XmlElement names and to the keys used in ToHashtable and FromHashtable(entry).
                case "resource":
                    {
                        Resource val = new Resource();
                        val.ReadXml(reader);
                        resourceList.Add(val);
                    }
                    break;
                case "area":
                    {
                        Area val = new Area();
                        val.ReadXml(reader);
                        areaList.Add(val);

                    }
                    break;
                // An unknown element name is traced at Error level and otherwise ignored; no
                // exception is thrown and the read carries on.
                default:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                        2, className + methodName + ": " + reader.Name);
                    break;
            }
        }

        /// <summary>
        /// Adds this object's fields to the given hashtable under the same names used in XML.
        /// Hashtable.Add throws ArgumentException for a key that is already present, so the table
        /// passed in must not already hold any of these keys.
        /// </summary>
        protected override void ToHashtable(System.Collections.Hashtable hashtable)
        {
            string methodName = "::ToHashtable";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if (Language != null)
            {
                hashtable.Add(XML_language, Language);
            }
            // Category, event, urgency, severity and certainty are added even when null, since
            // Hashtable accepts null values. These keys are therefore always present in the
            // output.
            hashtable.Add(XML_category, Category);
            hashtable.Add(XML_event, Event);
            if (ResponseType != null)
            {
                hashtable.Add(XML_responseType, ResponseType);
            }
            hashtable.Add(XML_urgency, Urgency);
            hashtable.Add(XML_severity, Severity);
            hashtable.Add(XML_certainty, Certainty);
            if (Audience != null)
            {
                hashtable.Add(XML_audience, Audience);
            }
            // Child arrays become an ArrayList holding each child's ToHashtable() result. This is
            // the shape FromHashtable(entry) expects to find when it reads the list back.
            if (EventCode != null && EventCode.Length > 0)
            {
                System.Collections.ArrayList jsonArrayList = new System.Collections.ArrayList();

                foreach (EventCode val in EventCode)
                {
                    jsonArrayList.Add(val.ToHashtable());
                }
                hashtable.Add(XML_eventCode, jsonArrayList);
            }
            if (Effective != null)
            {
                hashtable.Add(XML_effective, Effective);
            }
            if (Onset != null)
            {
                hashtable.Add(XML_onset, Onset);
            }
            if (Expires != null)
            {
                hashtable.Add(XML_expires, Expires);
            }
            if (SenderName != null)
            {
                hashtable.Add(XML_senderName, SenderName);
            }
            if (Headline != null)
            {
                hashtable.Add(XML_headline, Headline);
            }
            if (Description != null)
            {
                hashtable.Add(XML_description, Description);
            }
            if (Instruction != null)
            {
                hashtable.Add(XML_instruction, Instruction);
            }
            if (Web != null)
            {
                hashtable.Add(XML_web, Web);
            }
            if (Contact != null)
            {
                hashtable.Add(XML_contact, Contact);
            }
            if (Parameter != null && Parameter.Length > 0)
            {
                System.Collections.ArrayList jsonArrayList = new System.Collections.ArrayList();

                foreach (Parameter val in Parameter)
                {
                    jsonArrayList.Add(val.ToHashtable());
                }
                hashtable.Add(XML_parameter, jsonArrayList);
            }
            if (Resource != null && Resource.Length > 0)
            {
                System.Collections.ArrayList jsonArrayList = new System.Collections.ArrayList();

                foreach (Resource val in Resource)
                {
                    jsonArrayList.Add(val.ToHashtable());
                }
                // Resource and area use literal keys that must match the cases in
                // FromHashtable(entry).
                hashtable.Add("resource", jsonArrayList);
            }
            if (Area != null && Area.Length > 0)
            {
                System.Collections.ArrayList jsonArrayList = new System.Collections.ArrayList();

                foreach (Area val in Area)
                {
                    jsonArrayList.Add(val.ToHashtable());
                }
                hashtable.Add("area", jsonArrayList);
            }
        }

        /// <summary>
        /// Applies one hashtable entry to this object, mirroring ParseXml. String fields take the
        /// value directly, and list keys turn each Hashtable element into a child object that is
        /// queued in the matching scratch list.
        /// </summary>
        protected override void FromHashtable(System.Collections.DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            var innerArrayList = new System.Collections.ArrayList();

            // The key is cast to string, so an entry with a key of any other type throws
            // InvalidCastException before the switch is reached.
            var key = (string)entry.Key;
            switch (key)
            {
                case XML_info:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":info " + (string)entry.Value);
                    break;
                case XML_language:
                    // A null value is accepted and clears the field. A value that is not a string
                    // throws InvalidCastException.
                    Language = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Language " + Language);
                    break;
                case XML_category:
                    Category = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Category " + Category);
                    break;
                case XML_event:
                    Event = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Event " + Event);
                    break;
                case XML_responseType:
                    ResponseType = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":ResponseType " + ResponseType);
                    break;
                case XML_urgency:
                    Urgency = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Urgency " + Urgency);
                    break;
                case XML_severity:
                    Severity = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Severity " + Severity);
                    break;
                case XML_certainty:
                    Certainty = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Certainty " + Certainty);
                    break;
                case XML_audience:
                    Audience = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Audience " + Audience);
                    break;
                case XML_eventCode:
                    // The value must be an ArrayList or the cast throws. Elements that are not
                    // Hashtable instances are traced at Error level and skipped, so the remaining
                    // codes are still loaded.
                    innerArrayList = (System.Collections.ArrayList)entry.Value;
                    foreach (var innerArrayListEntry in innerArrayList)
                    {
                        if (innerArrayListEntry is System.Collections.Hashtable == false)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                                2, className + methodName);
                        }
                        else
                        {
                            EventCode val = new EventCode();
                            val.FromHashtable((System.Collections.Hashtable)innerArrayListEntry);
                            eventCodeList.Add(val);
                        }
                    }
                    break;
                case XML_effective:
                    Effective = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Effective " + Effective);
                    break;
                case XML_onset:
                    Onset = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Onset " + Onset);
                    break;
                case XML_expires:
                    Expires = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Expires " + Expires);
                    break;
                case XML_senderName:
                    SenderName = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":SenderName " + SenderName);
                    break;
                case XML_headline:
                    Headline = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Headline " + Headline);
                    break;
                case XML_description:
                    Description = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Description " + Description);
                    break;
                case XML_instruction:
                    Instruction = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Instruction " + Instruction);
                    break;
                case XML_web:
                    Web = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Web " + Web);
                    break;
                case XML_contact:
                    Contact = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                        16, className + methodName + ":Contact " + Contact);
                    break;
                case XML_parameter:
                    // Same ArrayList handling as for event codes, with the results going to
                    // parameterList.
                    innerArrayList = (System.Collections.ArrayList)entry.Value;
                    foreach (var innerArrayListEntry in innerArrayList)
                    {
                        if (innerArrayListEntry is System.Collections.Hashtable == false)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                                2, className + methodName);
                        }
                        else
                        {
                            Parameter val = new Parameter();
                            val.FromHashtable((System.Collections.Hashtable)innerArrayListEntry);
                            parameterList.Add(val);
                        }
                    }
                    break;
                case "resource":
                    // Same handling under the literal "resource" key, with the results going to
                    // resourceList.
                    innerArrayList = (System.Collections.ArrayList)entry.Value;
                    foreach (var innerArrayListEntry in innerArrayList)
                    {
                        if (innerArrayListEntry is System.Collections.Hashtable == false)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                                2, className + methodName);
                        }
                        else
                        {
                            Resource val = new Resource();
                            val.FromHashtable((System.Collections.Hashtable)innerArrayListEntry);
                            resourceList.Add(val);
                        }
                    }
                    break;
                case "area":
                    // Same handling under the literal "area" key, with the results going to
                    // areaList.
                    innerArrayList = (System.Collections.ArrayList)entry.Value;
                    foreach (var innerArrayListEntry in innerArrayList)
                    {
                        if (innerArrayListEntry is System.Collections.Hashtable == false)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                                2, className + methodName);
                        }
                        else
                        {
                            Area val = new Area();
                            val.FromHashtable((System.Collections.Hashtable)innerArrayListEntry);
                            areaList.Add(val);
                        }
                    }

                    break;
                // An unknown key is traced with its name and ignored, so extra keys in the input
                // do not stop the load.
                default:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                        2, className + methodName + ": " + (string)entry.Key);
                    break;
            }
        }

        /// <summary>
        /// Creates the four scratch lists and sets every property to its default. Reading depends
        /// on the lists existing, and Equals and WriteXml depend on these defaults.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            eventCodeList = new System.Collections.Generic.List<EventCode>();
            parameterList = new System.Collections.Generic.List<Parameter>();
            resourceList = new System.Collections.Generic.List<Resource>();
            areaList = new System.Collections.Generic.List<Area>();

            // Uses the same info name that WriteXml opens.
            ReadXmlEndElementName = XML_info;
            Language = null;
            // Category, Event, Urgency, Severity and Certainty default to empty strings, while the
            // other strings default to null. Because of this, a new object still writes those five
            // elements, and Equals treats a fresh object as different from one where these fields
            // were set to null.
            Category = string.Empty;
            Event = string.Empty;
            ResponseType = null;
            Urgency = string.Empty;
            Severity = string.Empty;
            Certainty = string.Empty;
            Audience = null;
            // The arrays stay null until a read finds at least one child of their kind.
            EventCode = null;
            Effective = null;
            Onset = null;
            Expires = null;
            SenderName = null;
            Headline = null;
            Description = null;
            Instruction = null;
            Web = null;
            Contact = null;
            Parameter = null;
            Resource = null;
            Area = null;
        }

        /// <summary>
        /// Exact comparison of every property of a and b. Strings use ordinal equality, and arrays
        /// must match in nullness, length and element order.
        /// </summary>
        private bool equals(Info a, Info b)
        {
            string methodName = "::equals";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Two nulls count as equal, and exactly one null counts as unequal.
            if (a == null && b == null)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }
            // Null and empty differ here. For example, Category null against Category "" returns
            // false, even though IsSimilar would ignore the difference.
            if (a.Language != b.Language)
            {
                return false;
            }
            if (a.Category != b.Category)
            {
                return false;
            }
            if (a.Event != b.Event)
            {
                return false;
            }
            if (a.ResponseType != b.ResponseType)
            {
                return false;
            }
            if (a.Urgency != b.Urgency)
            {
                return false;
            }
            if (a.Severity != b.Severity)
            {
                return false;
            }
            if (a.Certainty != b.Certainty)
            {
                return false;
            }
            if (a.Audience != b.Audience)
            {
                return false;
            }
            if (a.Effective != b.Effective)
            {
                return false;
            }
            if (a.Onset != b.Onset)
            {
                return false;
            }
            if (a.Expires != b.Expires)
            {
                return false;
            }
            if (a.SenderName != b.SenderName)
            {
                return false;
            }
            if (a.Headline != b.Headline)
            {
                return false;
            }
            if (a.Description != b.Description)
            {
                return false;
            }
            if (a.Instruction != b.Instruction)
            {
                return false;
            }
            if (a.Web != b.Web)
            {
                return false;
            }
            if (a.Contact != b.Contact)
            {
                return false;
            }
            // A null array and a zero-length array are treated as different. Arrays holding the
            // same codes in a different order, such as [A,B] against [B,A], are also unequal,
            // because elements are compared by position.
            if (a.EventCode == null && b.EventCode != null)
            {
                return false;
            }
            if (a.EventCode != null && b.EventCode == null)
            {
                return false;
            }
            if (a.EventCode != null && b.EventCode != null)
            {
                if (a.EventCode.Length != b.EventCode.Length)
                {
                    return false;
                }
                for (int i = 0; i < a.EventCode.Length; i++)
                {
                    // Each element's Equals is given the other element cast to Code, so this
                    // element comparison depends on the Code conversion.
                    if (a.EventCode[i].Equals((Code)b.EventCode[i]) == false)
                    {
                        return false;
                    }
                }
            }
            if (a.Parameter == null && b.Parameter != null)
            {
                return false;
            }
            if (a.Parameter != null && b.Parameter == null)
            {
                return false;
            }
            if (a.Parameter != null && b.Parameter != null)
            {
                if (a.Parameter.Length != b.Parameter.Length)
                {
                    return false;
                }
                for (int i = 0; i < a.Parameter.Length; i++)
                {
                    // Parameters are compared position by position, with the same cast to Code.
                    if (a.Parameter[i].Equals((Code)b.Parameter[i]) == false)
                    {
                        return false;
                    }
                }
            }

            if (a.Resource == null && b.Resource != null)
            {
                return false;
            }
            if (a.Resource != null && b.Resource == null)
            {
                return false;
            }
            if (a.Resource != null && b.Resource != null)
            {
                if (a.Resource.Length != b.Resource.Length)
                {
                    return false;
                }
                for (int i = 0; i < a.Resource.Length; i++)
                {
                    // Resources and areas are compared with their own Equals, without a cast.
                    if (a.Resource[i].Equals(b.Resource[i]) == false)
                    {
                        return false;
                    }
                }
            }
            if (a.Area == null && b.Area != null)
            {
                return false;
            }
            if (a.Area != null && b.Area == null)
            {
                return false;
            }
            if (a.Area != null && b.Area != null)
            {
                if (a.Area.Length != b.Area.Length)
                {
                    return false;
                }
                for (int i = 0; i < a.Area.Length; i++)
                {
                    if (a.Area[i].Equals(b.Area[i]) == false)
                    {
                        return false;
                    }
                }
            }
            // Reached only after all 17 string fields and all four arrays have matched.
            return true;
        }


        #endregion
    }

}
