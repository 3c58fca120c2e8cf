/*
 * Maps an Axis value to a unit direction vector, a second unit vector at right angles to it, and a
 * display color. The constructor sets all three read-only properties once. X, Y and Z get their
 * own colored unit axes. The two free-on-path values get black, and None or any unlisted value
 * gets gray, all with zero vectors.
 */
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class AxisInfo
    {
        /// <summary>
        /// Colors shared by every instance; the constructor copies one of them into Color.
        /// </summary>
        private static Color ColorX = Color.Red;
        private static Color ColorY = Color.Green;
        private static Color ColorZ = Color.Blue;
        private static Color ColorOnPath = Color.Black;
        private static Color ColorNone = Color.Gray;

        /// <summary>
        /// The axis vector.
        /// </summary>
        public Vector3 Vector { get; private set; }

        /// <summary>
        /// Another axis vector that is perpendicular to the Vector property.
        /// </summary>
        public Vector3 PerpendicularVector { get; private set; }

        /// <summary>
        /// Color accordingly to the specified axis.
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// Constructor. Creates an AxisInfo object.
        /// </summary>
        /// <param name="axis">Axis to create AxisInfo for.</param>
        public AxisInfo(Axis axis)
        {
            switch (axis)
            {
                case Axis.X:
                    {
                        Vector = Vector3.UnitX;
                        // Perpendicular axes cycle X→Y→Z→X, so Vector × PerpendicularVector yields
                        // the remaining axis (X×Y=Z, Y×Z=X, Z×X=Y).
                        PerpendicularVector = Vector3.UnitY;
                        Color = ColorX;
                        break;
                    }
                case Axis.Y:
                    {
                        Vector = Vector3.UnitY;
                        PerpendicularVector = Vector3.UnitZ;
                        Color = ColorY;
                        break;
                    }
                case Axis.Z:
                    {
                        Vector = Vector3.UnitZ;
                        PerpendicularVector = Vector3.UnitX;
                        Color = ColorZ;

                        break;
                    }
                // Both on-path values have no fixed direction, so only the black color tells them
                // apart from None.
                case Axis.freeOnPathBefore:
                case Axis.freeOnPathAfter:
                    {
                        Color = ColorOnPath;
                        Vector = Vector3.Zero;
                        PerpendicularVector = Vector3.Zero;
                        break;
                    }
                // Grouping default with None means an unlisted enum value still sets every
                // property, falling back to gray zero vectors.
                default:
                case Axis.None:
                    {
                        Vector = Vector3.Zero;
                        PerpendicularVector = Vector3.Zero;
                        Color = ColorNone;
                        break;
                    }
            }
        }
    }
}
