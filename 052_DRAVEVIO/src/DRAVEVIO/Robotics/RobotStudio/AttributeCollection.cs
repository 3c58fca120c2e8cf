using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Math;
using RobotStudio.API.Core;
using RobotStudio.API.Internal;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Represents a collection of custom attributes.
    /// To save attributes when the owner ProjectObject is saved the attribute values must have one of the following types:
    /// <list type="table">
    /// <listheader>
    /// <term>Type</term>
    /// <term>Rule</term>
    /// <term>Comment</term>
    /// </listheader>
    /// <item>
    /// <term>ProjectObject</term>
    /// <term>It is not allowed to save a parent or reference to one or more parents (maybe indirect) of the ProjectObject where AttributeCollection class is used.
    /// It is allowed to save a reference to an object that is not a direct parent.</term>
    /// <term>The exact type is saved which is important to consider when subclassing is used.</term>
    /// </item>
    /// <item>
    /// <term>Primitive value types</term>
    /// <term>If the primitive type is Double then NaN and infinity values are not allowed.</term>
    /// <term>The primitive value types are:
    /// <list type="bullet">
    /// <item><description>Boolean</description></item>
    /// <item><description>Int16</description></item>
    /// <item><description>Int32</description></item>
    /// <item><description>Single</description></item>
    /// <item><description>Double</description></item>
    /// </list>
    /// </term>
    /// </item>
    /// <item>
    /// <term>String</term>
    /// <term></term>
    /// <term>Strings are considered to be a primitive value type.</term>
    /// </item>
    /// <item>
    /// <term>Matrix4</term>
    /// <term>Must have a uniform scale matrix. Shear is allow but no scale or reflection transformation.</term>
    /// <term>Matrix4 included in the DRAVEVIO.Robotics.Math library.</term>
    /// </item>
    /// <item>
    /// <term>Vector3</term>
    /// <term></term>
    /// <term>Vector3 included in the DRAVEVIO.Robotics.Math library</term>
    /// </item>
    /// <item>
    /// <term>Vector4</term>
    /// <term></term>
    /// <term>Vector4 included in the DRAVEVIO.Robotics.Math library</term>
    /// </item>
    /// <item>
    /// <term>1-dimensional array of any of the primitive value types above</term>
    /// <term>Same as each relevant primitive value type</term>
    /// <term>An array of value types including Double will allow NaN as values.</term>
    /// </item>
    /// </list>
    /// </summary>
    public class AttributeCollection : ICollection
    {
        /// <summary>
        /// Keys are stored as given, or as "&lt;guid&gt;key" when added with an access id; GetKey
        /// strips the 38-character prefix for lookups.
        /// </summary>
        private CmMap<string, object> _attributes;

        internal AttributeCollection(CmMap<string, object> attributes)
        {
            _attributes = attributes;
        }

        /// <summary> Gets the attribute value specified with its key. </summary>
        /// <param name="key">The key (name) for the item.</param>
        public object this[string key]
        {
            get
            {
                // A missing key throws here, unlike TryGetValue, which returns false.
                APIAssert.IsNotEmpty(key);
                object value;
                if (TryGetValue(key, out value))
                    return value;

                throw new ArgumentException("Invalid key.");
            }
        }

        /// <summary> Gets the attribute value specified with its index. </summary>
        /// <param name="index">The index of the item in the collection.</param>
        public object this[int index]
        {
            get
            {
                // Order follows the underlying map's Values enumeration, and ElementAt walks it,
                // so each call costs time linear in the index.
                return _attributes.Values.ElementAt(index);
            }
        }

        /// <summary> Gets the number of elements actually contained in the collection. </summary>
        public virtual int Count
        {
            get { return _attributes.Values.Count; }
        }

        /// <summary> Gets a value indicating whether access to the collection is synchronized. </summary>
        public virtual bool IsSynchronized { get { return false; } }

        /// <summary> Gets an object that can be used to synchronize access to the collection. </summary>
        public virtual object SyncRoot { get { return this; } }

        /// <summary>
        /// Add an attribute.
        /// </summary>
        /// <param name="accessId">The access id is used along with the key to determine whether changes to an attribute can be made.
        /// Changes may be made if the access id matches the first element of the key or if the append method is used.
        /// Otherwise an exception is thrown.<br/>
        /// It is recommend that the first element of the key matches the access id.
        /// In this way it will protect the attribute against unwanted changes (or rather deletion followed by adding an attribute with the same key).</param>
        /// <param name="key">One or more elements separated by dot (.) to define a hierarchical key.
        /// The first element may optionally not be unique in which case access rights are choosen instead (see accessId parameter description).
        /// The whole key must not be an empty string (see lenth parameter description).</param>
        /// <param name="value">Value to be added for the specified key.</param>
        public void Add(Guid accessId, string key, object value)
        {
            APIAssert.IsNotEmpty(key);
            Add(CreateAccessKey(accessId, key), value);
        }

        /// <summary>
        /// Adda an attribute. Alias: append.
        /// </summary>
        /// <param name="key">A unique string to identify the attribute. Uniqueness is also ensured for keys sharing parent elements.
        /// The following element delimiter is reserved internal usage: "<(zeros)>".</param>
        /// <param name="value">Value to be added for the specified key.</param>
        public void Add(string key, object value)
        {
            APIAssert.IsNotEmpty(key);

            // A plain key may not replace or shadow an attribute already stored under an access id
            // with the same visible key.
            if (!IsAccessKey(key) && HasAttributeAccessId(key))
                throw new ArgumentException("Access denied.");

            if (value != null)
            {
                if (value.GetType().IsArray)
                {
                    // Only the listed element types are accepted; an array of object holding
                    // allowed values is still rejected, because the check is on the array type.
                    if (!(value is ProjectObject[]) && !(value is double[]) && !(value is float[]) && !(value is string[]) &&
                        !(value is int[]) && !(value is short[]) && !(value is bool[]) && !(value is Matrix4[]) && !(value is Vector3[])
                        && !(value is Vector4[]))
                        throw new NotSupportedException(
                            $"The array type '{value.GetType().Name} is not allowed for the value argument. See AttributeCollection.Add documentation for details.");

                    // Null elements are rejected in every array, including ProjectObject and
                    // string arrays.
                    if ((value as System.Collections.IEnumerable).Cast<object>().Contains(null))
                        throw new NullReferenceException("An array may not contain values \u200B\u200Bof null.");
                }
                else
                {
                    if (!(value is ProjectObject) && !(value is double) && !(value is float) && !(value is string) &&
                        !(value is int) && !(value is short) && !(value is bool) && !(value is Matrix4) && !(value is Vector3) && !(value is Vector4))
                        throw new NotSupportedException(string.Format("The type '{0} is not allowed for the value argument. See AttributeCollection.Add documentation for details.",
                            value.GetType().Name));
                }
            }

            // A null value passes all type checks and is stored as null.
            if (value is Matrix4)
                if (!((Matrix4)value).IsRigid()) throw new ArgumentException("The matrix is not rigid.");

            if (value is Matrix4[])
                if (((Matrix4[])value).Any(m => !m.IsRigid())) throw new ArgumentException("One or more matrices are not rigid.");

            if (_attributes.ContainsKey(key))
            {
                // Adding an equal value is a no-op; arrays compare by reference here, so an equal
                // but new array still replaces the entry.
                if (object.Equals(_attributes[key], value))
                    return;

                // The stored key must match exactly, so "<guid>a" and "a" are separate map keys
                // even though they share a visible key.
                _attributes.Remove(key);
            }

            _attributes.Add(key, value);
        }

        /// <summary>
        /// Remove an attribute.
        /// </summary>
        /// <param name="accessId">The access id is used along with the key to determine whether changes to an attribute can be made.
        /// Changes may be made if the access id matches the first element of the key or if the append method is used.
        /// Otherwise an exception is thrown.<br/>
        /// It is recommend that the first element of the key matches the access id.
        /// In this way it will protect the attribute against unwanted changes (or rather deletion followed by adding an attribute with the same key).</param>
        /// <param name="key">One or more elements separated by dot (.) to define a hierarchical key.
        /// The first element may optionally not be unique in which case access rights are choosen instead (see accessId parameter description).
        /// The whole key must not be an empty string (see lenth parameter description).</param>
        public void Remove(Guid accessId, string key)
        {
            APIAssert.IsNotEmpty(key);
            Remove(CreateAccessKey(accessId, key));
        }

        /// <summary>
        /// Remove an attribute.
        /// </summary>
        /// <param name="key">A unique string to identify the attribute.</param>
        public void Remove(string key)
        {
            APIAssert.IsNotEmpty(key);

            // Removing a protected attribute by its plain key is refused; callers must supply the
            // matching access id.
            if (!IsAccessKey(key) && HasAttributeAccessId(key))
                throw new ArgumentException("Access denied.");

            // Removing a key that is not present does nothing.
            if (_attributes.ContainsKey(key))
                _attributes.Remove(key);
        }

        /// <summary>
        /// Get all attribute keys as strings.
        /// </summary>
        /// <returns>An array with all attribute keys as strings.</returns>
        public string[] GetAttributeKeys()
        {
            // Returned keys have any access prefix removed, so two stored keys can appear as the
            // same visible key.
            return _attributes.Keys.Select(k => GetKey(k)).ToArray();
        }

        /// <summary>
        /// Returns whether the key is protected.
        /// </summary>
        /// <param name="key">A unique string to identify the attribute.</param>
        /// <returns>True if the key is protected.</returns>
        public bool HasAttributeAccessId(string key)
        {
            APIAssert.IsNotEmpty(key);
            // Finds the first stored key whose visible part matches; returns false when there is
            // none, since IsAccessKey(null) is false.
            return IsAccessKey(_attributes.Keys.FirstOrDefault(k => GetKey(k) == key));
        }

        /// <summary>
        /// Returns whether the key exist.
        /// </summary>
        /// <param name="key">A unique string to identify the attribute.</param>
        /// <returns>True if the key exist.</returns>
        public bool ContainsAttributeKey(string key)
        {
            APIAssert.IsNotEmpty(key);
            object value;
            return TryGetValue(key, out value);
        }

        internal bool ContainsKey(string key)
        {
            return ContainsAttributeKey(key);
        }

        /// <summary>
        /// Returns the value associated with the specified key,
        /// if the key is found.
        /// </summary>
        /// <param name="key">A unique string to identify the attribute.</param>
        /// <param name="value">When this method returns, contains the value associated with the key if the retrieval was successfull.
        /// This parameter is passed uninitialized.</param>
        /// <returns>True if the key is found, else false.</returns>
        public bool TryGetValue(string key, out object value)
        {
            APIAssert.IsNotEmpty(key);

            // Linear search on the visible key; with both a protected and a plain entry for one
            // key, the first one enumerated wins.
            var res = _attributes.FirstOrDefault(k => GetKey(k.Key) == key);
            // A default KeyValuePair has a null Key, which marks "not found".
            value = res.Key != null ? res.Value : null;
            return res.Key != null;
        }

        /// <summary>
        /// Returns the value associated with the specified key,
        /// if the key is found.
        /// </summary>
        /// <typeparam name="T">The type of the value to be retrieved.</typeparam>
        /// <param name="key">A unique string to identify the attribute.</param>
        /// <param name="value">When this method returns, contains the value associated with the key if the retrieval was successfull.
        /// This parameter is passed uninitialized.</param>
        /// <returns>True if the key is found, else false.</returns>
        public bool TryGetValue<T>(string key, out T value)
        {
            APIAssert.IsNotEmpty(key);
            var res = _attributes.FirstOrDefault(k => GetKey(k.Key) == key);
            // A value of another type gives false even though the key exists, and a stored null
            // never matches T.
            var b = res.Key != null && res.Value is T;
            value = b ? (T)res.Value : default(T);
            return b;
        }

        /// <summary>
        /// Returns an IEnumerator object that can be used to iterate through the attributes in the collection.
        /// </summary>
        /// <returns>The IEnumerator object of the attributes.</returns>
        public virtual IEnumerator GetEnumerator()
        {
            // Enumerates visible keys, not values, unlike CopyTo and the int indexer.
            return GetAttributeKeys().GetEnumerator();
        }

        public void CopyTo(object[] array, int index)
        {
            _attributes.Values.CopyTo(array, index);
        }

        public virtual void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)_attributes.Values).CopyTo(array, index);
        }

        private static bool IsAccessKey(string key)
        {
            // A Guid formatted with "D" is 36 characters, so '<' sits at 0, '>' at 37 and the key
            // starts at 38; for example "<" + 36 chars + ">a.b" has length 41 and yields "a.b".
            return key != null && key.Length > 37 && key[0] == '<' && key[37] == '>';
        }

        private static string GetKey(string key)
        {
            if (!IsAccessKey(key)) return key;
            return key.Substring(38);
        }

        private static string CreateAccessKey(Guid accessId, string key)
        {
            // Guid.ToString() uses the 36-character "D" format that IsAccessKey depends on.
            return string.Format("<{0}>{1}", accessId.ToString(), key);
        }

    }
}
