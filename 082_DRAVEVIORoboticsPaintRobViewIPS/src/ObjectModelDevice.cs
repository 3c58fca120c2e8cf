/*
 * Wraps a device from the IPS object model as a Device whose address path is "Mac" followed by the
 * MAC id, so MacId 12 gives "Mac12". Signals, Parameters, Children, Curve and Parent are built
 * from the wrapped device on first access and then cached, so later reads return the same wrapper
 * objects. Parent and child connections are resolved through the IPS instance by device name,
 * which links this wrapper to the other device wrappers it holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using DRAVEVIO.Robotics.Paint.IPS.Base;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
    

    /// <summary>
    /// Construct and expose an DRAVEVIO.Robotics.Paint.RobView.IPS.Device from an IPS Object Model device.
    /// </summary>
    internal class ObjectModelDevice : Device
    {
        DRAVEVIO.Robotics.Paint.IPS.Base.Device _device;

        public ObjectModelDevice(IPS ips, DRAVEVIO.Robotics.Paint.IPS.Base.Device device)
            : base(ips, device.Name, "Mac" + device.MacId.ToString())
        {
            _device = device;
        }

        #region Properties

        public override IList<ISignal> Signals
        {
            get
            {
                // Built only once, so signals added to the wrapped device afterwards do not appear
                // in this list.
                if (_signals == null)
                {
                    _signals = new List<ISignal>();

                    foreach (DRAVEVIO.Robotics.Paint.IPS.Base.Signal s in _device.Signals)
                    {
                        _signals.Add(new ObjectModelSignal(_ips, this, s));
                    }
                }
                return _signals;
            }
        }

        public override IList<IParameter> Parameters
        {
            get
            {
                if (_parameters == null)
                {
                    _parameters = new List<IParameter>();

                    foreach (DRAVEVIO.Robotics.Paint.IPS.Base.Parameter par in _device.Parameters)
                    {
                        // Each parameter wrapper also receives the device name.
                        _parameters.Add(new ObjectModelParameter(_ips, par, _device.Name));
                    }
                }
                return _parameters;
            }
        }

        public override ICurve Curve
        {
            get
            {
                if (_curve == null && _device != null && _device.Curve != null)
                {
                    _curve = new ObjectModelCurve(_device.Curve);
                }
                
                return _curve;
            }
        }

        public override IDevice Parent
        {
            get
            {
                // Resolves the parent by name through IPS, so the result is the parent's wrapper;
                // a null result is not cached, so later reads try again.
                if (_parent == null && _device != null && _device.Parent != null)
                {
                    _parent = _ips.FindDeviceByName(_device.Parent.Name);
                }
                return _parent;
            }
        }

        public override IList<IDeviceConnection> Children
        {
            get
            {
                if (_children == null)
                {
                    _children = new List<IDeviceConnection>();

                    foreach (DRAVEVIO.Robotics.Paint.IPS.Base.Device.ChildConnection dc in _device.Children)
                    {
                        // Connections without a signal or without a signal owner are skipped.
                        if (dc.Signal != null && dc.Signal.Owner != null)
                        {
                            // The owning device and its signal are looked up by name to reuse
                            // their wrappers; the owner must be known to IPS and be a Device,
                            // since FindSignalByName is called on it directly.
                            Device owner = _ips.FindDeviceByName(dc.Signal.Owner.Name) as Device;
                            IPSSignal sig = owner.FindSignalByName(dc.Signal.Name) as IPSSignal;
                            DeviceConnection d = new DeviceConnection(dc.Name, owner, sig);
                            _children.Add(d);
                        }
                    }
                }
                return _children;
            }
        }

        public override string ProblemText { get { return _device.ProblemText; } }

        public override ProblemCode Problem { get { return (ProblemCode)_device.Problem; } }

        public override string Path { get { return _device.Path; } }

        internal int MacId { get { return _device.MacId; } }

        #endregion
    }
}
