using Microsoft.Xna.Framework;
using System;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to edit the speed of a robTarget's instruction
    /// </summary>
    public class EditSpeedCommand : Command
    {

        private RobTarget _robTarget;
        private RapidProgram _rapidProgram;

        private string _speed;
        private string _oldSpeed;
        private TextRange _oldRange;
        private TextRange _newRange;

        public EditSpeedCommand(RobTarget robTarget, RapidProgram program, string speed)
        {
            this._robTarget = robTarget;
            this._rapidProgram = program;

            this._speed = speed;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Executes the command
        /// <see cref="Command.Execute"/>
        /// </summary>
        /// <param name="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if editing was successful</returns>
        internal override bool Execute(DrawableController drawableController)
        {
            // Undo restores the value that TCPSpeed reports, not the exact text that was replaced,
            // so the two must match for the original text to come back.
            _oldSpeed = _robTarget.TCPSpeed;

            // An empty instruction list or an instruction without a speeddata argument
            // returns false and leaves the program unchanged.
            var firstInstruction = this._robTarget.Instructions.FirstOrDefault();
            InstructionArgument arg = firstInstruction != null ? firstInstruction.GetArgumentType("speeddata") : null; // argument may be speeddata, pSync etc

            if (arg != null) // nullpointer-protection
            {
                _oldRange = arg.Value.Range; // ranges are objects -> immutable
                // The new range is stored because the speed text may have a different length, and
                // Undo must replace exactly that span.
                _newRange = this._rapidProgram.Replace(this._oldRange, this._speed);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Undo the command
        /// </summary>
        /// <param name="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if undo was successful</returns>
        internal override bool Undo(DrawableController drawableController)
        {
            // Undo assumes Execute succeeded. Otherwise _newRange is null.
            this._rapidProgram.Replace(_newRange, _oldSpeed);
            return true;
        }

        /// <summary>Sets the speed of the move instruction (through the target it moves to).</summary>
        public EditSpeedCommand(MoveInstruction moveInstruction, RapidProgram program, string speed)
            : this(moveInstruction.GetLastRobTarget(), program, speed)
        {
        }
    }
}
