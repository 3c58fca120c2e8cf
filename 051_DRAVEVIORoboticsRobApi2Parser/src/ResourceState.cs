using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.RobApi2.Parser
{
    /// <summary>
    /// State class has a list of resources
    /// </summary>
    public class ResourceState : State
    {
        /// <summary>
        /// Kept in insertion order; AddResource rejects a second resource whose instance name
        /// matches one already held, ignoring case.
        /// </summary>
        private List<Resource> _resources = new List<Resource>();

        public ResourceState() : base() { }

        public Link Action { get; set; }

        /// <summary>
        /// The resource definitions, if available
        /// </summary>
        public IEnumerable<Resource> Resources { get { return _resources.ToList(); } }

        /// <summary>
        /// Add a resource to this instance.
        /// </summary>
        public void AddResource(Resource resource)
        {
            // The first resource with a given name wins; a later duplicate is silently dropped. A
            // resource with a null instance name reaches Equals on a null reference in GetResource
            // once another is already held.
            if (GetResource(resource.InstanceName) == null)
            {
                _resources.Add(resource);
            }
        }

        /// <summary>
        /// Resource with given name, if available
        /// </summary>
        public Resource GetResource(String instanceName)
        {
            // Ordinal ignore-case match, so "T_ROB1" and "t_rob1" name the same resource.
            return _resources.Where(x => x.InstanceName.Equals(instanceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// Resource with given self link, if available
        /// </summary>
        public Resource GetResourceBySelf(String href)
        {
            // Both sides are normalised first, so an absolute URL and a relative path with a
            // trailing ";..." suffix can match the same self link.
            return _resources.Where(r => r.Self != null && CompareHref(r.Self.Href, href)).FirstOrDefault();
        }

        /// <summary>
        /// Resources with given type name, if available
        /// </summary>
        public List<Resource> GetResourceByTypeName(String typeName)
        {
            // Type names compare with the invariant culture ignoring case, unlike instance names,
            // which use ordinal comparison.
            return _resources.Where(r => r.InstanceName != null && r.TypeName.Equals(typeName, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }

        /// <summary>
        /// Case-insensitive ordinal comparison after both hrefs pass through CleanHref.
        /// </summary>
        private bool CompareHref(String hrefR, String hrefL)
        {
            return CleanHref(hrefR).Equals(CleanHref(hrefL), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// remove eventual base address and additional params after ';'
        /// </summary>
        /// <param name="href"></param>
        /// <returns></returns>
        private String CleanHref(String href)
        {
            if (href.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                // get rid of the server address part
                href = href.Substring(href.IndexOf("/rw"));
            }

            // Everything from the first ";" onward is dropped, then "//" is collapsed to "/". For
            // example, "/rw//rapid;x=1" becomes "/rw/rapid".
            if (href.Contains(";"))
            {
                // get rid of the ";" part (with modification time etc)
                return href.Substring(0, href.IndexOf(";")).Replace("//", "/");
            }
            else
            {
                return href.Replace("//", "/");
            }
        }

        /// <summary>
        /// Resource given a condition
        /// </summary>
        public Resource GetResource(Func<String, Boolean> check)
        {
            // Resources without a self link are skipped, so the predicate always receives a
            // non-null Href holder.
            return _resources.Where(x => x.Self != null && check(x.Self.Href)).FirstOrDefault();
        }
    }
}
