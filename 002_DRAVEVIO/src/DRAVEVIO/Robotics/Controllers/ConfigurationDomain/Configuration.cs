/*
 * Exposes a controller's configuration database as a list of domains, each of which loads its own
 * types on first use, and offers direct string reads and writes addressed by a four-part path. The
 * domain list is requested from the configuration service once, on the first Domains access. At
 * that point FindDomainIndex maps six fixed domain names to their positions, so the named shortcut
 * properties can index straight into the list. Requests, checks and releases of mastership over
 * the configuration resource go through the controller's mastership manager inside CurrentContext.
 */
namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
    using DRAVEVIO.Robotics;
    using Adapters;
    using DRAVEVIO.Robotics.Controllers.Internal;
    using DRAVEVIO.Robotics.Controllers.Internal.DAL;
    using System;

    public class ConfigurationDatabase : SDKControllerBoundBase, IMastershipResource
    {
        private ConfigurationInternal _cfg;
        private DomainCollection _domains;
        /// <summary>
        /// Holds one slot per fixed name in FindDomainIndex, in the same order: slot 0 for "EIO"
        /// through slot 5 for "SYS".
        /// </summary>
        private int[] _indicies = new int[6];

        internal ConfigurationDatabase(Controller controller) : base(controller, "Configuration")
        {
            this._cfg = base.InternalController.Config;
        }

        public void Accept(IMetadataVisitor visitor)
        {
            visitor.OnConfiguration(this);
        }

        /// <summary>
        /// The inner loop does not stop at the first match, so if two domains share a name the
        /// later position wins. A name that is absent leaves its slot at 0, so the matching
        /// shortcut property returns the first domain in the list.
        /// </summary>
        private void FindDomainIndex()
        {
            string[] strArray = new string[] { "EIO", "MOC", "MMC", "PROC", "SIO", "SYS" };
            for (int i = 0; i < strArray.Length; i++)
            {
                for (int j = 0; j < this._domains.Count; j++)
                {
                    if (strArray[i] == this._domains[j].Name)
                    {
                        this._indicies[i] = j;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh collection from the service's browser nodes in the order they are
        /// returned, then fills the index table. FindDomainIndex has to run after the list exists
        /// because it reads this._domains.
        /// </summary>
        private void LoadDomains()
        {
            BrowserNode[] domains = this._cfg.GetDomains();
            this._domains = new DomainCollection();
            for (int i = 0; i < domains.Length; i++)
            {
                this._domains.Add(new Domain(this, domains[i].Name));
            }
            this.FindDomainIndex();
        }

        void IMastershipResource.Request()
        {
            using (base.CurrentContext)
            {
                base.InternalController.MastershipManager.Request(MastershipResource.Configuration);
            }
        }

        void IMastershipResource.Ensure()
        {
            using (base.CurrentContext)
            {
                base.InternalController.MastershipManager.Ensure(MastershipResource.Configuration);
            }
        }

        void IMastershipResource.Release()
        {
            using (base.CurrentContext)
            {
                base.InternalController.MastershipManager.Release(MastershipResource.Configuration);
            }
        }

        /// <summary>
        /// Loads using LoadMode.Add.
        /// </summary>
        public void Load(string path)
        {
            this.Load(path, LoadMode.Add);
        }

        public void Load(string path, LoadMode mode)
        {
            using (base.CurrentContext)
            {
                this._cfg.Load(path, mode);
            }
        }

        /// <summary>
        /// The first two path parts select the wrapper and the last two select the value. For
        /// example, Read("A", "B", "C", "D") opens a wrapper on A and B and reads C and D. Parts
        /// beyond the fourth are ignored, and fewer than four parts throw before any controller
        /// call. The wrapper is disposed before the context is.
        /// </summary>
        public string Read(params string[] path)
        {
            if (path.Length < 4)
            {
                throw new ArgumentException("Path to short", "path");
            }
            using (base.CurrentContext)
            {
                using (DAOWrapper wrapper = new DAOWrapper(this.Controller, path[0], path[1]))
                {
                    return wrapper.GetStringValue(path[2], path[3]);
                }
            }
        }

        /// <summary>
        /// Uses the same path layout as Read; log is passed straight through to SetStringValue.
        /// </summary>
        public void Write(string value, bool log, params string[] path)
        {
            if (path.Length < 4)
            {
                throw new ArgumentException("Path to short", "path");
            }
            using (base.CurrentContext)
            {
                using (DAOWrapper wrapper = new DAOWrapper(this.Controller, path[0], path[1]))
                {
                    wrapper.SetStringValue(path[2], path[3], value, log);
                }
            }
        }

        /// <summary>
        /// Writes with log set to true.
        /// </summary>
        public void Write(string value, params string[] path)
        {
            this.Write(value, true, path);
        }

        /// <summary>
        /// Loads the list only while _domains is null; after that the same collection is returned
        /// and is not reloaded.
        /// </summary>
        public DomainCollection Domains
        {
            get
            {
                if (this._domains == null)
                {
                    using (base.CurrentContext)
                    {
                        this.LoadDomains();
                    }
                }
                return this._domains;
            }
        }

        /// <summary>
        /// C# evaluates this.Domains before it reads the index slot, so the lazy load and
        /// FindDomainIndex have already run when slot 0 is read.
        /// </summary>
        public Domain ExternalIO
        {
            get
            {
                return this.Domains[this._indicies[0]];
            }
        }

        public Domain ManMachineCommunication
        {
            get
            {
                return this.Domains[this._indicies[2]];
            }
        }

        /// <summary>
        /// MotionControl reads slot 1 ("MOC") while ManMachineCommunication reads slot 2, following
        /// the name order in FindDomainIndex.
        /// </summary>
        public Domain MotionControl
        {
            get
            {
                return this.Domains[this._indicies[1]];
            }
        }

        public Domain Process
        {
            get
            {
                return this.Domains[this._indicies[3]];
            }
        }

        public Domain SerialIO
        {
            get
            {
                return this.Domains[this._indicies[4]];
            }
        }

        public Domain System
        {
            get
            {
                return this.Domains[this._indicies[5]];
            }
        }

        /// <summary>
        /// Asks the mastership manager on every read instead of caching, so the result reflects the
        /// controller at the moment of the call.
        /// </summary>
        public bool IsMaster
        {
            get
            {
                bool isMaster;
                using (base.CurrentContext)
                {
                    isMaster = base.InternalController.MastershipManager.Check(MastershipResource.Configuration);
                }
                return isMaster;
            }
        }

        public bool IsRobotWare7
        {
            get
            {
                return base.InternalController.Connection.CheckVersion(7, 0, 0);
            }
        }

        /// <summary>
        /// Forwards subscriptions and removals to the controller's event server; the add path
        /// passes this object as well as the handler.
        /// </summary>
        public event EventHandler<MastershipChangedEventArgs> MastershipChanged
        {
            add
            {
                base.InternalController.EventServer.SubscribeMasterCfgChanged(this, value);
            }
            remove
            {
                using (base.CurrentContext)
                {
                    base.InternalController.EventServer.UnsubscribeMasterCfgChanged(value);
                }
            }
        }
    }

    /// <summary>
    /// Represents one configuration domain. Its URL is the configuration URL with the domain name
    /// appended, and its type list is fetched by domain name on first use.
    /// </summary>
    public class Domain : SDKControllerBoundBase
    {
        private ConfigurationInternal _cfg;
        private TypeCollection _types;
        private Url _url;

        internal Domain(ConfigurationDatabase config, string name) : base(config.Controller, name)
        {
            this._cfg = base.Controller.InternalController.Config;
            this._url = DRAVEVIO.Robotics.Url.Append(this._cfg.Url, name, true);
        }

        public void Accept(IMetadataVisitor visitor)
        {
            visitor.OnDomain(this);
        }

        private void LoadTypes()
        {
            BrowserNode[] types = this._cfg.GetTypes(base.Name);
            this._types = new TypeCollection();
            for (int i = 0; i < types.Length; i++)
            {
                this._types.Add(new Type(this, types[i].Name));
            }
        }

        /// <summary>
        /// Reset and Save both address the domain by name through the configuration service.
        /// </summary>
        public void Reset()
        {
            this._cfg.ResetDomain(base.Name);
        }

        public void Save(string destfile)
        {
            this._cfg.Save(base.Name, destfile);
        }

        internal Url DomainUrl
        {
            get
            {
                return this._url;
            }
        }

        /// <summary>
        /// The lookup goes through Types, so the first use also loads the type list; an unknown
        /// name throws ArgumentException for the "name" parameter.
        /// </summary>
        public Type this[string name]
        {
            get
            {
                using (base.CurrentContext)
                {
                    int index = this.Types.IndexOf(name);
                    if (index >= 0)
                    {
                        return this.Types[index];
                    }
                    throw new ArgumentException(DRAVEVIO.Robotics.Controllers.Properties.Resources.CfgTypeNotFund, "name");
                }
            }
        }

        public TypeCollection Types
        {
            get
            {
                if (this._types == null)
                {
                    using (base.CurrentContext)
                    {
                        this.LoadTypes();
                    }
                }
                return this._types;
            }
        }
    }

    /// <summary>
    /// Has the same typed-wrapper shape as AttributeCollection, except that the integer indexer
    /// here is read-only.
    /// </summary>
    public class DomainCollection : EnumerableTCollectionBase<Domain>
    {
        public int Add(Domain value)
        {
            return base.List.Add(value);
        }

        public bool Contains(Domain value)
        {
            return base.List.Contains(value);
        }

        public int IndexOf(Domain value)
        {
            return base.List.IndexOf(value);
        }

        public int IndexOf(string name)
        {
            for (int i = 0; i < base.InnerList.Count; i++)
            {
                if (((Domain)base.InnerList[i]).Name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Insert(int index, Domain value)
        {
            base.List.Insert(index, value);
        }

        public void Remove(Domain value)
        {
            base.List.Remove(value);
        }

        public Domain this[int index]
        {
            get
            {
                return (Domain)base.List[index];
            }
        }

        /// <summary>
        /// Performs a linear, first-match lookup by name; an unknown name throws ArgumentException
        /// with an empty message.
        /// </summary>
        public Domain this[string name]
        {
            get
            {
                int index = this.IndexOf(name);
                if (index < 0)
                {
                    throw new ArgumentException(string.Empty, "name");
                }
                return this[index];
            }
        }
    }
}
