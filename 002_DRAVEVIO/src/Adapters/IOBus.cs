/*
 * Reads the state of one IO bus from a controller and maps the RobApi logical and physical enums
 * onto IOBusLogState and IOBusPhysState. The controller comes from the second URL segment and the
 * bus name from the last one. GetState first calls RobGetProperties to fetch the raw states into
 * ref locals. It then calls TranslateState to map them, and wraps the result in an IOBusStateInfo.
 * Errors from the controller call are rethrown through ExceptionManager, so no state object is
 * built on failure.
 */
using System;
using System.IO;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Internal;
using RobotStudio.Services.RobApi;

namespace Adapters
{
	/// <summary>
	/// Summary description for IOBus.
	/// </summary>
	[CLSCompliant(false)]
	public class IOBus :Adapter
    {
        private RobotStudio.Services.RobApi.RobControllerConnection _robControllerConnection;
        /// <summary>
		/// IOBus Constructor. Inherits from Adapter
		/// </summary>
		/// <param name="url"></param>
		public IOBus(Url url): base (url)
		{
			_url = url;
			// Index 1 of the '/'-split URL names the controller, e.g. "x/ctrl1/bus1" connects to
			// "ctrl1".
			_robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
		}

		/// <summary>
		/// Retrieves IO bus state
		/// </summary>
		/// <returns>The IO bus state</returns>
		public IOBusStateInfo GetState()
        {
            // Both states are passed by ref to RobGetProperties and to TranslateState, so
            // each method writes its results into these locals.
            RobIOBusLogicalState logicalState = 0;
            RobIOBusPhysicalState physicalState = 0;
            // Must run before TranslateState, which only maps the values written here.
            RobGetProperties(ref logicalState, ref physicalState);
            // These defaults are overwritten on every path, because both switches in
            // TranslateState end in a default branch.
            IOBusLogState LogicalValue = IOBusLogState.Unknown;
            IOBusPhysState PhysicalValue = IOBusPhysState.Unknown;
            TranslateState(logicalState, physicalState, ref LogicalValue, ref PhysicalValue);
            return new IOBusStateInfo(LogicalValue, PhysicalValue);
		}

        /// <summary>
        /// The parameters are passed by ref, so the values assigned to them here reach the caller.
        /// </summary>
        public void RobGetProperties(ref RobotStudio.Services.RobApi.RobIOBusLogicalState logical, ref RobotStudio.Services.RobApi.RobIOBusPhysicalState physical)
        {
            try
            {
                // Result blocks until the properties arrive, and a failure surfaces as an
                // AggregateException. The bus is looked up by the last URL segment.
                RobotStudio.Services.RobApi.RobIOBusProperties prop = _robControllerConnection.IO.GetIOBusProperties(_url.LastPartAsName).Result;
                logical = prop.LogicalState;
                physical = prop.PhysicalState;
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        /// <summary>
        /// Public, so it can be used without a controller call. Every input value yields exactly
        /// one output value.
        /// </summary>
        public void TranslateState(RobotStudio.Services.RobApi.RobIOBusLogicalState logicalState, RobotStudio.Services.RobApi.RobIOBusPhysicalState physicalState, ref IOBusLogState LogicalValue, ref IOBusPhysState PhysicalValue)
        {
            // The assignments in this switch reach the caller through ref.
            switch (logicalState)
            {
                // Undefined and unmatched values both end as Unknown, e.g. Started maps to Started
                // and Undefined maps to Unknown.
                case RobotStudio.Services.RobApi.RobIOBusLogicalState.Undefined:
                    LogicalValue = IOBusLogState.Unknown;
                    break;
                case RobotStudio.Services.RobApi.RobIOBusLogicalState.Stopped:
                    LogicalValue = IOBusLogState.Stopped;
                    break;
                case RobotStudio.Services.RobApi.RobIOBusLogicalState.Started:
                    LogicalValue = IOBusLogState.Started;
                    break;
                // Catches any value not named above, such as an enum cast from an integer outside
                // the defined members.
                default:
                    LogicalValue = IOBusLogState.Unknown;
                    break;
            }
            // Six physical states are named, and only the four besides Undefined and the default
            // keep a distinct meaning, e.g. Halted maps to Halted.
            switch (physicalState)
            {
                case RobotStudio.Services.RobApi.RobIOBusPhysicalState.Undefined:
                    PhysicalValue = IOBusPhysState.Unknown;
                    break;
                case RobotStudio.Services.RobApi.RobIOBusPhysicalState.Halted:
                    PhysicalValue = IOBusPhysState.Halted;
                    break;
                case RobotStudio.Services.RobApi.RobIOBusPhysicalState.Running:
                    PhysicalValue = IOBusPhysState.Running;
                    break;
                case RobotStudio.Services.RobApi.RobIOBusPhysicalState.Error:
                    PhysicalValue = IOBusPhysState.Error;
                    break;
                case RobotStudio.Services.RobApi.RobIOBusPhysicalState.Startup:
                    PhysicalValue = IOBusPhysState.Startup;
                    break;
                case RobotStudio.Services.RobApi.RobIOBusPhysicalState.Init:
                    PhysicalValue = IOBusPhysState.Init;
                    break;
                // Any unnamed physical value maps to Unknown, so the caller always receives a
                // defined IOBusPhysState.
                default:
                    PhysicalValue = IOBusPhysState.Unknown;
                    break;
            }
        }
	}
}
