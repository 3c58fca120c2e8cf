/*
 * Forms the root of the UAS_Grants XML document and holds method grants and application grants in
 * two collections. XmlElement on each collection makes XmlSerializer write the items as repeated
 * Grant and ApplicationGrant elements directly under the root, with no wrapper element.
 */
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement
{
    [XmlRoot("UAS_Grants", Namespace = "urn:dravevio-robotics-uas-grants")]
    public class GrantConfiguration : ReadOnlyObject
    {
        /// <summary>
        ///	Constructor
        /// </summary>
        public GrantConfiguration()
        {
        }

        #region internals

        /// <summary>
        /// Freezes both collections and, through their Lock methods, every grant and its nested
        /// versions.
        /// </summary>
        internal void Lock()
        {
            _appgrants.Lock();
            _grants.Lock();
        }

        #endregion

        [XmlElement("Grant")]
        public GrantCollection Grants
        {
            get { return _grants; }
            set
            {
                DemandWriteAccess();
                _grants = value;
            }
        }

        [XmlElement("ApplicationGrant")]
        public ApplicationGrantCollection ApplicationGrants
        {
            get { return _appgrants; }
            set
            {
                DemandWriteAccess();
                _appgrants = value;
            }
        }

        #region Members

        private ApplicationGrantCollection _appgrants = new ApplicationGrantCollection();
        private GrantCollection _grants = new GrantCollection();

        #endregion
    }
}
