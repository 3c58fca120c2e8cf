using Adapters;
using DRAVEVIO.Robotics.Internal;
using DRAVEVIO.Robotics.Controllers.Internal;
using System;
using System.Collections.Generic;
using System.Globalization;
namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    /// <summary>
    /// This class works as a helper class for accessing data adapters.
    /// </summary>
    internal abstract class DataAccessObject : IDisposable
    {
        #region Private members
        /// <summary>
        /// Keeps reference to cache object in controller
        /// </summary>
        private AdapterCache _cache;

        /// <summary>
        /// Controller url
        /// </summary>
        private Url _url;

        /// <summary>
        /// Contains all the attribute names
        /// </summary>
        private ConfigType _type;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// <param name="controller">
        /// Reference to the controller
        /// </param>
        /// <param name="url">
        /// Url to the object
        /// </param>
        /// </summary>
        protected DataAccessObject(Controller controller, Url url)
        {
            // Only the adapter cache is kept from the controller; all later data access goes
            // through its pools.
            _cache = controller.AdapterCache;
            _url = url;
        }

        #endregion Constructors

        #region properties

        /// <summary>
        /// Gets the url of the object.
        /// </summary>
        /// <value>The url.</value>
        public Url Url
        {
            get { return _url; }
        }

        /// <summary>
        /// Gets all the attribute names in this object
        /// </summary>
        /// <value>The type containing all he attributes.</value>
        protected ConfigType Type
        {
            get
            {
                // The config type is fetched from the pool on first use and then kept for the life
                // of this object. Dispose releases it only if it was fetched.
                if (_type == null)
                {
                    _type = _cache.ConfigTypePool.GetObject(_url);
                }
                return _type;
            }
        }

        #endregion //properties

        #region Public methods

        /// <summary>
        /// Gets the attribute as a string value.
        /// </summary>
        /// <param name="instance">The name of the instance</param>
        /// <param name="attribute">The name of the attribute</param>
        /// <returns>The string value of the given attribute</returns>
        public string GetStringValue(string instance, string attribute)
        {
            // A new adapter is taken from the pool for every read or write and disposed as soon as
            // the call ends.
            using(IDataAdapter adapter = GetAdapter(instance, attribute))
            {
                return adapter.Get();
            }
        }

        /// <summary>
        /// Gets the attribute as a 32-bit int value.
        /// </summary>
        /// <param name="instance">The name of the instance</param>
        /// <param name="attribute">The name of the attribute</param>
        /// <returns></returns>
        public Int32 GetInt32Value(string instance, string attribute)
        {
            string s = GetStringValue(instance, attribute);
            // Invariant culture is used so that values stored on the controller parse the same way
            // under every client locale.
            return Int32.Parse(s, CultureInfo.InvariantCulture);
        }

        public float GetSingleValue(string instance, string attribute)
        {
            string s = GetStringValue(instance, attribute);
            return Single.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets all the instance for the current object
        /// </summary>
        /// <returns>list of instances for this object</returns>
        public List<CfgInstance> GetInstances()
        {
            return Type.GetInstances();
        }

        /// <summary>
        /// Gets the attributes for the current object
        /// </summary>
        /// <returns>the list of attributes for the current object</returns>
        public List<string> GetAttributes()
        {
            return Type.GetAttributes();
        }

        public List<string> GetChildren()
        {
            using (IObjectBrowserAdapter adapter = _cache.ObjectBrowserPool.GetObject(_url))
            {
                return adapter.GetChildren();
            }
        }

        /// <summary>
        /// Sets the attribute as a string value.
        /// </summary>
        /// <param name="instance">The name of the instance</param>
        /// <param name="attribute">The name of the attribute</param>
        /// <param name="value">The value to set</param>
        public void SetStringValue(string instance, string attribute, string value)
        {
            using (IDataAdapter adapter = GetAdapter(instance, attribute))
            {
                adapter.Set(value);
            }
        }
        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Gets the adapter for the config type.
        /// </summary>
        /// <param name="instance">The name of the instance</param>
        /// <param name="attribute">The name of the attribute</param>
        /// <returns></returns>
        private IDataAdapter GetAdapter(string instance, string attribute)
        {
            // The adapter url is the object url with the instance and the attribute appended.
            Url url = Url.Append(_url, instance, attribute, true);
            return _cache.DataPool.GetObject(url);
        }

        #endregion Private methods

        void IDisposable.Dispose()
        {
            if (_type != null)
            {
                ((IDisposable)_type).Dispose();
            }
        }
    }
}
