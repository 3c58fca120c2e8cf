using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Parser
{
    /// <summary>
    /// Base class for RapidRunner states
    /// </summary>
    public abstract class State
    {
        /// <summary>
        /// Rapid state self link. Address of this resource.
        /// </summary>
        public Link Self { get; set; }

        /// <summary>
        /// Keyed by relation. A later link with the same relation replaces the earlier one.
        /// </summary>
        private Dictionary<String, Link> _navigationLinks = new Dictionary<string, Link>();
        /// <summary>
        /// Keyed by class name. Links without a class are never stored, and a later link with the
        /// same class replaces the earlier one.
        /// </summary>
        private Dictionary<String, Link> _links = new Dictionary<string, Link>();

        /// <summary>
        /// Adds a new navigation link (next, first, previous or last)
        /// </summary>
        public void AddNavigationLink(Link link)
        {
            // The relation is used as the key, so a link with a null relation throws from the
            // dictionary.
            _navigationLinks[link.Relation] = link;
        }

        protected State()
        {
        }

        /// <summary>
        /// Does this state have a 'next' navigation link?
        /// </summary>
        public Boolean HasNext()
        {
            return _navigationLinks.ContainsKey("next");
        }

        /// <summary>
        /// Does this state have a 'previous' navigation link?
        /// </summary>
        public Boolean HasPrevious()
        {
            return _navigationLinks.ContainsKey("previous");
        }

        /// <summary>
        /// Does this state have a 'first' navigation link?
        /// </summary>
        public Boolean HasFirst()
        {
            return _navigationLinks.ContainsKey("first");
        }

        /// <summary>
        /// Does this state have a 'last' navigation link?
        /// </summary>
        public Boolean HasLast()
        {
            return _navigationLinks.ContainsKey("last");
        }

        /// <summary>
        /// These return null rather than throwing when the relation is absent, so callers can test
        /// for the end of paging.
        /// </summary>
        public String Next { get { return HasNext() ? _navigationLinks["next"].Href : null; } }
        public String Previous { get { return HasPrevious() ? _navigationLinks["previous"].Href : null; } }
        public String First { get { return HasFirst() ? _navigationLinks["first"].Href : null; } }
        public String Last { get { return HasLast() ? _navigationLinks["last"].Href : null; } }

        public void AddLink(Link link)
        {
            // A link with no class cannot be looked up by GetLink, so it is skipped.
            if (link.ClassName != null)
            {
                _links[link.ClassName] = link;
            }
        }

        /// <summary>
        /// Get the link with specified class
        /// </summary>
        public Link GetLink(String className)
        {
            // Returns null for an unknown class instead of throwing. A null className still throws
            // from ContainsKey.
            if (_links.ContainsKey(className))
            {
                return _links[className];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get all the links
        /// </summary>
        public Dictionary<String, Link>.ValueCollection GetLinks()
        {
            // This is a live view of the dictionary, so links added later show through it.
            return _links.Values;
        }
    }
}
