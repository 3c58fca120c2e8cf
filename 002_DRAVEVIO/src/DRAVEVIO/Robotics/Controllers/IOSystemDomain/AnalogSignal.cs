/*
 * Maps an analog signal's raw value to and from a fraction of its MinValue..MaxValue span. It
 * reuses the base Value, MinValue and MaxValue, so each conversion reads or writes the controller
 * through Signal.
 */
using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal;
using Adapters;
using DRAVEVIO.Robotics.Controllers.Properties;

namespace DRAVEVIO.Robotics.Controllers.IOSystemDomain
{
	public sealed class AnalogSignal : Signal, INamedObject
	{
		
		public AnalogSignal(Controller controller, string name) : base(controller, name)
		{
		}		
		
		public void WriteRelative(float newProcentualValue)
		{
			// Only fractions from 0 to 1 inclusive are accepted. For example, 0.25 with Min 4 and
			// Max 20 writes 0.25 * 16 + 4 = 8.
			if (newProcentualValue < 0f || newProcentualValue > 1f)
			{
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, DRAVEVIO.Robotics.Controllers.Properties.Resources.BadRelativeValue, newProcentualValue), "newProcentualValue");
			}
			float range = MaxValue - MinValue;
			float newValue = newProcentualValue * range;
			newValue += MinValue;
			Value = newValue;
		}
		public float ReadRelative()
		{
			float result = 0f;
			float value = Value;
			float range = MaxValue - MinValue;
			// When Min equals Max the span is zero, so this returns 0 instead of dividing by zero.
			if (range != 0f)
			{
				value -= MinValue;
				result = value / range;
			}
			return result;
		}
	}
}
