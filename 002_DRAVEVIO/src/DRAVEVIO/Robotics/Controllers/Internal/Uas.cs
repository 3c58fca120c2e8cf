/*
 * Tracks the user logged on to one controller and answers grant queries for that user. Logon and
 * Logoff take a lock on the instance, wrap the work in a host operation object, and hand off to
 * LogonInternal and LogoffInternal, which call the UAS adapter, raise before and after
 * notifications, and keep ControllerContext.Current.UserId in step with the stored user. The grant
 * configuration and the user's grant rows are read as XML from the adapter only when first needed.
 * Init must run before any logon, logoff or grant load, because those use the adapter and system
 * id it caches.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Hosting;

using Host = DRAVEVIO.Robotics.Controllers.Hosting.IHost;
using HostingServices = DRAVEVIO.Robotics.Controllers.Hosting.HostingServices;
using UasAdapter = Adapters.Uas;
using GrantConfiguration = DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement.GrantConfiguration;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class Uas : ControllerBoundObject
    {
        /// <summary>
        /// Null means no user is logged on. The grant queries then return false, an empty array or
        /// an empty string.
        /// </summary>
        ControllerUserInfo _currentUser;
        GrantConfiguration _grantConfig;
        UasAdapter _uasAdapter;
        HostingServices _hosting;
        Guid _systemId;

        public Uas(Controller controller) : base(controller) { }

        public ControllerUserInfo CurrentUser
        {
            get { return _currentUser; }
        }

        public GrantConfiguration GrantConfiguration
        {
            get
            {
                // LoadConfiguration checks for null again under the lock, so two threads reading
                // this at the same time deserialize the configuration only once.
                if (_grantConfig == null)
                {
                    LoadConfiguration();
                }

                return _grantConfig;
            }
        }

        /// <summary>
        /// The user's grant rows are loaded on the first query after logon and reused on later
        /// queries.
        /// </summary>
        public bool CheckGrant(string grant)
        {
            bool res = false;

            lock (this)
            {
                if (_currentUser != null)
                {
                    if (_currentUser.Grants == null)
                    {
                        LoadGrants();
                    }

                    res = _currentUser.CheckGrant(grant);
                }
            }

            return res;
        }

        public Grant[] GetCurrentGrants()
        {
            lock (this)
            {
                if (_currentUser != null)
                {
                    if (_currentUser.Grants == null)
                    {
                        LoadGrants();
                    }

                    Grant[] grants = new Grant[_currentUser.Grants.Length];

                    for (int i = 0; i < grants.Length; i++)
                    {
                        // Each row's first string becomes the Grant, so an ApplicationGrant row's
                        // second string is not kept. For example, rows [["a"],["x","y"]] give two
                        // Grants, built from "a" and "x".
                        grants[i] = new Grant(_currentUser.Grants[i][0]);
                    }

                    return grants;
                }
                else
                {
                    // When no user is logged on, an empty array is returned, not null.
                    return new Grant[0];
                }
            }
        }

        public string GetGrantValue(string grant)
        {
            lock (this)
            {
                if (_currentUser != null)
                {
                    if (_currentUser.Grants == null)
                    {
                        LoadGrants();
                    }

                    return _currentUser.GetGrantValue(grant);
                }
            }
            return string.Empty;
        }

        public override void Init()
        {
            base.Init();

            _uasAdapter = Controller.AdapterCache.UasAdapter;
            _hosting = HostingServices.GetInstance();
            _systemId = Controller.Info.SystemId;
        }

        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);

            // Only a lost connection clears the user. A reconnect does not restore it.
            if (!connected)
            {
				// user is no longer valid
                _currentUser = null;
            }
        }

        public void HostLogoff()
        {
            // Passing false skips the adapter's Logoff, so only local state is cleared and the
            // notifications raised. Unlike Logoff, this path takes no lock and creates no host
            // operation.
            LogoffInternal(false);
        }

        public void HostLogon(UserInfo user, int id)
        {
            // Keeps the id given by the host. Logon stores -1 instead.
            LogonInternal(user, id);
        }

        public void Logoff()
        {
            lock (this)
            {
				IHost host = HostingServices.GetHost();
                // The operation is built with the user who is about to be logged off. Complete is
                // reached only if LogoffInternal does not throw.
                using (LogoffOperation op = new LogoffOperation(_currentUser, _systemId, host))
                {
                    LogoffInternal();
                    op.Complete();
                }
            }
        }

        public void Logon(UserInfo user)
        {
            lock (this)
            {
                IHost host = HostingServices.GetHost();
                using (LogonOperation op = new LogonOperation(user, _systemId, host))
                {
                    LogonInternal(user);
                    // _currentUser.Id is the -1 set by LogonInternal(user).
                    op.Complete(_currentUser.Id);
                }
            }
        }

        void LoadConfiguration()
        {
            lock (this)
            {
                if (_grantConfig == null)
                {
                    XmlSerializer ser;
                    XmlTextReader textReader;

                    textReader = _uasAdapter.GetUasConfig();
                    if (textReader != null)
                    {
                        // Clearing the resolver stops the reader from fetching external resources
                        // while the configuration is deserialized.
                        textReader.XmlResolver = null;
                    }

                    ser = new XmlSerializer(typeof(GrantConfiguration));

                    _grantConfig = (GrantConfiguration)ser.Deserialize(textReader);
                    _grantConfig.Lock();
                }
            }
        }

        /// <summary>
        /// This method takes no lock of its own and writes to _currentUser. Every caller holds the
        /// lock and has already checked that a user is set.
        /// </summary>
        void LoadGrants()
        {
            if (_grantConfig == null)
            {
                LoadConfiguration();
            }

            XmlTextReader reader = _uasAdapter.GetGrants();
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;

            ArrayList grants = new ArrayList();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // A Grant element adds a one-string row from its first attribute. An
                    // ApplicationGrant element adds a two-string row from its first two
                    // attributes. Other elements are skipped.
                    switch (reader.Name)
                    {
                        case "Grant":
                            grants.Add(new string[] { reader.GetAttribute(0) });
                            break;

                        case "ApplicationGrant":
                            grants.Add(new string[] { reader.GetAttribute(0), reader.GetAttribute(1) });
                            break;

                        default:
                            break;
                    }
                }
            }

            string[][] grantsArray = (string[][])grants.ToArray(typeof(string[]));
            GrantStringComparer comp = new GrantStringComparer();
            // The rows are stored in the order set by GrantStringComparer.
            Array.Sort(grantsArray, comp);
            _currentUser.Grants = grantsArray;
        }

        void LogoffInternal()
        {
            LogoffInternal(true);
        }

        void LogoffInternal(bool callController)
        {
            // Does nothing when no user is logged on. NotifyLogoff(true) runs in finally, so it
            // fires even if the adapter throws, and in that case _currentUser stays set.
            if (_currentUser != null)
            {
                NotifyLogoff(false);
                try
                {
                    if (callController)
                    {
                        _uasAdapter.Logoff();
                    }

                    _currentUser = null;
                    // A context user id of 0 stands for no logged-on user here.
                    ControllerContext.Current.UserId = 0;
                }
                finally
                {
                    NotifyLogoff(true);
                }
            }
        }

        void LogonInternal(UserInfo user)
        {
            LogonInternal(user, -1);
        }

        void LogonInternal(UserInfo user, int id)
        {
            // Logoff previous user if any.
            if (_currentUser != null)
            {
                // Logoff takes the lock again. This is allowed because a C# lock can be re-entered
                // by the same thread. It also calls the adapter's Logoff before the new logon.
                Logoff();
            }

            NotifyLogon(false);
            try
            {
                ControllerUserInfo newUser = new ControllerUserInfo(user);
                // If the adapter logon throws, the new user is never stored and NotifyLogon(true)
                // still runs.
                _uasAdapter.Logon(user.Name, user.Password, false, user.Application);
                newUser.Id = id;
                // The password is hidden and the object locked before it is published to
                // _currentUser.
                newUser.HidePassword();
                newUser.Lock();
                _currentUser = newUser;
                ControllerContext.Current.UserId = newUser.Id;
            }
            finally
            {
                NotifyLogon(true);
            }
        }
    }
}
