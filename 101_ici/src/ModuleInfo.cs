/*
 * Builds a tree of module version records for a node. GetFrom first tries the extended native
 * query and falls back to the basic one if that entry point is missing or the call throws. Each
 * callback appends a flat record that carries a one-based parent position. For the local client
 * node, the application, this library and the CLR are appended and linked in. CreateListStructure
 * then hangs each record under its parent and returns only the roots.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace ici
{
  public sealed class ModuleInfo
  {
    public enum InfoCategory { Application, Library, Firmware, Hardware, System, Vendor };

    public readonly string Name;
    public readonly InfoCategory Category;
    public readonly Version Version;
    public readonly string VersionLabel;
    public readonly DateTime? BuildTime;
    public readonly string VendorName;
    public readonly uint VendorId;
    public readonly string ArticleNumber;
    public readonly uint SerialNumer;

    /// <summary>
    /// Returns a copy of the child list, so callers cannot change the tree through it.
    /// </summary>
    public ModuleInfo[] SubModules { get { return _sub_modules.ToArray(); } }
    public override string ToString()
    {
      // For example, Library "x" with Version 1.2 and label "rc" gives "Library : x, Version 1.2 -
      // rc". If there is neither a version nor a label, only category and name are shown.
      string ver_str = ver_string;
      if (!string.IsNullOrEmpty(ver_str))
        return string.Format("{0} : {1}, {2}", Category, Name, ver_str);
      else
        return string.Format("{0} : {1}", Category, Name);
    }

    // ctor used to create a local application or library version element (not found in the local node)
    private ModuleInfo(util.cstr name, InfoCategory category, Version version)
      :this(name, category, version, 0, IntPtr.Zero, 0, IntPtr.Zero, 0, IntPtr.Zero, 0)
    {
    }

    private List<ModuleInfo> _sub_modules = new List<ModuleInfo>();
    /// <summary>
    /// A parent_listpos of 0 means no parent; otherwise it is the parent's one-based index in the
    /// flat list. build_time counts seconds from 1970-01-01, and 0 leaves BuildTime null.
    /// </summary>
    private ModuleInfo(util.cstr name, InfoCategory category, Version version,
                        uint parent_listpos, util.cstr version_label, uint build_time,
                        util.cstr vendor_name, uint vendor_id, util.cstr article_no, uint serial_no)
    {
      Name = name;
      Category = category;
      Version = version;
      VersionLabel = version_label;
      _parent_listpos = parent_listpos;
      if(build_time != 0)
        BuildTime = new DateTime(1970, 1, 1).AddSeconds(build_time);
      VendorName = vendor_name;
      VendorId = vendor_id;
      ArticleNumber = article_no;
      SerialNumer = serial_no;
    }

    private uint _parent_listpos;

    private string ver_string
    {
      get
      {
        string ver_str = string.Empty;
        bool has_lbl = !string.IsNullOrEmpty(VersionLabel);
        if (Version != null)
          ver_str = "Version " + Version + (has_lbl ? " - " : "");
        else if (has_lbl)
          ver_str = "Revision ";
        if (has_lbl)
          ver_str += VersionLabel;

        return ver_str;
      }
    }

    // static extended unmanaged callback function for the ICI library
    private static void modinfo_ex_cb(IntPtr name, int category,
                                      uint parent_listpos,
                                      ushort major, ushort minor, ushort revision, ushort build,
                                      IntPtr version_label, uint build_time, IntPtr vendor_name, uint vendor_id,
                                      IntPtr article_no, uint serial_no, IntPtr cookie)
    {
      List<ModuleInfo> list = util.cookie_marshal.GetObject(cookie) as List<ModuleInfo>;

      Version ver = null;
      // A field of 0xffff is absent. The last present field among build, revision and minor sets
      // the component count: 1,2,3,0xffff gives 1.2.3, only a major gives 1.0, and an absent major
      // gives no version.
      if (major != 0xffff)
      {
        if (build != 0xffff)
          ver = new Version(major, minor, revision, build);
        else if (revision != 0xffff)
          ver = new Version(major, minor, revision);
        else if (minor != 0xffff)
          ver = new Version(major, minor);
        else
          ver = new Version(major, 0);
      }

      list.Add(new ModuleInfo(
        name, (InfoCategory)category, ver, parent_listpos, version_label, build_time, vendor_name, vendor_id, article_no, serial_no));
    }

    // static unmanaged callback function for the ICI library
    private static void modinfo_cb(IntPtr name, int category,
                                      ushort major, ushort minor, ushort revision, ushort build,
                                      IntPtr cookie)
    {
      // The basic callback carries no parent or vendor data, so it forwards zeros and null
      // pointers, and each of its records becomes a root.
      modinfo_ex_cb(name, category, 0, major, minor, revision, build, IntPtr.Zero, 0, IntPtr.Zero, 0, IntPtr.Zero, 0, cookie);
    }

    private static void AddLocalModules(List<ModuleInfo> list)
    {
      uint id = 0;
      Assembly ap = Assembly.GetEntryAssembly();
      // GetEntryAssembly returns null when the process was started from unmanaged code, so the
      // calling assembly is used instead.
      if (ap == null)
        ap = Assembly.GetCallingAssembly();
      AssemblyName an = ap.GetName();
      ModuleInfo app = new ModuleInfo(an.Name, InfoCategory.Application, an.Version);
      list.Add(app);
      // Stored positions are one-based, so the application's index plus one becomes this library's
      // parent position.
      id = (uint)(list.IndexOf(app) + 1);

      // add ici.net library
      an = Assembly.GetExecutingAssembly().GetName();
      ModuleInfo lib = new ModuleInfo(an.Name, InfoCategory.Library, an.Version);
      lib._parent_listpos = id;
      list.Add(lib);
      // Every library record still without a parent, including those the node reported, is then
      // put under this library.
      id = (uint)(list.IndexOf(lib) + 1);

      // set all other libraries to be children of ici.net
      foreach (ModuleInfo mod in list)
        if (mod._parent_listpos == 0 && mod.Category == InfoCategory.Library)
          mod._parent_listpos = id;

      // add .net framework version
      ModuleInfo framework = new ModuleInfo(".NET CLR", InfoCategory.System, Environment.Version);
      {
        // The CLR record is placed under the first System record if one exists; otherwise it stays
        // a root.
        int system_pos = list.FindIndex((mod) => mod.Category == InfoCategory.System);
        if (system_pos >= 0)
          framework._parent_listpos = (uint)system_pos+1;
      }
      list.Add(framework);
    }

    private static string ExtendedGetFrom(IciNode node, List<ModuleInfo> list)
    {
      // marshal callback cookie
      IntPtr cookie = util.cookie_marshal.MakePtr(list);

      // marshal module info callback
      var cb = new native.modinfo_ex_cbd(modinfo_ex_cb);

      // A missing native export raises EntryPointNotFoundException, which is turned into the
      // sentinel string that GetFrom compares against.
      try
      {
        // query modules info from server
        IntPtr svr_res = native.ici_module_info_ex(node, cb, cookie);
        GC.KeepAlive(cb); // unmanaged callback function so make sure GC don't clean it

        util.cookie_marshal.FreePtr(cookie);
        util.LogIciRes(svr_res);
        return (string)((util.cstr)svr_res);
      }
      catch (EntryPointNotFoundException)
      {
        return "cmd not found";
      }
    }

    private static void OriginalGetFrom(IciNode node, List<ModuleInfo> list)
    {
      // marshal callback cookie
      IntPtr cookie = util.cookie_marshal.MakePtr(list);
      // marshal module info callback
      var cb = new native.modinfo_cbd(modinfo_cb);

      // query modules info from server
      IntPtr svr_res = native.ici_module_info(node, cb, cookie);
      GC.KeepAlive(cb); // unmanaged callback function so make sure GC don't clean it

      util.cookie_marshal.FreePtr(cookie);

      // log server response
      util.LogIciRes(svr_res);
    }

    internal static List<ModuleInfo> GetFrom(IciNode node)
    {
      List<ModuleInfo> list = new List<ModuleInfo>();

      try
      {
        // A sentinel result or any exception leads to the basic query, which appends to the same
        // list.
        if (ExtendedGetFrom(node, list) == "cmd not found") // this command is not supported, fall back to original
          OriginalGetFrom(node, list);
      }
      catch
      {
        // last fallback...
        OriginalGetFrom(node, list);
      }


      // server queried must be this process, add application and library module infos manually
      if((object)node == IciClientNode.Instance) AddLocalModules(list);

      // This must run after the local modules are appended, because their parent positions refer
      // to indexes in the flat list.
      list = CreateListStructure(list);

      return list;
    }

    private static List<ModuleInfo> CreateListStructure(List<ModuleInfo> flat_list)
    {
      List<ModuleInfo> ret = new List<ModuleInfo>();
      foreach (ModuleInfo mod in flat_list)
      {
        // For 0 the uint subtraction wraps to 4294967295 and fails the bounds check, so unparented
        // or out-of-range records become roots. Position 2 puts the record under flat_list[1].
        uint parent_listpos = mod._parent_listpos - 1; // zero is no parent, 1 is first in the list
        if (parent_listpos < flat_list.Count)
          flat_list[(int)parent_listpos]._sub_modules.Add(mod);
        else
          ret.Add(mod);
      }
      return ret;
    }
  }

  public class IciException : System.Exception
  {
    public IciException() { }
    public IciException(string message) : base(message) { }
    public IciException(string message, Exception inner) : base(message, inner) { }
  }

  public class IciSinglePointOfControlException : Exception
  {
    public IciSinglePointOfControlException() { }
    public IciSinglePointOfControlException(string message) : base(message) { }
    public IciSinglePointOfControlException(string message, Exception inner) : base(message, inner) { }
  }
}
