/*
 * Gathers only the names of IO signal objects, in the order added, into a list that ToList returns
 * as the same instance each time.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers;

namespace Adapters
{
    public class IOSignalNameFactory
    {
        private List<string> _list;

		public IOSignalNameFactory()
        {
            _list = new List<String>(); 
        }

        public void AddToIOSignalNameFactory(RobotStudio.Services.RobApi.RobIOSignalObject itemRobIOSignalObject)
        {
            _list.Add(itemRobIOSignalObject.Name); 
        }

        public List<string> ToList()
        {
            return _list;
        }
    }
}
