/*
 * Holds a version as three strings, major, minor and revision, and does no parsing or comparison.
 * The parameterless constructor, which XmlSerializer needs, sets all three to "0". Setters call
 * DemandWriteAccess, so the version cannot change once the owning grant's Lock has called
 * SetReadOnly on it.
 */
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement
{
    public class UasVersion : ReadOnlyObject
    {
        public UasVersion()
            : this(_zero, _zero, _zero)
        {
        }

        public UasVersion(string major, string minor, string revision)
        {
            _major = major;
            _minor = minor;
            _revision = revision;
        }

        public string Major
        {
            get { return _major; }
            set
            {
                DemandWriteAccess();
                _major = value;
            }
        }

        public string Minor
        {
            get { return _minor; }
            set
            {
                DemandWriteAccess();
                _minor = value;
            }
        }

        public string Revision
        {
            get { return _revision; }
            set
            {
                DemandWriteAccess();
                _revision = value;
            }
        }

        #region Members

        private const string _zero = "0";
        private string _major;
        private string _minor;
        private string _revision;

        #endregion
    }
}
