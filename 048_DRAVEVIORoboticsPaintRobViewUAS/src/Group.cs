using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
    /// <summary>
    /// Class that identifies a single Group
    /// A Group is a Named construct containing users and access rights
    /// It also contains a locked indicator,
    /// it can be locked when it is the Owner of a UserProfile
    /// </summary>
    public class Group : IGroup
    {
        #region private data
        private string m_strName;
        private string m_strDescription;
        /// <summary>
        /// Both lists are created up front, so Users and Access are never null.
        /// </summary>
        private UserList mUserList = new UserList();
        private AccessList mAccessList = new AccessList();
        private string m_strHash;
        private bool m_bLocked;
        #endregion

        #region public properties
        /// <summary>
        /// Gets or sets the <see cref="Name"/>.
        /// This is part of the Key for User object.
        /// </summary>
        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                // Access owner names must follow the group name because they are part of the hash
                // input.
                m_strName = value;
                foreach (Access a in mAccessList)
                {
                    a.OwnerName = m_strName;
                }
                // Rehash after the owner names are updated, so the new hash reflects them.
                HashGroup();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Description"/>
        /// </summary>
        public string Description
        {
            get
            {
                return m_strDescription;
            }
            set
            {
                // The description is not part of the hash, so no rehash is needed.
                m_strDescription = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="Hash"/> property
        /// </summary>
        public string Hash
        {
            get
            {
                return m_strHash;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Locked"/> value.
        /// </summary>
        public bool Locked
        {
            get
            {
                return m_bLocked;
            }
            set
            {
                m_bLocked = value;
                // The locked flag is part of the hash input, so any change to it must rehash.
                HashGroup();
            }
        }

        /// <summary>
        /// Gets the <see cref="Users"/> property which represents all users that 
        /// are members of this group.
        /// </summary>
        public UserList Users
        {
            get
            {
                return mUserList;
            }
        }

        /// <summary>
        /// Gets the <see cref="Access"/> property.
        /// </summary>
        public AccessList Access
        {
            get
            {
                return mAccessList;
            }
        }

        #endregion
        #region public methods
        /// <summary>
        /// Returns the Name string.
        /// </summary>
        /// <returns>The name.</returns>
        public override string ToString()
        {
            return Name;
        }

        #endregion
        /// <summary>
        /// Constructor for Group
        /// </summary>
        /// <param name="GroupName">Name of the Group.</param>
        /// <param name="Description">Description string.</param>
        public Group(string GroupName, string Description)
        {
            m_strName = GroupName;
            m_strDescription = Description;
            // The hash is computed at construction, so Hash is set from the start.
            HashGroup();
        }

        /// <summary>
        /// calculates the checksum for this group.
        /// Should be updated every time any aspect of the 
        /// group is changed.
        /// </summary>
        /// <returns>Hash string</returns>
        private string HashGroup()
        {
            // Input is name, lock flag, then each access's owner name and level, in list order.
            m_strHash = Name + Locked.ToString();
            foreach (Access a in mAccessList)
            {
                m_strHash = m_strHash + a.OwnerName + a.AccessLevel.ToString();
            }
            // The concatenated string is replaced by its hashed form, and only that form is
            // stored.
            m_strHash = UASBase.ComputeHash(m_strHash);
            return m_strHash;
        }

        /// <summary>
        /// Checks if the user is a member of this group.
        /// </summary>
        /// <param name="user">User name to check for.</param>
        /// <returns>True if the user is found in the user list otherwise false.</returns>
        public bool IsMember(User user)
        {
            // Membership is by user name, not by reference, and a null user throws here.
            return (mUserList.FindUserByName(user.Name) != null);
        }

        /// <summary>
        /// Add this user to the group.
        /// </summary>
        /// <param name="user">A user object</param>
        public void AddGroupUser(User user)
        {
            if (user == null) { return; }
            // The duplicate check stops a second add and keeps the group–user link symmetric.
            if (!IsMember(user))
            {
                mUserList.Add(user);
                // The guard avoids mutual recursion if User.JoinGroup calls back into
                // AddGroupUser.
                if (!user.IsMemberOfGroup(this))
                {
                    user.JoinGroup(this);
                }
                // Rehash only when the membership actually changed.
                HashGroup();
            }
        }

        /// <summary>
        /// Remove the User from the group.
        /// </summary>
        /// <param name="user">A user object</param>
        public void RemoveGroupUser(User user)
        {
            if (user == null) { return; }
            if (user.IsMemberOfGroup(this))
            {
                // Remove uses the list's equality, so a user that is not present is ignored.
                mUserList.Remove(user);
                user.LeaveGroup(this);
            }
            else
            {
                //Should never happen, but error trap in case...
                mUserList.Remove(user);
            }
            // Rehash on every call, even when nothing was removed.
            HashGroup();
        }

        /// <summary>
        /// Assign or change AccessLevel to a functin for this Group
        /// </summary>
        /// <param name="func">WareFunction to assign access for.</param>
        /// <param name="access">Access level.</param>
        public void SetAccess(Function func, AccessLevel access)
        {
            // The group name is passed as the owner name of the access entry.
            UASBase.SetAccess(mAccessList, func, access, Name);
            HashGroup();
        }

        /// <summary>
        /// Remove access level from a function.
        /// </summary>
        /// <param name="func">WareFunction that access shall be removed for.</param>
        public void RemoveAccess(Function func)
        {
            UASBase.RemoveAccess(mAccessList, func, Name);
            HashGroup();
        }

        /// <summary>
        /// Returns the Access level for a WareFunction
        /// </summary>
        /// <param name="func">Function.</param>
        /// <returns></returns>
        public AccessLevel GetAccessLevel(Function func)
        {
            // This group is lock, noboby have acces to anything
            if (Locked == true) { return AccessLevel.NoAccess; }

            // With no entry for the function, or a null function, access falls through to Denied.
            Access a = mAccessList.FindAccessByFunction(func);
            if (a != null) { return a.AccessLevel; }
            return AccessLevel.NoAccess;

        }
    }
}
