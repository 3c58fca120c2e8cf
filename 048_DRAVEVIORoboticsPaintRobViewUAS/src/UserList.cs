/*
 * Keeps users in a list and looks one up by exact, case-sensitive name, returning the first match.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
	public class UserList : List<User>
	{
		public User FindUserByName(string UserName)
		{
			Func<User, bool> UserPredicate = delegate (User u) { return u.Name == UserName; };
			foreach (User p in this)
			{
				if (UserPredicate(p))
					return p;
			}

			// No match, or an empty list, gives null.
			return null;
		}
	}
}
