/*
 * Models a tree of named controller objects in which each node's URL is its parent's URL plus "/"
 * and its name. The tree is rooted at an ObjectBrowser that supplies the controller URL. Child
 * lists are fetched on demand from an ObjectBrowserAdapter reached through that root. Nodes built
 * with caching fix their URL at construction and keep their last child array behind a weak
 * reference.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;
    using System.Collections.Generic;

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class BrowserNode : DRAVEVIO.Robotics.Controllers.NamedObject, IUrlBoundObject
	{
		private BrowserNode _parent;
		private bool _cache;
		/// <summary>
		/// Held weakly so the garbage collector may reclaim a cached child array;
		/// GetCachedChildNodes then fetches it again.
		/// </summary>
		private WeakReference _childrens;
		private DRAVEVIO.Robotics.Url _url;
		private object _cacheSync;

		protected BrowserNode(string name, BrowserNode parent, bool cache) : base(name)
		{
			this._cacheSync = new object();
			this._parent = parent;
			this._cache = cache;
			// A cached node resolves its URL here, so its parent must already answer Url while
			// this constructor runs.
			if (this._cache)
			{
				this.LoadUrl();
			}
		}

		protected BrowserNode(string name, BrowserNode parent) : this(name, parent, false)
		{
		}

		protected BrowserNode(string name) : this(name, null, false)
		{
		}

		public BrowserNode this[string name]
		{
			get
			{
				// Each access builds a fresh uncached node without contacting the controller.
				return new BrowserNode(name, this, false);
			}
		}

		public virtual BrowserNode Parent
		{
			get
			{
				return this._parent;
			}
			set
			{
				this._parent = value;
			}
		}

		public virtual DRAVEVIO.Robotics.Url Url
		{
			get
			{
				// Double-checked so concurrent readers compose the URL once; e.g. a parent URL
				// ending in "/CONFIG" and the name "EIO" give a URL ending in "/CONFIG/EIO".
				if (this._url == null)
				{
					lock (this._cacheSync)
					{
						if (this._url == null)
						{
							this._url = this._parent.Url + ("/" + base.Name);
						}
					}
				}
				return this._url;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}

		public virtual void ClearCache()
		{
			if (this._cache && (this._childrens != null))
			{
				if (this._childrens.Target is BrowserNode[] childrens)
				{
					foreach (BrowserNode child in childrens)
					{
						child.ClearCache();
					}
				}
				lock (this._cacheSync)
				{
					this._childrens = null;
				}
			}
		}

		protected virtual void LoadUrl()
		{
			this._url = this._parent.Url + ("/" + base.Name);
		}

		public virtual BrowserNode[] GetChildNodes()
		{
			if (this._cache)
			{
				return this.GetCachedChildNodes();
			}
			return this.InternalGetChildNodes();
		}

		private BrowserNode[] GetCachedChildNodes()
		{
			BrowserNode[] target = null;
			lock (this._cacheSync)
			{
				if (this._childrens != null)
				{
					target = this._childrens.Target as BrowserNode[];
				}
				if (target == null)
				{
					target = this.InternalGetChildNodes();
					this._childrens = new WeakReference(target, false);
				}
			}
			return target;
		}

		private BrowserNode[] InternalGetChildNodes()
		{
			// Browser is null unless an ObjectBrowser is an ancestor, so fetching children needs
			// one above this node.
			Adapters.ObjectBrowserAdapter adapter = new Adapters.ObjectBrowserAdapter(this.Browser.ControllerInternal, this.Url);
			List<string> names = adapter.GetChildren();
			BrowserNode[] result = new BrowserNode[names.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = new BrowserNode(names[i], this);
			}
			return result;
		}

		 public ObjectBrowser Browser
		{
			get
			{
				BrowserNode parent = this;
				do
				{
					ObjectBrowser browser = parent as ObjectBrowser;
					if (browser != null)
					{
						return browser;
					}
					parent = parent.Parent;
				}
				while (parent != null);
				return null;
			}
		}

		public void Trace()
		{
			// Counts this node plus each ancestor: a child of the root gets 2, so its own children
			// print at width 2.
			int childTabs = 1;
			BrowserNode parent = this.Parent;
			while (parent != null)
			{
				childTabs++;
				parent = parent.Parent;
			}
			this.Trace(childTabs);
		}

		private void Trace(int level)
		{
			int nextLevel = level + 1;
			// For level 3 this yields "{0,3}{1}::{2}", which puts '+' right-aligned in three
			// columns before the name and the URL.
			string format = string.Format("{{0,{0}}}{{1}}::{{2}}", level);
			foreach (BrowserNode node in this.GetChildNodes())
			{
				System.Diagnostics.Trace.WriteLine(string.Format(format, '+', node.Name, node.Url));
				node.Trace(nextLevel);
			}
		}
    }
}
