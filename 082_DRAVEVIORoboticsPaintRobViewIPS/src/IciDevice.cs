/*
 * Wraps an ici.ips.Device as a plugin Device. Signals, parameters, curve, parent and children are
 * built on first read and kept in fields of the base class. Related devices are found through
 * _ips.FindDeviceByName using names from MakeUniqueName, so a parent or child resolves only if it
 * is registered under that same name. The device status is mapped onto ProblemCode.
 */
using System.Collections.Generic;
using System.Linq;
using ici.ips;
using IP = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using IL = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
  class IciDevice : Device
  {
    private ici.ips.Device _device;
    private object _signalsLockObject = new object();

    /// <summary>
    /// For a fixed device, the prefix is the host address path after its first '/', followed by
    /// '/'. For example, path "a/b/c" and device "D" give "b/c/D". With no '/' in the path, or one
    /// only at the start, the result is the bare name.
    /// </summary>
    internal static string MakeUniqueName(ici.ips.Device device)
    {
      string prefix = string.Empty;
      if (device.IsFixed)
      {
        string path = device.HostNode.AddressPath;
        int indexPrefix = path.IndexOf('/');
        if (indexPrefix > 0)
        {
          path = path.Substring(indexPrefix + 1);
          prefix = path + "/";
        }
      }
      return prefix + device.Name;
    }

    public IciDevice(IPS ips, ici.ips.Device device)
      : base(ips, MakeUniqueName(device), device.HostNode.AddressPath)
    {
      _device = device;
    }

    public override IList<IP.ISignal> Signals
    {
      get
      {
        // The lock makes concurrent first reads build the list only once and return the same list.
        lock (_signalsLockObject)
        {
          if (_signals == null)
          {
            _signals = new List<IP.ISignal>();
            foreach (ici.ips.Signal s in _device.Signals)
            {
              _signals.Add(new IciSignal(_ips, this, s));
            }
          }
          return _signals;
        }
      }
    }

    public override IList<IP.IParameter> Parameters
    {
      get
      {
        if (_parameters == null)
        {
          _parameters = new List<IP.IParameter>();
          foreach (ici.ips.Parameter p in _device.Parameters)
          {
            _parameters.Add(new IciParameter(_ips, p));
          }
        }
        return _parameters;
      }
    }

    public override IP.ICurve Curve
    {
      get
      {
        if (_curve == null)
        {
          // The CurveNo value picks the x curve, and the y curve sits half the array further on.
          // For example, with 6 curves and CurveNo 1, x is index 1 and y is index 4. Without a
          // CurveNo signal, _curve stays null and is tried again on the next read.
          IP.ISignal curveNoSignal = Signals.Where(x => x.Name == "CurveNo").FirstOrDefault();
            
          if(curveNoSignal != null)
          {
            XYCurve xCurve = _device.Curves.ElementAt((int)curveNoSignal.Value);
            XYCurve yCurve = _device.Curves.ElementAt((int)curveNoSignal.Value + (_device.Curves.Length / 2));
            _curve = new IciCurve(xCurve, yCurve);
          }
        }
        return _curve;
      }
    }

    public override IP.IDevice Parent
    {
      get
      {
        // If no device is found under the parent's unique name, _parent stays null and the lookup
        // repeats on the next read.
        if (_parent == null && _device != null && _device.Parent != null)
        {
          _parent = _ips.FindDeviceByName(MakeUniqueName(_device.Parent));
        }
        return _parent;
      }
    }

    public override IList<IP.IDeviceConnection> Children
    {
      get
      {
        if (_children == null)
        {
          ici.ips.DeviceConnection[] connectons = _device.Children;
          if (connectons != null)
          {
            List<IP.IDeviceConnection> children = new List<IP.IDeviceConnection>();
            foreach (ici.ips.DeviceConnection deviceCon in connectons)
            {
              // Connections without a signal or owner are skipped silently, and those whose owner
              // device is not found are logged and skipped. If _device.Children is null, _children
              // stays null and is rebuilt on each read.
              if (deviceCon.Signal != null && deviceCon.Signal.Owner != null)
              {
                string childDeviceName = MakeUniqueName(deviceCon.Signal.Owner);
                Device d = _ips.FindDeviceByName(childDeviceName) as Device;
                if (d != null)
                {
                  IPSSignal s = d.FindSignalByName(deviceCon.Signal.Name) as IPSSignal;
                  DeviceConnection con = new DeviceConnection(deviceCon.Name, d, s);
                  children.Add(con);
                }
                else
                {
                  IL.Internal.LogWarningMessage(_ips.Name, "Children: Looking for {0}, but couldn't find it", childDeviceName);
                }
              }
            }
            _children = children;
          }
        }
        return _children;
      }
    }
    public override string ProblemText
    {
      get
      {
        return _device.StatusText;
      }
    }

    public override IP.ProblemCode Problem
    {
      get
      {
        IP.ProblemCode p = IP.ProblemCode.Unknown;
        // Status codes not listed here leave the result at Unknown.
        switch (_device.Status.Code)
        {
          case ici.ips.StatusCode.Unknown:
            p = IP.ProblemCode.Unknown;
            break;
          case ici.ips.StatusCode.Ok:
            p = IP.ProblemCode.NoProblem;
            break;
          case ici.ips.StatusCode.ConfigurationError:
            p = IP.ProblemCode.ConfigurationError;
            break;
          case ici.ips.StatusCode.Fatal:
            p = IP.ProblemCode.Fatal;
            break;
          case ici.ips.StatusCode.HardwareProblem:
            p = IP.ProblemCode.HardwareProblem;
            break;
          case ici.ips.StatusCode.InputError:
            p = IP.ProblemCode.InputError;
            break;
          case ici.ips.StatusCode.Warning:
            p = IP.ProblemCode.Warning;
            break;
          case ici.ips.StatusCode.Answers:
            p = IP.ProblemCode.Answers;
            break;
        }

        return p;
      }
    }
    public override string Path
    {
      get
      {
        return _device.Path;
      }
    }
  }
}
