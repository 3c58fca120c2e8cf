using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
    /// <summary>
    /// List of Groups sorted by name
    /// </summary>
    public class GroupList : List<Group>
    {
        /// <summary>
        /// Default Constructor for GroupList
        /// </summary>
        public GroupList() : base()
        { }
        /// <summary>
        /// This function searches the list of Groups for a Group
        /// with the specified name.
        /// </summary>
        /// <param name="GroupName">Name of Group to find.</param>
        /// <returns>Group object or null if no object exists.</returns>
        public Group FindGroupByName(string GroupName)
        {
            // Returns the first group with the name, or null, and the list is not checked for
            // duplicates.
            foreach (Group g in this)
            {
                // The comparison is ordinal and case-sensitive.
                if (g.Name == GroupName) { return g; }
            }
            return null;
        }

    }
}
