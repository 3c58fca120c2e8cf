using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Event arguments with the command result
    /// </summary>
    public class CommandChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new object from this event
        /// </summary>
        /// <param name="resultList">The list of command results</param>
        public CommandChangedEventArgs(List<CommandResult> resultList)
        {
            // The list is stored as given, not copied, so later changes by the caller show through
            // ResultList.
            this.resultList = resultList;
        }

        List<CommandResult> resultList;

        /// <summary>
        /// List of command results 
        /// </summary>
        public List<CommandResult> ResultList
        {
            get
            {
                // May be null when the constructor was given null.
                return this.resultList;
            }
        }

    }
}
