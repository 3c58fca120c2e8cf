/*
 * Holds the url an object is bound to. The string constructor goes through Url.Create, and the
 * parameterless one leaves the url null until the settable, overridable Url property is assigned.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Base class for objects that are bound to a certain URL.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal abstract class UrlBoundObject : IUrlBoundObject
    {
        Url _url;

        protected UrlBoundObject(Url url)
        {
            _url = url;
        }

        protected UrlBoundObject(string url) : this(Url.Create(url))
        {
        }

        protected UrlBoundObject()
        {
            _url = null;
        }

        public virtual Url Url
        {
            get { return _url; }
            set { _url = value; }
        }
    }
}
