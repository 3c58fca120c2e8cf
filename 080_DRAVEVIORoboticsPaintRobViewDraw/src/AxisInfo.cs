using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    /// <summary>
    /// Class that contains the vectors and colors for a specific axis.
    /// </summary>
    public class AxisInfo
    {
        /// <summary>
        /// The vector for the axis
        /// </summary>
        public Vector3 Vector { get; private set; }
        /// <summary>
        /// Perpendicular vector to the vector.
        /// </summary>
        public Vector3 PerpendicularVector { get; private set; }
        /// <summary>
        /// The color for the vector.
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// Sets the vectors and colors for the axis
        /// </summary>
        /// <param name="axis">The axis</param>
        public AxisInfo(Axis axis)
		{
			// Each value fixes all three properties; the properties have private setters, so an
			// instance never changes after construction.
			switch (axis)
			{
				case Axis.X:
					Vector = Vector3.UnitX;
					PerpendicularVector = Vector3.UnitY;
					Color = ColorX;
					break;
				case Axis.Y:
					Vector = Vector3.UnitY;
					PerpendicularVector = Vector3.UnitZ;
					Color = ColorY;
					break;
				case Axis.Z:
					Vector = Vector3.UnitZ;
					// The perpendiculars cycle X to Y, Y to Z, Z to X, so each one is a unit
					// vector at right angles to its axis.
					PerpendicularVector = Vector3.UnitX;
					Color = ColorZ;
					break;
                // On-path axes have no direction, so code that scales or normalizes these zero
                // vectors gets nothing usable back.
                case Axis.freeOnPathBefore:
                case Axis.freeOnPathAfter:
                    Color = ColorOnPath;
                    Vector = Vector3.Zero;
                    PerpendicularVector = Vector3.Zero;
                    break;
				case Axis.None:
				// Any unlisted enum value also falls through to grey and zero vectors rather than
				// throwing.
				default:
					Vector = Vector3.Zero;
					PerpendicularVector = Vector3.Zero;
					Color = ColorNone;
					break;
			}
		}

        private static Color ColorX = Color.Red;
        private static Color ColorY = Color.Green;
        private static Color ColorZ = Color.Blue;
        private static Color ColorOnPath = Color.Black;
        private static Color ColorNone = Color.Gray;
    }
}
