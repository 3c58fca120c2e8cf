/*
 * Carries the batch of command results from one subscription notification to handlers of the
 * changed event; the list reference is passed on as given.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class CommandChangedEventArgs : EventArgs
    {
        private List<CommandResult> resultList;

        public CommandChangedEventArgs(List<CommandResult> resultList)
        {
            this.resultList = resultList;
        }

        public List<CommandResult> ResultList
        {
            get
            {
                return this.resultList;
            }
        }
    }
}
