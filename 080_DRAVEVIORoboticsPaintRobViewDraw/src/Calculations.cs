/*
 * Converts a quaternion into ZYX Euler angles in degrees by way of its rotation matrix, and
 * handles the case where Y is near plus or minus 90 degrees. If anything throws, the exception is
 * logged and the vector built so far is returned, which may be all zeros.
 */
using System;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public static class Calculations
    {
        public static Vector3 QuaternionToEulerZYX(Quaternion q)
        {
            Vector3 rotations = new Vector3();

            try
            {
                double t1;
                Matrix qm = Matrix.CreateFromQuaternion(q);

                t1 = (float)Math.Sqrt(qm.M11 * qm.M11 + qm.M12 * qm.M12);
                // Y comes from atan2 with a non-negative second argument, so it lies in [-90°,
                // 90°]. Example: the identity quaternion gives M13 = 0 and t1 = 1, so Y = 0.
                rotations.Y = (float)Math.Atan2(-qm.M13, t1);

                // Within 0.0001 radians of ±90°, Z and X cannot be separated, so Z is fixed at 0
                // and all remaining rotation goes into X.
                if (Math.Abs(rotations.Y - Math.PI / 2) <= 0.0001)
                {
                    rotations.Z = 0;
                    rotations.X = (float)Math.Atan2(qm.M21, qm.M22);
                }
                else if (Math.Abs(rotations.Y + Math.PI / 2) <= 0.0001)
                {
                    rotations.Z = 0;
                    rotations.X = -(float)Math.Atan2(qm.M21, qm.M22);
                }
                else
                {
                    rotations.Z = (float)Math.Atan2(qm.M12, qm.M11);
                    rotations.X = (float)Math.Atan2(qm.M23, qm.M33);
                }

                // Degrees are applied only at the end, so the checks above compare radians.
                rotations.X = MathHelper.ToDegrees(rotations.X);
                rotations.Y = MathHelper.ToDegrees(rotations.Y);
                rotations.Z = MathHelper.ToDegrees(rotations.Z);
            }
            catch (Exception e)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
            }

            return rotations;
        }
    }
}
