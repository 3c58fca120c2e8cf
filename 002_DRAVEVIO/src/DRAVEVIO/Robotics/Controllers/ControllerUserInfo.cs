/*
 * Wraps a UserInfo with a numeric Id, a table of grants and a hidden copy of the password. Grant
 * lookups binary-search the table with GrantStringComparer, so the rows must already be sorted in
 * that comparer's order.
 */
using System;
using DRAVEVIO.Robotics.Controllers.Messaging;
using System.Net.NetworkInformation;

namespace DRAVEVIO.Robotics.Controllers
{
    internal class ControllerUserInfo : UserInfo
    {
        /// <summary>
        /// Each row is one grant; element 1, when present, holds its value.
        /// </summary>
        private string[][] _grants;
        private GrantStringComparer _comparer = new GrantStringComparer();
        private string _hiddenPassword;

        public ControllerUserInfo(UserInfo user)
            : base(user.Name, user.Password, user.Application)
        {
        }

        public string[][] Grants
        {
            get
            {
                return _grants;
            }
            set
            {
                _grants = value;
            }
        }

        public Int32 Id
        {
            get;
            set;
        }

        public bool CheckGrant(string grant)
        {
            return Array.BinarySearch(_grants, grant, _comparer) >= 0;
        }

        public string GetGrantValue(string grant)
        {
            string grantValue = String.Empty;
            // A negative index means no match; the method then returns an empty string, as it also
            // does for a row holding only a name.
            int index = Array.BinarySearch(_grants, grant, _comparer);

            if (index >= 0)
            {
                grantValue = _grants[index].Length > 1
                    ? _grants[index][1]
                    : String.Empty;
            }

            return grantValue;
        }

        public void HidePassword()
        {
            // Runs before any field changes, so if it throws, Password stays in place.
            DemandWriteAccess();

            _hiddenPassword = Password;
            Password = String.Empty;
        }

        public string GetHiddenPassword()
        {
            return _hiddenPassword;
        }
    }    
}
