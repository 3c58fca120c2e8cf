/*
 * Turns a brush instruction into a brush number, an optional trigger axis and trigger value, and a
 * 3D point between two robot targets where that trigger is reached. The constructor does all the
 * work, and the read-only properties expose the result. Any exception is logged and swallowed.
 * Fields set before the failure keep their values, and the rest stay at their defaults (number 0,
 * axis None, position zero).
 */
using System;
using DRAVEVIO.Robotics.Paint.Rapid;
using Microsoft.Xna.Framework;
namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public class BrushEvent
    {
        public enum Axis { X, Y, Z, None }

        int _number;
        Vector3 _position;
        float _trigValue;
        Axis _trigAxis = Axis.None;

        public BrushEvent(RobTarget from, RobTarget to, Instruction brushInstruction)
        {
            try
            {
                // The first argument must be integer text; otherwise int.Parse throws and the
                // catch below logs it.
                _number = int.Parse(brushInstruction.Arguments[0].Value.Value);
                if (brushInstruction.Arguments.Count >= 2)
                {
                    // Only the exact names "X" and "Y" are matched; any other name, lowercase
                    // included, selects Z.
                    if (brushInstruction.Arguments[1].Name.Text == "X")
                        _trigAxis = Axis.X;
                    else if (brushInstruction.Arguments[1].Name.Text == "Y")
                        _trigAxis = Axis.Y;
                    else
                        _trigAxis = Axis.Z;

                    // Parsing uses the RapidProgram number format rather than the current culture,
                    // so the decimal separator follows that format.
                    _trigValue = (float)Convert.ToDouble(brushInstruction.Arguments[1].Value.Value, RapidProgram._numberFormatInfo);
                }
                // With a single argument, the axis stays None and the value 0, so the position is
                // simply one of the targets.
                _position = InterpolateBrushVertex(from, to, _trigValue, _trigAxis);
            }
            catch (Exception e)
            {   DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);    }
        }

        public int Number
        {
            get { return _number; }
        }

        public Vector3 Position
        {
            get { return _position; }
        }

        public Axis TrigAxis
        {
            get { return _trigAxis; }
        }

        public float TrigValue
        {
            get { return _trigValue; }
        }

        #region Helpers

        private Vector3 InterpolateBrushVertex(RobTarget from, RobTarget to, float trigValue, Axis trigAxis)
        {
            // With no trigger, the point is from's position, or to's position when from is null.
            if (trigAxis == Axis.None)
            {
                if (from == null)
                    return to.Position;

                return from.Position;
            }

            // From here on, both targets must be non-null. The chosen axis alone decides how far
            // along the segment the point lies, and the other coordinates follow by interpolation.
            float lerpAmount = 0;
            if (trigAxis == Axis.X)
                lerpAmount = CalculateLerpAmount(from.Position.X, to.Position.X, trigValue);
            else if (trigAxis == Axis.Y)
                lerpAmount = CalculateLerpAmount(from.Position.Y, to.Position.Y, trigValue);
            else
                lerpAmount = CalculateLerpAmount(from.Position.Z, to.Position.Z, trigValue);

            return Vector3.Lerp(from.Position, to.Position, lerpAmount);
        }

        /// <summary>
        /// Calculates the lerp amount between from and to.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="value">must be between from and to.</param>
        /// <returns>A value between 0 and 1.</returns>
        private float CalculateLerpAmount(float from, float to, float value)
        {
            // Example: from 200, to 100, value 150 gives |(200-150)/(100-200)| = 0.5, so the point
            // lies halfway along the segment.
            float lerpAmount = System.Math.Abs((from - value)/(to - from));
            return lerpAmount;
        }

        #endregion // Helpers
    }
}
