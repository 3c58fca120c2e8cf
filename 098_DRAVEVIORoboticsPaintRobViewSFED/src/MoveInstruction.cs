using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// One move instruction of a routine (MoveL, PaintL, MoveC ...): where it stands in the routine,
    /// the target it moves to, the circle point of a circular move, its tool and bead data. Inline
    /// targets are read from the argument; named ones from the module's robtarget data.
    /// </summary>
    public partial class MoveInstruction
    {
        private readonly RapidProgram _rapidProgram;

        internal MoveInstruction(RapidProgram rapidProgram, Instruction instruction, ModuleLocation moduleLocation, IScene scene)
        {
            _rapidProgram = rapidProgram;
            Instruction = instruction;
            ModuleLocation = moduleLocation;
            string speed = ArgumentText("speeddata");
            string zone = ArgumentText("zonedata");
            bool circular = instruction.Arguments.Count(a => a.TypeName == "robtarget") > 1;
            InstructionArgument[] targets = instruction.Arguments.Where(a => a.TypeName == "robtarget").ToArray();
            if (targets.Length == 0 && instruction.Arguments.Count > 0)
            {
                targets = new[] { instruction.Arguments[0] };
            }
            if (circular)
            {
                CirPoint = CreateRobTarget(targets[0], speed, zone, scene);
                ToPoint = CreateRobTarget(targets[1], speed, zone, scene);
            }
            else if (targets.Length > 0)
            {
                ToPoint = CreateRobTarget(targets[0], speed, zone, scene);
            }
            InstructionArgument tool = instruction.GetArgumentType("tooldata");
            if (tool != null && tool.Value != null)
            {
                // A tool the module does not declare is global (the robot's system file): read-only here.
                RapidValue toolValue = tool.Value.Inline ? tool.Value : FindValue(tool.Value.Value);
                ToolData = new ToolData(tool.Value.Value, toolValue, rapidProgram._numberFormatInfo, toolValue == null, tool.Value.Inline);
            }
            InstructionArgument bead = instruction.GetArgumentType("beaddata");
            if (bead != null && bead.Value != null)
            {
                BeadData = BeadData.Create(rapidProgram.Document, bead.Value.Value);
            }
        }

        public Instruction Instruction { get; private set; }

        public ModuleLocation ModuleLocation { get; private set; }

        public RobTarget ToPoint { get; private set; }

        public RobTarget CirPoint { get; private set; }

        public ToolData ToolData { get; private set; }

        public BeadData BeadData { get; private set; }

        /// <summary>The target the instruction ends on.</summary>
        public RobTarget GetLastRobTarget()
        {
            return ToPoint ?? CirPoint;
        }

        /// <summary>The brush events that trigger on the way to this instruction's target.</summary>
        public IEnumerable<BrushEventComponent> GetBrushEventComponents()
        {
            return _rapidProgram.GetDrawableBrushComponents().Where(b => b.ToRobTarget == ToPoint && ToPoint != null);
        }

        private string ArgumentText(string typeName)
        {
            InstructionArgument argument = Instruction.GetArgumentType(typeName);
            return argument != null && argument.Value != null ? argument.Value.Value : null;
        }

        private RapidValue FindValue(string name)
        {
            return _rapidProgram.FindRobTargetValue(name);
        }

        private RobTarget CreateRobTarget(InstructionArgument argument, string speed, string zone, IScene scene)
        {
            RapidValue value = argument.Value;
            if (value == null)
            {
                return null;
            }
            bool inline = value.Inline;
            RapidValue data = inline ? value : FindValue(value.Value);
            if (data == null)
            {
                Logger.Internal.LogWarningMessage("Shop Floor Editor", "RobTarget named {0} was not found", value.Value);
                return null;
            }
            RobTarget target = RobTarget.Create(inline ? "" : value.Value, data, speed, zone, _rapidProgram._numberFormatInfo, Instruction, scene);
            target.Inline = inline;
            return target;
        }
    }
}
