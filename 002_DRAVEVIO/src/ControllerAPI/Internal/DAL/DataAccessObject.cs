/*
 * Reads and writes configuration values under one base url on a controller. Each read or write
 * builds the url base/instance/attribute and goes through a data object that the controller
 * returns for it, and the typed getters parse that string result. Instance and attribute lists
 * come from a config type adapter that is created on first use, while children come from the
 * controller's object browser at the base url.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.Robotics;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal abstract class DataAccessObject : IDisposable
    {
        protected ControllerInternal _controllerInternal;
        Url _url;
        Adapters.ConfigTypeAdapter _type;

        protected DataAccessObject(ControllerInternal controller, Url url)
        {
            _controllerInternal = controller;
            _url = url;
        }

        public Url Url => _url;

        protected Adapters.ConfigTypeAdapter Type
        {
            get
            {
                // Created on first use only, so Dispose releases it only if some call has needed
                // it.
                if (_type == null)
                {
                    _type = new Adapters.ConfigTypeAdapter(_controllerInternal, _url);
                }

                return _type;
            }
        }

        public string GetStringValue(string instance, string attribute)
        {
            return GetAdapter(instance, attribute).Get();
        }

        public int GetInt32Value(string instance, string attribute)
        {
            // Invariant culture keeps parsing independent of the machine's locale; non-numeric
            // text throws FormatException, and values outside the Int32 range throw
            // OverflowException.
            return int.Parse(GetStringValue(instance, attribute), CultureInfo.InvariantCulture);
        }

        public float GetSingleValue(string instance, string attribute)
        {
            return float.Parse(GetStringValue(instance, attribute), CultureInfo.InvariantCulture);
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
            return _controllerInternal.GetObjectBrowser(_url).GetChildren();
        }

        public void SetStringValue(string instance, string attribute, string value, bool log)
        {
            GetAdapter(instance, attribute).Set(value, log);
        }

        IDataAdapter GetAdapter(string instance, string attribute)
        {
            var url = Url.Append(_url, instance, attribute, true);
            return _controllerInternal.GetDataObject(url);
        }

        /// <summary>
        /// Explicit implementation, so callers need an IDisposable cast or a using block to reach
        /// it.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_type != null)
            {
                ((IDisposable)_type).Dispose();
            }
        }
    }
}
