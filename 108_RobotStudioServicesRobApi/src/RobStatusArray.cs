/*
 * Wraps an array of boolean status flags in a struct; the array starts as null.
 */
using System.Runtime.Serialization.Json;

namespace RobotStudio.Services.RobApi
{
	public struct RobStatusArray
    {
        public bool[] status;

    }
}
