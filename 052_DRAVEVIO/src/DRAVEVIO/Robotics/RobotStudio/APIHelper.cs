using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// API to query and update some static collections
    /// </summary>
    public class APIHelper
    {
        /// <summary>
        /// Find the display name for a type
        /// </summary>
        /// <param name="o">Type or object to find name for</param>
        /// <returns>Display name or empty string</returns>
        public static string GetTypeDisplayName(object o)
        {
            Type t;
            // Accepts a Type or a ProjectObject instance; anything else, including null, gives an
            // empty string.
            if (o is Type)
                t = o as Type;
            else if (o is ProjectObject)
                t = o.GetType();
            else
                return string.Empty;

            string name;
            if (_typeDisplayNameTable.TryGetValue(t, out name))
                return name;
            // Unregistered types fall back to the plain CLR type name.
            return t.Name;
        }

        /// <summary>
        /// Register a name for the type, this name will be shown in the browser window
        /// </summary>
        /// <param name="type">Type to register</param>
        /// <param name="name">Name to use in browser tree view</param>
        public static void RegisterTypeDisplayName(Type type, string name)
        {
            // Re-registering a type replaces its earlier name instead of throwing on a duplicate
            // key.
            if (_typeDisplayNameTable.ContainsKey(type))
                _typeDisplayNameTable.Remove(type);
            _typeDisplayNameTable.Add(type, name);
        }

        /// <summary>
        /// Static and unsynchronized; registration is not thread safe.
        /// </summary>
        private static Dictionary<Type, string> _typeDisplayNameTable = new Dictionary<Type,string>();

        /// <summary>
        /// Invalidates the cached license information.
        /// <remarks>
        /// This method triggers the availability module to check the licenses again.
        /// Call this method e.g. after a project specific option has been changed which
        /// triggers a feature that requires a certain license.
        ///  </remarks>
        /// </summary>
        public static void InvalidateCachedLicenseInformation()
        {
            LicenseValidator.InvalidateCachedLicenseInformation();
        }
    }
}
