/*
 * Holds one snapshot of a node's configuration-load progress. GetFrom fills a native struct and
 * copies it into a managed object. A "server not found" result yields an empty object with status
 * false, any other nonzero result is logged and yields null, and success yields the filled
 * snapshot. Equality compares the progress fields and both file strings, but not status.
 */
using System;

namespace ici.ips
{
  // configuration meta represents a set of metadata that make ReloadConfig method 
  // more simple to use.
  public class config_info
  {
    public readonly bool load_complete;
    public readonly uint files_loaded;
    public readonly uint files_failed;
    /// <summary>
    /// Derived on each read, so 5 loaded and 2 failed give 7.
    /// </summary>
    public uint files_total { get { return files_loaded + files_failed; } }
    public readonly uint items_total;
    public readonly uint curfile_linenumber;
    public readonly uint curfile_itemcount;
    public readonly string curfile_filename;
    public readonly string curfile_waiting4;

    #region comparison operators...
    public static bool operator ==(config_info a, config_info b)
    {
      // Casting to object avoids calling this operator again. A null left side equals only null.
      if ((object)a == null)
        return (object)b == null;
      return a.Equals(b);
    }

    public static bool operator !=(config_info a, config_info b)
    {
      return !(a == b);
    }

    public override bool Equals(object obj)
    {
      config_info other = obj as config_info;
      return (other != null &&
              this.load_complete == other.load_complete &&
              this.files_loaded == other.files_loaded &&
              this.files_failed == other.files_failed &&
              this.items_total == other.items_total &&
              this.curfile_linenumber == other.curfile_linenumber &&
              this.curfile_itemcount == other.curfile_itemcount &&
              this.curfile_filename == other.curfile_filename &&
              this.curfile_waiting4 == other.curfile_waiting4);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    #endregion

    public bool status = true;
    public config_info() { }
    private config_info(ref native.config_info cfg_info)
    {
      // The native flag is an integer; any nonzero value counts as complete.
      load_complete = cfg_info.load_complete != 0;
      files_loaded = cfg_info.files_loaded;
      files_failed = cfg_info.files_failed;
      items_total = cfg_info.items_loaded;
      curfile_linenumber = cfg_info.curfile_linenumber;
      curfile_itemcount = cfg_info.curfile_itemcount;
      curfile_filename = (util.cstr)cfg_info.curfile_filename;
      curfile_waiting4 = (util.cstr)cfg_info.curfile_waiting4;
    }

    public static config_info GetFrom(IciNode host)
    {
      native.config_info cfg_info = new native.config_info();

      IntPtr svr_res = native.ici_config_info(host, ref cfg_info);
      if ((string)((util.cstr)svr_res) == "server not found")
        return new config_info() { status = false };

      util.LogIciRes(svr_res);

      return svr_res == IntPtr.Zero ? new config_info(ref cfg_info) : (config_info)null;
    }

  }
}
