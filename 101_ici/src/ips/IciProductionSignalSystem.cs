/*
 * Bridges native production-signal notifications and queries to managed code. The static
 * constructor registers three native callbacks once. Device creation and parameter changes are
 * each raised on a thread-pool thread. Signal changes are appended to a locked shared list that
 * one background thread drains in batches, so a burst of native notifications can arrive as a
 * single OnSignalChanged call. The list queries pass a managed list to native code as a cookie,
 * collect entries in their callbacks, free the cookie, log the server result and return an array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using DRAVEVIO.Robotics.Paint.Logging;

namespace ici.ips
{
  internal class util_ips
  {
    // -------- delegates --------
    public delegate void DeviceCreatedDelegate(IciNode node, string devname, bool isfixed, uint status);
    public delegate void ParamChangedDelegate(IciNode node, string devname, uint parno, double value, DateTime ts);
    public delegate void SignalChangedDelegate(signal_data[] change_list);

    // -------- events --------
    static public event DeviceCreatedDelegate OnDeviceCreated;
    static public event ParamChangedDelegate OnParamChanged;
    static public event SignalChangedDelegate OnSignalChanged;

    // -------- event propergation --------
    static void on_dev_create(IntPtr server, IntPtr devname, bool isfixed, uint status)
    {
      NodePath path = (NodePath)server;
      string deviceName = (util.cstr)devname;
      // Path and name are converted while this callback runs, so the work item captures only
      // managed values.
      ThreadPool.QueueUserWorkItem((_)=>
      {
        if (OnDeviceCreated != null) OnDeviceCreated(IciClientNode.Instance.FindOrCreateNode(path), deviceName, isfixed, status);
      } );
    }

    static void on_par_change(IntPtr server, IntPtr devname, uint parno, double value, double ftime)
    {
      NodePath path = (NodePath)server;
      string deviceName = (util.cstr)devname;

      ThreadPool.QueueUserWorkItem((_) =>
      {
        // The file time arrives as a double; it is truncated to long and converted to local time.
        if (OnParamChanged != null) OnParamChanged(IciClientNode.Instance.FindOrCreateNode( path), deviceName, parno, value, DateTime.FromFileTime((long)ftime));
      } );
    }

    /// <summary>
    /// Filled by on_sig_change and drained by change_delivery_thread. Both the adds and the drain
    /// lock the list itself.
    /// </summary>
    private static List<signal_data> _changes;
    private static AutoResetEvent _change_event;
    static void on_sig_change(IntPtr ptr, uint element_count)
    {
      try
      {
        // Walks a contiguous native array of element_count records, stepping the address by the
        // marshalled struct size.
        long p = (long)ptr;
        int sz = Marshal.SizeOf(typeof(signal_data));
        lock (_changes)
        {
          for (uint i = 0; i < element_count; ++i, p += sz)
            _changes.Add((signal_data)Marshal.PtrToStructure((IntPtr)p, typeof(signal_data)));
        }

        // Several Set calls before the thread wakes collapse into one wake-up. The single drain
        // picks up everything queued by then.
        _change_event.Set();
      }
      catch (OutOfMemoryException)
      {
        Log.Msg(Log.Severity.Error, "on_sig_change", "Memory Exception: List size = {0}, element_count = {1}", _changes != null ? _changes.Count : -1, element_count);
        throw;
      }
    }

    static void change_delivery_thread()
    {
      while (true)
      {
        // The buffer is copied and cleared under the lock, so callbacks can keep appending while
        // subscribers run. If a later Set arrives after an earlier wake already drained its items,
        // an empty batch is delivered.
        _change_event.WaitOne();
        signal_data[] sig_list;
        lock (_changes)
        {
          sig_list = _changes.ToArray();
          _changes.Clear();
        }

        if (OnSignalChanged != null)
          OnSignalChanged(sig_list);
      }
    }

    // static is called before any other static function or variable reference
    static util_ips() { init_once(); }

    static void init_once()
    {
      // Exceptions are logged rather than rethrown, so a failed setup does not turn later uses of
      // this type into TypeInitializationException.
      try
      {
        _changes = new List<signal_data>();
        _change_event = new AutoResetEvent(false);
        // The delivery thread starts before the callbacks are registered, so it is already waiting
        // for the first change. As a background thread it does not keep the process alive.
        new Thread(new ThreadStart(change_delivery_thread)) { IsBackground = true, Priority = ThreadPriority.AboveNormal }.Start();

        var dev_cb = new native.dev_create_cb(on_dev_create);
        var par_cb = new native.par_change_cb(on_par_change);
        var sig_cb = new native.sig_change_cb(on_sig_change);

        // pin obj alive, so it is neither deallocated, nor moved by the GC while unmanaged code is using this pointer
        util.cookie_marshal.MakePtr(dev_cb); // do NOT associate gc handle with any ptr   ...
        util.cookie_marshal.MakePtr(par_cb); //        => we want dev_cb, par_cb, and sig_cb individual gc handles, even though they 
        util.cookie_marshal.MakePtr(sig_cb); //        will hopefully never be deallocated... let's not take any chance


        if (!native.ici_ips_initialize(dev_cb, par_cb, sig_cb))
          util.LogIciRes("ici_ips_initialize() failed");
      }
      catch (Exception ex) { util.LogException(ex, true); }
    }

    // frontier code
    // device list
    public struct device_entry
    {
      public readonly string name;
      public readonly bool fxdev;
      public readonly uint status;

      internal device_entry(util.cstr dev_name, bool isfixed, uint status)
      {
        name = dev_name;
        fxdev = isfixed;
        this.status = status;
      }
    }

    public static device_entry[] DeviceList(IciNode host)
    {
      List<device_entry> ret = new List<device_entry>();
      IntPtr cookie = util.cookie_marshal.MakePtr(ret);
      native.device_list_cbd cb = new native.device_list_cbd(device_list_cb);
      IntPtr svr_res = native.ici_device_list(host, cb, cookie);
      // The cookie is freed only after the native call returns, because the callback reads the
      // list through it.
      GC.KeepAlive(cb);
      util.cookie_marshal.FreePtr(cookie);
      util.LogIciRes(svr_res);
      return ret.ToArray();
    }
    private static void device_list_cb(IntPtr dev_name, bool fxdev, uint status, IntPtr cookie)
    {
      (util.cookie_marshal.GetObject(cookie) as List<device_entry>).Add(new device_entry(dev_name, fxdev, status));
    }

    // signal data
    public struct signal_data
    {
      /// <summary>
      /// Field order must match the native record, because on_sig_change builds these with
      /// Marshal.PtrToStructure over native memory.
      /// </summary>
      public readonly byte server; // for future use in a multiple servers connection scenario
      public readonly ushort handle;
      public readonly double value;
      private readonly long ftime;
      public DateTime timestamp { get { return DateTime.FromFileTime(ftime); } }
    }

    // signal information (received from server)
    public class signal_info
    {
      public readonly string name;
      private native.signal_info m_inner;
      /// <summary>
      /// Any nonzero native type marks a parameter. settable is false only for ro_param, so plain
      /// signals count as settable.
      /// </summary>
      public bool is_param { get { return m_inner.type != 0; } }
      public bool settable { get { return !(m_inner.type == native.signal_info.signal_type.ro_param); } }

      public uint signo { get { return m_inner.signo; } }
      public uint unit { get { return m_inner.unit; } }
      public double value { get { return m_inner.value; } }
      public double dflt_val { get { return m_inner.dflt_val; } }
      public double min_val { get { return m_inner.min_val; } }
      public double max_val { get { return m_inner.max_val; } }

      internal signal_info(util.cstr signame, native.signal_info inner)
      {
        name = signame;
        m_inner = inner;
      }
    }

    public static signal_info[] SignalList(IciNode host, string devname)
    {
      List<signal_info> ret = new List<signal_info>();
      IntPtr cookie = util.cookie_marshal.MakePtr(ret);
      native.signal_list_cbd cb = new native.signal_list_cbd(signal_list_cb);
      IntPtr svr_res = native.ici_signal_list(host, (sbyte[])(util.cstr)devname, cb, cookie);
      GC.KeepAlive(cb);
      util.cookie_marshal.FreePtr(cookie);
      util.LogIciRes(svr_res);
      return ret.ToArray();
    }
    private static void signal_list_cb(IntPtr signame, ref native.signal_info sig_info, IntPtr cookie)
    {
      (util.cookie_marshal.GetObject(cookie) as List<signal_info>).Add(new signal_info(signame, sig_info));
    }

    // Unit list information (received from server)
    public struct unit_info
    {
      public readonly uint code;
      public readonly string text;
      public readonly TypeCode type;

      internal unit_info(uint code, util.cstr text, native.unit_vt type)
      {
        this.code = code;
        this.text = text;
        // vt_bool maps to Boolean, vt_long to Int32, and every other native kind to Double.
        if (type == native.unit_vt.vt_bool) this.type = TypeCode.Boolean;
        else if (type == native.unit_vt.vt_long) this.type = TypeCode.Int32;
        else this.type = TypeCode.Double;
      }
    }

    public static unit_info[] UnitList()
    {
      List<unit_info> ret = new List<unit_info>();
      IntPtr cookie = util.cookie_marshal.MakePtr(ret);
      native.unit_list_cbd cb = new native.unit_list_cbd(unit_list_cb);
      // Unlike the other list queries, this one takes no node, and its native result is not
      // logged.
      native.ici_unit_list(cb, cookie);
      GC.KeepAlive(cb);
      util.cookie_marshal.FreePtr(cookie);
      return ret.ToArray();
    }
    private static void unit_list_cb(uint code, IntPtr text, native.unit_vt type, IntPtr cookie)
    {
      (util.cookie_marshal.GetObject(cookie) as List<unit_info>).Add(new unit_info(code, text, type));
    }

    // signal read
    public static double ReadSignal(IciNode host, string devname, uint signo)
    {
      double val = double.NaN;
      native.ici_read_signal(host, (sbyte[])(util.cstr)devname, signo, out val);
      return val;
    }

    // signal write
    public static unsafe bool WriteSignal(IciNode host, string devname, uint signo, double value, DateTime? trig)
    {
      // With a trigger, its file time is kept in a local and passed by address; without one, a
      // null pointer is passed.
      if (trig.HasValue)
      {
        long t = trig.Value.ToFileTime();
        return native.ici_write_signal(host, (sbyte[])(util.cstr)devname, signo, ref value, new IntPtr(&t));
      }
      return native.ici_write_signal(host, (sbyte[])(util.cstr)devname, signo, ref value, IntPtr.Zero);
    }

    public static ushort CreateDevice(byte server, string devpath)
    {
      return native.ici_find_or_create_device(server, (sbyte[])(util.cstr)devpath);
    }

    public static DeviceConnectionInfo[] GetDeviceConnections(IciNode host, string devName)
    {
      List<DeviceConnectionInfo> ret = new List<DeviceConnectionInfo>();
      IntPtr cookie = util.cookie_marshal.MakePtr(ret);
      native.conn_list_cbd cb = new native.conn_list_cbd(on_ici_conn_list);
      IntPtr svr_res = native.ici_conn_list(host, (sbyte[])(util.cstr)devName, cb, cookie);
      GC.KeepAlive(cb);
      util.cookie_marshal.FreePtr(cookie);
      util.LogIciRes(svr_res);
      return ret.ToArray();
    }

    private static void on_ici_conn_list(IntPtr connectionName,
                                         IntPtr devName,
                                         uint signo,
                                         IntPtr cookie)
    {
      (util.cookie_marshal.GetObject(cookie) as List<DeviceConnectionInfo>).Add(new DeviceConnectionInfo((util.cstr)connectionName, (util.cstr)devName, (int)signo));
    }

    public static bool SignalSubscribe(byte server, ushort device, uint signal, bool subscribe)
    {
      // A zero result pointer means success. Any other result is logged and reported as false.
      IntPtr svr_res = native.ici_signal_subscribe(server, device, signal, subscribe);
      util.LogIciRes(svr_res);
      return svr_res == IntPtr.Zero;
    }

  }

  class DeviceConnectionInfo
  {
    private string _name;
    private string _deviceName;
    private int _signalNumber;

    internal DeviceConnectionInfo(string name, string deviceName, int signalNumber)
    {
      _name = name;
      _deviceName = deviceName;
      _signalNumber = signalNumber;
    }

    public string Name
    {
      get { return _name; }
    }

    public string DeviceName
    {
      get { return _deviceName; }
    }

    public int SignalNumber
    {
      get { return _signalNumber; }
    }

  }
}
