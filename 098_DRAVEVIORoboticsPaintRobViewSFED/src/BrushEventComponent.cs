using System;
using System.Globalization;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// A SetBrush event on the path between two targets: its brush number, the trigger plane
    /// (\X, \Y or \Z with its value) and where on the segment the plane is crossed.
    /// </summary>
    public class BrushEventComponent : DrawableComponent
    {
        private static readonly string[] TrigAxes = { "X", "Y", "Z", "EXTAX" };

        internal BrushEventComponent(Instruction brushInstruction, RobTarget from, RobTarget to, IScene scene)
            : base(scene)
        {
            BrushInstruction = brushInstruction;
            FromRobTarget = from;
            ToRobTarget = to;
            int number;
            TrigAxis = Axis.None;
            Number = brushInstruction.Arguments.Count > 0 && brushInstruction.Arguments[0].Value != null &&
                     int.TryParse(brushInstruction.Arguments[0].Value.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
            InstructionArgument trig = FindTrigPlaneArgument();
            if (trig != null)
            {
                TrigAxis = (Axis)Enum.Parse(typeof(Axis), trig.Name.Text.Trim().TrimStart('\\'), true);
                float value;
                if (trig.Value != null && float.TryParse(trig.Value.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    TrigValue = value;
                }
            }
            Position = CalculatePosition();
            Visible = true;
        }

        public Instruction BrushInstruction { get; private set; }

        /// <summary>The SetBrush instruction (same as BrushInstruction).</summary>
        public Instruction Instruction
        {
            get { return BrushInstruction; }
        }

        public int Number { get; private set; }

        public RobTarget FromRobTarget { get; private set; }

        public RobTarget ToRobTarget { get; private set; }

        /// <summary>X, Y or Z; None when the event has no trigger plane.</summary>
        public Axis TrigAxis { get; private set; }

        public float TrigValue { get; private set; }

        public Vector3 TrigAxisVector
        {
            get
            {
                switch (TrigAxis)
                {
                    case Axis.X: return Vector3.UnitX;
                    case Axis.Y: return Vector3.UnitY;
                    case Axis.Z: return Vector3.UnitZ;
                    default: return Vector3.Zero;
                }
            }
        }

        public InstructionArgument GetInstructionArgument(string name)
        {
            return BrushInstruction.Arguments.FirstOrDefault(a => a.Name != null &&
                a.Name.Text.Trim().TrimStart('\\').Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The \X, \Y or \Z argument of the event; null when it has none.</summary>
        public InstructionArgument FindTrigPlaneArgument()
        {
            return BrushInstruction.Arguments.FirstOrDefault(a => a.Name != null &&
                TrigAxes.Contains(a.Name.Text.Trim().TrimStart('\\').ToUpperInvariant()));
        }

        public string GetAppText()
        {
            return ArgumentText("App");
        }

        public string GetCondText()
        {
            return ArgumentText("Cond");
        }

        private string ArgumentText(string name)
        {
            InstructionArgument argument = GetInstructionArgument(name);
            return argument != null && argument.Value != null ? argument.Value.Value : string.Empty;
        }

        /// <summary>
        /// The point where the segment from the previous target to the next crosses the trigger
        /// plane; the segment's end when there is no plane or the segment runs along it.
        /// </summary>
        private Vector3 CalculatePosition()
        {
            if (ToRobTarget == null)
            {
                return FromRobTarget != null ? FromRobTarget.Position : Vector3.Zero;
            }
            if (FromRobTarget == null || TrigAxis == Axis.None)
            {
                return ToRobTarget.Position;
            }
            Vector3 from = FromRobTarget.Position;
            Vector3 to = ToRobTarget.Position;
            float start = Vector3.Dot(from, TrigAxisVector);
            float end = Vector3.Dot(to, TrigAxisVector);
            if (Math.Abs(end - start) < float.Epsilon)
            {
                return to;
            }
            float t = MathHelper.Clamp((TrigValue - start) / (end - start), 0f, 1f);
            return Vector3.Lerp(from, to, t);
        }

        public override void Draw()
        {
            Scene.DrawPoint(Position, 6f, Color.Orange);
        }

        #region Trigger plane limits

        /// <summary>Raised when the event's data changes, when it moves, and when its trigger lies off the path.</summary>
        public event EventHandler Changed;
        public event EventHandler ChangedPosition;
        public event EventHandler DisplayMessage;

        /// <summary>The lowest trigger value on the segment between the two targets, along the trigger axis.</summary>
        public float MinLimit
        {
            get { return Math.Min(Coordinate(FromRobTarget, TrigAxis), Coordinate(ToRobTarget, TrigAxis)); }
        }

        public float MaxLimit
        {
            get { return Math.Max(Coordinate(FromRobTarget, TrigAxis), Coordinate(ToRobTarget, TrigAxis)); }
        }

        /// <summary>The event's position along its trigger axis.</summary>
        public float GetTrigValueFromPosition()
        {
            return GetTrigValueFromPosition(TrigAxis);
        }

        /// <summary>The event's position along the given axis (0 for an axis with no direction).</summary>
        public float GetTrigValueFromPosition(Axis axis)
        {
            return Vector3.Dot(Position, AxisVector(axis));
        }

        /// <summary>An axis can trigger when the path between the targets moves along it.</summary>
        public bool IsValidTrigAxis(Axis axis)
        {
            return FromRobTarget != null && ToRobTarget != null && Math.Abs(Coordinate(ToRobTarget, axis) - Coordinate(FromRobTarget, axis)) > float.Epsilon;
        }

        public bool TrigValueWithinLimits(float trigValue)
        {
            return IsValidTrigAxis(TrigAxis) && trigValue >= MinLimit && trigValue <= MaxLimit;
        }

        /// <summary>Whether the event sits on one of its targets (a trigger value off the segment is clamped there).</summary>
        public bool PositionOnLimit()
        {
            return (FromRobTarget != null && Position == FromRobTarget.Position) || (ToRobTarget != null && Position == ToRobTarget.Position);
        }

        private static float Coordinate(RobTarget target, Axis axis)
        {
            return target != null ? Vector3.Dot(target.Position, AxisVector(axis)) : 0f;
        }

        private static Vector3 AxisVector(Axis axis)
        {
            return axis == Axis.X ? Vector3.UnitX : axis == Axis.Y ? Vector3.UnitY : axis == Axis.Z ? Vector3.UnitZ : Vector3.Zero;
        }

        #endregion
    }
}
