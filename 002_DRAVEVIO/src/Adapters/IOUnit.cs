/*
 * Exposes one I/O unit on a robot controller: it reads the unit's input and output data, writes
 * masked input bits, reports logical and physical state and subscribes to state changes. Every
 * call blocks on a RobApi task. Failures are rethrown through ExceptionManager, using the HResult
 * of the inner exception. The unit is addressed from its Url: segment 1 selects the controller
 * connection, and segment 4 plus the last part name the unit. State arrives in two ways. GetState
 * queries the controller at once, while Subscribe callbacks cache the latest states in fields that
 * UnpackProperties reads after the handler is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Internal;

namespace Adapters
{
    [CLSCompliant(false)] 
    public class IOUnit : Adapter
    {
        /// <summary>
        /// Latest states delivered by the LogicalAndPhysicalState subscription; they hold their
        /// enum defaults until the first callback arrives.
        /// </summary>
        RobIOUnitLogicalState logState;
        RobIOUnitPhysicalState phyState;

        /// <summary>
        /// A separate copy for the IOUnitStateBitChanged subscription, so the two subscriptions
        /// never overwrite each other's cached state.
        /// </summary>
        RobIOUnitLogicalState logStateForBit;
        RobIOUnitPhysicalState phyStateForBit;

        private RobControllerConnection _robControllerConnection;

        public IOUnit(Url url)
            : base(url)
        {
            _url = url;
            // Index 1 of the '/'-split Url names the controller: for "a/b/c", Split gives
            // ["a","b","c"] and "b" is used.
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }

        #region Interface

        /// <summary>
        /// Writes a masked input value(bit/bits) to an I/O Unit bus.
        /// </summary>
        /// <param name="startAt">A zero indexed short starting position.</param>
        /// <param name="data">Data that will be added into Input Data buffer.</param>
        /// <param name="mask">Value that indicates which data bits that will be used.</param>
        public void WriteInputData(int startAt, uint data, uint mask)
        {
            try
            {
                // Wait blocks until the write finishes, and its failures arrive wrapped in an
                // AggregateException, which is why the catch reads InnerException. Only the last
                // Url part is passed here, while the reads also pass segment 4.
                _robControllerConnection.IO.WriteInputData(_url.LastPartAsName, startAt, data, mask).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        /// <summary>
        /// Queries the controller now instead of using the cached subscription state, then converts
        /// both RobApi states into the library's own enums.
        /// </summary>
        public IOUnitStateInfo GetState()
        {
            RobIOUnitProperties properties = RobGetProperties();
            IOUnitStateInfo setState = TranslateState(properties.LogicalState, properties.PhysicalState);

            return setState;
        }

        public RobIOUnitProperties RobGetProperties()
        {
            try
            {
                var properties = _robControllerConnection.IO.GetIOUnitProperties(_url.ToString().Split('/')[4], _url.LastPartAsName).Result;
                return properties;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        /// <summary>
        /// Returns the state cached by the latest callback of the matching subscription; any other
        /// event id yields Unknown/Unknown. Call it from the handler raised by Subscribe, right
        /// after the fields were written.
        /// </summary>
        public IOUnitStateInfo UnpackProperties(EventId eventID)
        {
            IOUnitStateInfo iOUnitStateInfo = new IOUnitStateInfo(DRAVEVIO.Robotics.Internal.IOUnitLogState.Unknown, DRAVEVIO.Robotics.Internal.IOUnitPhysState.Unknown);
            if (eventID.Equals(EventId.LogicalAndPhysicalState))
                iOUnitStateInfo = TranslateState(logState, phyState);
            else if (eventID.Equals(EventId.IOUnitStateBitChanged))
                iOUnitStateInfo = TranslateState(logStateForBit, phyStateForBit);

            return iOUnitStateInfo;
        }

        public List<IOUnitData> ReadOutputData()
        {
            try
            {
                // Result blocks until the read completes. Each raw record is passed to the
                // factory, and the list the factory has built up is returned.
                RobIOUnitData[] robData = _robControllerConnection.IO.ReadOutputData(_url.ToString().Split('/')[4], _url.LastPartAsName).Result;
                IOUnitDataFactory factory = new IOUnitDataFactory();
                foreach (RobIOUnitData item in robData)
                    factory.Create(item);
                return factory.ToList();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        public List<IOUnitData> ReadInputData()
        {
            try
            {
                RobIOUnitData[] robData = _robControllerConnection.IO.ReadInputData(_url.ToString().Split('/')[4], _url.LastPartAsName).Result;
                IOUnitDataFactory factory = new IOUnitDataFactory();
                foreach (RobIOUnitData item in robData)
                    factory.Create(item);
                return factory.ToList();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Maps each RobApi value to the internal value of the same name, and anything not listed
        /// falls to Unknown. Example: Enabled with Running gives Enabled/Running.
        /// </summary>
        IOUnitStateInfo TranslateState(RobIOUnitLogicalState logicalState, RobIOUnitPhysicalState physicalState)
        {
            //Default
            IOUnitStateInfo iOUnitStateInfo = new IOUnitStateInfo(DRAVEVIO.Robotics.Internal.IOUnitLogState.Unknown, DRAVEVIO.Robotics.Internal.IOUnitPhysState.Unknown);

            //logical state
            switch (logicalState)
            {
                case RobIOUnitLogicalState.Unknown:
                    iOUnitStateInfo.LogicalValue = DRAVEVIO.Robotics.Internal.IOUnitLogState.Unknown;
                    break;

                case RobIOUnitLogicalState.Disabled:
                    iOUnitStateInfo.LogicalValue = DRAVEVIO.Robotics.Internal.IOUnitLogState.Disabled;
                    break;

                case RobIOUnitLogicalState.Enabled:
                    iOUnitStateInfo.LogicalValue = DRAVEVIO.Robotics.Internal.IOUnitLogState.Enabled;
                    break;

                default:
                    iOUnitStateInfo.LogicalValue = DRAVEVIO.Robotics.Internal.IOUnitLogState.Unknown;
                    break;
            }

            //physical state
            switch (physicalState)
            {
                case RobIOUnitPhysicalState.Deactivated:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Deactivated;
                    break;

                case RobIOUnitPhysicalState.Error:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Error;
                    break;

                case RobIOUnitPhysicalState.Init:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Init;
                    break;

                case RobIOUnitPhysicalState.Running:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Running;
                    break;

                case RobIOUnitPhysicalState.Startup:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Startup;
                    break;

                case RobIOUnitPhysicalState.Unconfigured:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Unconfigured;
                    break;

                case RobIOUnitPhysicalState.Unconnected:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Unconnected;
                    break;

                case RobIOUnitPhysicalState.Unknown:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Unknown;
                    break;

                default:
                    iOUnitStateInfo.PhysicalValue = DRAVEVIO.Robotics.Internal.IOUnitPhysState.Unknown;
                    break;
            }

            return iOUnitStateInfo;
        }
        #endregion


        /// <summary>
        /// Registers one of two controller subscriptions and returns the id RobApi gives back. Any
        /// other event id returns 0 (uint.MinValue) without subscribing. Result blocks until
        /// registration completes.
        /// </summary>
        public uint Subscribe(EventId eventID, object sender, EventHandler handler, bool highPriority)
        {
            try
            {
                if (eventID == EventId.LogicalAndPhysicalState)
                    return _robControllerConnection.IO.SubscribeOnIOUnitState(_url.ToString().Split('/')[4], _url.LastPartAsName, highPriority, new Action<RobIOUnitProperties>((robIOUnitProperties) =>
                    {
                        //Store the new states persistently
                        logState = robIOUnitProperties.LogicalState;
                        // The fields are written before the handler runs, so a handler that calls
                        // UnpackProperties sees this callback's state; the EventArgs passed carry
                        // no data.
                        phyState = robIOUnitProperties.PhysicalState;

                        handler(sender, new EventArgs()); //throw event
                    })).Result;

                else if (eventID == EventId.IOUnitStateBitChanged)
                    return _robControllerConnection.IO.SubscribeOnIOUnitStateAndBitValues(_url.ToString().Split('/')[4], _url.LastPartAsName, highPriority, new Action<RobIOUnitProperties>((robIOUnitProperties) =>
                    {
                        //Store the new states persistently
                        logStateForBit = robIOUnitProperties.LogicalState;
                        phyStateForBit = robIOUnitProperties.PhysicalState;

                        handler(sender, new EventArgs()); //throw event
                    })).Result;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }

            return uint.MinValue;
        }
    }
}
