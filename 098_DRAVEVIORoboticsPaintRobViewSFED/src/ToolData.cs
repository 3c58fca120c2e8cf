/*
 * Converts a Rapid tooldata value into typed fields, and also defines RecordItem, a mutable type
 * and value string pair. The ToolData constructor reads nested components of the RapidValue by
 * name, parses numbers with the supplied NumberFormatInfo, and derives ZYX Euler angles from the
 * parsed orientation quaternion. When the value is null, only the name, inline and read-only flags
 * are set and the other properties keep their defaults.
 */
using System;
using DRAVEVIO.Robotics.Paint.Rapid;
using System.Globalization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class ToolData
    {
        public ToolData(string name, RapidValue value, NumberFormatInfo formatInfo, bool isReadOnly, bool isInlined)
        {
            Name = name;
            Inline = isInlined;
            ReadOnly = isReadOnly;
            if (value != null)
            {
                // Indexing expects robhold, tframe and tload components, and tload must further
                // hold mass, cog, aom, ix, iy and iz.
                RobotHoldValue = value["robhold"].Value;
                Position = RapidFacade.ExtractPos(value["tframe"], "trans", formatInfo);
                Rotation = RapidFacade.ExtractOrient(value["tframe"], "rot", formatInfo);
                RotationEulerZYX = Calculations.QuaternionToEulerZYX(Rotation);
                Weight = (float)Convert.ToDouble(value["tload"]["mass"].Value, formatInfo);
                CenterOfGravity = RapidFacade.ExtractPos(value["tload"], "cog", formatInfo);
                AxesOfMomentValue = value["tload"]["aom"].Value;
                InertiaX = (float)Convert.ToDouble(value["tload"]["ix"].Value, formatInfo);
                InertiaY = (float)Convert.ToDouble(value["tload"]["iy"].Value, formatInfo);
                InertiaZ = (float)Convert.ToDouble(value["tload"]["iz"].Value, formatInfo);
            }
        }

        public string Name { get; }

        public bool Inline { get; }

        public bool ReadOnly { get; }

        public string RobotHoldValue { get; set; }

        public Vector3 Position { get; set; }

        public Quaternion Rotation { get; set; }

        public Vector3 RotationEulerZYX { get; set; }

        public float Weight { get; set; }

        public Vector3 CenterOfGravity { get; set; }

        public string AxesOfMomentValue { get; set; }

        public float InertiaX { get; set; }

        public float InertiaY { get; set; }

        public float InertiaZ { get; set; }
    }

    public class RecordItem
    {
        public RecordItem(string type, string value)
        {
            Type = type;
            Value = value;
        }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
