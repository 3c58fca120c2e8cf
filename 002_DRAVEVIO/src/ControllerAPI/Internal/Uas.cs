/*
 * Keeps track of the user logged on to one controller and answers grant queries for that user.
 * Logon and Logoff wrap the work in host operation objects, reach the controller through the Uas
 * adapter, and raise notifications before and after the change. The Host variants take the user id
 * from the caller and skip the controller call. Grants are fetched once per user and cached on the
 * user object, and the grant configuration is loaded once, from XML or from a grant list depending
 * on the controller version.
 */
using System.Xml.Serialization;
using RobotStudio.Services.RobApi;
using System;
using System.Linq;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Hosting;
using DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// User authorization subsystem (UAS) manager. This class is used to handle
    /// user log on and log off etc.
    /// </summary>
    internal class Uas : ControllerBoundObject
    {
        object _lock = new object();
        /// <summary>
        /// Null while nobody is logged on; it is set only by LogonInternal and cleared by
        /// LogoffInternal or a lost connection.
        /// </summary>
        ControllerUserInfo _currentUser = null;
        GrantConfiguration _grantConfig;
        Guid _systemId;

        internal Uas(ControllerInternal controller) : base(controller)
        {
        }

        /// <summary>
        /// Gets the ControllerUserInfo of the current user.
        /// </summary>
        internal ControllerUserInfo CurrentUser => _currentUser;

        /// <summary>
        /// Gets the grant configuration of the controller.
        /// </summary>
        internal GrantConfiguration GrantConfiguration
        {
            get
            {
                // LoadConfiguration checks again under the lock, so concurrent first reads load
                // the configuration only once.
                if (_grantConfig == null)
                {
                    LoadConfiguration();
                }

                return _grantConfig;
            }
        }

        /// <summary>
        /// Checks if the current user has the specified grant.
        /// </summary>
        /// <param name="grant">The grant.</param>
        /// <returns>True if the grant exists, otherwise false.</returns>
        public bool CheckGrant(string grant)
        {
            bool ret = false;
            lock (_lock)
            {
                if (_currentUser != null)
                {
                    // Grants are fetched on the first query for this user and cached on the user
                    // object, so later checks skip the controller.
                    if (_currentUser.Grants == null)
                    {
                        LoadGrants();
                    }

                    ret = _currentUser.CheckGrant(grant);
                }
            }
            return ret;
        }

        public Grant[] GetCurrentGrants()
        {
            lock (_lock)
            {
                if (_currentUser != null)
                {
                    if (_currentUser.Grants == null)
                    {
                        LoadGrants();
                    }

                    // Each cached grant is a one-element string array, as LoadGrants builds it, so
                    // g[0] is the grant name.
                    return _currentUser.Grants.Select(g => new Grant(g[0])).ToArray();
                }
            }
            return Array.Empty<Grant>();
        }

        internal string GetGrantValue(string grant)
        {
            lock (_lock)
            {
                // Like CheckGrant, this loads the grants first. It returns an empty string when
                // nobody is logged on.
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

        /// <summary>
        /// Initializes this instance. This can be overridden to perform late initialization.
        /// This method is called after the object is added to the system.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Cached here and passed to each logon and logoff operation.
            _systemId = ControllerInternal.Info.SystemId;
        }

        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);
            // A lost connection drops the user locally, with no controller call and no logoff
            // notifications.
            if (!connected)
            {
                _currentUser = null;
            }
        }

        public void HostLogoff()
        {
            // Passing false keeps the local clearing and the notifications but skips the
            // controller logoff.
            LogoffInternal(false);
        }

        public void HostLogon(UserInfo user, int id)
        {
            // An id of 1 or more makes LogonInternal use it as given instead of logging on at the
            // controller.
            LogonInternal(user, id);
        }

        /// <summary>
        /// Logoff current user.
        /// </summary>
        public void Logoff()
        {
            lock (_lock)
            {
                var host = HostingServices.GetHost();
                // The operation is built while the old user is still set, and Complete runs only
                // if LogoffInternal does not throw.
                using (var operation = new LogoffOperation(_currentUser, _systemId, host))
                {
                    LogoffInternal();
                    operation.Complete();
                }
            }
        }

        /// <summary>
        /// Logon with the specified user.
        /// </summary>
        /// <param name="user">The user.</param>
        public void Logon(UserInfo user)
        {
            lock (_lock)
            {
                var host = HostingServices.GetHost();
                using (var operation = new LogonOperation(user, _systemId, host))
                {
                    LogonInternal(user);
                    operation.Complete(_currentUser.Id);
                }
            }
        }

        private void LoadConfiguration()
        {
            lock (_lock)
            {
                if (_grantConfig == null)
                {
                    // Major version 6 and below deliver the configuration as XML, while later
                    // versions return a grant list that is mapped field by field; both paths lock
                    // the result.
                    if (ControllerInternal.Info.Version.Major <= 6)
                    {
                        var reader = ControllerInternal.UasAdapter.GetUasConfig();

                        XmlSerializer xs = new XmlSerializer(typeof(GrantConfiguration));
                        _grantConfig = (GrantConfiguration)xs.Deserialize(reader);
                        _grantConfig.Lock();
                    }
                    else
                    {
                        RobUASGrantInfo[] grants = ControllerInternal.UasAdapter.GetUas2Grants();
                        _grantConfig = new GrantConfiguration();
                        foreach (RobUASGrantInfo grant in grants)
                        {
                            _grantConfig.Grants.Add(new GrantInfo { Name = grant.Id, ResourceID = grant.DisplayNameId, HelpID = grant.DescriptionId });
                        }

                        _grantConfig.Lock();
                    }
                }
            }
        }

        private void LoadGrants()
        {
            // The default controller does not sort grants, but we do, since
            // this is done on "real" controllers, since their configuration seems
            // randomly sorted.
            var grantsAsArray = ControllerInternal.UasAdapter.GetGrants().Select(g => new string[] { g }).ToArray();
            GrantStringComparer comparer = new GrantStringComparer();
            Array.Sort(grantsAsArray, comparer);

            // This line needs a current user; every caller checks _currentUser for null first.
            _currentUser.Grants = grantsAsArray;
        }

        private void LogoffInternal()
        {
            LogoffInternal(true);
        }

        private void LogoffInternal(bool callController)
        {
            if (_currentUser != null)
            {
                // The false/true pair brackets the logoff, and the finally block sends the second
                // notification even when the controller call throws, which leaves _currentUser
                // set.
                NotifyLogoff(false);
                try
                {
                    if (callController)
                    {
                        ControllerInternal.UasAdapter.Logoff();
                    }

                    _currentUser = null;
                    ControllerContext.Current.UserId = 0;
                }
                finally
                {
                    NotifyLogoff(true);
                }
            }
        }

        private void LogonInternal(UserInfo user)
        {
            // -1 is below 1, so the controller is called.
            LogonInternal(user, -1);
        }

        private void LogonInternal(UserInfo user, int id)
        {
            // A host logon passing id 5 skips the controller, while Logon passes -1 and calls it.
            var callController = id < 1;

            // Before a controller logon, an existing user goes through the full Logoff; its nested
            // lock works because Monitor locks are re-entrant. Otherwise only the local logoff
            // runs, which does nothing when no user is set.
            if (callController && (_currentUser != null))
            {
                Logoff();
            }
            else
            {
                LogoffInternal(false);
            }

            NotifyLogon(false);

            try
            {
                if (callController)
                {
                    ControllerInternal.UasAdapter.Logon(user.Name, user.Password, user.Local, user.Application);
                    // The user id is read from the connection after the adapter logon succeeds.
                    id = (int)RobApi1Helper.GetUid(ControllerInternal.Connection);
                }

                ControllerUserInfo info = new ControllerUserInfo(user)
                {
                    Id = id
                };
                // The info is finished before it is stored; if the adapter logon throws,
                // _currentUser stays null because the earlier user was already logged off.
                info.HidePassword();
                info.Lock();
                _currentUser = info;

                ControllerContext.Current.UserId = id;
            }
            finally
            {
                NotifyLogon(true);
            }
        }
    }
}
