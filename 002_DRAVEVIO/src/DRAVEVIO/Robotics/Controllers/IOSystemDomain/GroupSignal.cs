/*
 * Exposes a group signal, whose value is a whole number from 0 up to a maximum read from the
 * internal signal. It is available both as a float through the Signal members and as an unsigned
 * integer through the Group members.
 */
using System;
using DRAVEVIO.Robotics.Controllers;


namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
	
		
	public sealed class GroupSignal : Signal, INamedObject
	{
		
		public GroupSignal(Controller controller, string name) : base(controller, name)
		{
		}		
					
		public override float MaxValue
		{
			get
			{
				return (float)InternalSignal.GetGroupMaxValue();
			}
		}
		
		
		[CLSCompliant(false)]
		public uint GroupMaxValue
		{
			get
			{
				return InternalSignal.GetGroupMaxValue();
			}
		}

		public override float MinValue
		{
			get
			{
				return 0f;
			}
		}
		[CLSCompliant(false)]
		public uint GroupMinValue
		{
			get
			{
				return 0;
			}
		}
		
		public override float Value
		{
			  	get
			  	{
			  		// Casting through int drops any fractional part of the internal value; for
			  		// example, 5.7 reads as 5.
			  		return (int)InternalSignal.GetValue();
			  	}
			  	set
			  	{
			  		// Passes true as the digital flag, even though the constructor leaves the base
			  		// flag false, so this write differs from what Signal.Value would pass.
			  		InternalSignal.SetValue(value, true, InputAsPhysical, Log);
			  	}
		}
		
		[CLSCompliant(false)]
		public uint GroupValue
		{
		  	get
		  	{
		  		return InternalSignal.GetDigitalValue();
		  	}
		  	set
		  	{
		  		InternalSignal.SetDigitalValue(value, InputAsPhysical, Log);
		  	}
		}
		
		[Obsolete("Use WriteGroupValue instead")]
		public void Write(int newValue)
		{
		  	InternalSignal.SetValue(newValue, true, InputAsPhysical, Log);
		}
		
		[CLSCompliant(false)]
		public void WriteGroupValue(uint newValue)
		{
			// Goes through GroupValue, so the write uses SetDigitalValue with the unsigned value
			// rather than the float SetValue path.
			GroupValue = newValue;
		}
	}
}
