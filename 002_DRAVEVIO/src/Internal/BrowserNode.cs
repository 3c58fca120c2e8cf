/*
 * Models a tree of named controller objects in which a node's URL is its parent's URL plus "/" and
 * its name. Children are found on demand: an object browser is opened on the node's URL, and each
 * returned name becomes a new, uncached node. Nodes built with caching compute their URL at
 * construction and hold the child array behind a weak reference, which ClearCache drops down the
 * cached subtree. Trace walks the subtree depth first and writes one indented line per node.
 */
using System;
using System.ComponentModel;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class BrowserNode : NamedObject, IUrlBoundObject
    {
        private BrowserNode _parent;
        private bool _cache;
        private object _cacheSync = new object();
        /// <summary>
        /// Held weakly so the garbage collector may reclaim a cached child array; a reclaimed array
        /// is simply listed again.
        /// </summary>
        private WeakReference _childrens;
        private Url _url;

        /// <summary>
        /// With cache set, the URL is computed at once from the parent, so the parent's Url must
        /// already be usable.
        /// </summary>
        protected BrowserNode(string name, BrowserNode parent, bool cache)
            : base(name)
        {
            _parent = parent;
            _cache = cache;

            if (_cache)
                LoadUrl();
        }

        protected BrowserNode(string name, BrowserNode parent)
            : this(name, parent, false)
        {
        }

        protected BrowserNode(string name)
            : this(name, null, false)
        {
        }

        /// <summary>
        /// Builds a fresh uncached child on every access; nothing checks that a child of that name
        /// exists.
        /// </summary>
        public BrowserNode this[string name]
        {
            get
            {
                return new BrowserNode(name, this, false);
            }
        }

        public virtual BrowserNode Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        public virtual Url Url
        {
            get
            {
                // Computed on first read under _cacheSync, with a second check so that concurrent
                // first reads assign it once.
                if (_url == null)
                {
                    lock (_cacheSync)
                    {
                        if(_url == null)
                            _url = _parent.Url + ("/" + Name);
                    }
                }
                return _url;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public virtual void ClearCache()
        {
            // Does nothing on uncached nodes; children still alive are cleared before the array is
            // dropped, so the whole cached subtree goes.
            if (_cache && _childrens != null)
            {
                BrowserNode[] childrens = _childrens.Target as BrowserNode[];
                if (childrens != null)
                {
                    foreach (BrowserNode node in childrens)
                        node.ClearCache();
                }
                _childrens = null;
            }
        }

        protected virtual void LoadUrl()
        {
            _url = _parent.Url + ("/" + Name);
        }

        public virtual BrowserNode[] GetChildNodes()
        {
            if (_cache)
                return GetCachedChildNodes();
            else
                return InternalGetChildNodes();			
        }

        private BrowserNode[] GetCachedChildNodes()
        {
            BrowserNode[] childrens = null;

            lock (_cacheSync)
            {
                if (_childrens != null)
                    childrens = _childrens.Target as BrowserNode[];

                // Covers both a first call and an array the collector has already reclaimed.
                if (childrens == null)
                {
                    childrens = InternalGetChildNodes();
                    _childrens = new WeakReference(childrens, false);
                }
            }
            return childrens;
        }


        private BrowserNode[] InternalGetChildNodes()
        {            
            // The browser lives for one listing and is then disposed; children use the
            // two-argument constructor, so they never cache.
            using (Adapters.ObjectBrowser browser = new Adapters.ObjectBrowser(Url))
            {
                System.Collections.Generic.List<string> names = browser.GetChildren();
                BrowserNode[] childrens = new BrowserNode[names.Count];
                for (int n = 0; n < childrens.Length; n++)
                    childrens[n] = new BrowserNode(names[n], this);
                return childrens;
            }
        }

        public void Trace()
        {
            // Level is one plus the number of ancestors: a node under a parent under a root gets
            // 3.
            int level = 1;
            BrowserNode node = Parent;
            while (node != null)
            {
                ++level;
                node = node.Parent;
            }
            Trace(level);
        }

        private void Trace(int level)
        {
            int lcrs = level + 1;
            // With level 3 this yields the pattern {0,3}{1}::{2}, so '+' is right-aligned in three
            // columns and each deeper level indents one more.
            string srcs = String.Format("{{0,{0}}}{{1}}::{{2}}", level);
            BrowserNode[] childrens = GetChildNodes();

            foreach (BrowserNode node in childrens)
            {
                string srctl = String.Format(srcs, '+', node.Name, node.Url);
                System.Diagnostics.Trace.WriteLine(srctl);
                node.Trace(lcrs);
                    
            }
        }
    }
}
