using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using RobotStudio.Services.RobApi;
using RobotException = RobotStudio.Services.RobApi.RobApiException;

namespace Adapters
{
	/// <summary>
	/// Summary description for IOSystem.
	/// </summary>
	[CLSCompliant(false)]
	public class IOSystem : Adapter
    {
        /// <summary>
        /// Unlike the other adapters, this class does not set _url.
        /// </summary>
        private RobotStudio.Services.RobApi.RobControllerConnection _robControllerConnection;

		private static void InitSearchForCategory(RobotStudio.Services.RobApi.RobIOSignalSearchProperties propRobIOSignalSearch, String category)
        {
            propRobIOSignalSearch.Method = RobotStudio.Services.RobApi.RobIOSignalSearchMethod.Category;
            propRobIOSignalSearch.Category = category;
        }

		/// <summary>
		/// Connects to the specific controller and creates an instance
        /// of the IOSystem class.
		/// </summary>
		/// <param name="url">The host of the controller</param>
		public IOSystem(Url url) : base(url)
		{
				// The connection key is the second '/' segment of the URL.
				_robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }

		/// <summary>
		/// Searches for all IO signals based on category
		/// </summary>
		/// <param name="category">The category</param>
		/// <returns>A list of IO signal names</returns>
		public List<string> SearchByCategory(string category)
        {
            try
            {
                RobotStudio.Services.RobApi.RobIOSignalSearchProperties prop = new RobotStudio.Services.RobApi.RobIOSignalSearchProperties();
                InitSearchForCategory(prop, category);
                // An unknown category depends on how RobApi answers; an empty array gives an empty
                // list.
                RobotStudio.Services.RobApi.RobIOSignalObject[] objectRobIOSignal = _robControllerConnection.IO.SearchIOSignals(prop).Result;
                IOSignalNameFactory listList = new IOSignalNameFactory();
                foreach (RobotStudio.Services.RobApi.RobIOSignalObject objRobIOSignal in objectRobIOSignal)
                {
                    // The factory turns each signal object into its name, in the order RobApi
                    // returned them.
                    listList.AddToIOSignalNameFactory(objRobIOSignal);
                }
                return listList.ToList();
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
			}
		}
	}
}
