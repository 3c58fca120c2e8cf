using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
    /// <summary>
    /// A list that is derived from the .Net List Class. 
    /// </summary>
    public class AccessList : List<Access>
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public AccessList() : base()
        { }

        /// <summary>
        /// Gets the Access class for WareFunction in this access list.
        /// </summary>
        /// <param name="func"></param>
        /// <returns>The access level that has the function set to Func.</returns>
        public Access FindAccessByFunction(Function func)
        {
            // A null function has no entry, so the search is skipped and null is returned.
            if (func == null) { return null; }
            foreach (Access a in this)
            {
                // Matching is by reference, so a different Function object with the same product
                // and name does not match.
                if (ReferenceEquals(a.Function, func)) { return a; }
            }
            // Null means no access entry exists for this function in the list.
            return null;
        }

    }
}
