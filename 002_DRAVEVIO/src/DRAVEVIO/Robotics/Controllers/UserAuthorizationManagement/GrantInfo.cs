using System.Xml;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement
{
	/// <summary>
	/// Stores information about a grant.
	/// </summary>
    public class GrantInfo : ReadOnlyObject
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GrantInfo()
        {
        }

        /// <summary>
        /// Stores the versions as given; null versions here make Lock throw.
        /// </summary>
        public GrantInfo(string name, UasVersion startversion, UasVersion endversion)
        {
            _name = name;
            _startversion = startversion;
            _endversion = endversion;
        }

		/// <summary>
		/// Gets or sets the name of the grant.
		/// </summary>
        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set
            {
                DemandWriteAccess();
                _name = value;
            }
        }

		/// <summary>
		/// Gets or sets the start version.
		/// </summary>
        public UasVersion StartVersion
        {
            get { return _startversion; }
            set
            {
                DemandWriteAccess();

                // Null is replaced with a zero version so Lock always has an object to freeze.
                if (value != null)
                {
                    _startversion = value;
                }
                else
                {
                    _startversion = new UasVersion();
                }
            }
        }

		/// <summary>
		/// Gets or sets the end version.
		/// </summary>
        public UasVersion EndVersion
        {
            get { return _endversion; }
            set
            {
                DemandWriteAccess();
                // Unlike StartVersion, null is stored as is, and Lock would then throw.
                _endversion = value;
            }
        }

		/// <summary>
		/// Gets or sets the resource ID.
		/// </summary>
        [XmlAttribute("resourceID")]
        public string ResourceID
        {
            get { return _resourceID; }
            set
            {
                DemandWriteAccess();
                _resourceID = value;
            }
        }

		/// <summary>
		/// Gets or sets the help ID.
		/// </summary>
        [XmlAttribute("helpID")]
        public string HelpID
        {
            get { return _helpID; }
            set
            {
                DemandWriteAccess();
                _helpID = value;
            }
        }
        #region internals

        /// <summary>
        /// Freezes the grant and both version objects.
        /// </summary>
        internal void Lock()
        {
            SetReadOnly();
            _startversion.SetReadOnly();
            _endversion.SetReadOnly();
        }

        #endregion

        #region Members

        private string _name;
        private string _resourceID;
        private string _helpID;
        private UasVersion _startversion = new UasVersion();
        private UasVersion _endversion = new UasVersion();

        #endregion
    }
}
