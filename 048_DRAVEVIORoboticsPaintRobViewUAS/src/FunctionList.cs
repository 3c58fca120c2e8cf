using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
    /// <summary>
    /// List of Functions sorted by name
    /// </summary>
    public class FunctionList : List<Function>
    {
        /// <summary>
        /// Default Constructor for FunctionList
        /// </summary>
        public FunctionList() : base()
        { }

        /// <summary>
        /// This function searches the list of functions for a function
        /// with the specified name.
        /// </summary>
        /// <param name="FunctionName">Name of function to find.</param>
        /// <returns>Function object or null if no object exists.</returns>
        public Function FindFunctionByName(string FunctionName)
        {
            // Linear search, returning the first match, so with duplicate names any later entry is
            // unreachable.
            foreach (Function f in this)
            {
                // Ordinal, case-sensitive string equality; a null name matches only a function
                // whose name is null.
                if (f.Name == FunctionName) { return f; }
            }
            return null;
        }

    }
}
