using System;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// For editing the value of a tool data variable in the module.
    /// </summary>
    public class EditToolDataCommand : Command
    {
        #region Member variables
        private string _name;
        private RapidProgram _rapidProgram;
        /// <summary>
        /// Range of the value before the edit; Redo replaces it again, relying on the text being
        /// back to its pre-edit state after Undo.
        /// </summary>
        private TextRange _oldRange;
        /// <summary>
        /// Range the new value occupies; Undo must use this because the new text may differ in
        /// length from the old.
        /// </summary>
        private TextRange _newRange;
        private string _oldToolData;
        private string _newToolData; 
        #endregion

        #region Constructor
        /// <param name="name">The variable name.</param>
        /// <param name="program">The rapid program.</param>
        /// <param name="toolData">The new tool data.</param> 
        public EditToolDataCommand(string name, RapidProgram program, string toolData)
        {
            _name = name;
            _rapidProgram = program;
            _newToolData = toolData;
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
            Variable variable = RapidFacade.GetModuleVariable(_rapidProgram.Document, _name);

            if (variable != null)
            {
                // Only the value part of the declaration is replaced; the name and type stay.
                _oldRange = variable.Value.Range;
                _oldToolData = _rapidProgram.GetText(_oldRange);
                // Replace returns the range of the inserted text, used later by Undo.
                _newRange = _rapidProgram.Replace(_oldRange, _newToolData);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when the command is undone.
        /// </summary>
        internal override bool Undo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_newRange, _oldToolData); 
            return true;
        }

        /// <summary>
        /// Called when the command is redone.
        /// </summary>
        internal override bool Redo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_oldRange, _newToolData);
            return true;
        }       
        #endregion
    }
}
