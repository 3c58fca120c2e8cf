using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.Rapid;
using Microsoft.Xna.Framework;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Converts inline robtargets to named robtargets.
    /// </summary>
    public class Convert2NamedRobtargetCommand : Command
    {        
         #region Member variables

        /// <summary>
        /// Each entry yields an inline CirPoint and/or ToPoint that is replaced by a generated
        /// name.
        /// </summary>
        private List<MoveInstruction> _moveInstructions;
        /// <summary>
        /// Filled during Execute with the original argument text, last processed argument first, so
        /// Undo restores from the end of the code backwards.
        /// </summary>
        private List <UndoRedoInfo> _instructionUndoInfoList = new List<UndoRedoInfo>();
        private List <UndoRedoInfo> _instructionRedoInfoList = new List<UndoRedoInfo>();
        /// <summary>
        /// Declaration lines, last processed argument first; inserting each one at the same line
        /// pushes earlier ones down, so the final order matches processing order.
        /// </summary>
        private List <string> _variableDoAndRedoLineList = new List<string>();
        private RapidProgram _rapidProgram;
        private RobtargetNameFormatInfo _nameFormat;
        /// <summary>
        /// Line just below the first module header; Undo deletes and Redo inserts at this same
        /// line.
        /// </summary>
        private int _firstVariableLineNumber;

        #endregion

        #region Constructor

        /// <param name="moveInstructions">The move inst. containing the inline robtargets.</param>
        /// <param name="program">The rapid program.</param>
        /// <param name="nameFormat">Format for the new names.</param>        
        public Convert2NamedRobtargetCommand(List<MoveInstruction> moveInstructions,
                                              RapidProgram program,
                                              RobtargetNameFormatInfo nameFormat)
        {
            _moveInstructions = moveInstructions;
            _rapidProgram = program;
            _nameFormat = nameFormat;            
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
            // A null or empty list leaves the program untouched and reports failure.
            if (_moveInstructions != null && _moveInstructions.Any())
            {
                List <Tuple<TextRange, string, string>> tempInstructionTupleList = new List<Tuple<TextRange, string, string>>();
                string robtargetName;
                InstructionArgument instructionArgument;
                string routineName = string.Empty;
                // The counter is shared across all instructions, so names keep counting up until
                // the routine changes (when the format includes the routine name).
                int number = 0;

                // Insert new robtarget names into the move instructions, and build up the variable list.
                foreach (MoveInstruction mi in _moveInstructions)
                {
                    // The CirPoint is named before the ToPoint so a circular move gets the lower
                    // number for its via point.
                    if (mi.CirPoint != null)
                    {
                        // A name is generated (and the counter advanced) even when the argument
                        // turns out not to be inline, so numbering can skip.
                        robtargetName = CreateNameString(ref routineName, ref number, mi);
                        instructionArgument = mi.Instruction.GetArgumentName("CirPoint");
                        if (instructionArgument != null)
                        {
                            if (instructionArgument.Value.Inline == true)
                            {
                                UpdateInstructionAndVariableLists(tempInstructionTupleList, robtargetName, instructionArgument);
                            }
                        }                        
                    }

                    // Every move instruction is treated as having a ToPoint; only an inline one is
                    // actually replaced.
                    robtargetName = CreateNameString(ref routineName, ref number, mi);
                    instructionArgument = mi.Instruction.GetArgumentName("ToPoint");
                    if (instructionArgument != null)
                    {
                        if (instructionArgument.Value.Inline == true)
                        {
                            UpdateInstructionAndVariableLists(tempInstructionTupleList, robtargetName, instructionArgument);
                        }
                    }
                }
                
                // Update the rapid code
                foreach (Tuple <TextRange, string, string> instructionTuple in tempInstructionTupleList)
                {
                    // Replace returns the range the new name now occupies; that range plus the old
                    // text is what Undo needs.
                    UndoRedoInfo urInfo = new UndoRedoInfo(_rapidProgram.Replace(instructionTuple.Item1, instructionTuple.Item2), 
                                                                                 instructionTuple.Item3, false);
                    // Prepending reverses the order again, so Undo restores the first argument
                    // last.
                    _instructionUndoInfoList.Insert(0, urInfo);
                }

                // Insert the new robtargets
                _firstVariableLineNumber = _rapidProgram.Document.GetModule(0).Range.Start.Line + 1;
                foreach (string lineText in _variableDoAndRedoLineList)
                {
                    _rapidProgram.InsertLine(_firstVariableLineNumber, lineText);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a name for the inline robtarget.
        /// </summary>
        /// <param name="routineName">The name of the routine containing the inline robtarget. Used when NameFormat contains routine name.</param>
        /// <param name="number">The number containing the inline robtarget. Always increments.</param>
        /// <param name="moveInstruction">The MoveInstruction containing the inline robtarget.</param>
        /// <returns>A name.</returns>
        private string CreateNameString(ref string routineName, ref int number, MoveInstruction moveInstruction)
        {
            // Without the routine flag the routine name stays empty and numbering never resets,
            // e.g. P1, P2, P3 across routines; with it each routine restarts at 1.
            if ((_nameFormat.RoutineFlag == true) && (routineName != moveInstruction.ModuleLocation.RoutineName))
            {
                routineName = moveInstruction.ModuleLocation.RoutineName;
                number = 0;
            }
            number++;
            return BuildNameString(_nameFormat, routineName, number);
        }

        /// <summary>
        /// Updates TextRange, name and old text list, as well as variable list.
        /// </summary>
        /// <param name="tempInstructionTupleList">Tuple list of TextRange, name and old text.</param>
        /// <param name="name">New robtarget name.</param>
        /// <param name="instructionArgument">Instruction argument.</param>
        private void UpdateInstructionAndVariableLists(List <Tuple <TextRange, string, string>> tempInstructionTupleList, 
                                                        string name, 
                                                        InstructionArgument instructionArgument)
        {
            // The whole argument range is replaced, not just its value.
            TextRange textRangeToBeReplaced = instructionArgument.Range;
            // The inline value's text becomes the initializer of the new declaration.
            string robtargetData = instructionArgument.Value.ToString();            
            string oldText = _rapidProgram.GetText(textRangeToBeReplaced);            
            _variableDoAndRedoLineList.Insert(0, BuildRobtargetLineString(name, robtargetData));
            UndoRedoInfo variableRedoUndoInfo = new UndoRedoInfo(textRangeToBeReplaced, name, false);
            _instructionRedoInfoList.Insert(0, variableRedoUndoInfo);
            Tuple<TextRange, string, string> instructionTuple = Tuple.Create(textRangeToBeReplaced, name, oldText);
            tempInstructionTupleList.Insert(0, instructionTuple);
        }

        /// <summary>
        /// Called when the command is undone.
        /// </summary>
        internal override bool Undo(DrawableController drawableController)
        {
            // One declaration line was inserted per converted argument, so one delete per undo
            // entry removes them all from the same line.
            foreach (UndoRedoInfo variable in _instructionUndoInfoList)
            {
                _rapidProgram.DeleteLine(_firstVariableLineNumber);
            }
            // Declarations are removed first; the stored instruction ranges were recorded after
            // the declarations were inserted, but only the lines below shift, and instructions
            // follow the module header.
            foreach (UndoRedoInfo instruction in _instructionUndoInfoList)
            {
                _rapidProgram.Replace(instruction.Range, instruction.Text);
            }
            return true;
        }

        /// <summary>
        /// Called when the command is redone.
        /// </summary>
        internal override bool Redo(DrawableController drawableController)
        {
            // Redo reuses the ranges captured before the original replacements, in last-to-first
            // order.
            foreach (UndoRedoInfo instruction in _instructionRedoInfoList)
            {
                _rapidProgram.Replace(instruction.Range, instruction.Text);
            }
            foreach (string text in _variableDoAndRedoLineList)
            {
                _rapidProgram.InsertLine(_firstVariableLineNumber, text);
            }
            return true;
        }

        /// <summary>
        /// Build name for new robtarget.
        /// </summary>
        /// <param name="routineName">Routine name from drawable to path line.</param>
        /// <param name="number">Consecutive number for each robtarget.</param>
        /// <returns>Name of the new robtarget.</returns>
        private string BuildNameString(RobtargetNameFormatInfo _nameFormat, string routineName, int number)
        {
            StringBuilder robtargetName = new StringBuilder();
            robtargetName.Append(_nameFormat.Prefix1);
            robtargetName.Append(routineName);
            robtargetName.Append(_nameFormat.Prefix2);
            robtargetName.Append(number);
            robtargetName.Append(_nameFormat.Postfix);
            return robtargetName.ToString();
        }

        /// <summary>
        /// Create a line of text to be added in the module robtarget list.
        /// </summary>
        /// <param name="name">Variable name.</param>
        /// <param name="robtargetData">Data of the variable.</param>
        /// <returns>String of new robtarget.</returns>
        private string BuildRobtargetLineString(string name, string robtargetData)
        {
            StringBuilder legalName = new StringBuilder();
            legalName.Append("LOCAL CONST robtarget ");
            legalName.Append(name);
            legalName.Append(":=");
            legalName.Append(robtargetData);
            legalName.Append(';');
            return legalName.ToString();
        }
        #endregion
    }
}
