/*
 * Collects free-list statistics from a node. GetFrom hands a managed list to the native query as a
 * cookie pointer, and the native callback appends one FreeListInfo per reported list. The cookie
 * is then freed and the server result logged, and the list is returned as an array.
 */
using System;
using System.Collections.Generic;

namespace ici.Debug
{
  public sealed class FreeListInfo
  {
    public static FreeListInfo[] GetFrom(IciNode node)
    {
      List<FreeListInfo> fli = new List<FreeListInfo>();
      IntPtr cookie = util.cookie_marshal.MakePtr(fli);
      native.flist_cbd cb = new native.flist_cbd(flist_cb);
      IntPtr svr_res = native.ici_flist_info(node, cb, cookie);
      // Keeps the delegate reachable until the synchronous native call has returned, because
      // native code calls back through it during the query.
      GC.KeepAlive(cb);
      util.cookie_marshal.FreePtr(cookie);
      util.LogIciRes(svr_res);
      return fli.ToArray();
    }

    public readonly string ListName;
    public readonly uint ItemSize;
    public readonly uint ListSize;
    public readonly uint UsedSize;

    private FreeListInfo(util.cstr listname, ushort itemsize, ushort listsize, ushort usedsize)
    {
      ListName = listname;
      ItemSize = itemsize;
      ListSize = listsize;
      UsedSize = usedsize;
    }

    private static void flist_cb(IntPtr name, ushort itemsize, ushort listsize, ushort usedsize, IntPtr cookie)
    {
      (util.cookie_marshal.GetObject(cookie) as List<FreeListInfo>).Add(new FreeListInfo(name, itemsize, listsize, usedsize));
    }
  }
}
