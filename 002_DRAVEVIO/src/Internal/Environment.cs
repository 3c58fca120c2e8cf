/*
 * Resolves named controller environment variables such as HOME, RELEASE and TEMP. Each one is
 * fetched from the controller adapter on first use and then cached. Named properties keep their
 * own copy on top of a shared table guarded by a reader/writer lock. A text helper substitutes one
 * "(NAME)$" token with its value, and a disconnect drops every cached value.
 */
using System;
using System.Threading;
using System.Collections.Specialized;
using System.ComponentModel;


namespace Internal
{
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.FileSystemDomain;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class Environment : ControllerBoundObject
    {
        /// <summary>
        /// Together these mark a variable token: it opens at '(' and closes at the two characters
        /// ")$".
        /// </summary>
        const char StartPattern = '(';
        const string EndPattern = ")$";

        /// <summary>
        /// Short-held adapter dispence.
        /// </summary>
        AdapterCache _adapterCache;

        /// <summary>
        /// Lock to protect 'variables' access.
        /// </summary>
        ReaderWriterLock _lock = new ReaderWriterLock();

        /// <summary>
        /// Holds every variable fetched so far, keyed by name; StringDictionary compares keys
        /// case-insensitively, so "home" and "HOME" share one entry.
        /// </summary>
        StringDictionary _variables = new StringDictionary();

        string _backup;
        string _home;
        string _Internal;
        string _release;
        string _syspar;
        string _system;
        string _temp;

        public Environment(ControllerInternal ctrl)
            : base(ctrl)
        {
            _adapterCache = ctrl.AdapterCache;
        }

        public string Backup
        {
            get
            {
                // Null marks a value not yet loaded; GetVariable fills it, and the value also
                // lands in the shared table.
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
                return FileSystemPath.Combine(Release, "/language");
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

        /// <summary>
        /// Reads under a reader lock and upgrades to a writer only on a miss, so parallel readers
        /// of already known names never block each other.
        /// </summary>
        public string GetVariable(string name)
        {
            _lock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (_variables.ContainsKey(name))
                {
                    return _variables[name];
                }

                string value = _adapterCache.ControllerAdapter.GetVariable(name);

                // An upgrade can let another writer in first, so the same name may already be
                // stored; the indexer overwrites it where Add would throw.
                _lock.UpgradeToWriterLock(Timeout.Infinite);
                _variables[name] = value;
                return value;
            }
            finally
            {
                // ReleaseLock drops whatever this thread holds, reader or upgraded writer, so both
                // return paths are covered.
                _lock.ReleaseLock();
            }
        }

        /// <summary>
        /// Replaces only the first token. Example: for "(HOME)$/data", start is 0 and end is 5, so
        /// name is "HOME", pre is empty and post is "/data". Text without '(' or without a later
        /// ")$" is returned unchanged.
        /// </summary>
        public string ExpandEnvironmentVariables(string text)
        {
            int start = text.IndexOf(StartPattern);
            if (start >= 0)
            {
                int end = text.IndexOf(EndPattern, start + 1);
                if (end >= 0)
                {
                    string name = text.Substring(start + 1, end - start - 1);
                    string pre = text.Substring(0, start);
                    string value = GetVariable(name);
                    string post = text.Substring(end + 2);
                    text = pre + value + post;
                    return text;
                }
            }
            return text;
        }


        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);
            // On disconnect both the per-property fields and the shared table are cleared, so
            // values from the old connection are never served after a reconnect.
            if (connected == false)
            {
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
