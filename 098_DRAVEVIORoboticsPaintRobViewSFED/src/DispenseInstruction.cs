/*
 * Wraps one Rapid instruction with its program, routine name, starting line and bead data, and
 * copies selected argument values into strings at construction. PrepareBeadD1/D2 instructions fill
 * pre-pressure, needle and filter values; ForceFillD1/D2 instructions fill fill amount and fill
 * level. Fields that do not apply to the instruction type stay null, while a missing argument on a
 * matching instruction becomes an empty string. All argument lookups go through
 * GetInstructionArgument, which scans the instruction's arguments by name.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class DispenseInstruction
    {
        DRAVEVIO.Robotics.Paint.Rapid.Instruction _instruction;
        RapidProgram _rapidProgram;
        string _routineName;
        int _lineNumber;
        BeadData _beadData;
        string _prePressure;
        string _needleNo;
        string _filterNo;
        string _fillAmount;
        string _fillLevel;

        /// <summary>
        /// instruction must not be null, because its Range and InstructionType are read directly
        /// before any check.
        /// </summary>
        public DispenseInstruction(RapidProgram rapidProgram, DRAVEVIO.Robotics.Paint.Rapid.Instruction instruction, string routineName, BeadData beadData)
        {
            _rapidProgram = rapidProgram;
            _instruction = instruction;
            _routineName = routineName;
            // The stored line is the start of the instruction's range, so an instruction spanning
            // several lines is identified by its first line.
            _lineNumber = instruction.Range.Start.Line;
            _beadData = beadData;

            DRAVEVIO.Robotics.Paint.Rapid.InstructionArgument argument;
            // Type names are compared with the case-sensitive ordinal Equals, unlike argument
            // names in GetInstructionArgument, which ignore case.
            if (instruction.InstructionType.Name.Equals("PrepareBeadD1") ||
                instruction.InstructionType.Name.Equals("PrepareBeadD2"))
            {
                argument = GetInstructionArgument("PrePressure");
                // An absent argument gives String.Empty, so for PrepareBead instructions these
                // properties are never null, while for other instruction types they stay null.
                if (argument != null)
                    _prePressure = argument.Value.Value;
                else
                    _prePressure = String.Empty;
            }

            if (instruction.InstructionType.Name.Equals("PrepareBeadD1") ||
                 instruction.InstructionType.Name.Equals("PrepareBeadD2"))
            {
                argument = GetInstructionArgument("NeedleNo");
                if (argument != null)
                    _needleNo = argument.Value.Value;
                else
                    _needleNo = String.Empty;
            }
            if (instruction.InstructionType.Name.Equals("PrepareBeadD1") ||
                 instruction.InstructionType.Name.Equals("PrepareBeadD2"))
            {
                argument = GetInstructionArgument("FilterNo");
                if (argument != null)
                    _filterNo = argument.Value.Value;
                else
                    _filterNo = String.Empty;
            }

            // Same rule for ForceFill instructions: a missing FillAmount or FillLevel becomes
            // String.Empty, and any other instruction type leaves both null.
            if (instruction.InstructionType.Name.Equals("ForceFillD1") ||
                 instruction.InstructionType.Name.Equals("ForceFillD2"))
            {
                argument = GetInstructionArgument("FillAmount");
                if (argument != null)
                    _fillAmount = argument.Value.Value;
                else
                    _fillAmount = String.Empty;
            }
            if (instruction.InstructionType.Name.Equals("ForceFillD1") ||
                instruction.InstructionType.Name.Equals("ForceFillD2"))
            {
                argument = GetInstructionArgument("FillLevel");
                if (argument != null)
                    _fillLevel = argument.Value.Value;
                else
                    _fillLevel = String.Empty;
            }
        }

        public RapidProgram RapidProgram { get { return _rapidProgram; } }
        internal string RoutineName { get { return _routineName; } }
        internal int LineNumber { get { return _lineNumber; } }
        public DRAVEVIO.Robotics.Paint.Rapid.Instruction Instruction { get { return _instruction; } }
        public bool Selected { get; set; }

        public BeadData BeadData { get { return _beadData; } }
        public string PrePressure { get { return _prePressure; } }
        public string NeedleNo { get { return _needleNo; } }
        public string FilterNo { get { return _filterNo; } }
        public string FillAmount { get { return _fillAmount; } }
        public string FillLevel { get { return _fillLevel; } }
        /// <summary>
        /// Returns the matching argument's Value.Value text, or String.Empty when no argument of
        /// that name exists or the instruction is null.
        /// </summary>
        public string GetArgumentText(string argType)
        {
            var argument = GetInstructionArgument(argType);
            if (argument == null)
                return String.Empty;
            return argument.Value.Value;

        }

        /// <summary>
        /// Linear search that returns the first argument whose type name matches ignoring case, so
        /// later duplicates are never returned; null when nothing matches.
        /// </summary>
        public DRAVEVIO.Robotics.Paint.Rapid.InstructionArgument GetInstructionArgument(string argumentName)
        {
            if (_instruction != null)
            {
                foreach (var argument in _instruction.Arguments)
                {
                    if (argument.ArgumentType.Name.Equals(argumentName, StringComparison.OrdinalIgnoreCase))
                        return argument;
                }
            }
            return null;
        }


    }
}
