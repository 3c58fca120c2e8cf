/*
 * Read-only view over one module object from an Application.ModuleInfo reply. Each property reads
 * the JSON on every access rather than caching. Category and Name call ToString directly, so a
 * missing key throws NullReferenceException. The other properties return null for a missing key.
 * Submodules builds new ModuleInfo objects from the SubModules array each time.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace RobICI.NET
{
    public class ModuleInfo
    {

        private JObject _moduleInfo;
        internal ModuleInfo (JToken moduleInfo)
        {
            // A token that is not a JObject is stored as null, and every property access then
            // throws.
            this._moduleInfo = moduleInfo as JObject;
        }

       
        public string Category { get => this._moduleInfo ["Category"].ToString (); }
        public string Name { get => this._moduleInfo ["Name"].ToString (); }
        public string Version { get => this._moduleInfo ["Version"]?.ToString (); }
        public string Revision { get => this._moduleInfo ["Revision"]?.ToString (); }
        public string BuildName { get => this._moduleInfo ["BuildName"]?.ToString (); }
        public string BuildTime { get => this._moduleInfo ["BuildTime"]?.ToString (); }
        public string Vendor { get => this._moduleInfo ["Vendor"]?.ToString (); }
        public string Supplier { get => this._moduleInfo ["Supplier"]?.ToString (); }
        public string ArticleNo { get => this._moduleInfo ["ArticleNo"]?.ToString (); }
        public string SerialNo { get => this._moduleInfo ["SerialNo"]?.ToString (); }

        public ModuleInfo[] Submodules {
            get {
                var submodules = this._moduleInfo ["SubModules"];
                // Null when SubModules is absent; otherwise one wrapper per array element.
                return submodules?.Select (m => new ModuleInfo (m)).ToArray ();
            }
        }
    }
}
