/*
 * Base for objects that read and write controller data under one Url, using adapters borrowed from
 * the controller's AdapterCache pools. Each value read or write joins instance and attribute onto
 * the base Url, takes an IDataAdapter from the data pool and disposes it after that single call.
 * Child listing works the same way through an object browser adapter. The config type for the Url
 * is fetched once, on first use, and released when this object is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;

namespace Internal.DAL
{
    internal abstract class DataAccessObject : IDisposable
    {
        private AdapterCache _cache;
        private Url _url;
        private Adapters.ConfigType _type;

        protected DataAccessObject(ControllerInternal controller, Url url)
        {
            _cache = controller.AdapterCache;
            _url = url;
        }

        public Url Url
        {
            get { return _url; }
        }

        /// <summary>
        /// Fetched from the config type pool only on first access and reused for later instance and
        /// attribute queries, so Dispose has something to release only after this ran.
        /// </summary>
        protected Adapters.ConfigType Type
        {
            get
            {
                if (_type == null)
                {
                    _type = _cache.ConfigTypePool.GetObject(_url);
                }
                return _type;
            }
        }

        public string GetStringValue(string instance, string attribute)
        {
            using (IDataAdapter adapter = GetAdapter(instance, attribute))
            {
                return adapter.Get();
            }
        }

        /// <summary>
        /// Parsed with the invariant culture, so the text 12 gives 12 on any machine locale; empty
        /// or non-numeric text makes int.Parse throw.
        /// </summary>
        public int GetInt32Value(string instance, string attribute)
        {
            string value = GetStringValue(instance, attribute);
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        public float GetSingleValue(string instance, string attribute)
        {
            string value = GetStringValue(instance, attribute);
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        public List<CfgInstance> GetInstances()
        {
            return Type.GetInstances();
        }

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

        public void SetStringValue(string instance, string attribute, string value, bool log)
        {
            using (IDataAdapter adapter = GetAdapter(instance, attribute))
            {
                adapter.Set(value, log);
            }
        }

        /// <summary>
        /// The returned adapter is owned by the caller, which disposes it in a using block right
        /// after one Get or Set.
        /// </summary>
        private IDataAdapter GetAdapter(string instance, string attribute)
        {
            var fullUrl = DRAVEVIO.Robotics.Url.Append(_url, instance, attribute, true);            
            return _cache.DataPool.GetObject(fullUrl);
        }

        void IDisposable.Dispose()
        {
            if(_type != null)
            {
                ((IDisposable)_type).Dispose();
            }
        }
    }
}
