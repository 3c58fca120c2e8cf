using System;
using Microsoft.Xna.Framework;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{

    public static class Calculations
    {
        /// <summary>
        /// Converts the rotations of a quaternion to euler angles (x, y, z).
        /// </summary>
        /// <param name="q">The quaternion to convert.</param>
        /// <returns>The euler angle around x in X, the euler angle around y in Y and the euler angle around z in Z.</returns>
        public static Vector3 QuaternionToEulerZYX(Quaternion q)
        {
            Vector3 euler = new Vector3();
            try
            {
                float length;

                Matrix m = Matrix.CreateFromQuaternion(q);

                // The cosine of the Y angle, never negative, so Atan2 below keeps Y within -90..90
                // degrees.
                length = (float)Math.Sqrt(m.M11 * m.M11 + m.M12 * m.M12);

                euler.Y = (float)Math.Atan2(-m.M13, length);
                // Near gimbal lock at +90 degrees Z and X cannot be separated, so Z is set to 0
                // and the whole turn is put on X.
                if (Math.Abs(euler.Y - (Math.PI / 2)) <= 0.0001)
                {
                    euler.Z = 0.0f;
                    euler.X = (float)Math.Atan2(m.M21, m.M22);
                }
                else if (Math.Abs(euler.Y + (Math.PI / 2)) <= 0.0001)
                {
                    euler.Z = 0.0f;
                    euler.X = -(float)Math.Atan2(m.M21, m.M22);
                }
                else
                {
                    euler.Z = (float)Math.Atan2(m.M12, m.M11);
                    euler.X = (float)Math.Atan2(m.M23, m.M33);
                }



                euler.X = MathHelper.ToDegrees(euler.X);
                euler.Y = MathHelper.ToDegrees(euler.Y);
                euler.Z = MathHelper.ToDegrees(euler.Z);

            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }

            return euler;
        }

        /// <summary>
        /// Converts euler angles (x, y, z) to a quaternion.
        /// </summary>
        /// <param name="euler">The euler angles. Euler angle around x in X, euler angle around y in Y, euler angle around z in Z.</param>
        /// <returns>The quaternion representing the euler angles.</returns>
        public static Quaternion EulerZYXToQuaternion(Vector3 euler)
        {
            Quaternion q = new Quaternion();

            // Half angles are used because each quaternion component is built from sines and
            // cosines of half the rotation, e.g. 90 degrees gives sin(45) and cos(45).
            euler.X = MathHelper.ToRadians(euler.X) * 0.5f;
            euler.Y = MathHelper.ToRadians(euler.Y) * 0.5f;
            euler.Z = MathHelper.ToRadians(euler.Z) * 0.5f;

            float cx = (float)Math.Cos(euler.X);
            float cy = (float)Math.Cos(euler.Y);
            float cz = (float)Math.Cos(euler.Z);
            float sx = (float)Math.Sin(euler.X);
            float sy = (float)Math.Sin(euler.Y);
            float sz = (float)Math.Sin(euler.Z);

            q.W = (sx * sy * sz) + (cx * cy * cz);
            q.Z = -(sx * sy * cz) + (cx * cy * sz);
            q.Y = (sx * cy * sz) + (cx * sy * cz);
            q.X = (sx * cy * cz) - (cx * sy * sz);

            return q;
        }

        /// <summary>The position moved by an offset given in the frame of the orientation (a tool's Z offset along its axis).</summary>
        public static Vector3 CalculateOffsetPosition(Vector3 position, Quaternion orientation, Vector3 offset)
        {
            return position + Vector3.Transform(offset, orientation);
        }
    }
}
