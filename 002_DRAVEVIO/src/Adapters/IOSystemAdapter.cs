/*
 * Searches the controller's I/O signals by category and returns their names. SearchByCategory
 * fills a RobIOSignalSearchProperties in ByCategory mode, blocks on SearchIOSignals and passes
 * each result to an IOSignalNameFactory, whose ToList gives the result. Failures are rethrown
 * through ExceptionManager.Create.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics;
using RAPI = RobotStudio.Services.RobApi;


namespace Adapters
{
    internal class IOSystemAdapter: Adapter
    {

 
  
        /// <summary>
        /// Sets only the search method and category on the given properties object, leaving its
        /// other fields as constructed.
        /// </summary>
        private static void InitSearchForCategory(RAPI.RobIOSignalSearchProperties propRobIOSignalSearch, string category)
        {
            propRobIOSignalSearch.Method = RAPI.RobIOSignalSearchMethod.ByCategory;
            propRobIOSignalSearch.Category = category;
        }

        public IOSystemAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url)
        {

        }

        public List<string> SearchByCategory(string category)
        {
            try
            {

                RAPI.RobIOSignalSearchProperties propRobIOSignalSearch = new RAPI.RobIOSignalSearchProperties();
                InitSearchForCategory(propRobIOSignalSearch, category);
                RAPI.RobIOSignalObject[] objects = Connection.IO.SearchIOSignals(propRobIOSignalSearch).Result;
                IOSignalNameFactory factory = new IOSignalNameFactory();
                foreach (RAPI.RobIOSignalObject rio in objects)
                {
                    factory.AddToIOSignalNameFactory(rio);
                }
                return factory.ToList();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        } 
    }
}
