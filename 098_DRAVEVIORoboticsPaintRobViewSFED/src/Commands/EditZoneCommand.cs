using Microsoft.Xna.Framework;
using System;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to edit the zone of a robTarget's instruction
    /// </summary>
    public class EditZoneCommand : Command
    {
        private RobTarget _robTarget;
        private RapidProgram _rapidProgram;
        private string _zoneData;
        private string _oldZoneData;

        private TextRange _oldRange;
        private TextRange _newRange;

        /// <summary>
        /// Constructs a new <see cref="EditZoneCommand"/>
        /// </summary>
        /// <param name="robTarget">The robtarget to edit</param>
        /// <param name="program">The rapidprogram</param>
        /// <param name="zoneData">New zoneData</param>
        public EditZoneCommand(RobTarget robTarget, RapidProgram program, string zoneData)
        {
            this._robTarget = robTarget;
            this._rapidProgram = program;
            this._zoneData = zoneData;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if editing was successful</returns>
        internal override bool Execute(DrawableController drawableController)
        {
           
            // Undo writes back the value that Zone reports, not the exact replaced text, so the
            // two must match for the original text to come back.
            _oldZoneData = _robTarget.Zone;

            // An empty instruction list or an instruction without a zonedata argument
            // returns false and leaves the program unchanged.
            var firstInstruction = this._robTarget.Instructions.FirstOrDefault();
            InstructionArgument arg = firstInstruction != null ? firstInstruction.GetArgumentType("zonedata") : null; // argument may be zonedata, pSync etc

            if (arg != null) // nullpointer-protection
            {
                _oldRange = arg.Value.Range; // ranges are objects -> immutable
                // The new range is stored because the new zone text may differ in length, and Undo
                // must replace exactly that span.
                _newRange = this._rapidProgram.Replace(this._oldRange, this._zoneData);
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
            this._rapidProgram.Replace(_newRange, _oldZoneData);
            return true;
        }

        /// <summary>Sets the zone of the move instruction (through the target it moves to).</summary>
        public EditZoneCommand(MoveInstruction moveInstruction, RapidProgram program, string zone)
            : this(moveInstruction.GetLastRobTarget(), program, zone)
        {
        }
    }
}
