/*
 * Abstract base for IPS device wrappers: it stores the name and address path given at construction
 * and offers case-insensitive lookups of parameters, signals and child connections by name. Each
 * lookup is a linear scan over the lists that subclasses provide through Signals, Parameters and
 * Children. The protected list fields are there for subclasses to cache those lists in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
    
    /// <summary>
    /// IPS device descriptor.
    /// </summary>
    public abstract class Device : IDevice
    {
        private string _name;
        private string _address;

        protected List<ISignal> _signals;
        protected List<IParameter> _parameters;
        protected List<IDeviceConnection> _children;

        protected Curve _curve;
        protected IDevice _parent;

        /// <summary>
        /// Shared IPS instance; subclasses use it to look up other devices by name.
        /// </summary>
        protected IPS _ips;

        public Device(IPS ips, string name, string address)
        {
            _ips = ips;
            _name = name;
            _address = address;    
        }

        #region IDevices Members

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string AddressPath
        {
            get
            {
                return _address;
            }
        }

        public abstract string Path { get; }

        public abstract string ProblemText { get; }

        public abstract ProblemCode Problem { get; }

        public IParameter FindParameterByName(string name)
        {
            // foreach casts every entry to Parameter, so each element of Parameters must be a
            // Parameter; the first name match, ignoring case, wins, and null means no match.
            foreach (Parameter par in Parameters)
            {
                if (name.ToLower() == par.Name.ToLower())
                {
                    return par;
                }
            }
            return null;
        }

        public ISignal FindSignalByName(string name)
        {
            // Same scan over Signals, with every entry cast to IPSSignal.
            foreach (IPSSignal sig in Signals)
            {
                if (name.ToLower() == sig.Name.ToLower())
                {
                    return sig;
                }
            }
            return null;
        }

        public IDeviceConnection FindChildConnection(string name)
        {
            foreach (DeviceConnection dc in Children)
            {
                // Ordinal case-insensitive comparison; entries must be DeviceConnection, and the
                // first match is returned, or null if there is none.
                if (name.Equals(dc.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return dc;
                }
            }
            return null;
        }

        public abstract IDevice Parent { get; }

        public abstract ICurve Curve { get; }

        public abstract IList<ISignal> Signals { get; }
        public abstract IList<IParameter> Parameters { get; }
        public abstract IList<IDeviceConnection> Children { get; }       

        #endregion

        #region IIPSServer Members

        public override string ToString()
        {
            return _name;
        }

        #endregion
    }
}
