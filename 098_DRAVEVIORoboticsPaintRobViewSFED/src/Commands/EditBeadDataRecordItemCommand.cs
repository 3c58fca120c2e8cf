/*
 * Replaces the value part of a named bead data variable in the module with text built from the
 * bead data's record items. Execute finds the variable by the bead data's name, saves the old
 * value text and its range, and keeps the range that Replace returns for the new text. Undo puts
 * the old text over the new range, and Redo puts the new text over the old range, so both depend
 * on a successful Execute.
 */
using System;
using Microsoft.Xna.Framework;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Command for editing the bead data.
    /// </summary>
    public class EditBeadDataRecordItemCommand : Command
    {
        #region Member variables
        private BeadData _beadData;
        private RapidProgram _rapidProgram;
        private TextRange _oldRange;
        private TextRange _newRange;
        private string _oldBeadData;
        private string _newBeadData;
        #endregion

        #region Constructor
        /// <param name="program">The Rapid program.</param>
        /// <param name="beadData">The updated bead data.</param> 
        public EditBeadDataRecordItemCommand(RapidProgram program, BeadData beadData)
        {
            _beadData = beadData;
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
            // The new value string is built before the lookup, so it is computed even when the
            // variable is missing and Execute returns false.
            _newBeadData = RapidFacade.BuildBeadDataValueString(_beadData.RecordItems);

            Variable variable = RapidFacade.GetModuleVariable(_rapidProgram.Document, _beadData.Name);

            if (variable != null)
            {
                // Only the value range is replaced, so the declaration's name and type stay as
                // they are.
                _oldRange = variable.Value.Range;
                _oldBeadData = _rapidProgram.GetText(_oldRange);
                _newRange = _rapidProgram.Replace(_oldRange, _newBeadData);
                return true;
            }

            // Returns false when no module variable has the bead data's name; nothing is changed.
            return false;
        }

        /// <summary>
        /// Called when the command is undone.
        /// </summary>
        internal override bool Undo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_newRange, _oldBeadData);
            return true;
        }

        /// <summary>
        /// Called when the command is redone.
        /// </summary>
        internal override bool Redo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_oldRange, _newBeadData);
            return true;
        }
        #endregion
    }
}
