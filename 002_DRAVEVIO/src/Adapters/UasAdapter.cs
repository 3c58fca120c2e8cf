using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;

namespace Adapters
{
    /// <summary>
    /// Adapter to the user authorization system: log-on, log-off, grants and the UAS
    /// configuration.
    /// </summary>
    internal class UasAdapter : Adapter
    {
        [ThreadStatic]
        private static int _threadId;

        public UasAdapter(DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal ctrl, Url url)
            : base(ctrl, url)
        {
        }

        /// <summary>
        /// The user id of this thread (the UAS user id the calls of the thread are made as).
        /// </summary>
        public static int ThreadId
        {
            get { return _threadId; }
            set { _threadId = value; }
        }

        /// <summary>
        /// Sets up the per-thread user ids; they are thread-static, so nothing needs doing.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// The grants of the logged-on user.
        /// </summary>
        public IEnumerable<string> GetGrants()
        {
            try
            {
                return Connection.User.GetUserGrants().Result;
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex);
            }
        }

        /// <summary>
        /// The grants the controller knows (RobotWare 7 and later).
        /// </summary>
        public RobUASGrantInfo[] GetUas2Grants()
        {
            try
            {
                return Connection.UAS2.GetAllGrants().Result;
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex);
            }
        }

        /// <summary>
        /// The UAS configuration (RobotWare 6 and earlier) as XML.
        /// </summary>
        public XmlTextReader GetUasConfig()
        {
            try
            {
                string config = Connection.UAS.GetUASConfiguration(RobUasConfigPart.Grants).Result;
                return new XmlTextReader(new StringReader(config));
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex);
            }
        }

        public void Logoff()
        {
            try
            {
                Connection.LogoffUser().Wait();
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex);
            }
        }

        public void Logon(string userName, string password, bool local, string application)
        {
            try
            {
                Connection.Login(new RobCredentials(userName, password, local, application)).Wait();
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex);
            }
        }
    }
}
