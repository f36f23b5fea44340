using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;

namespace CommonLibrary.Protocol.JSON
{
    /// <summary>JSON Serializeable Base Object</summary>
    /// <remarks>Additional details on JSON Can be found at http://www.ietf.org/rfc/rfc4627.txt </remarks>
    public abstract class JsonSerializableBase : XML.XmlSerializableBase , IJsonSerializable
    {
        #region Private Member Variables + Constants

        private const string className = "JsonSerializableBase";

        // override this in the derived type to return a hashtable representing your object...
        protected abstract void ToHashtable(
            Hashtable hashtable);

        // override this in the dervied type to initialize your object from a hashtable entry...
        protected abstract void FromHashtable(
            DictionaryEntry entry);

        #endregion // Private Member Variables + Constants

        #region Construction

        /// <summary>Default Constructor</summary>
        public JsonSerializableBase()
        {
            // trace entry and set method...
            string method = "::JsonSerializableBase";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);
        }
        #endregion // Construction

        #region Public Methods

        /// <summary>Create a json string from this object...</summary>
        public string Stringify()
        {
            // trace entry and set method
            string method = "::Stringify";
            // The JSON has one top-level key, ReadXmlEndElementName, holding this object's fields.
            // ParseJson looks up the same key, so both sides must agree on it.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // create a hashtable which we will parse into JSON object notation...
            Hashtable h = new Hashtable();

            // ToHash returns a populated hashtable...
            h.Add(ReadXmlEndElementName, ToHashtable());

            // return JSON notation object...
            return Json.JsonEncode(h);
        }

        /// <summary>Initialize this object from a json string...</summary>
        public void ParseJson(
            string json)
        {
            // trace entry and set method...
            string method = "::ParseJson";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // decode...
            Object o = Json.JsonDecode(json);
            // JsonDecode gives a Hashtable only for a JSON object. Null, a string or any other
            // result is logged, and the object is left unchanged.
            if (o is Hashtable == false)
            {
                string output = "null";
                if (o != null)
                {
                    // A decoded string is logged as is. For other types only the type name is
                    // logged.
                    if (o is string)
                    {
                        output = (string)o;
                    }
                    else
                    {
                        output = o.GetType().ToString();
                    }
                }
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + method +
                    ": failed to decode json. outuput: " + output + ", input: " + json);
                return;
            }
            
            // The value under the wrapping key is cast to Hashtable, so any other JSON value
            // there, such as an array, throws InvalidCastException. A null value reaches
            // FromHashtable's null check instead.
            Hashtable h = (Hashtable)o;
            if (h == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + method + ": hashtable == null");
            }
            else if (h.ContainsKey(ReadXmlEndElementName) == false)
            {
                // Input without the wrapping key is ignored with a warning, and no fields are set.
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + method + ": ReadXmlEndElementName not found: " + ReadXmlEndElementName);
            }
            else FromHashtable((Hashtable) h[ReadXmlEndElementName]);
        }

        /// <summary>returns a hash table containing the values of this object serialized....</summary>
        public Hashtable ToHashtable()
        {
            string method = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            Hashtable h = new Hashtable();
            ToHashtable(h);
            return h;
        }

        /// <summary>initialize from a hashtable...</summary>
        public virtual void FromHashtable(
            Hashtable hashtable)
        {
            // trace entry and set method
            string method = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // A null table is only traced as an error. The object is left unchanged and nothing is
            // thrown.
            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + method);
            }
            else
            {
                try
                {
                    // Entries go one at a time to the derived overload, in hashtable order, which
                    // is unspecified. A failure partway leaves the earlier entries applied.
                    foreach (DictionaryEntry entry in hashtable)
                    {
                        FromHashtable(entry);
                    }
                }
                catch (Exception e)
                {
                    // The exception is traced, then rethrown so callers still see the failure.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, e.ToString());
                    throw e;
                }

            }
        }

        /// <summary>Returns the type of the named property, or null if not found...</summary>
        public Type GetPropertyType(
            string name)
        {
            string method = "::GetPropteryType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // create property info object which we can then use to shuffle our property...
            System.Reflection.PropertyInfo prop = this.GetType().GetProperty(name);
            // GetProperty finds public instance or static properties only. It throws on a null
            // name, or when more than one property matches.
            if (prop == default(System.Reflection.PropertyInfo))
            {
                return null;
            }
            return prop.PropertyType;
        }

        /// <summary>Returns the value of the named property, or null if not found...</summary>
        public Object GetPropertyValue(
            string name)
        {
            string method = "::GetPropteryValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // create property info object which we can then use to shuffle our property...
            System.Reflection.PropertyInfo prop = this.GetType().GetProperty(name);
            if (prop == default(System.Reflection.PropertyInfo))
            {
                return null;
            }
            // A null index argument suits non-indexed properties only, so an indexer found by name
            // throws here.
            return prop.GetValue(this, null);
        }
        
        #endregion // Public Methods

    }	// JsonSerializeableBase
}	// CommonLibrary.Protocol.JSON
