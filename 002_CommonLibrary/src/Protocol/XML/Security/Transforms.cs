/*
 * Holds the Transform children of a Transforms element and converts them to and from XML and
 * Hashtables. Both read paths clear a private list, let the base read fill it through ParseXml or
 * the per-entry FromHashtable, then copy it into the Transform array. Writing and the Hashtable
 * form walk that array in order. Equals requires the same transforms in the same order, while
 * IsSimilar only asks that each of the other's transforms has a similar match here.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace CommonLibrary.Protocol.XML.Security
{
    [XmlRoot(XML_Transforms)]
    public class Transforms : JSON.JsonSerializableBase
    {
        public const string XML_Transforms = "Transforms";

        #region Private Fields

        private const string className = XML_Transforms;
        private const string XML_Transform = "Transform";

        /// <summary>
        /// Collects Transform objects during a read; it is emptied at the start of a read and
        /// copied to Transform at the end.
        /// </summary>
        private List<Transform> transformList;

        #endregion

        #region Properties

        /// <summary>
        /// Declared non-nullable, so XmlSerializer omits a null array rather than writing nil. It
        /// stays null until a read finds at least one Transform.
        /// </summary>
        [XmlElementAttribute("Transform", IsNullable = false)]
        public Transform[] Transform { get; set; }

        #endregion

        #region Constructor

        public Transforms() : base()
        {
            string methodName = "::" + Transforms.XML_Transforms;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            initializeProperties();
        }

        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // Cleared so a repeated read starts with no transforms instead of appending to the
            // previous ones.
            transformList.Clear();

            base.ReadXml(reader, endElementName);

            // With no Transform children read, the array keeps whatever it held before.
            if (transformList.Count > 0)
            {
                Transform = transformList.ToArray();
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // The wrapper element is written even when there are no transforms, giving an empty
            // Transforms element.
            writer.WriteStartElement(Transforms.XML_Transforms);

            if (Transform != null && Transform.Length > 0)
            {
                foreach (Transform transform2Write in Transform)
                {
                    transform2Write.WriteXml(writer);
                }
            }

            writer.WriteEndElement();
        }

        #endregion

        #region Hashtable Methods

        public override void FromHashtable(Hashtable hashtable)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // Mirrors ReadXml: clear, fill through the per-entry override during the base call,
            // then publish.
            transformList.Clear();

            base.FromHashtable(hashtable);

            if (transformList.Count > 0)
            {
                Transform = transformList.ToArray();
            }
        }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (obj == null)
            {
                return false;
            }

            Transforms value2Compare = obj as Transforms;

            if (value2Compare == null)
            {
                return false;
            }

            // Both Equals overloads end in equals, so they cannot disagree.
            return equals(this, value2Compare);
        }

        public virtual bool Equals(Transforms value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // Consistent with Equals, which requires equal lengths; for example, any two instances
            // holding two transforms both hash to 2.
            return (Transform == null) ? 0 : Transform.Length;
        }

        /// <summary>
        /// Each transform in transforms must be similar to at least one here; extra ones here are
        /// allowed and order is ignored. Example: this [A, B] with other [B] gives true, and with
        /// other [C] gives false. If this instance has no transforms, the result is true whatever
        /// the other holds.
        /// </summary>
        public bool IsSimilar(Transforms transforms)
        {
            string methodName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (transforms == null)
            {
                return false;
            }

            if (transforms == null)
            {
                return false;
            }

            if (Transform != null && Transform.Length > 0)
            {
                if (transforms.Transform == null)
                {
                    return false;
                }

                bool isFound = false;
                for (int inner = 0; inner < transforms.Transform.Length; inner++)
                {
                    // Reset for each of the other's transforms, so a single unmatched one returns
                    // false at once.
                    isFound = false;
                    for (int outer = 0; outer < Transform.Length; outer++)
                    {
                        if (Transform[outer].IsSimilar(transforms.Transform[inner]))
                        {
                            isFound = true;
                            outer = Transform.Length;

                            break;
                        }
                    }

                    if (!isFound)
                    {
                        return false;
                    }
                }

                // isFound can still be false here only when the other array is empty, since the
                // loop never ran; an empty other array therefore gives false.
                if (!isFound)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Protected Methods

        #region XML Methods

        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            switch (reader.Name)
            {
                case XML_Transform:
                    {
                        // A new Transform per element, appended in document order, which equals
                        // later compares position by position.
                        Transform objTransform = new Transform();

                        objTransform.ReadXml(reader);

                        transformList.Add(objTransform);

                        break;
                    }

                default:
                    // Unknown children are traced, and nothing else is done with them here.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Colors.Red, className + methodName + ": unknown element: " + reader.Name);
                    break;
            }
        }

        #endregion

        #region JSON Methods

        /// <summary>
        /// Transforms are stored under the single key Transform, as a list.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (Transform != null && Transform.Length > 0)
            {
                ArrayList transformTables = new ArrayList();
                foreach (Transform transform2Write in Transform)
                {
                    transformTables.Add(transform2Write.ToHashtable());
                }
                hashtable.Add(XML_Transform, transformTables);
            }
        }

        /// <summary>
        /// Each entry value must be a list of Hashtables, each describing one Transform, and the
        /// cast throws otherwise.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            string key = (string)entry.Key;

            switch (key)
            {
                case XML_Transform:
                    {
                        // One Transform per list item; an empty list adds nothing, so Transform
                        // keeps its prior value.
                        foreach (object value in (ArrayList)entry.Value)
                        {
                            Transform transform = new Transform();

                            transform.FromHashtable((Hashtable)value);

                            transformList.Add(transform);
                        }

                        break;
                    }

                default:
                    // Keys other than Transform are only traced.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Colors.Red, className + methodName + ": " + key);
                    break;
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs once from the constructor. Creating transformList here is what lets ReadXml and
        /// FromHashtable clear it without a null check.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            transformList = new List<Transform>();

            ReadXmlEndElementName = Transforms.XML_Transforms;
            Transform = null;
        }

        /// <summary>
        /// Order matters: [A, B] against [B, A] is false, and a null array equals only another
        /// null, not an empty array.
        /// </summary>
        private bool equals(Transforms a, Transforms b)
        {
            string methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (a == null && b == null)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }

            if ((a.Transform == null) && (b.Transform != null))
            {
                return false;
            }
            else if ((a.Transform != null) && (b.Transform == null))
            {
                return false;
            }
            else if ((a.Transform != null) && (b.Transform != null))
            {
                if (!(a.Transform.Length == b.Transform.Length))
                {
                    return false;
                }

                for (int i = 0; i < a.Transform.Length; i++)
                {
                    if (!a.Transform[i].Equals(b.Transform[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
