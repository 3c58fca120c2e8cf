/*
 * Wraps mastership of the RAPID domain on one IRC5 controller behind IMastership, so SDK
 * exceptions are logged here and turned into plain results instead of reaching the caller. The
 * first RequestMaster creates the mastership object lazily, and the object is kept afterwards, so
 * later requests and ReleaseMaster reuse it. Until a request has run, IsMaster reports false and
 * CurrentMaster returns the fixed not-master text. A failed request or release is logged as an
 * operator warning, while a failed IsMaster query is logged only at debug level.
 */
using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
    /// <summary>
    /// Class for handling an IRC5 mastership using PC SDK. Functions using exceptions are handled here and not in the caller.
    /// </summary>
	internal class Mastership : IMastership
	{
        internal Mastership( IRC5Controller controller )
        {
            m_Controller = controller;
        }

        #region IMastership Members
        /// <summary>
        /// If asking for Mastership or not
        /// </summary>
        public bool IsMaster
        {
            get
            {
                // There is nothing to ask without a connected SDK controller, or before any
                // RequestMaster has created the mastership object, so the answer is false.
                if( m_Controller._capiController == null || m_Mastership ==  null )
                {
                    return false;
                }

                try
                {
                    // this call can result in an exception (f.ex if network connectivity are lost)
                    bool isMaster = m_Mastership.IsMaster;
                    return isMaster;
                }
                catch( Exception e )
                {
                    Logger.Internal.LogMessage( Severity.Debug, m_Controller.Name, 
                        string.Format( "RAB exception: Failed to ask IsMaster ({0}) (assumes false) - {1}", m_Controller.IPAddress, e.Message ) );
                    // A failed query counts as not master, so callers never see the exception.
                    return false;
                }
            }
        }

        /// <summary>
        /// Name of the theoretical master, or if not master: "I'm not master".
        /// </summary>
        public string CurrentMaster
        {
            get
            {
                // Only a held mastership yields a name, and that name is this controller's RAPID
                // domain name.
                if( m_Controller._capiController != null && m_Mastership != null && m_Mastership.IsMaster )
                {
                    return m_Controller._capiController.Rapid.Name;
                }
                else
                {
                    return "I'm not master";
                }
            }
        }

        /// <summary>
        /// Request Mastership.
        /// </summary>
        public MasterResult RequestMaster()
        {
            try
            {
                // The first request creates and requests the mastership object in one call. Later
                // requests reuse it and only request again when it is not already held, so a
                // second call while master logs nothing but the grant.
                if( m_Mastership == null )
                {
                    Logger.Internal.LogDebugMessage( m_Controller.Name, "RAPID Mastership (new) was requested" );
                    m_Mastership = Robotics.Controllers.Mastership.Request( m_Controller._capiController.Rapid );
                }
                else if( !m_Mastership.IsMaster )
                {
                    Logger.Internal.LogDebugMessage( m_Controller.Name, "RAPID Mastership was requested" );
                    m_Mastership.Request();
                }
                // Any path that ends without IsMaster true falls through to Rejected, including an
                // exception such as the one raised when the SDK controller is null.
                if( m_Mastership != null && m_Mastership.IsMaster )
                {
                    Logger.Internal.LogDebugMessage( m_Controller.Name, "RAPID Mastership was granted" );
                    return MasterResult.Granted;
                } 
            }
            catch ( Exception e ) 
            {
                Logger.Operator.LogWarningMessage( m_Controller.Name,
                    string.Format( "Failed to request master ({0}) - {1}", m_Controller.IPAddress, e.Message ) );
            }
            Logger.Internal.LogDebugMessage( m_Controller.Name, "RAPID Mastership was rejected" );
            return MasterResult.Rejected;            
        }

        /// <summary>
        /// Release Mastership.
        /// </summary>
        public void ReleaseMaster()
        {
            if( m_Mastership != null )
            {
                try
                {
                    // The object is kept after release. The log reads IsMaster through the
                    // property, which catches its own errors.
                    m_Mastership.Release();
                    Logger.Internal.LogDebugMessage( m_Controller.Name, "RAPID Mastership was released (IsMaster=={0})", IsMaster );
                }
                catch( Exception e )
                {
                    Logger.Operator.LogWarningMessage( m_Controller.Name, 
                        string.Format( "Failed to release master ({0}) - {1}", m_Controller.IPAddress, e.Message ) );
                }
            }
        }
        #endregion

        private IRC5Controller m_Controller;
        /// <summary>
        /// Null until the first RequestMaster, and never reset to null afterwards.
        /// </summary>
        private DRAVEVIO.Robotics.Controllers.Mastership m_Mastership;
	}
}
