using System;
using System.Collections;

namespace CommonLibrary.Protocol.JSON
{
    /// <summary>
    /// Interface for   JSON Serializable object
    /// </summary>
    public interface IJsonSerializable
    {
        /// <summary>
        /// Generate a JSON string of the object's public (publicly visible) properties to a string
        /// </summary>
        /// <returns>JSON string comprised of public properties of the object</returns>
        string Stringify();

        /// <summary>
        /// Convert a JSON string of to generate an entity method's public (publicly visible) properties
        /// </summary>
        /// <param name="json">Object string</param>
        void ParseJson(String json);

        /// <summary>
        /// Convert a hashtable to generate an entity method's public (publicly visible) properties
        /// </summary>
        /// <param name="hashtable">Object hashtable</param>
        void FromHashtable(Hashtable hashtable);

        /// <summary>
        /// Create a hashtable from an object's public (publicly visible) properties
        /// </summary>
        /// <returns>Hashtable comprised of public properties of the object</returns>
        Hashtable ToHashtable();

        /// <summary>
        /// Get the type for a public property
        /// </summary>
        /// <param name="name">Name of the property to found</param>
        /// <returns>Property type</returns>
        Type GetPropertyType(String name);

        /// <summary>
        /// Get the value of an object's public property
        /// </summary>
        /// <param name="name">Name of the property to look for</param>
        /// <returns>The value of the object's property</returns>
        object GetPropertyValue(String name);
    }
}
