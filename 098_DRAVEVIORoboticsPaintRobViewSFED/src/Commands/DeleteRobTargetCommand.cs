using Microsoft.Xna.Framework;
using System;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to delete a <see cref="RobTarget"/> from a <see cref="RapidProgram"/>
    /// </summary>
    public class DeleteRobTargetCommand : Command
    {
        // contains the deleted instruction string to re-insert in undo
        private string _instructionString;
        private TextRange _range;

        private RobTarget _robTarget;
        private RapidProgram _rapidProgram;
        private bool _deleteLine = true;

        /// <summary>
        /// Constructs a new <see cref="DeleteRobTargetCommand"/>
        /// </summary>
        /// <param name="robTarget">The <see cref="RobTarget"/> to delete</param>
        /// <param name="rapidProgram">The <see cref="RapidProgram"/> to use the command with</param>
        public DeleteRobTargetCommand(RobTarget robTarget, RapidProgram rapidProgram)
        {
            this._robTarget = robTarget;
            this._rapidProgram = rapidProgram;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Executes the command to delete the robTarget in the program
        /// <see cref="Command.Execute"/>
        /// </summary>
        /// <param name="controller">The drawable controller hosting the commands</param>
        /// <returns>True if the delete was successful</returns>
        internal override bool Execute(DrawableController controller)
        {
            // Only the first instruction of the target is deleted and stored for undo. An empty
            // Instructions list makes FirstOrDefault return null, and this call then throws.
            _instructionString = _robTarget.Instructions.FirstOrDefault().ToString();
            _range = _robTarget.Instructions.FirstOrDefault().Range;
            
            // The whole line is removed only when the instruction sits alone on one line, meaning
            // the trimmed line equals the instruction text. Otherwise only its range is cut so
            // that other code on the line survives.
            if (_range.Start.Line == _range.End.Line)
            {
                string line = _rapidProgram.GetLine(_range.End.Line);
                line = line.Trim();
                if (_instructionString == line)
                {
                    return _rapidProgram.DeleteLine(_range.End.Line);
                }
            }

            // inline
            _deleteLine = false;
            // This path is also reached for a single-line instruction that shares its line with
            // other text.
            return _rapidProgram.DeleteRange(_range);
            
        }

        /// <summary>
        /// Undoes this command
        /// </summary>
        /// <param name="controller">The drawable controller hosting the commands</param>
        /// <returns>True if undo was successful</returns> 
        internal override bool Undo(DrawableController controller)
        {
            // Undo follows the same path Execute took, because _deleteLine is set there. It
            // reinserts at the stored start position, which assumes no later edit has shifted the
            // lines.
            if (_deleteLine)
            {
                return _rapidProgram.InsertLine(_range.Start.Line, _instructionString);
            }
            else
            {
                return _rapidProgram.Insert(_range.Start, _instructionString);
            }
        }
    }
}
