namespace DRAVEVIO.Robotics.Controllers
{
    using System;
    using System.Collections;

    /// <summary>
    /// Comparer class that is used for string container compare methods
    /// </summary>
    internal class GrantStringComparer : IComparer
    {
        #region IComparer
        /// <summary>
        /// Method that compares two objects
        /// </summary>
        /// <param name="x">object o compare</param>
        /// <param name="y">object to compare to</param>
        /// <returns>Compare result</returns>
        public int Compare(object x, object y)
        {
            // Each argument may be a plain string or a string array keyed by its first element, so
            // both can be sorted or searched together. Other types throw InvalidCastException.
            string sx = (x is string) ? (string)x : ((string[])x)[0];
            string sy = (y is string) ? (string)y : ((string[])y)[0];
            return sx.CompareTo(sy);
        }
        #endregion
    }
}
