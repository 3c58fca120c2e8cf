using DRAVEVIO.Robotics.Paint.Rapid;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Changes only the position component of a tool data variable's tframe.
    /// </summary>
    public class EditToolDataFramePositionCommand : Command
    {
        #region Member variables
        private string _name;
        private Vector3 _position;
        private RapidProgram _rapidProgram;
        private TextRange _oldRange;
        private TextRange _newRange;
        private string _oldPosition;
        private string _newPosition; 
        #endregion

        #region Constructor
        /// <param name="name">The name of the variable.</param>
        /// <param name="program">The entire rapid program.</param>
        /// <param name="position">The new frame position.</param> 
        public EditToolDataFramePositionCommand(string name, RapidProgram program, Vector3 position)
        {
            _name = name;
            _rapidProgram = program;
            _position = position;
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
            // The new position is formatted with 3 as the precision argument.
            _newPosition = RapidFacade.BuildPositionValueString(_position, 3);

            RapidValue positionData = null;

            Variable variable = RapidFacade.GetModuleVariable(_rapidProgram.Document, _name);

            if (variable != null)
            {
                // A variable without a pos child in tframe leaves the code unchanged and reports
                // failure.
                positionData = GetPositionData(variable.Value);

                if (positionData != null)
                {
                    _oldRange = positionData.Range;
                    _oldPosition = _rapidProgram.GetText(_oldRange);
                    // Keeps the returned range because the new position text can be longer or
                    // shorter than the old one.
                    _newRange = _rapidProgram.Replace(_oldRange, _newPosition);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called when the command is undone.
        /// </summary>
        internal override bool Undo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_newRange, _oldPosition);
            return true;
        }

        /// <summary>
        /// Called when the command is redone.
        /// </summary>
        internal override bool Redo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_oldRange, _newPosition);
            return true;
        } 
        #endregion

        #region Help Methods
        /// <summary>
        /// Retrieves the position data from the tool data, and return that part as rapidvalue.
        /// </summary>
        /// <param name="value">The rapid value of the tool data.</param>
        /// <returns>Position value.</returns>
        private RapidValue GetPositionData(RapidValue value)
        {
            // Takes the first pos-typed child of tframe.
            return value["tframe"].Children.FirstOrDefault(x => x.DataType.Name == "pos");
        } 
        #endregion
    }
}
