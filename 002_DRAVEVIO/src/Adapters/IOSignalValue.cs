namespace Adapters
{
    using System;
    using RobotStudio.Services.RobApi;

    /// <summary>
    /// Encapsulates IO Signal value state information;
    /// </summary>
    public class IOSignalValue
    {
        public IOSignalValue(float value, int quality)
        {
            Value = value;
            Quality = quality;
        }

        /// <summary>
        /// Analog (Float) or digital (Int32).
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// Signal Quality.
        /// </summary>
        public int Quality { get; set; }

        internal IOSignalValue(RobIOSignalValue value)
        {
            // A null value leaves Value and Quality at zero instead of throwing.
            if (value != null)
            {
                // Digital values are widened to float, so one property holds both kinds.
                Value = ((value.IsDigital) ? (float)value.DigitalValue : value.AnalogValue);
                Quality = (int)value.Quality;
            }
        }
    }
}
