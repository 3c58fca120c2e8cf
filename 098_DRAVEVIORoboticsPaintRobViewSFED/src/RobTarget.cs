/*
 * Holds one robot target for the 3D scene. Create parses a RAPID value into a position, a
 * quaternion, ZYX Euler angles derived from that quaternion, and six external-axis values, and the
 * private constructors store these along with a first copy that Restore returns to. Each target
 * owns a CoordinateFrame built from its position and rotation; Draw renders it, Selected mirrors
 * into it, and ray picking tests against it. Translate moves the point, keeps the frame in step,
 * marks the target modified and raises ChangedPosition. The static display switches are shared by
 * every target.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using System.Linq;
using Color = Microsoft.Xna.Framework.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class RobTarget : DrawableComponent
    {
        /// <summary>
        /// Static, so it applies to every target at once; when false, Draw skips the coordinate
        /// frame.
        /// </summary>
        public static bool ShowPointOrientation = true;
        /// <summary>
        /// Static, so it applies to every target at once; when false, Draw leaves out the name
        /// label.
        /// </summary>
        public static bool ShowProgramInfo = true;

        private CoordinateFrame _frame;
        private bool _selected;
        /// <summary>
        /// Captured once in the constructor and written back by Restore.
        /// </summary>
        private Vector3 _originalPosition;
        private Vector3 _originalRotationEulerZYX;
        /// <summary>
        /// ExtAxes is a struct, so this field holds its own copy; later assignments to ExternalAxes
        /// do not reach it.
        /// </summary>
        private ExtAxes _originalExternalAxes;

        /// <summary>
        /// Builds a plane that contains both the target and `to`. The ray origin is turned 90
        /// degrees about the target-to-`to` direction, around `to`, and that point becomes the
        /// third point of the plane. The target must not sit exactly at `to`, because the direction
        /// would then have zero length.
        /// </summary>
        public Plane CreatePlaneFromRay(Ray ray, Vector3 to)
        {
            var position = this.Position;
            var vector = position - to;

            //create a vector perpendicular to the original plane
            vector.Normalize();

            //rotate the ray around the point
            var translatedRay = XnaHelpers.RotateAroundPoint(ray.Position, to, vector, MathHelper.ToRadians(90));

            //create a plane from the three points
            var plane = new Plane(translatedRay, position, to);
            return plane;
        }

        /// <summary>
        /// Runs the main constructor first, then records the instruction that uses this target; a
        /// null instruction leaves the list empty.
        /// </summary>
        private RobTarget(string name, Vector3 position, Vector3 rotation, Quaternion rotationQ,  ExtAxes extAx, string tcpSpeed, string zone,
                          Instruction instruction, IScene scene)
            : this(name, position, rotation, rotationQ, extAx, tcpSpeed, zone, scene)
        {
            if (instruction != null)
            {
                _instructions.Add(instruction);
            }
        }

        /// <summary>
        /// Field initializers run before any constructor body, so the chained constructors can add
        /// to this list.
        /// </summary>
        private List<Instruction> _instructions = new List<Instruction>();
        private bool _inline = true;

        /// <summary>
        /// Position and Rotation must be assigned before CreateCoordinateFrame, which builds the
        /// frame from them; Selected and Draw both rely on that frame existing.
        /// </summary>
        private RobTarget(string name, Vector3 position, Vector3 rotationEuler, Quaternion rotation, ExtAxes extAx, string tcpSpeed, string zone, IScene scene)
            : base(scene)
        {
            Name = name;
            // The chained assignment stores the same value as both the live and the original
            // position.
            _originalPosition = Position = position;
            _originalRotationEulerZYX = RotationEulerZYX = rotationEuler;
            Rotation = rotation;
            _originalExternalAxes = ExternalAxes = extAx;
            TCPSpeed = tcpSpeed;
            Zone = zone;
            CreateCoordinateFrame();
        }

        /// <summary>
        /// Same as the instruction overload, but it also sets RobotConfiguration through the
        /// overload below.
        /// </summary>
        private RobTarget(string name, Vector3 position, Vector3 rotationEuler, Quaternion rotation, Vector4 robConf, ExtAxes extAx, string tcpSpeed,
                          string zone, Instruction instruction, IScene scene)
            : this(name, position, rotationEuler, rotation, robConf, extAx, tcpSpeed, zone, scene)
        {
            if (instruction != null)
            {
                _instructions.Add(instruction);
            }
        }

        private RobTarget(string name, Vector3 position, Vector3 rotationEuler, Quaternion rotation, Vector4 robConf, ExtAxes extAx, string tcpSpeed, string zone, IScene scene)
            : this(name, position, rotationEuler, rotation, extAx, tcpSpeed, zone, scene)
        {
            RobotConfiguration = robConf;
        }

        public List<Instruction> Instructions
        {
            get { return _instructions; }
            // Replaces the list reference itself, so the caller's list and this target share one
            // instance.
            set { _instructions = value; }
        }

        /// <summary>
        /// Set by UpdatePosition; only Restore clears it.
        /// </summary>
        public bool IsModified { get; private set; }

        /// <summary>
        /// Stored apart from Rotation; setting either one does not update the other.
        /// </summary>
        public Vector3 RotationEulerZYX { get; set; }

        public Quaternion Rotation { get; set; }

        public Vector4 RobotConfiguration { get; set; }

        public ExtAxes ExternalAxes { get; set; }

        public string TCPSpeed { get; set; }

        public string Zone { get; set; }

        public bool Inline 
        { 
            get
            {
                return _inline;
            }
            set 
            {
                _inline = value;
            }
        }

        public bool Selected
        {
            get { return this._selected; }
            set
            {
                this._selected = value;
                // Keeps the frame's highlight in step; the frame is created in the constructor, so
                // this is always available after construction.
                this._frame.Selected = value;
            }
        }

        /// <summary>
        /// Six external-axis values, filled in order from the first six children of the "extax"
        /// field.
        /// </summary>
        public struct ExtAxes
        {
            public float eax_a, eax_b, eax_c, eax_d, eax_e, eax_f;

            public ExtAxes(float eax_a, float eax_b, float eax_c, float eax_d, float eax_e, float eax_f)
            {
                this.eax_a = eax_a;
                this.eax_b = eax_b;
                this.eax_c = eax_c;
                this.eax_d = eax_d;
                this.eax_e = eax_e;
                this.eax_f = eax_f;
            }
        }

        /// <summary>
        /// Reads the "trans" and "rot" fields with the given number format and derives Euler angles
        /// from the quaternion. No robot configuration is passed, so RobotConfiguration stays the
        /// zero vector.
        /// </summary>
        public static RobTarget Create(string name, RapidValue value, string tcpSpeed, string zone, System.Globalization.NumberFormatInfo formatInfo, Instruction instruction, IScene scene)
        {
            // XNA's constructor takes (X, Y, Z, W), so child 0 of "rot" is the scalar part and
            // goes into W, while children 1 to 3 become X, Y and Z.
            Quaternion quaternion = new Quaternion((float)System.Convert.ToDouble(value["rot"].Children.ElementAt(1).Value, formatInfo),
                                                   (float)System.Convert.ToDouble(value["rot"].Children.ElementAt(2).Value, formatInfo),
                                                   (float)System.Convert.ToDouble(value["rot"].Children.ElementAt(3).Value, formatInfo),
                                                   (float)System.Convert.ToDouble(value["rot"].Children.ElementAt(0).Value, formatInfo));

            Vector3 position = new Vector3((float)System.Convert.ToDouble(value["trans"].Children.ElementAt(0).Value, formatInfo),
                                           (float)System.Convert.ToDouble(value["trans"].Children.ElementAt(1).Value, formatInfo),
                                           (float)System.Convert.ToDouble(value["trans"].Children.ElementAt(2).Value, formatInfo));

            Vector3 rotation = Calculations.QuaternionToEulerZYX(quaternion);

            ExtAxes extAx = ExtractExtAxes(value, formatInfo);

            return new RobTarget(name, position, rotation, quaternion, extAx, tcpSpeed, zone, instruction, scene);
        }

        private void CreateCoordinateFrame()
        {
            // The frame only copies the current pose; later moves reach it through UpdatePosition.
            _frame = new CoordinateFrame(Position, Rotation, 80f, 8f);
        }

        /// <summary>
        /// A screen-space hit test: the click counts if it falls inside a 16-pixel circle around
        /// the projected point. For example, a projection at (200, 100) accepts clicks from x 192
        /// to 208 along y = 100.
        /// </summary>
        public bool Intersect(Vector2 mousePointToClient)
        {
            GraphicsPath gp = new GraphicsPath();
            var projection = this.Scene.Project(this.Position);
            gp.AddEllipse(projection.X - 8, projection.Y - 8, 16, 16);
            Region r = new Region(gp);
            if (r.IsVisible(new PointF(mousePointToClient.X, mousePointToClient.Y)))
            {
                return true;
            }
            return false;
        }

        internal bool Intersects(Ray ray)
        {
            // True when the ray hits any axis of the coordinate frame.
            return _frame.Intersects(ray) != Axis.None;
        }

        public override void Draw()
        {
            if (ShowPointOrientation)
            {
                _frame.Draw(this.Scene);
            }

            // A selected target is drawn with a point size of 9 instead of 6.
            if (Selected)
            {
                this.Scene.DrawPoint(this.Position, 9f, Color.Black);
            }
            else
            {
                this.Scene.DrawPoint(this.Position, 6f, Color.Black);
            }
            if (ShowProgramInfo)
            {
                // Targets named "ToPoint", matched case-insensitively, get no label.
                if(!Name.Equals("ToPoint", StringComparison.OrdinalIgnoreCase))
                {
                    this.Scene.DrawText(this.Position, Name, Color.DimGray);
                }
            }
        }

        /// <summary>
        /// Every position change goes through here, so the frame follows the point and the target
        /// is flagged as modified.
        /// </summary>
        private void UpdatePosition(Vector3 vector3)
        {
            this.Position = vector3;
            this._frame.UpdatePosition(this.Position);
            this.IsModified = true;
        }

        internal void Translate(Vector3 vector3)
        {
            // Transforming by a translation matrix adds the offset: Position (10, 0, 0) with
            // vector (0, 5, 0) gives (10, 5, 0).
            var translation = Matrix.CreateTranslation(vector3);
            this.UpdatePosition(Vector3.Transform(this.Position, translation));
            // Listeners are notified only after the position and the frame have both been updated.
            this.FireChangedPosition();
        }

        /// <summary>
        /// Like the overload above, but the second point is the target plus the axis vector turned
        /// by the target's Rotation. The plane therefore contains that local axis line through the
        /// target.
        /// </summary>
        public Plane CreatePlaneFromRay(Ray ray, Axis axis)
        {
            var position = this.Position;
            var vector = this.Position + Vector3.Transform(new AxisInfo(axis).Vector, this.Rotation);
            var centerVector = position - vector;

            //create a vector perpendicular to the original plane
            centerVector.Normalize();

            //rotate the ray around the point
            var translatedRay = XnaHelpers.RotateAroundPoint(ray.Position, vector, centerVector, MathHelper.ToRadians(90));

            //create a plane from the three points
            var plane = new Plane(translatedRay, position, vector);
            return plane;
        }

        public event EventHandler ChangedPosition;
        private void FireChangedPosition()
        {
            if (ChangedPosition != null)
            {
                // The event is raised with null event arguments.
                ChangedPosition(this, null);
            }
        }

        private static ExtAxes ExtractExtAxes(RapidValue value, System.Globalization.NumberFormatInfo formatInfo)
        {
            float eax_a = (float)System.Convert.ToDouble(value["extax"].Children.ElementAt(0).Value, formatInfo);
            float eax_b = (float)System.Convert.ToDouble(value["extax"].Children.ElementAt(1).Value, formatInfo);
            float eax_c = (float)System.Convert.ToDouble(value["extax"].Children.ElementAt(2).Value, formatInfo);
            float eax_d = (float)System.Convert.ToDouble(value["extax"].Children.ElementAt(3).Value, formatInfo);
            float eax_e = (float)System.Convert.ToDouble(value["extax"].Children.ElementAt(4).Value, formatInfo);
            float eax_f = (float)System.Convert.ToDouble(value["extax"].Children.ElementAt(5).Value, formatInfo);

            ExtAxes extAx = new ExtAxes(eax_a, eax_b, eax_c, eax_d, eax_e, eax_f);
            return extAx;
        }

        private static Vector4 ExtractConfiguration(RapidValue value, System.Globalization.NumberFormatInfo formatInfo)
        {
            int cfx = System.Convert.ToInt16(value["robconf"].Children.ElementAt(0).Value, formatInfo);
            int cf1 = System.Convert.ToInt16(value["robconf"].Children.ElementAt(1).Value, formatInfo);
            int cf4 = System.Convert.ToInt16(value["robconf"].Children.ElementAt(2).Value, formatInfo);
            int cf6 = System.Convert.ToInt16(value["robconf"].Children.ElementAt(3).Value, formatInfo);

            Vector4 config = new Vector4(cfx, cf1, cf4, cf6);
            return config;
        }

        private void UpdateOrientation(Vector3 vector3)
        {
            this.RotationEulerZYX = vector3;
        }

        private void UpdateExtAxes(ExtAxes extAxes)
        {
            this.ExternalAxes = extAxes;
        }

        /// <summary>
        /// UpdatePosition sets IsModified, so it has to be cleared afterwards. Restore does not
        /// raise ChangedPosition.
        /// </summary>
        public void Restore()
        {
            UpdatePosition(_originalPosition);
            UpdateOrientation(_originalRotationEulerZYX);
            UpdateExtAxes(_originalExternalAxes);
            this.IsModified = false;
        }

        /// <summary>Targets of a read-only document cannot be edited.</summary>
        public bool ReadOnly { get; internal set; }

        /// <summary>The move instructions that use this target (one per use of a named target).</summary>
        public List<MoveInstruction> MoveInstructions { get; internal set; } = new List<MoveInstruction>();
    }
}
