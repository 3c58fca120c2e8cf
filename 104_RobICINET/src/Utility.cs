/*
 * Turns a JSON scalar into the CLR value a signal expects. Integers become long, or bool when the
 * requested type is Boolean. Floats become double, and strings and booleans pass through. Null
 * gives null, and any other token type throws.
 */
using Newtonsoft.Json.Linq;
using System;

namespace RobICI.NET
{
	class Utility
	{
		internal static object Convert(JToken value, JTokenType type = JTokenType.Integer)
		{

			if (value != null)
			{
				switch (value.Type)
				{
					case JTokenType.Integer: //integer preferable convert into bool else ulong
						{
							if (type == JTokenType.Boolean)
								return (bool)value;
							return (long)value;
						}
					case JTokenType.Float: //float
						{
							return (double)value;
						}
					case JTokenType.String: //string
						{
							return (string)value;
						}
					case JTokenType.Boolean: //bool
						{
							return (bool)value;
						}
				}
				throw new NotImplementedException("could not convert " + value.Type.ToString());
			}
			return null;
		}

	}
}
