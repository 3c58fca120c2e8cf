/*
 * Holds a robot target as a name, a position, Euler ZYX rotation angles and a TCP speed string,
 * built either from a RAPID value tree or from robtarget text. Both factories read the quaternion
 * in W, X, Y, Z order, reorder it into XNA's X, Y, Z, W constructor order, and convert it with
 * Calculations.QuaternionToEulerZYX, so only the Euler angles are kept. Numbers are parsed with
 * the caller's NumberFormatInfo, so the decimal separator follows it.
 */
using System;
using System.Globalization;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Scene;
using DRAVEVIO.Robotics.Paint.RobView.DrawableComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public class RobTarget
    {
        private string m_Name;
        private Vector3 m_Position;
        private Vector3 m_Rotation;
        /// <summary>
        /// The constructor always assigns this from its argument, so this initial value is replaced
        /// by whatever the caller passes, null included.
        /// </summary>
        private string _tcpSpeed = "v1000";

        public RobTarget(string name, Vector3 position, Vector3 rotation, string tcpSpeed)
        {
            this.m_Name = name;
            this.m_Position = position;
            this.m_Rotation = rotation;
            _tcpSpeed = tcpSpeed;
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public Vector3 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public Vector3 Rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }

        public string TCPSpeed
        {
            get { return _tcpSpeed; }
            set { _tcpSpeed = value; }
        }

        public static RobTarget Create(string name, RapidValue value, string tcpSpeed, NumberFormatInfo formatInfo)
        {
            // The children of "rot" are read with W at index 0, then X, Y and Z; a missing child
            // makes ElementAt throw, and unlike Parse this method does not catch it.
            Quaternion rot = new Quaternion((float)Convert.ToDouble(value["rot"].Children.ElementAt(1).Value, formatInfo),
                (float)Convert.ToDouble(value["rot"].Children.ElementAt(2).Value, formatInfo),
                (float)Convert.ToDouble(value["rot"].Children.ElementAt(3).Value, formatInfo),
                (float)Convert.ToDouble(value["rot"].Children.ElementAt(0).Value, formatInfo));
            Vector3 position = new Vector3((float)Convert.ToDouble(value["trans"].Children.ElementAt(0).Value, formatInfo),
                (float)Convert.ToDouble(value["trans"].Children.ElementAt(1).Value, formatInfo),
                (float)Convert.ToDouble(value["trans"].Children.ElementAt(2).Value, formatInfo));
            
            Vector3 rotation = DrawableComponents.Calculations.QuaternionToEulerZYX(rot);
            return (new RobTarget(name, position, rotation, tcpSpeed));
        }

        public static RobTarget Parse(string value, NumberFormatInfo formatInfo)
        {
            RobTarget rval = null;

            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // For "[[1,2,3],[1,0,0,0]]", removing every "[" gives "1,2,3],1,0,0,0]]",
                    // removing "]]" gives "1,2,3],1,0,0,0", and splitting on "]," yields the
                    // position and quaternion groups; any later groups are ignored.
                    value = value.Replace("[", "");
                    value = value.Replace("]]", "");
                    string[] components = value.Split(new string[] { "]," }, StringSplitOptions.RemoveEmptyEntries);

                    string[] position = components[0].Split(',');
                    string[] rotvalues = components[1].Split(',');

                    // Reorder rotations from WXYZ to XYZW
                    Quaternion rot = new Quaternion((float)Convert.ToDouble(rotvalues[1], formatInfo),
                            (float)Convert.ToDouble(rotvalues[2], formatInfo),
                            (float)Convert.ToDouble(rotvalues[3], formatInfo),
                            (float)Convert.ToDouble(rotvalues[0], formatInfo));
                    Vector3 targetPosition = new Vector3((float)Convert.ToDouble(position[0], formatInfo),
                            (float)Convert.ToDouble(position[1], formatInfo),
                            (float)Convert.ToDouble(position[2], formatInfo));
                    Vector3 rotation = Calculations.QuaternionToEulerZYX(rot);

                    // Parsed targets get an empty name and a null TCP speed, which the setters can
                    // fill in afterwards.
                    rval = new RobTarget("", targetPosition, rotation, null);
                }
            }
            catch (Exception x)
            {
                // Too few groups or numbers, or text that does not convert, are logged here and
                // the method returns null; null or empty input also returns null but without
                // logging.
                Logger.Internal.LogException(x);
            }
            return rval;
        }
    }
}
