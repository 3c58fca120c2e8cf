using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to move a robTarget with all related instructions
    /// </summary>
    public class EditTargetPositionCommand : Command
    {
        private RobTarget _robTarget;
        private RapidProgram _rapidProgram;
        private Vector3 _newPosition;

        private TextRange _oldRange;
        private TextRange _newRange;
        private string _oldPosition;

        /// <summary>
        /// Constructs a new <see cref="EditTargetPositionCommand"/>
        /// </summary>
        /// <param name="robTarget">The <see cref="RobTarget"/> to edit</param>
        /// <param name="program">The <see cref="RapidProgram"/> to use the command with</param>
        /// <param name="newPosition">The new position</param>
        public EditTargetPositionCommand(RobTarget robTarget, RapidProgram program, Vector3 newPosition)
        {
            this._robTarget = robTarget;
            this._rapidProgram = program;
            this._newPosition = newPosition;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Gets the <see cref="RobTarget"/> to edit
        /// </summary>
        public RobTarget RobTarget
        {
            get { return _robTarget; }
        }

        /// <summary>
        /// Executes the command to move the robTarget
        /// </summary>
        /// <param name="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if moving was successful</returns>
        internal override bool Execute(DrawableController drawableController)
        {
            // The position is written with 2 decimals, for example (10.456, 0, -3.2) becomes
            // "[10.46,0,-3.2]". Decimal separators are always a point.
            string newPositionString = this.BuildPositionString(_newPosition);

            string moduleVariableName = this._robTarget.Name;
            RapidValue rapidValue = null;
            
            // see if inline robtarget
            if (_robTarget.Instructions.Any()) // instructions.Any() -> in line
            {
                // An inline target is edited in its first instruction's robtarget argument. A
                // missing argument fails without falling back to a module variable.
                InstructionArgument arg = _robTarget.Instructions.FirstOrDefault().GetArgumentType("robtarget"); // argument may be robtarget, pSync etc

                if (arg != null) // nullpointer-protection
                {
                    rapidValue = this.GetPositionData(arg.Value); 
                }
                else
                {
                    return false; // cannot edit inline robtargets for modules without robtargets (i.e. pSync)
                }
            }

            // no inline
            if (rapidValue == null)
            {
                Variable moduleVariable = RapidFacade.GetModuleVariable(this._rapidProgram.Document, moduleVariableName);
                if (moduleVariable != null) // nullpointer-protection
                {
                    rapidValue = this.GetPositionData(moduleVariable.Value);
                }
            }
            
            if (rapidValue != null)
            {
                _oldPosition = rapidValue.Value; // string is immutable
                _oldRange = rapidValue.Range; // ranges are objects -> immutable
                // The new text's range is stored so that Undo replaces exactly the inserted span,
                // whatever its length.
                _newRange = this._rapidProgram.Replace(this._oldRange, newPositionString);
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
            // Undo assumes Execute succeeded. If Execute returned false, _newRange and
            // _oldPosition are null.
            this._rapidProgram.Replace(_newRange, _oldPosition);
            return true;
        }

        /// <summary>
        /// Gets the position data from a <see cref="RapidValue"/>
        /// </summary>
        /// <param name="value">The <see cref="RapidValue"/> to use</param>
        /// <returns>The position <see cref="RapidValue"/></returns>
        private RapidValue GetPositionData(RapidValue value)
        {
            return value.Children.FirstOrDefault(x => x.DataType.Name == "pos"); // selects the first child that is of type pos
        }

        /// <summary>
        /// Builds the position string from a position <see cref="Vector3"/>
        /// </summary>
        /// <param name="position">The position to build the string from</param>
        /// <returns>A rapid recognizable string</returns>
        private string BuildPositionString(Vector3 position)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            sb.Append(Math.Round(position.X, 2).ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append(Math.Round(position.Y, 2).ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append(Math.Round(position.Z, 2).ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
            return sb.ToString();
        }
    }
}
