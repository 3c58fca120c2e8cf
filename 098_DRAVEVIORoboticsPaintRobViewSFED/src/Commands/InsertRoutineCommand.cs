using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.Rapid;
using Dravevio.Robotics.Parsers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// A command to create a new routine.
    /// </summary>
    public class InsertRoutineCommand : Command
    {
        #region Member variables
        RapidProgram _rapidProgram;
        string _routineText;
        TextPosition _insertPos;
        TextRange _newRange;
        #endregion

        #region Constructor
        /// <param name="rapidProgram">The program where a new routine will be created.</param>
        /// <param name="routineText">The text string that contains the new routine.</param>
        /// <param name="insertPos">The position where the new routine should be inserted.</param>
        public InsertRoutineCommand(RapidProgram rapidProgram, string routineText, TextPosition insertPos)
        {
            _rapidProgram = rapidProgram;
            _routineText = routineText;
            _insertPos = insertPos;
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
            string line = _rapidProgram.Document.GetLine(_insertPos.Line); //is the text that insert the routine text next to. 
            // Indentation of the anchor line, e.g. "    ENDPROC" gives 4 spaces.
            int numberOfWhitespacesToBeInserted = line.Length - line.TrimStart().Length;

            //Padding text with newlines and whitespaces depending on other un-empty lines.
            //this also means there will not be an empty line and a whitespace(non-empty) line.
            _routineText = "\n\n" + new string(' ', numberOfWhitespacesToBeInserted) + _routineText;

            // The returned range covers the padding as well, so Undo removes the blank lines too.
            _newRange = _rapidProgram.InsertRange(_insertPos, _routineText);

            return true;
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        internal override bool Undo(DrawableController controller)
        {
            return _rapidProgram.DeleteRange(_newRange);
        }

        /// <summary>
        /// Redoes the command.
        /// </summary>
        internal override bool Redo(DrawableController controller)
        {
            // Reuses the already padded text from Execute, so padding is not added twice.
            return _rapidProgram.Insert(_insertPos, _routineText);
        } 
        #endregion
    }
}
