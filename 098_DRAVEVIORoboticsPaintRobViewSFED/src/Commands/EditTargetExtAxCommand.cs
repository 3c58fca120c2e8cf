using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to edit a robTargets externalAxes
    /// </summary>
    public class EditTargetExtAxCommand : Command
    {
        private RobTarget _robTarget;
        private RapidProgram _rapidProgram;

        private TextRange _oldRange;
        private TextRange _newRange;
        private RobTarget.ExtAxes _newExtAxes;
        private string _oldExtAxes;

        /// <summary>
        ///  Gets the <see cref="RobTarget"/> to edit
        /// </summary>
        public RobTarget RobTarget
        {
            get { return _robTarget; }
        }

        /// <summary>
        /// Constructs a new <see cref="EditTargetExtAxCommand"/>
        /// </summary>
        /// <param name="robTarget">The robtarget to edit</param>
        /// <param name="program">The rapidprogram</param>
        /// <param name="newExtAxes">The new externalAxes</param>
        public EditTargetExtAxCommand(RobTarget robTarget, RapidProgram program, RobTarget.ExtAxes newExtAxes)
        {
            this._robTarget = robTarget;
            this._rapidProgram = program;
            this._newExtAxes = newExtAxes;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Executes the command
        /// <see cref="Command.Execute"/>
        /// </summary>
        /// <param name ="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if editing was successful</returns>
        internal override bool Execute(DrawableController drawableController)
        {
           
            // The same lookup order as the orientation edit: an inline robtarget argument first,
            // then the module variable named after the target.
            string newExtAxesString = this.BuildExtAxesString(_newExtAxes);

            string moduleVariableName = this._robTarget.Name;
            RapidValue extAxes = null;
            
            // see if inline robtarget
            if (_robTarget.Instructions.Any()) // instructions.Any() -> in line
            {
                InstructionArgument arg = _robTarget.Instructions.FirstOrDefault().GetArgumentType("robtarget"); // argument may be robtarget, pSync etc

                if (arg != null) // nullpointer-protection
                {
                    extAxes = this.GetExtAxesData(arg.Value); 
                }
                else
                {
                    // An inline instruction with no robtarget argument fails here, without falling
                    // back to a module variable.
                    return false; // cannot edit inline robtargets for modules without robtargets (i.e. pSync)
                }
            }

            // no inline
            if (extAxes == null)
            {
                Variable moduleVariable = RapidFacade.GetModuleVariable(this._rapidProgram.Document, moduleVariableName);
                if (moduleVariable != null) // nullpointer-protection
                {
                    extAxes = this.GetExtAxesData(moduleVariable.Value);
                }
            }
            
            if (extAxes != null)
            {
                _oldExtAxes = extAxes.Value; // string is immutable
                _oldRange = extAxes.Range; // ranges are objects -> immutable
                // The new range is stored so that Undo can restore the old text over exactly the
                // replaced span.
                _newRange = this._rapidProgram.Replace(this._oldRange, newExtAxesString);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Undo the command
        /// <see cref="Command.Undo"/>
        /// </summary>
        /// <param name="drawableController">The drawable controller hosting the commands</param>
        /// <returns>True if undo was successful</returns>
        internal override bool Undo(DrawableController drawableController)
        {
            // Undo assumes Execute succeeded. Otherwise _newRange and _oldExtAxes are null.
            this._rapidProgram.Replace(this._newRange, this._oldExtAxes);
            return true;
        }

        /// <summary>
        /// Gets the extAxes data from a <see cref="RapidValue"/>
        /// </summary>
        /// <param name="value">The <see cref="RapidValue"/> to use</param>
        /// <returns>The extAxes <see cref="RapidValue"/></returns>
        private RapidValue GetExtAxesData(RapidValue value)
        {
            return value.Children.FirstOrDefault(x => x.DataType.Name == "extjoint"); // selects the first child that is of type extjoint
        }

        /// <summary>
        /// Builds the extAxes string from external axes values
        /// </summary>
        /// <param name="extAxes">The external axes to build the string from</param>
        /// <returns>A rapid recognizable string</returns>
        private string BuildExtAxesString(RobTarget.ExtAxes extAxes)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            // Values of 8.999999e+09 or more are written as the literal 9E+09. Others are written
            // with 3 decimals, for example 12.5 becomes "12.500". F3 uses the invariant culture, so
            // the decimal separator is always a point.
            sb.Append(extAxes.eax_a < 8.999999e+09 ? string.Format(CultureInfo.InvariantCulture, "{0:F3}", extAxes.eax_a) : "9E+09");
            sb.Append(",");
            sb.Append(extAxes.eax_b < 8.999999e+09 ? string.Format(CultureInfo.InvariantCulture, "{0:F3}", extAxes.eax_b) : "9E+09");
            sb.Append(",");
            sb.Append(extAxes.eax_c < 8.999999e+09 ? string.Format(CultureInfo.InvariantCulture, "{0:F3}", extAxes.eax_c) : "9E+09");
            sb.Append(",");
            sb.Append(extAxes.eax_d < 8.999999e+09 ? string.Format(CultureInfo.InvariantCulture, "{0:F3}", extAxes.eax_d) : "9E+09");
            sb.Append(",");
            sb.Append(extAxes.eax_e < 8.999999e+09 ? string.Format(CultureInfo.InvariantCulture, "{0:F3}", extAxes.eax_e) : "9E+09");
            sb.Append(",");
            sb.Append(extAxes.eax_f < 8.999999e+09 ? string.Format(CultureInfo.InvariantCulture, "{0:F3}", extAxes.eax_f) : "9E+09");
            sb.Append(']');
            return sb.ToString();
        }
    }
}
