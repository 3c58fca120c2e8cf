/*
 * Finds which devices own XY curves, reads each curve through the XYC command and keeps it current
 * from multicasts. GetCurveOwnersFrom asks a node for the owners, builds one XYCurve per set mask
 * bit and stores the array on the device. Each constructor makes sure the two multicasts are
 * subscribed, once per process, and then fetches its own data. The multicast handlers locate a
 * curve by device name and index, update it and raise the static CurveChanged event.
 */
using System;
using System.Collections.Generic;
using ici.abbr;

namespace ici.ips
{
  public class XYCurve
  {
    /// <summary>
    /// IdxMax sizes a device's curve array; bit i of IdxMask marks curve i as present.
    /// </summary>
    private struct XYCurveInfo
    {
      public byte IdxMax;
      public byte IdxMask;
      public string DeviceName;
    }

    private struct CurveData
    {
      public float MinX;
      public float MaxX;
      public float[] Points;
    }

    private struct CurvePath
    {
      public string device_name;
      public byte index;
    }

    private struct CurveMcast
    {
      public CurvePath path;
      public CurveData data;
    }
    private struct PointMcast
    {
      public CurvePath path;
      public float[] Points;
    }

    #region variables
    /// <summary>
    /// Shared by all instances, so the multicast subscriptions are made only by the first curve
    /// constructed.
    /// </summary>
    private static bool _initialized = false;

    public readonly Device _owner;
    private readonly int _index;

    private CurveData _data;
    #endregion

    #region Mcast
    private static void mcast_init()
    {
      if (!_initialized)
      {
        cmd.misc_mcast_subscribe((byte)mcast_id_t.XYCURVE, typeof(CurveMcast), curve_mcast_callback);
        cmd.misc_mcast_subscribe((byte)mcast_id_t.CURVEPOINT, typeof(PointMcast), point_mcast_callback);
        _initialized = true;
      }
    }

    private static void curve_mcast_callback(IciNode node, object _mcast)
    {
      CurveMcast mcast = (CurveMcast)_mcast;
      XYCurve curve = lookup(node, ref mcast.path);
      if (curve != null)
      {
        // A curve multicast replaces the range and the points together.
        curve._data = mcast.data;
        FireCurveChanged(curve);
      }
    }

    private static void point_mcast_callback(IciNode node, object _mcast)
    {
      PointMcast mcast = (PointMcast)_mcast;
      XYCurve curve = lookup(node, ref mcast.path);
      if (curve != null)
      {
        // A point multicast keeps MinX and MaxX and swaps only the points.
        curve._data.Points = mcast.Points;
        FireCurveChanged(curve);
      }
    }

    private static XYCurve lookup(IciNode node, ref CurvePath path)
    {
      Device owner = IciClientNode.Instance.GetDevice(node, path.device_name);
      var curves = owner != null ? owner.Curves : null;
      // Null when the device is unknown or has no curve array; an absent slot also yields null, so
      // the callback ignores it.
      return curves != null
        ? curves[path.index]
        : null;
    }

    public static event ChangedEventHandler<XYCurve> CurveChanged;
    #endregion

    private XYCurve(Device owner, int index)
    {
      mcast_init();
      _owner = owner;
      _index = index;
      GetCurveData(ref _data);
    }

    public override string ToString()
    {
      return "{ " + CurveNo + " : " + MinX + " -> " + MaxX + " }";
    }

    #region find curve owners
    internal static IList<Device> GetCurveOwnersFrom(IciNode node)
    {
      IList<Device> ret = new List<Device>();
      // The Type placed in output tells cmd.execute what to decode; the result is read only when
      // execute returns null.
      object output = typeof(XYCurveInfo[]);
      if (cmd.execute(node, (int)cmd_t.XYC, (byte)action.find, ref output) == null)
      {
        var xyci = (output as XYCurveInfo[]);
        foreach (XYCurveInfo itm in xyci)
        {
          Device dev = IciClientNode.Instance.GetDevice(node, itm.DeviceName);
          if (dev == null) continue;

          // With IdxMax 3 and IdxMask 0b101, slots 0 and 2 get curves and slot 1 stays null.
          XYCurve[] curves = new XYCurve[itm.IdxMax];
          for (int i = 0; i < curves.Length; i++)
          {
            int mask = 1 << i;
            if ((itm.IdxMask & mask) == 0) continue;

            curves[i] = new XYCurve(dev, i);
          }
          // Each call replaces the device's curves with new objects that fetch their data again.
          dev.Curves = curves;
          ret.Add(dev);
        }
      }
      return ret;
    }
    #endregion

    #region Public Attribute
    public float MinX { get { return _data.MinX; } }
    public float MaxX { get { return _data.MaxX; } }
    public float[] Points { get { return _data.Points; } }
    public float Step
    {
      get
      {
        // With MinX 0, MaxX 10 and 5 points there are 4 intervals, so Step is 2.5; fewer than two
        // points give NaN.
        int intervals = Points != null ? Points.Length - 1 : 0;
        return intervals > 0 ? (MaxX - MinX) / intervals : float.NaN;
      }
    }
    public int CurveNo { get { return _index; } }
    #endregion

    #region Internal Utility
    private void GetCurveData(ref CurveData data)
    {
      object[] arg = { (byte)action.get, _owner.ipsHostName, (byte)_index };
      object output = typeof(CurveData);
      if (cmd.execute(_owner.ipsHostNode, (int)cmd_t.XYC, arg, ref output) == null)
      {
        // If the command fails, data keeps its previous content, which in the constructor is the
        // zeroed default with null Points.
        data = (CurveData)output;
      }
    }

    private static void FireCurveChanged(XYCurve curve)
    {
      if (CurveChanged != null) CurveChanged(curve);
    }
    #endregion
  }
}
