using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;


namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
    /// <summary>
    /// This class handles the accesslevel that a object is granted. 
    /// </summary>
    public sealed class Access
    {
        #region private data members
        /// <summary>
        /// Never reassigned after construction, so the function an access entry refers to is fixed.
        /// </summary>
        private Function mFunction;
        private AccessLevel mAccessLevel;
        /// <summary>
        /// Group keeps this in step with its own name, and the owner name feeds the group hash.
        /// </summary>
        private string m_strOwnerName;
        #endregion
        #region public properties
        /// <summary>
        /// Gets or sets the AccessLevel property
        /// </summary>
        public AccessLevel AccessLevel
        {
            get
            {
                return mAccessLevel;
            }
            set
            {
                // Changing the level here bypasses Group.SetAccess, so the owning group's hash is
                // not recomputed.
                mAccessLevel = value;
            }
        }

        /// <summary>
        /// Gets the Function property
        /// </summary>
        public Function Function
        {
            get
            {
                return mFunction;
            }
        }
        #endregion

        #region New property
        /// <summary>
        /// Gets or sets the owner name of this access
        /// Used when consolidating access
        /// </summary>
        internal string OwnerName
        {
            get
            {
                return m_strOwnerName;
            }
            set
            {
                m_strOwnerName = value;
            }
        }
        #endregion

        /// <summary>
        /// Constructs an instance of the access class.
        /// </summary>
        /// <param name="Func">WareFunction that the AcessLevel is for.</param>
        /// <param name="AccessLevel">The Access Level that is sets for the function.</param>
        /// <param name="strOwnerName">Name of the object containing this.</param>
        public Access(Function Func, AccessLevel AccessLevel, string strOwnerName)
        {
            // The function is stored as given, and AccessList lookups compare against this exact
            // reference.
            mFunction = Func;
            mAccessLevel = AccessLevel;
            m_strOwnerName = strOwnerName;
        }
    }
}
