using System;
using System.IO;
using System.Xml;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using RobotStudio.Services.RobApi;
using RobotException = RobotStudio.Services.RobApi.RobApiException;

namespace Adapters
{
	/// <summary>
	/// Summary description for IOSignal.
	/// </summary>
	[CLSCompliant(false)]
	public class IOSignal : Adapter
    {
        private RobotStudio.Services.RobApi.RobControllerConnection _robControllerConnection;
        /// <summary>
		/// IOSignal Constructor. Inherits from Adapter
		/// </summary>
		/// <param name="url"></param>
		public IOSignal(Url url): base (url)
		{
            _url = url;
			// The connection key is the second '/' segment of the URL.
			_robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
		}

		/// <summary>
		/// Retrieves the IO signal type
		/// </summary>
		/// <returns>The IO signal type</returns>
		public IOSignalTypes GetSignalType()
        {

            try
            {
                // A name search can return several matches, so an exact name comparison picks the
                // right signal.
                RobotStudio.Services.RobApi.RobIOSignalObject[] list = _robControllerConnection.IO.SearchIOSignals(InitSearchForName()).Result;
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i].Name.Equals(_url.LastPartAsName))
                    {
                        return IOSignalTypeConverter.Convert(list[i].Type);
                    }
                }
                // A signal that is not found is raised inside the try block, so the catch below
                // takes its own HResult, as it has no InnerException.
                throw new ArgumentException(String.Empty, "type");
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
		}

		/// <summary>
		/// Retrieves the IO signal value
		/// </summary>
		/// <returns>The IO signal value</returns>
		public float GetValue()
        {
			// Reads the logical value of the signal.
			return GetState().LogicalValue.Value;
		}

		/// <summary>
		/// Retrieves the IO signal digital value
		/// </summary>
		/// <returns>The IO signal digital value</returns>
		public uint GetDigitalValue()
        {
            try
            {
                RobotStudio.Services.RobApi.RobIOSignalProperties prop = _robControllerConnection.IO.GetIOSignalProperties(_url.LastPartAsName).Result;
                return prop.LogicalValue.DigitalValue;
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
		}

		/// <summary>
		/// Sets the IO signal value
		/// </summary>
		/// <param name="value">The new IO signal value</param>
		/// <param name="digital">True if the value is digital</param>
		/// <param name="inputAsPhysical">True if the signal value is to be written to the physical value of the IO signal, False if it 
		/// is to be written to the logical value of the IO signal.</param>
		public void SetValue(float value, bool digital, bool inputAsPhysical)
        {
            try
            {
                RobotStudio.Services.RobApi.RobIOSignalValue var = new RobotStudio.Services.RobApi.RobIOSignalValue();
                var.IsDigital = digital;

                RobotStudio.Services.RobApi.RobIOSignalWriteArguments arg = new RobotStudio.Services.RobApi.RobIOSignalWriteArguments();
                if (digital)
                {
                    // The cast truncates toward zero, so 1.9 gives 1. A negative or NaN value
                    // gives an undefined result.
                    var.DigitalValue = (uint)value;
                }
                else
                {
                    var.AnalogValue = value;
                }
                _robControllerConnection.IO.WriteIOSignal(_url.LastPartAsName, RobotStudio.Services.RobApi.RobIOSignalWriteMode.SetValue, var, arg, inputAsPhysical).Wait();
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

		/// <summary>
		/// Sets the IO signal digital value
		/// </summary>
		/// <param name="value">The new IO signal digital value</param>
		/// <param name="inputAsPhysical">True if the signal digital value is to be written to the physical digital 
		/// value of the IO signal, False if it is to be written to the logical digital value of the IO signal</param>
		public void SetDigitalValue(uint value, bool inputAsPhysical)
        {
            try
            {
                RobotStudio.Services.RobApi.RobIOSignalValue var = new RobotStudio.Services.RobApi.RobIOSignalValue();
                var.IsDigital = true;

                RobotStudio.Services.RobApi.RobIOSignalWriteArguments arg = new RobotStudio.Services.RobApi.RobIOSignalWriteArguments();

                var.DigitalValue = value;

                _robControllerConnection.IO.WriteIOSignal(_url.LastPartAsName, RobotStudio.Services.RobApi.RobIOSignalWriteMode.SetValue, var, arg, inputAsPhysical).Wait();
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
		}

		/// <summary>
		/// Retrieves the IO signal state, for both the physical and logical value
		/// </summary>
		/// <returns>The IO state condition</returns>
		public IOSignalStateInfo GetState()
        {
			RobIOSignalValue logical = new RobIOSignalValue();
			RobIOSignalValue physical = new RobIOSignalValue();
			RobIOSignalLogicalState state = RobIOSignalLogicalState.Undefined;
            RobGetProperties(out state, out logical, out physical);
            return (new IOSignalStateInfo(state, logical, physical));
		}

		/// <summary>
		/// Pulses a digital IO signal
		/// </summary>
		/// <param name="duration">The given duration (in milliseconds)</param>
		/// <param name="inputAsPhysical">True if the signal value is to be pulsed to the physical value of the IO signal, 
		/// False if it is to be pulsed to the logical value of the IO signal</param>
		public void Pulse(int duration, bool inputAsPhysical)
        {
            try
            {
                RobotStudio.Services.RobApi.RobIOSignalValue inVal = new RobotStudio.Services.RobApi.RobIOSignalValue();
                inVal.IsDigital = true;
                // The pulse starts by driving the signal to 1.
                inVal.DigitalValue = 1;


                RobotStudio.Services.RobApi.RobIOSignalWriteArguments arg = new RobotStudio.Services.RobApi.RobIOSignalWriteArguments();

                arg.Delay = 0;

                // Active and passive lengths are the same. A duration of zero or less falls back
                // to 200 ms for each.
                if (duration > 0)
                {
                    arg.ActivePulseLength = duration;
                    arg.PassivePulseLength = duration;
                }
                else
                {
                    arg.ActivePulseLength = 200;
                    arg.PassivePulseLength = 200;
                }
                // Exactly one pulse is sent.
                arg.PulseNo = 1;

                // Each pulse request adds to the shared static request counter.
                _reqCounter++;

                _robControllerConnection.IO.WriteIOSignal(_url.LastPartAsName, RobotStudio.Services.RobApi.RobIOSignalWriteMode.Pulse, inVal, arg, inputAsPhysical).Wait();
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
		}

		/// <summary>
		/// Inverses an IO signal
		/// </summary>
		/// <param name="inputAsPhysical">True if the IO signal state is inverted based on the value of the physical IO signal, 
		/// False if it is inverted based on the value of the logical IO signal</param>
		public void Invert(bool inputAsPhysical)
        {
            try
            {
                RobotStudio.Services.RobApi.RobIOSignalValue inVal = new RobotStudio.Services.RobApi.RobIOSignalValue();
                // No value is set; invert mode only flips the signal's current state.
                inVal.IsDigital = true;

                RobotStudio.Services.RobApi.RobIOSignalWriteArguments arg = new RobotStudio.Services.RobApi.RobIOSignalWriteArguments();

                _robControllerConnection.IO.WriteIOSignal(_url.LastPartAsName, RobotStudio.Services.RobApi.RobIOSignalWriteMode.Invert, inVal, arg, inputAsPhysical).Wait();
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
		}

		public XmlTextReader GetConfigReader()
		{
			// Always throws.
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");
		}

		protected EventId GetRobSubscribe(EventId id)
		{
			// Always throws.
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");
		}

        #region Helper methods

         /// <summary>
         /// Builds a search by name for the signal that is the last part of the URL.
         /// </summary>
         private RobotStudio.Services.RobApi.RobIOSignalSearchProperties InitSearchForName()
        {
            RobotStudio.Services.RobApi.RobIOSignalSearchProperties propRobIOSignalSearch = new RobotStudio.Services.RobApi.RobIOSignalSearchProperties();
            propRobIOSignalSearch.Method = RobotStudio.Services.RobApi.RobIOSignalSearchMethod.Name;
            propRobIOSignalSearch.Name = _url.LastPartAsName;
            return propRobIOSignalSearch;
        }
        #endregion

        private void RobGetProperties(out RobotStudio.Services.RobApi.RobIOSignalLogicalState state, out RobotStudio.Services.RobApi.RobIOSignalValue logical, out RobotStudio.Services.RobApi.RobIOSignalValue physical)
        {
            try
            {
                // Each properties read adds to the shared static request counter.
                _reqCounter++;
                RobotStudio.Services.RobApi.RobIOSignalProperties prop = _robControllerConnection.IO.GetIOSignalProperties(_url.LastPartAsName).Result;
                state = prop.LogicalState;
                logical = prop.LogicalValue;
                physical = prop.PhysicalValue;
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        public uint Subscribe(EventId eventID, object sender, EventHandler<IOSignalStateInfo> handler, bool highPriority)
		{
            try
            {
                // Only IOSignalChanged is subscribed to; any other id returns 0.
                if (eventID == EventId.IOSignalChanged)
                {
                    return _robControllerConnection.IO.SubscribeOnIOSignal(_url.LastPartAsName, highPriority, new Action<string, RobotStudio.Services.RobApi.RobIOSignalValue, RobotStudio.Services.RobApi.RobIOSignalLogicalState>(delegate(string signalName, RobotStudio.Services.RobApi.RobIOSignalValue value, RobotStudio.Services.RobApi.RobIOSignalLogicalState state)
                        {
                            // The notification carries no physical value, so the handler gets an
                            // empty physical value.
                            handler(sender, new IOSignalStateInfo(state, value, new RobotStudio.Services.RobApi.RobIOSignalValue()));
                        })).Result;
                }
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
			return 0;
		}
	}
}
