using System;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// A user to log on to a controller with: name, password and the application that logs on.
    /// </summary>
    public class UserInfo : ReadOnlyObject
    {
        private string _name;
        private string _password;
        private string _application;
        private bool _local;

        public UserInfo(string name)
            : this(name, string.Empty)
        {
        }

        public UserInfo(string name, string password)
            : this(name, password, DefaultApplication)
        {
        }

        public UserInfo(string name, string password, string application)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            _name = name;
            _password = password ?? string.Empty;
            _application = application ?? DefaultApplication;
        }

        /// <summary>
        /// The user every controller has: "Default User".
        /// </summary>
        public static UserInfo DefaultUser
        {
            get { return new UserInfo("Default User", "robotics"); }
        }

        /// <summary>
        /// The application name given when none is.
        /// </summary>
        public static string DefaultApplication
        {
            get { return AppDomain.CurrentDomain.FriendlyName; }
        }

        public string Name
        {
            get { return _name; }
            set { DemandWriteAccess(); _name = value; }
        }

        public string Password
        {
            get { return _password; }
            set { DemandWriteAccess(); _password = value; }
        }

        public string Application
        {
            get { return _application; }
            set { DemandWriteAccess(); _application = value; }
        }

        /// <summary>
        /// A local user logs on at the controller itself, not from the network.
        /// </summary>
        public bool Local
        {
            get { return _local; }
            set { DemandWriteAccess(); _local = value; }
        }

        /// <summary>
        /// Makes the user read-only.
        /// </summary>
        internal void Lock()
        {
            SetReadOnly();
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
