/*
 * Reads controller environment variables through the controller adapter and caches them. The
 * values sit in a shared StringDictionary and, for the well-known names, in per-property fields.
 * Both caches are cleared when the connection drops. ExpandEnvironmentVariables replaces the first
 * "(NAME)$" reference in a text with that variable's value.
 */
using System;
using System.Collections.Specialized;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    sealed class Environment : ControllerBoundObject
    {
        const char StartPattern = '(';
        const string EndPattern = ")$";

        string _backup;
        string _home;
        string _Internal;
        string _release;
        string _syspar;
        string _system;
        string _temp;

        /// <summary>
        /// Guards _variables; the per-property fields are set outside it.
        /// </summary>
        ReaderWriterLock _lock = new ReaderWriterLock();
        /// <summary>
        /// StringDictionary keys are case-insensitive, so "home" and "HOME" share one cached value.
        /// </summary>
        StringDictionary _variables = new StringDictionary();

        public Environment(ControllerInternal ctrl)
            : base(ctrl)
        {
        }

        public string Backup
        {
            get
            {
                if (_backup == null)
                {
                    _backup = GetVariable("BACKUP");
                }
                return _backup;
            }
        }
        public string Home
        {
            get
            {
                if (_home == null)
                {
                    _home = GetVariable("HOME");
                }
                return _home;
            }
        }

        public string Internal
        {
            get
            {
                if (_Internal == null)
                {
                    _Internal = GetVariable("INTERNAL");
                }
                return _Internal;
            }
        }

        public string Language
        {
            get
            {
                // Built from Release on every call; only Release itself is cached.
                return FileSystemPath.Combine(this.Release, "/language");
            }
        }

        public string Release
        {
            get
            {
                if (_release == null)
                {
                    _release = GetVariable("RELEASE");
                }
                return _release;
            }
        }
        public string Syspar
        {
            get
            {
                if (_syspar == null)
                {
                    _syspar = GetVariable("SYSPAR");
                }
                return _syspar;
            }
        }

        public string System
        {
            get
            {
                if (_system == null)
                {
                    _system = GetVariable("SYSTEM");
                }
                return _system;
            }
        }

        public string Temp
        {
            get
            {
                if (_temp == null)
                {
                    _temp = GetVariable("TEMP");
                }
                return _temp;
            }
        }

        public string GetVariable(string name)
        {
            // A timeout of -1 waits without limit.
            this._lock.AcquireReaderLock(-1);
            string value;
            try
            {
                // On a miss, the adapter is queried while only the reader lock is held, and the
                // lock is then upgraded to store the value. The upgrade can briefly let another
                // writer in, so two threads may both fetch the same name; the last write wins.
                if (!(_variables.ContainsKey(name)))
                {
                    value = this.ControllerInternal.ControllerAdapter.GetVariable(name);

                    this._lock.UpgradeToWriterLock(-1);
                    this._variables[name] = value;
                }
                else
                {
                    value = _variables[name];
                }
            }
            finally
            {
                // ReleaseLock releases the lock whether it is held as reader or was upgraded to
                // writer.
                this._lock.ReleaseLock();
            }

            return value;
        }

        public string ExpandEnvironmentVariables(string text)
        {
            int pos1 = text.IndexOf(Environment.StartPattern);
            if (pos1 >= 0)
            {
                // The search for ")$" starts after the "(", so an earlier ")$" is ignored.
                int pos2 = text.IndexOf(Environment.EndPattern, pos1 + 1);
                if (pos2 >= 0)
                {
                    // Example: "(HOME)$/prog" gives pos1 0 and pos2 5, so varName is "HOME".
                    string varName = text.Substring(pos1 + 1, pos2 - pos1 - 1);
                    string varValue = GetVariable(varName);
                    string textBefore = text.Substring(0, pos1);
                    // pos2 + 2 skips both end characters; in the example the remaining text is
                    // "/prog". Only this first reference is replaced.
                    string textAfter = text.Substring(pos2 + 2);
                    text = textBefore + varValue + textAfter;
                    return text;
                }
            }
            return text;
        }

        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);
            // Cached values are discarded on disconnect, so the next read fetches them again from
            // the adapter.
            if (!connected)
            {
                // Environment variables are unloaded when connection drops
                _backup = null;
                _home = null;
                _Internal = null;
                _release = null;
                _syspar = null;
                _system = null;
                _temp = null;

                _variables.Clear();
            }
        }
    }
}
