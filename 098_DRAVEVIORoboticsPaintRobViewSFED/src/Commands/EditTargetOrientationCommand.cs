using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to edit the orientation of a robTarget
    /// </summary>
    public class EditTargetOrientationCommand : Command
    {
        private RobTarget _robTarget;
        private RapidProgram _rapidProgram;

        private TextRange _oldRange;
        private TextRange _newRange;
        private Quaternion _newOrientation;
        private string _oldOrientation;

        /// <summary>
        /// Constructs a new <see cref="EditTargetOrientationCommand"/>
        /// </summary>
        /// <param name="robTarget">The <see cref="RobTarget"/> to edit</param>
        /// <param name="program">The <see cref="RapidProgram"/> to use the command with</param>
        /// <param name="newOrientation">The new orientation</param>
        public EditTargetOrientationCommand(RobTarget robTarget, RapidProgram program, Quaternion newOrientation)
        {
            this._robTarget = robTarget;
            this._rapidProgram = program;
            this._newOrientation = newOrientation;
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
        /// Executes the command
        /// <see cref="Command.Execute"/>
        /// </summary>
        /// <param name="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if editing was successful</returns>
        internal override bool Execute(DrawableController drawableController)
        {
            // W is written first, then X, Y and Z, each rounded to 6 decimals. For example (w 1, x
            // 0, y 0.70710678, z 0) becomes "[1,0,0.707107,0]".
            string newOrientationString = this.BuildOrientationString(_newOrientation);

            string moduleVariableName = this._robTarget.Name;
            RapidValue rapidValue = null;
            
            // see if inline robtarget
            if (_robTarget.Instructions.Any()) // instructions.Any() -> in line
            {
                // An inline target is edited in the first instruction's robtarget argument. An
                // instruction without one fails here and is not searched for as a module variable.
                InstructionArgument arg = _robTarget.Instructions.FirstOrDefault().GetArgumentType("robtarget"); // argument may be robtarget, pSync etc

                if (arg != null) // nullpointer-protection
                {
                    rapidValue = this.GetOrientationData(arg.Value); 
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
                    rapidValue = this.GetOrientationData(moduleVariable.Value);
                }
            }
            
            if (rapidValue != null)
            {
                _oldOrientation = rapidValue.Value; // string is immutable
                _oldRange = rapidValue.Range; // ranges are objects -> immutable
                // The range returned for the new text is kept, because the new string may differ
                // in length from the old one and Undo must replace exactly that span.
                _newRange = this._rapidProgram.Replace(this._oldRange, newOrientationString);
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
            // _oldOrientation are still null here.
            this._rapidProgram.Replace(this._newRange, this._oldOrientation);
            return true;
        }

        /// <summary>
        /// Gets the orientation data from a <see cref="RapidValue"/>
        /// </summary>
        /// <param name="value">The <see cref="RapidValue"/> to use</param>
        /// <returns>The orientation <see cref="RapidValue"/></returns>
        private RapidValue GetOrientationData(RapidValue value)
        {
            return value.Children.FirstOrDefault(x => x.DataType.Name == "orient"); // selects the first child that is of type orient
        }

        /// <summary>
        /// Builds the orientation string from an orientation <see cref="Quaternion"/>
        /// </summary>
        /// <param name="q">The orientation to build the string from</param>
        /// <returns>A rapid recognizable string</returns>
        private string BuildOrientationString(Quaternion q)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            sb.Append(Math.Round(q.W, 6).ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append(Math.Round(q.X, 6).ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append(Math.Round(q.Y, 6).ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append(Math.Round(q.Z, 6).ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
            return sb.ToString();
        }
    }
}
