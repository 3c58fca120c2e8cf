/*
 * Resolves controller environment variables such as folder paths and caches them for the life of a
 * connection. GetVariable asks the controller adapter once per name and keeps the answer in a
 * dictionary guarded by a reader/writer lock. The folder properties keep their own copies on top
 * of that. ExpandEnvironmentVariables replaces one "(NAME)$" reference in a path, and a disconnect
 * clears every cached value so that the next read fetches it again.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Resources;
using System.Security.Permissions;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.Internal.Util;
using System.Collections.Specialized;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain.Alignment;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
  [EditorBrowsable(EditorBrowsableState.Never)]	// Make invisible for general usage (VB-users don't see this currently)
  sealed class Environment : ControllerBoundObject
  {
    /// <summary>
    /// A reference is written as "(NAME)$"; string IndexOf matches ")$" literally, not as a regular
    /// expression.
    /// </summary>
    private const char StartPattern = '(';
    private const string EndPattern = ")$";

    private AdapterCache _adapterCache;

    /// <summary>
    /// Null means not fetched yet: each property fills its field on first read, and
    /// HandleConnectionChanged resets them.
    /// </summary>
    private string _backup;
    private string _home;
    private string _internal;
    private string _release;
    private string _syspar;
    private string _system;
    private string _temp;

    private System.Threading.ReaderWriterLock _lock = new System.Threading.ReaderWriterLock();
    /// <summary>
    /// StringDictionary lowercases keys, so "HOME" and "home" share one entry.
    /// </summary>
    private StringDictionary _variables = new StringDictionary();

    public Environment(Controller ctrl)
        : base(ctrl) {
      _adapterCache = ctrl.AdapterCache;
    }

    /// <summary>
    /// Gets the path of the backup folder
    /// </summary>
    public string Backup {
      get {
        if (_backup == null) {
          _backup = GetVariable("BACKUP");
        }
        return _backup;
      }
    }
    /// <summary>
    /// Gets the path of the home folder
    /// </summary>
    public string Home {
      get {
        if (_home == null) {
          _home = GetVariable("HOME");
        }
        return _home;
      }
    }
    /// <summary>
    /// Gets the path of the internal folder
    /// </summary>
    public string Internal {
      get {
        if (_internal == null) {
          _internal = GetVariable("INTERNAL");
        }
        return _internal;
      }
    }
    /// <summary>
    /// Gets the path of the language folder.
    /// </summary>
    public string Language {
      get {
        // Not cached itself, but built each time from the cached Release path.
        return DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemPath.Combine(this.Release, "/language");
      }
    }

    /// <summary>
    /// Gets the path of the release folder
    /// </summary>
    public string Release {
      get {
        if (_release == null) {
          _release = GetVariable("RELEASE");
        }
        return _release;
      }
    }

    /// <summary>
    /// Gets the path of the syspar folder
    /// </summary>
    public string Syspar {
      get {
        if (_syspar == null) {
          _syspar = GetVariable("SYSPAR");
        }
        return _syspar;
      }
    }

    /// <summary>
    /// Gets the path of the system folder 
    /// </summary>
    public string System {
      get {
        if (_system == null) {
          _system = GetVariable("SYSTEM");
        }
        return _system;
      }
    }

    /// <summary>
    /// Gets the path of the temp folder 
    /// </summary>
    public string Temp {
      get {
        if (_temp == null) {
          _temp = this.GetVariable("TEMP");
        }
        return _temp;
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2102:CatchNonClsCompliantExceptionsInGeneralHandlers")]
    public string GetVariable(string name) {
      this._lock.AcquireReaderLock(-1);
      string result;
      try {
        if (!this._variables.ContainsKey(name)) {

          result = _adapterCache.ControllerAdapter.GetVariable(name);

          this._lock.UpgradeToWriterLock(-1);
          this._variables[name] = result;
        } else {
          result = this._variables[name];
        }
      } finally {
        // ReleaseLock frees whichever lock the thread holds, whether reader or upgraded writer.
        this._lock.ReleaseLock();
      }

      return result;
    }

    /// <summary>
    /// Example "(HOME)$/data": pos1 is 0 and pos2 is 5, so "HOME" is looked up and its value
    /// replaces "(HOME)$", followed by "/data". Only the first reference is replaced, and text
    /// without a complete reference comes back unchanged.
    /// </summary>
    public string ExpandEnvironmentVariables(string text) {
      int pos1 = text.IndexOf(StartPattern);
      if (pos1 >= 0) {
        int pos2 = text.IndexOf(EndPattern, pos1 + 1);
        if (pos2 >= 0) {
          string s = GetVariable(text.Substring(pos1 + 1, pos2 - pos1 - 1));
          string head = text.Substring(0, pos1);
          string tail = text.Substring(pos2 + 2);

          text = head + s + tail;
          return text;
        }
      }
      return text;
    }

    public override void HandleConnectionChanged(bool connected) {
      base.HandleConnectionChanged(connected);

      // Cached values belong to one connection, so losing it forces every path and variable to be
      // read again.
      if (!connected) {
        _backup = null;
        _home = null;
        _internal = null;
        _release = null;
        _syspar = null;
        _system = null;
        _temp = null;
        _variables.Clear();
      }
    }
  } // end class
}
