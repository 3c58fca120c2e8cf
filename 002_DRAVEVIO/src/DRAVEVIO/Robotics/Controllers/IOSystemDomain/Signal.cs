/*
 * Defines the common base for I/O signals, along with their collection, their factory, a snapshot
 * of a signal's state and the argument passed on signal changes. SignalFactory creates each Signal
 * by picking the subclass from the internal type flags and then attaching the internal signal.
 * Most property reads and writes then go through that internal signal inside the controller's
 * current context, and writes carry the signal's InputAsPhysical and Log options along. Change
 * handlers are registered with the controller's event server by signal name.
 * SignalChangedEventArgs turns a raw signal value and logical state into a SignalState.
 */
using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal;
using Adapters;
using RobotStudio.Services.RobApi;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{		
	public abstract class Signal : SDKControllerBoundBase, INamedObject 
	{
		/// <summary>
		/// Fixed at construction and passed as the digital flag of every base Value write.
		/// </summary>
		private bool _digital;
		private DRAVEVIO.Robotics.Controllers.Internal.IOSignalInternal _signal;
		private bool _inputAsPhysical;

		/// <summary>
		/// Assigned by SignalFactory right after construction. Every member that reads or writes
		/// the controller goes through it, so it must be set first.
		/// </summary>
		internal DRAVEVIO.Robotics.Controllers.Internal.IOSignalInternal InternalSignal
		{
			get
			{
				return _signal;
			}
			set
			{
				_signal = value;
			}
		}

		
		/// <summary>
		/// DigitalSignal passes true here, while AnalogSignal and GroupSignal use the two-argument
		/// constructor, which passes false.
		/// </summary>
		protected internal Signal(Controller controller, string name, bool digital) : base(controller, name) 
		{
			_digital = digital;
		}		
		
		protected internal Signal(Controller controller, string name) : this(controller, name, false)
		{
		}	
		
		public virtual float Value
		{		  	
		  	get
		  	{
		  		using (CurrentContext)
		  		{
		  			return InternalSignal.GetValue();
		  		}
		  	}
		  	set
		  	{
		  		using (CurrentContext) 
		  		{
		  			InternalSignal.SetValue(value, _digital, InputAsPhysical, Log);		  			
		  		}
		  	}
		  		
		}
		
		/// <summary>
		/// Only stored locally, and handed to each write, pulse and invert call on the internal
		/// signal rather than sent on its own.
		/// </summary>
		public bool InputAsPhysical
		{
		  	get
		  	{
		  		return _inputAsPhysical;
		  	}
		  	set
		  	{	
		  		_inputAsPhysical = value;		  		
		  	}
		}
		
		/// <summary>
		/// Like InputAsPhysical, this is only stored here and forwarded with each write.
		/// </summary>
		public bool Log
		{
		  	get;
		  	set;		  	
		}
		
		
		public virtual SignalState State {

			get
			{
				using (CurrentContext)
				{
					return InternalSignal.GetSignalState();
				}
			}
		}
		
		public virtual float MaxValue
		{
		  	get
		  	{
		  		using (CurrentContext)
		  		{
		  			return InternalSignal.MaxValue;
		  		}
		  	}
		}

		public virtual float MinValue
		{
		  	get
		  	{
		  		using (CurrentContext)
		  		{
		  			return InternalSignal.MinValue;
		  		}
		  	}
		}
		
		public virtual string Unit
		{
		  	get
		  	{
		  		using (CurrentContext)
		  		{
		  			return InternalSignal.Unit;
		  		}
		  	}
		}

		public virtual SignalType Type
		{
			get
			{
				using (CurrentContext)
				{				
					SignalType result = SignalType.Unknown;
					// Masks off everything but the kind flags, so a type with two kinds set, such
					// as Analog | Digital, matches no case and stays Unknown. The direction is
					// decided the same way from Input and Output.
					switch(InternalSignal.Type & (IOSignalTypes.Analog | IOSignalTypes.Digital | IOSignalTypes.Group))
					{
						case IOSignalTypes.Analog:
							switch(InternalSignal.Type & (IOSignalTypes.Input | IOSignalTypes.Output))
							{
								case IOSignalTypes.Input:
									result = SignalType.AnalogInput;
									break;
								case IOSignalTypes.Output:
									result = SignalType.AnalogOutput;
									break;
								default:
									break;
							}
							break;
		
						case IOSignalTypes.Digital:
							switch(InternalSignal.Type & (IOSignalTypes.Input | IOSignalTypes.Output))
							{
								case IOSignalTypes.Input:
									result = SignalType.DigitalInput;
									break;
								case IOSignalTypes.Output:
									result = SignalType.DigitalOutput;
									break;
								default:
									break;
							}
							break;
						case IOSignalTypes.Group:
							switch(InternalSignal.Type & (IOSignalTypes.Input | IOSignalTypes.Output))
							{
								case IOSignalTypes.Input:
									result = SignalType.GroupInput;
									break;
								case IOSignalTypes.Output:
									result = SignalType.GroupOutput;
									break;
								default:
									break;
							}
							break;
	
						default: 
							break;
					}						
					return result;
				}
			}
		}

		/// <summary>
		/// Adding a handler subscribes at normal priority; call Subscribe directly to choose
		/// another priority.
		/// </summary>
		public event EventHandler<SignalChangedEventArgs> Changed
		{
			add
			{										
				Subscribe(value, EventPriority.Normal);				
			}
			remove
			{
				Unsubscribe(value);
			}
		}		

		public void Subscribe(EventHandler<SignalChangedEventArgs> handler, EventPriority priority)
		{
			using (CurrentContext)
			{
				// Registration is keyed by Name and also passes this signal object along.
				InternalController.EventServer.SubscribeIOSignal(this, Name, priority, handler);
			}
		}
		
		public void Unsubscribe(EventHandler<SignalChangedEventArgs> handler)
		{
			using (CurrentContext)
			{
				InternalController.EventServer.UnsubscribeIOSignal(Name, handler);
			}
		}
	}
	
	public class SignalCollection : DRAVEVIO.Robotics.Controllers.Internal.EnumerableTCollectionBase<Signal>
	{
		public SignalCollection()
		{
		}
		
		/// <summary>
		/// Uses as, so an item that is not a Signal reads as null instead of throwing.
		/// </summary>
		public Signal this[int index]
		{
			get
			{
				return (List[index] as Signal);
			}
			set
			{
				List[index] = value;
			}
		}
		public int Add(Signal value)
		{		
			return List.Add(value);
		}
		public int IndexOf(Signal value)
		{
			return List.IndexOf(value);
		}
		public void Insert(int index, Signal value)
		{
			List.Insert(index, value);
		}
		public void Remove(Signal value)
		{
			List.Remove(value);
		}
		public bool Contains(Signal value)
		{
			return List.Contains(value);
		}
	}
	
	internal sealed class SignalFactory
	{
		private Controller _controller;

		public SignalFactory(Controller controller)
		{
			_controller = controller;
		}
		
		public Signal Create(string name, DRAVEVIO.Robotics.Controllers.Internal.IOSignalInternal internalSignal, IOSignalTypes type)
		{
			Signal signal = null;
			// Only the kind flags decide the subclass; the direction flags are ignored here and
			// read later through Type.
			switch(type & (IOSignalTypes.Analog | IOSignalTypes.Digital | IOSignalTypes.Group))
			{
				case IOSignalTypes.Analog:
					signal = new AnalogSignal(_controller, name);
					break;
				case IOSignalTypes.Digital:
					signal = new DigitalSignal(_controller, name);		
					break;
				case IOSignalTypes.Group:
					signal = new GroupSignal(_controller, name);
					break;
				default:
					// A type with none of Analog, Digital and Group, or with more than one of
					// them, lands here.
					throw new ArgumentException(string.Format(DRAVEVIO.Robotics.Controllers.Properties.Resources.SignalTypeNotValid, type));
			}
			// The internal signal is attached after construction, so the subclass constructors
			// cannot rely on InternalSignal.
			signal.InternalSignal = internalSignal;
			return signal;
		}
		
		public SignalCollection Create(System.Collections.IEnumerable signals)
		{
			SignalCollection signalCollection = new SignalCollection();
			// Each element must be an IOSignalInternal. One element of an unsupported type aborts
			// the whole collection with the factory's ArgumentException.
			foreach (DRAVEVIO.Robotics.Controllers.Internal.IOSignalInternal internalSignal in signals)
			{
				signalCollection.Add(Create(internalSignal.Name, internalSignal, internalSignal.Type)); 
			}
			return signalCollection;
		}
	}
	
	public struct SignalState
	{
		private float _value;
		private bool _simulated;
		private SignalQuality _quality; 
		
		internal SignalState(float value, bool simulated, SignalQuality quality)
		{
			_value = value;
			_simulated = simulated;
			_quality = quality;
		}
		
		public float Value
		{
			get
			{
				return _value;
			}
		}
		
		public bool Simulated
		{
		  	get
		  	{
		  		return _simulated;
		  	}
		}
		
		public SignalQuality Quality
		{
			get
			{
				return _quality;
			}
		}
		
		public bool Equals(SignalState state)
		{
		  	// Compares the float value with ==, so NaN never equals itself and 0 equals -0.
		  	return _value == state._value && _simulated == state._simulated && _quality == state._quality;
		}
		
		/// <summary>
		/// Unboxes obj; a null or non-SignalState argument gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
		  	return obj is SignalState && Equals((SignalState)obj);
		}
		public override int GetHashCode()
		{
		  	return base.GetHashCode();
		}
		
		public static bool operator ==(SignalState s1, SignalState s2)
		{
		  	// Both operators defer to the typed Equals.
		  	return s1.Equals(s2);
		}
		public static bool operator !=(SignalState s1, SignalState s2)
		{
		  	return !s1.Equals(s2);
		}
	}
	
	public class SignalChangedEventArgs : EventArgs
	{
		public string SignalName { get; internal set; }
		
		private SignalState _newSignalState;
		
		internal SignalChangedEventArgs(string name, RobIOSignalValue value, RobIOSignalLogicalState state)
		{
			SignalName = name;
			// Digital signals take DigitalValue and all others AnalogValue, so one float carries
			// both. Simulated is true only when the logical state is Blocked, and the raw quality
			// is cast directly to SignalQuality.
			_newSignalState = new SignalState(value.IsDigital ? value.DigitalValue : value.AnalogValue, 
			                                  state == RobIOSignalLogicalState.Blocked,
			                                  (SignalQuality)value.Quality);
		}

		/// <summary>
		/// Leaves SignalName null and NewSignalState at default(SignalState), which has a value of
		/// 0 and Simulated false.
		/// </summary>
		public SignalChangedEventArgs()
		{
		}

		public SignalState NewSignalState
		{
			get
			{
				return _newSignalState;
			}
		}
	}
}
