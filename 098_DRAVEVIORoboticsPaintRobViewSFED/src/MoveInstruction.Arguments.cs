using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.Rapid;
using System.Linq;
using Dravevio.Robotics.Parsers.Rapid;
using Dravevio.Robotics.Parsers.Rapid.Table;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public partial class MoveInstruction
    {
        /// <summary>Selected when one of its targets is.</summary>
        public bool Selected
        {
            get { return GetRobtargets().Any(t => t.Selected); }
        }

        /// <summary>Its targets: the circle point first (circular moves), then the target it moves to.</summary>
        public RobTarget[] GetRobtargets()
        {
            return new[] { CirPoint, ToPoint }.Where(t => t != null).ToArray();
        }

        public string TcpSpeed { get { return ArgumentText("speeddata"); } }

        public string ZoneData { get { return ArgumentText("zonedata"); } }

        /// <summary>The work object argument's text; empty when the instruction has none.</summary>
        public string WobjData { get { return GetArgumentText("WObj"); } }

        public string GunPressure { get { return OptionalArgumentText("GunPressure"); } }
        public string Flow { get { return OptionalArgumentText("Flow"); } }
        public string PrePressure { get { return OptionalArgumentText("PrePressure"); } }
        public string NeedleNo { get { return OptionalArgumentText("NeedleNo"); } }
        public string FilterNo { get { return OptionalArgumentText("FilterNo"); } }
        public string FillAmount { get { return OptionalArgumentText("FillAmount"); } }
        public string FillLevel { get { return OptionalArgumentText("FillLevel"); } }

        /// <summary>The value text of the argument of that name (case ignored); empty when it is not given.</summary>
        public string GetArgumentText(string argumentName)
        {
            InstructionArgument argument = Instruction.Arguments.FirstOrDefault(a => a.ArgumentType != null
                && string.Equals(a.ArgumentType.Name, argumentName, System.StringComparison.OrdinalIgnoreCase));
            return argument != null && argument.Value != null ? argument.Value.Value : string.Empty;
        }

        /// <summary>An optional argument's text (empty when left out), or null when the instruction has no such parameter.</summary>
        private string OptionalArgumentText(string argumentName)
        {
            RoutineSymbol symbol = AntlrRapidParser.GetSymbol(Instruction.Name, _rapidProgram.AntlrParserSettings) as RoutineSymbol;
            string text = GetArgumentText(argumentName);
            return text.Length > 0 || (symbol != null && symbol.GetArgumentNames().Contains(argumentName)) ? text : null;
        }

        public List<BrushEventComponent> BrushEventComponents
        {
            get { return GetBrushEventComponents().ToList(); }
        }

        /// <summary>The dispense instructions of its routine written after the move before it and before this one.</summary>
        public List<DispenseInstruction> DispenseInstructions
        {
            get
            {
                MoveInstruction previous = _rapidProgram.GetMoveInstructions(ModuleLocation.RoutineName)
                    .LastOrDefault(m => m.ModuleLocation.MoveInstructionNumber < ModuleLocation.MoveInstructionNumber);
                int from = previous != null ? previous.Instruction.Range.Start.Line : -1;
                int to = Instruction.Range.Start.Line;
                return _rapidProgram.GetDispenseInstructions().Where(d => d.RoutineName == ModuleLocation.RoutineName
                    && d.Instruction.Range.Start.Line > from && d.Instruction.Range.Start.Line < to).ToList();
            }
        }
    }
}
