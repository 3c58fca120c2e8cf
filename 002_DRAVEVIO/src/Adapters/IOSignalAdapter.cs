/*
 * Reads and writes one I/O signal, named by the last part of the URL, through the connection's IO
 * service. Reads use GetIOSignalProperties (GetState, GetValue, GetDigitalValue) or a name search
 * (GetSignalType). Writes build a RobIOSignalValue and RobIOSignalWriteArguments and call
 * WriteIOSignal in Value, Pulse or Invert mode. Every call blocks on its task, and failures,
 * including those raised here, are rethrown through ExceptionManager.Create.
 */
using System;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics;
using RAPI = RobotStudio.Services.RobApi;


namespace Adapters
{
    internal class IOSignalAdapter : Adapter
    {
        internal IOSignalAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url)
        {
        }

        public IOSignalTypes GetSignalType()
        {
            try
            {
                // The first result whose name matches exactly (ordinal) is taken. With no match,
                // the ArgumentException below is itself passed through ExceptionManager.Create by
                // the catch.
                RAPI.RobIOSignalObject[] surIOS = Connection.IO.SearchIOSignals(InitSearchForName()).Result;
                for (int i = 0; i < surIOS.Length; i++)
                {
                    if (surIOS[i].Name.Equals(_url.LastPartAsName, StringComparison.Ordinal))
                    {
                        return IOSignalTypeConverter.Convert(surIOS[i].Type);
                    }
                }
              
                throw new ArgumentException(string.Empty, "type");
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public float GetValue()
        {
           // Goes through GetState and so through RobGetProperties, which increments _reqCounter;
           // GetDigitalValue reads the properties directly and does not.
           return GetState().LogicalValue.Value;
        }

        public uint GetDigitalValue()
        {
            try
            {
                return Connection.IO.GetIOSignalProperties(_url.LastPartAsName).Result.LogicalValue.DigitalValue;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        /// <summary>
        /// digital chooses which field is written. DigitalValue receives the float cast to uint,
        /// which drops the fraction, e.g. 1.7 becomes 1; AnalogValue receives the float as given.
        /// Write arguments stay at their defaults, and inputAsPhysical and log are passed through
        /// to WriteIOSignal.
        /// </summary>
        public void SetValue(float value, bool digital, bool inputAsPhysical, bool log)
        {
            try
            {
                RAPI.RobIOSignalValue sigVal = new RAPI.RobIOSignalValue();
                sigVal.IsDigital = digital;
                RAPI.RobIOSignalWriteArguments robArgs = new RAPI.RobIOSignalWriteArguments();

                if (digital)
                {
                    sigVal.DigitalValue =(uint)value;
                }
                else
                {

                    sigVal.AnalogValue = value;
                }
                Connection.IO.WriteIOSignal(_url.LastPartAsName,RAPI.RobIOSignalWriteMode.Value, sigVal, robArgs,  inputAsPhysical,  log).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }


        public void SetDigitalValue(uint value, bool inputAsPhysical, bool log)
        {
            try
            {
                RAPI.RobIOSignalValue sigVal = new RAPI.RobIOSignalValue();
                sigVal.IsDigital = true;
                RAPI.RobIOSignalWriteArguments robArgs = new RAPI.RobIOSignalWriteArguments();
                sigVal.DigitalValue = value;

                Connection.IO.WriteIOSignal(_url.LastPartAsName, RAPI.RobIOSignalWriteMode.Value, sigVal, robArgs, inputAsPhysical, log).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }


        public IOSignalStateInfo GetState()
        {
            RAPI.RobIOSignalValue logicalValue = new RAPI.RobIOSignalValue();
            RAPI.RobIOSignalValue physicalValue = new RAPI.RobIOSignalValue();
            RAPI.RobIOSignalLogicalState state =RAPI.RobIOSignalLogicalState.Unknown;
            RobGetProperties(out state, out logicalValue, out physicalValue);
            return new IOSignalStateInfo(state, logicalValue, physicalValue);
        }

        /// <summary>
        /// Writes a single pulse with value 1 and no delay. A positive duration sets both the
        /// active and passive lengths, e.g. 50 gives 50 and 50; zero or a negative value falls back
        /// to 200 for both.
        /// </summary>
        public void Pulse(int duration, bool inputAsPhysical, bool log)
        {
            try
            {
                RAPI.RobIOSignalValue sigVal = new RAPI.RobIOSignalValue();
                sigVal.IsDigital = true;
                sigVal.DigitalValue = 1;
                RAPI.RobIOSignalWriteArguments robArgs = new RAPI.RobIOSignalWriteArguments();
                robArgs.Delay = 0;
                
                if (duration>0)
                {
                    robArgs.ActivePulseLength = duration;
                    robArgs.PassivePulseLength = duration;
                }
                else
                {
                    robArgs.ActivePulseLength = 200;
                    robArgs.PassivePulseLength = 200;
                }
                robArgs.PulseNo = 1;
                _reqCounter++;
                Connection.IO.WriteIOSignal(_url.LastPartAsName,RAPI.RobIOSignalWriteMode.Pulse, sigVal, robArgs, inputAsPhysical, log).Wait();

            }
            catch (Exception e)

            {
                throw ExceptionManager.Create(e);
            }
        }

        public void Invert(bool inputAsPhysical, bool log)
        {
            try
            { 
                RAPI.RobIOSignalValue sigVal = new RAPI.RobIOSignalValue();
                sigVal.IsDigital = true;
                RAPI.RobIOSignalWriteArguments robArgs =new RAPI.RobIOSignalWriteArguments();

                // Invert mode is sent with only IsDigital set on the value and default write
                // arguments.
                Connection.IO.WriteIOSignal(_url.LastPartAsName, RAPI.RobIOSignalWriteMode.Invert, sigVal, robArgs, inputAsPhysical, log).Wait();
                
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        /// <summary>
        /// Builds the by-name search used by GetSignalType; the caller still compares each result's
        /// name exactly before accepting it.
        /// </summary>
        private RAPI.RobIOSignalSearchProperties InitSearchForName()
        {
            return new RAPI.RobIOSignalSearchProperties()
            {
                Method = RAPI.RobIOSignalSearchMethod.ByName,
                Name = _url.LastPartAsName
            };
        }
 

       /// <summary>
       /// Fills all three out values from one GetIOSignalProperties call and increments _reqCounter
       /// first, so a request that fails is still counted.
       /// </summary>
       private void RobGetProperties(out RAPI.RobIOSignalLogicalState state, out RAPI.RobIOSignalValue logical, out RAPI.RobIOSignalValue physical)
        {
            try
            {
                _reqCounter++;
                RAPI.RobIOSignalProperties propRobIOSignal = Connection.IO.GetIOSignalProperties(_url.LastPartAsName).Result;         
                state = propRobIOSignal.LogicalState;
                logical = propRobIOSignal.LogicalValue;
                physical = propRobIOSignal.PhysicalValue;
            }
            catch(Exception e)
            {
               throw ExceptionManager.Create(e);
            }

        }
    }
}
