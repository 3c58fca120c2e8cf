/*
 * Reads the state of one I/O bus, named by the last part of the URL, and converts it from the
 * RobApi enums into the library's own IOBusLogState and IOBusPhysState values. GetState fetches
 * both states through RobGetProperties, which blocks on the connection's IO service. It then maps
 * them with TranslateState into an IOBusStateInfo.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using System;
using RAPI = RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;

namespace Adapters
{
    internal class IOBusAdapter : Adapter
    {
        internal IOBusAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url)
        {
        }

        public IOBusStateInfo GetState()
        {
            // Both states start as Unknown and are overwritten only when the property read
            // succeeds; a failed read throws instead of returning.
            RAPI.RobIOBusLogicalState state = RAPI.RobIOBusLogicalState.Unknown;
            RAPI.RobIOBusPhysicalState phys = RAPI.RobIOBusPhysicalState.Unknown;
            RobGetProperties(ref state, ref phys);
            IOBusLogState LogicalValue = IOBusLogState.Unknown;
            IOBusPhysState PhysicalValue = IOBusPhysState.Unknown;
           
            TranslateState(state, phys, ref LogicalValue, ref PhysicalValue);
            return new IOBusStateInfo(LogicalValue, PhysicalValue);
        }

        /// <summary>
        /// Writes the bus's logical and physical states into the ref arguments from one
        /// GetIOBusProperties call. When the call fails, they are left untouched and the wrapped
        /// exception is thrown.
        /// </summary>
        public void RobGetProperties(ref RAPI.RobIOBusLogicalState logical, ref RAPI.RobIOBusPhysicalState physical)
        {
            try
            {
               RAPI.RobIOBusProperties propRobIOBus = Connection.IO.GetIOBusProperties(_url.LastPartAsName).Result;
               logical = propRobIOBus.LogicalState;
               physical  =  propRobIOBus.PhysicalState;
            }
            catch(Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }
        /// <summary>
        /// Maps each RobApi state to the member of the same name, e.g. Started and Halted give
        /// IOBusLogState.Started and IOBusPhysState.Halted. Any value not listed, in either enum,
        /// becomes Unknown, so both outputs are always assigned.
        /// </summary>
        public void TranslateState(RAPI.RobIOBusLogicalState logicalState,
                                   RAPI.RobIOBusPhysicalState physicalState,
                                   ref IOBusLogState LogicalValue,
                                   ref IOBusPhysState PhysicalValue
                                  )

        {
            switch (logicalState)
            {

                case RAPI.RobIOBusLogicalState.Unknown:
                    LogicalValue = IOBusLogState.Unknown;
                    break;
                case RAPI.RobIOBusLogicalState.Stopped:
                    LogicalValue = IOBusLogState.Stopped;
                    break;
                case RAPI.RobIOBusLogicalState.Started:
                    LogicalValue = IOBusLogState.Started;
                    break;
                default:
                    LogicalValue = IOBusLogState.Unknown;
                    break;
            }

            switch (physicalState)
            {
                case RAPI.RobIOBusPhysicalState.Unknown:
                         PhysicalValue = IOBusPhysState.Unknown;
                         break;
                case RAPI.RobIOBusPhysicalState.Halted:
                         PhysicalValue = IOBusPhysState.Halted;
                         break;
                case RAPI.RobIOBusPhysicalState.Running:
                         PhysicalValue = IOBusPhysState.Running;
                         break;
                case RAPI.RobIOBusPhysicalState.Error:
                         PhysicalValue = IOBusPhysState.Error;
                         break;
                case RAPI.RobIOBusPhysicalState.Startup:
                         PhysicalValue = IOBusPhysState.Startup;
                         break;
                case RAPI.RobIOBusPhysicalState.Init:
                         PhysicalValue = IOBusPhysState.Init;
                        break;
                 default:
                         PhysicalValue = IOBusPhysState.Unknown;
                         break;
              }

           }
    }
}
