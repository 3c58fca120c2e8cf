/*
 * Holds one parsed resource: its identifying links and names plus a flat list of name/value
 * properties and a list of typed links. Both lists only grow and are keyed by name;
 * GetResourceProperty and GetLink ignore case and return the first match, while the string indexer
 * matches the property name exactly. Symbol and variable wrappers read their values through these
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DRAVEVIO.Robotics.RobApi2.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class Resource
    {
        /// <summary>
        /// Returns null when no property's TypeName equals the key exactly; unlike
        /// GetResourceProperty, letter case matters here.
        /// </summary>
        public string this[string resourceTypeName]
        {
            get
            {
                ResourceProperty rp = _resourceProperties.Where(x => x.TypeName.Equals(resourceTypeName)).FirstOrDefault();
                if (rp != null)
                {
                    return rp.Value;
                }
                return null;
            }
        }
        /// <summary>
        /// The action of the resource
        /// </summary>
        public Link Action { get; set; }
        /// <summary>
        /// The parent resource this resource belongs to
        /// </summary>
        public Link Parent { get; set; }
        public Link Self { get; set; }
        public string TypeName { get; set; }
        public string InstanceName { get; set; }

        /// <summary>
        /// Drops the last path segment unless InstanceName ends with TypeName: "RAPID/T_ROB1/reg1",
        /// with a TypeName it does not end in, gives "RAPID/T_ROB1", while a name with no "/" comes
        /// back whole. InstanceName must be set before reading this.
        /// </summary>
        public string InstanceNameBase
        {
            get
            {
                if (InstanceName.Contains("/") && !InstanceName.EndsWith(TypeName))
                {
                    return InstanceName.Substring(0, InstanceName.LastIndexOf("/"));
                }
                else
                {
                    return InstanceName;
                }
            }
        }
        private List<ResourceProperty> _resourceProperties = new List<ResourceProperty>();
        private List<Link> _links = new List<Link>();

        /// <summary>
        /// Add a new link if class name don't exist, no update is done if the class name exist.
        /// </summary>
        /// <param name="link"></param>
        public void AddLink(Link link)
        {
            // Class names compare ignoring case, so the first link stored for a class wins and
            // later ones are dropped.
            if (GetLink(link.ClassName) == null)
                _links.Add(link);
        }

        public Link GetLink(string className)
        {
            return _links.Where(x => x.ClassName.Equals(className, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// The first value added for a name is kept; later calls with the same name, in any letter
        /// case, are ignored.
        /// </summary>
        public void AddProperty(string name, string value)
        {
            if (GetResourceProperty(name) == null)
                _resourceProperties.Add(new ResourceProperty(name, value));
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy; ResourceProperties below does the
        /// same.
        /// </summary>
        public IEnumerable<Link> Links
        {
            get
            {
                return _links;
            }
        }
        public IEnumerable<ResourceProperty> ResourceProperties
        {
            get
            {
                return _resourceProperties;
            }
        }

        public Link Data { get; internal set; }

        public bool HasResourceProperty(string propertyName)
        {
            return GetResourceProperty(propertyName) != null;
        }
        public ResourceProperty GetResourceProperty(string name)
        {
            return _resourceProperties.Where(x => x.TypeName.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// The property named exactly "id" is written as "[id = value ] " and every other value is
        /// appended bare with no separator, so id=5 followed by name=x gives "[id = 5 ] x".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ResourceProperty rp in _resourceProperties)
            {
                if (rp.TypeName == "id")
                {
                    sb.Append(string.Format("[{0} = {1} ] ", rp.TypeName, rp.Value));
                }
                else
                {
                    sb.Append(rp.Value);
                }
            }
            return sb.ToString();
        }
    }

    public class ResourceProperty
    {
        public ResourceProperty(string typeName, string value)
        {
            TypeName = typeName;
            Value = value;
        }

        public string TypeName { get; set; }

        public string Value { get; set; }
    }
}
