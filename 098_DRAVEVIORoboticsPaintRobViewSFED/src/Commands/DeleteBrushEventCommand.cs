using Microsoft.Xna.Framework;
using System;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to delete a <see cref="BrushEventComponent"/> from a <see cref="RapidProgram"/>
    /// </summary>
    public class DeleteBrushEventCommand : Command
    {
        // contains the deleted brush instruction string to re-insert in undo
        private string _brushString;
        private TextRange _range;

        private BrushEventComponent _brushEvent;
        private RapidProgram _rapidProgram;
        private bool _deleteLine = true;

        /// <summary>
        /// Constructs a new <see cref="DeleteBrushEventCommand"/>
        /// </summary>
        /// <param name="brushEvent">The <see cref="BrushEventComponent"/> to delete</param>
        /// <param name="rapidProgram">The <see cref="RapidProgram"/> to use the command with</param>
        public DeleteBrushEventCommand(BrushEventComponent brushEvent, RapidProgram rapidProgram)
        {
            this._brushEvent = brushEvent;
            this._rapidProgram = rapidProgram;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Executes the command to delete the brush event in the program
        /// <see cref="Command.Execute"/>
        /// </summary>
        /// <param name="controller">The drawable controller hosting the commands</param>
        /// <returns>True if the delete was successful</returns>
        internal override bool Execute(DrawableController controller)
        {
            // Store instructionString for undo
            _brushString = _rapidProgram.GetText(_brushEvent.BrushInstruction.Range);
            // The range is kept because Undo reinserts the text at its start position.
            _range = _brushEvent.BrushInstruction.Range; // Store the range for the undo-operation. (make it persistent)

            // if it is the only instruction on the line, delete the line.
            if (_range.Start.Line == _range.End.Line)
            {
                string line = _rapidProgram.GetLine(_range.End.Line);
                line = line.Trim();
                if (_brushString == line)
                {
                    return _rapidProgram.DeleteLine(_range.End.Line);
                }
            }

            // Inline, just delete the relevant range.
            _deleteLine = false;
            return _rapidProgram.DeleteRange(_range);
            
        }

        /// <summary>
        /// Undoes this command
        /// </summary>
        /// <param name="controller">The drawable controller hosting the commands</param>
        /// <returns>True if undo was successful</returns> 
        internal override bool Undo(DrawableController controller)
        {
            if (_deleteLine)
            {
                // Undo uses whichever path Execute took and reinserts at the stored start. This
                // assumes the earlier lines have not been shifted since.
                return _rapidProgram.InsertLine(_range.Start.Line, _brushString, _range.Start.Column);
            }
            else
            {
                return _rapidProgram.Insert(_range.Start, _brushString);
            }
        }
    }
}
