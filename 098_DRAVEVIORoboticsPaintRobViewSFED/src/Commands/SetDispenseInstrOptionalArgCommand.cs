/*
 * Sets, clears or adds a named optional argument on an instruction, with undo and redo. Execute
 * first calls the membership check given to the constructor. It then finds the argument by type
 * name, ignoring case, and chooses one of three edits: replace the value, remove the whole
 * argument, or insert a new \name:=value argument. The place for a new argument comes from
 * GetArgumentIndex, which reads the routine signature from the parser's symbol table. Undo and
 * Redo swap the old text, old range and new range that Execute saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using Dravevio.Robotics.Parsers.Rapid;
using Dravevio.Robotics.Parsers.Rapid.Table;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    public class SetDispenseInstrOptionalArgCommand : Command
    {
        #region Member Variables

        Instruction _instruction;
        Func<bool> _inProgram;
        RapidProgram _rapidProgram;
        string _argType;
        TextRange _oldRange;
        TextRange _newRange;
        string _oldValue;
        string _newValue;

        #endregion


        #region Constructor

        /// <param name="dispenseInstruction">The dispense instruction to be updated.</param>
        /// <param name="rapidProgram">The rapid program.</param>
        /// <param name="argType">The new argument type.</param>
        /// <param name="newValue">The new value.</param>
        public SetDispenseInstrOptionalArgCommand(DispenseInstruction dispenseInstruction, RapidProgram rapidProgram, string argType, string newValue)
            : this(dispenseInstruction.Instruction, rapidProgram, argType, newValue, () => rapidProgram.GetDispenseInstructions().Contains(dispenseInstruction))
        {
        }

        /// <summary>Sets an optional argument of any instruction of the program (inProgram: it still belongs to it).</summary>
        protected SetDispenseInstrOptionalArgCommand(Instruction instruction, RapidProgram rapidProgram, string argType, string newValue, Func<bool> inProgram)
        {
            _instruction = instruction;
            _inProgram = inProgram;
            _rapidProgram = rapidProgram;
            _argType = argType;
            _newValue = newValue;
        }
        #endregion


        #region Properties

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Executes the command.
        /// </summary>
        internal override bool Execute(DrawableController controller)
        {
            // With the public constructor, this check asks whether the dispense instruction is
            // still listed by GetDispenseInstructions; if it is not, nothing is edited.
            if (!_inProgram()) { return false; }

            InstructionArgument argument = _instruction.Arguments.FirstOrDefault(a => a.ArgumentType.Name.Equals(_argType, StringComparison.OrdinalIgnoreCase));

            if (argument != null && !_newValue.Equals(string.Empty))
            {
                // Only the value text is swapped, so the argument's name and := stay in place.
                _oldValue = argument.Value.Value;
                _oldRange = argument.Value.Range;
                _newRange = _rapidProgram.Replace(_oldRange, _newValue);
                return true;
            }
            else if (argument != null && _newValue.Equals(string.Empty))
            {
                _oldValue = argument.ToString();
                _oldRange = argument.Range;

                //Check if the argument is the last and only one.
                if (_instruction.Arguments.Count() == 1 && (_oldRange.Start.Column > _instruction.Statement.Range.End.Column))
                {
                    // When the argument is the only one and starts to the right of the statement's
                    // end column, the range is widened one column to the left. A space is
                    // prepended to the saved text, so the character before the argument is removed
                    // with it and Undo restores a space there.
                    _oldValue = " " + _oldValue;
                    _oldRange.Start.Column--;

                }

                _newRange = _rapidProgram.Replace(_oldRange, _newValue);
                return true;
            }
            else if (argument == null && !_newValue.Equals(string.Empty))
            {
                _oldValue = string.Empty;
                // For example, argType A and value 5 give \A:=5.
                _newValue = "\\" + _argType + ":=" + _newValue;

                // GetArgumentIndex returns the index of the first present argument that the
                // signature places after argType, or -1 if there is none.
                int currentPosition = GetArgumentIndex(_instruction, _argType);

                TextPosition textPos;
                if (_instruction.Arguments.Any())
                {
                    if (currentPosition == 0)
                    {
                        // When the next argument in signature order is argument 0, the new
                        // argument goes in front of it.
                        textPos = new TextPosition(_instruction.Arguments[0].Range.Start);
                    }
                    else if (currentPosition > 0)
                    {
                        // Otherwise the new argument goes right after the argument before that
                        // next one, which keeps signature order.
                        textPos = new TextPosition(_instruction.Arguments[currentPosition - 1].Range.End);
                    }
                    else
                    {
                        // A result of -1 means nothing later in the signature is present, so the
                        // new argument is appended after the last argument.
                        textPos = new TextPosition(_instruction.Arguments.Last<DRAVEVIO.Robotics.Paint.Rapid.InstructionArgument>().Range.End);
                    }

                }
                else
                {
                    // With no arguments, the text is placed at the statement's end position, with
                    // a leading space to separate it from the preceding text.
                    _newValue = " " + _newValue;
                    textPos = new TextPosition(_instruction.Statement.Range.End.Line, _instruction.Statement.Range.End.Column);
                }

                // An empty range makes Replace act as an insert; Undo later replaces the new range
                // with the empty old value.
                _oldRange = new TextRange(textPos, textPos);
                _newRange = _rapidProgram.Replace(_oldRange, _newValue);        
                return true;
            }

            return false;
        }


        /// <summary>
        /// Scans the routine's argument names after argType in signature order and returns the
        /// index in instruction.Arguments of the first one present; names are compared
        /// case-sensitively here. For example, with signature A,B,C,D, argType B and present
        /// arguments A,D: C is absent and D is at index 1, so 1 is returned. If argType is not in
        /// the signature, IndexOf gives -1 and the scan starts at the first name.
        /// </summary>
        private int GetArgumentIndex(Instruction instruction, string argType)
        {
            Symbol symbol = AntlrRapidParser.GetSymbol(instruction.Name, _rapidProgram.AntlrParserSettings);
            if (symbol is RoutineSymbol)
            {
                RoutineSymbol routine = symbol as RoutineSymbol;
                List<string> argumentNames = routine.GetArgumentNames();
                for(int i = argumentNames.IndexOf(argType) + 1; i < argumentNames.Count; i++) 
                {
                    string name = argumentNames[i];
                    for (int j = 0; j < instruction.Arguments.Count; j++)
                    {
                        if (instruction.Arguments[j].ArgumentType.Name.Equals(name))
                        {
                            return j;
                        }
                    }
                }
            }
            // Returns -1 when the symbol is not a RoutineSymbol or when no later argument is
            // present.
            return -1;
        }


        /// <summary>
        /// Undoes the command.
        /// </summary>
        internal override bool Undo(DrawableController controller)
        {
            _rapidProgram.Replace(_newRange, _oldValue);
            return true;
        }

        /// <summary>
        /// Redoes the command.
        /// </summary>
        internal override bool Redo(DrawableController controller)
        {
            _rapidProgram.Replace(_oldRange, _newValue);
            return true;
        }
        #endregion
    }
}
