/*
 * Read-only record of one device object, with its name, type, value text and device URL, created
 * only within this assembly.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public class RobDeviceObject
    {
        public string Name { get; }
        public RobDeviceObjectType Type { get; }
        public string Value { get; }
        public string Url { get; }

        internal RobDeviceObject(string name, RobDeviceObjectType type, string value, string deviceUrl)
        {
            Name = name;
            Type = type;
            Value = value;
            Url = deviceUrl;
        }
    }
}
