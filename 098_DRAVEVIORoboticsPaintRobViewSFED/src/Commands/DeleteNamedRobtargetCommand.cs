/*
 * Deletes the module-level declarations of a list of named robtargets and records enough to undo
 * it. Each robtarget is looked up by name in the document, and names with no module variable are
 * skipped. A declaration that fills its line alone is removed as a whole line. Otherwise only its
 * text, from its start through the semicolon, is removed. Each deletion stores an UndoRedoInfo
 * with the range, the removed text and that choice in _variableInfoList, which Undo and Redo
 * replay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Command to delete named robtargets.
    /// </summary>
    public class DeleteNamedRobtargetCommand : Command
    {
        #region Member variables
        private List<RobTarget> _robtargets;
        private RapidProgram _rapidProgram;
        List<UndoRedoInfo> _variableInfoList = new List<UndoRedoInfo>();
        #endregion

        #region Constructor
        /// <param name="robtargets">Robtargets to delete.</param>
        /// <param name="program">Program containing the robtargets.</param>
        public DeleteNamedRobtargetCommand(List<RobTarget> robtargets, RapidProgram program)
        {
            _robtargets = robtargets;
            _rapidProgram = program;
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
        /// Called when the command is executed.
        /// </summary>
        internal override bool Execute(DrawableController drawableController)
        {
            // A null list returns false. An empty list, or one whose names all fail to resolve,
            // still returns true with nothing recorded.
            if (_robtargets != null)
            {
                // The robtargets are handled last to first, and each entry is inserted at the
                // front of _variableInfoList, so the list ends up in the robtargets' original
                // order.
                foreach (RobTarget rt in _robtargets.AsEnumerable().Reverse())
                {
                    Variable variable = RapidFacade.GetModuleVariable(_rapidProgram.Document, rt.Name);

                    if (variable != null)
                    {
                        TextRange replaceRange = variable.Range;

                        // Extends the range to the closing semicolon.
                        string line = _rapidProgram.GetLine(replaceRange.End.Line);
                        // The declaration range stops before the semicolon; extending it to the
                        // first ';' after the range end makes the semicolon go too.
                        replaceRange.End.Column = (line.IndexOf(';', replaceRange.End.Column) + 1);
                        string text = _rapidProgram.GetText(replaceRange);

                        // Trims the line. Needed for structure.
                        string trimmedLine = line.Trim();

                        string originalString = null;
                        bool lineFlag;
                        // A whole line goes only when the declaration is on one line and its text,
                        // semicolon included, equals the trimmed line. An indented line holding
                        // just the declaration qualifies; a line with anything else after the
                        // semicolon does not.
                        if ((replaceRange.Start.Line == replaceRange.End.Line) && (text == trimmedLine))
                        {
                            lineFlag = true;
                            _rapidProgram.DeleteLine(replaceRange.End.Line);
                            // Because the declaration equals the trimmed line, line.TrimStart() is
                            // the declaration text plus any trailing whitespace. The start column
                            // kept in the range is passed back to InsertLine on Undo.
                            originalString = line.TrimStart();
                        }
                        else
                        {
                            lineFlag = false;
                            _rapidProgram.DeleteRange(replaceRange);
                            originalString = text;
                        }

                        UndoRedoInfo urInfo = new UndoRedoInfo(replaceRange, originalString, lineFlag);
                        _variableInfoList.Insert(0, urInfo);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when the command is undone.
        /// </summary>
        internal override bool Undo(DrawableController drawableController)
        {
            // Entries are restored in list order, which is the robtargets' original order. Whole
            // lines go back through InsertLine with the saved start column; partial deletions are
            // undone by inserting the saved text at the saved start position.
            foreach (UndoRedoInfo variable in _variableInfoList)
            {
                if (variable.LineFlag == true)
                {
                    _rapidProgram.InsertLine(variable.Range.Start.Line, variable.Text, variable.Range.Start.Column);
                }
                else
                {
                    _rapidProgram.Insert(variable.Range.Start, variable.Text);
                }
            }
            return true;
        }

        /// <summary>
        /// Called when the command is redone.
        /// </summary>
        internal override bool Redo(DrawableController drawableController)
        {
            // Redo walks the list backwards, so the deletions happen in the same order that
            // Execute used.
            foreach (UndoRedoInfo variable in _variableInfoList.AsEnumerable().Reverse())
            {
                if (variable.LineFlag == true)
                {
                    _rapidProgram.DeleteLine(variable.Range.End.Line);
                }
                else
                {
                    _rapidProgram.DeleteRange(variable.Range);
                }
            }
            return true;
        }
        #endregion
    }
}
