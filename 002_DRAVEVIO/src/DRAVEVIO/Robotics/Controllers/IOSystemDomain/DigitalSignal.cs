/*
 * Presents a digital signal as an on/off value fixed to the range 0..1, built on Signal with the
 * digital flag set. It forwards pulse, invert, set and reset commands to the internal signal
 * together with the signal's InputAsPhysical and Log options.
 */
using DRAVEVIO.Robotics.Controllers;


namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
	public sealed class DigitalSignal : Signal, INamedObject
	{
		public DigitalSignal(Controller controller, string name) : base(controller, name, true)
		{
		}
		
		public bool IsSet
		{
	  		get
	  		{
	  			// Any positive value counts as set.
	  			return Value > 0f;
	  		}
		}
	  					
		public override float MaxValue
		{
		  	get
		  	{
		  		return 1f;
		  	}
		}
		public override float MinValue
		{
		  	get
		  	{
		  		return 0f;
		  	}
		}
		
		public void Pulse()
		{
			Pulse(-1);
		}
		public void Pulse(int time)
		{
		  	using (GetContext(InternalSignal.Controller))
		  	{
		  		// A zero or negative time, including the -1 from the parameterless overload, uses
		  		// the internal pulse call that takes no length.
		  		if (time > 0)
		  		{
		  			InternalSignal.Pulse(time, InputAsPhysical, Log);
			  		return;
		  		}
		  		InternalSignal.Pulse(InputAsPhysical, Log);
		  	}
		}
		
		public void Invert()
		{
		  	using (GetContext(InternalSignal.Controller))
		  	{
		  		InternalSignal.Invert(InputAsPhysical, Log);
		  	}
		}
		
		public void Set()
		{
		  	using (CurrentContext)
		  	{
		  		InternalSignal.SetValue(1f, true, InputAsPhysical, Log);
		  	}
		}
		
		public void Reset()
		{
		  	using (CurrentContext)
		  	{
		  		InternalSignal.SetValue(0f, true, InputAsPhysical, Log);
		  	}
		}
		
		public int Get()
		{
		  	// Truncates toward zero, so 1.0 gives 1 and 0.0 gives 0.
		  	return (int)Value;
		}
	}
}
