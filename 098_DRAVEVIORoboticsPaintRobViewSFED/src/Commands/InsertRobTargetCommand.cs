using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Represents the command to insert a new <see cref="RobTarget"/> to a <see cref="RapidProgram"/>
    /// </summary>
    public class InsertRobTargetCommand : Command
    {
        /// <summary>
        /// Only the module-variable path inserts a variable line. An inline insert leaves this at
        /// -1, so Undo deletes just the instruction line.
        /// </summary>
        private int _variableLineInserted = -1; // -1 is a flag that indicates that the variable-setting-line was not inserted
        private int _instructionLineInserted;
        private string _instructionText;
        private string _variableText;

        private RobTarget _robTarget;
        private RapidProgram _rapidProgram;
        private Vector3 _newPosition;
        private bool _before;

        /// <summary>
        /// Constructs a new <see cref="InsertRobTargetCommand"/>
        /// </summary>
        /// <param name="robTarget">The <see cref="RobTarget"/> to insert</param>
        /// <param name="rapidProgram">The <see cref="RapidProgram"/> to use the command with</param>
        /// <param name="newPosition">The new position of the insert</param>
        /// <param name="before">True if the <see cref="RobTarget"/> should be added before the original</param>
        public InsertRobTargetCommand(RobTarget robTarget, RapidProgram rapidProgram, Vector3 newPosition, bool before)
        {
            this._robTarget = robTarget;
            this._rapidProgram = rapidProgram;
            this._newPosition = newPosition;
            this._before = before;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Executes the command to insert the robTarget in the program
        /// <see cref="Command.Execute"/>
        /// </summary>
        /// <param name ="controller">The drawable controller hosting the commands</param>
        /// <returns>True if insertion was successful</returns>
        internal override bool Execute(DrawableController controller)
        {
            if (this._robTarget != null)
            {
                string positionString = this.BuildPositionString(this._newPosition);

                // Both paths need the first instruction to carry a robtarget argument. An empty
                // instruction list throws here.
                InstructionArgument arg = this._robTarget.Instructions.FirstOrDefault().GetArgumentType("robtarget"); // argument may be robtarget, pSync etc
                if (arg != null)
                {
                    if (this._robTarget.Inline)
                    {
                        this._instructionLineInserted = this.GetLineOfInstruction();
                        string pos = this.GetPositionData(arg.Value).Value;
                        // The new instruction is a copy of the original with its inline pos text
                        // swapped for the new position. Every occurrence of that text in the
                        // instruction is replaced.
                        string newLine = this._robTarget.Instructions.FirstOrDefault().ToString().Replace(pos, positionString);
                        this._rapidProgram.InsertLine(this._instructionLineInserted, this._instructionText = newLine);
                        // The target's first instruction is moved to the inserted line.
                        this._robTarget.Instructions.FirstOrDefault().Range.Start.Line = this._instructionLineInserted;
                        return true;
                    }
                    else
                    {

                        Variable moduleVariable = RapidFacade.GetModuleVariable(this._rapidProgram.Document, arg.Value.ToString());
                        if (moduleVariable != null)
                        {
                            this._instructionLineInserted = this.GetLineOfInstruction();
                            // The variable declaration goes on the declaration's own line when
                            // inserting before, and on the next line when inserting after.
                            this._variableLineInserted = moduleVariable.Range.Start.Line + (this._before ? 0 : 1);
                            string oldPositionInVariable = GetPositionData(moduleVariable.Value).ToString();

                            string oldVariable = arg.Value.ToString();
                            string newVariable = FindUniqueName(oldVariable);

                            string newInstruction = this._robTarget.Instructions.FirstOrDefault().ToString();
                            string newModuleVariable = moduleVariable.ToString();

                            // String replacement hits every occurrence of the old name, including
                            // occurrences inside longer identifiers.
                            newInstruction = newInstruction.Replace(oldVariable, newVariable);
                            newModuleVariable = newModuleVariable.Replace(oldVariable, newVariable);
                            newModuleVariable = newModuleVariable.Replace(oldPositionInVariable, positionString);

                            // The instruction is inserted before the variable line, and Undo
                            // deletes the variable line before the instruction line. Both line
                            // numbers were computed before either insert, so the inserts are
                            // assumed not to shift each other.
                            this._rapidProgram.InsertLine(this._instructionLineInserted, this._instructionText = newInstruction);
                            this._rapidProgram.InsertLine(this._variableLineInserted, this._variableText = newModuleVariable);
                            // The target is renamed to the copy's name.
                            this._robTarget.Name = newVariable;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Undoes this command <see cref="Command"/>
        /// </summary>
        /// <param name ="controller">The drawable controller hosting the commands</param>
        /// <returns>True if undo was successful</returns>
        internal override bool Undo(DrawableController controller)
        {
            bool result = true;
            // Undo deletes the variable line first, and deletes the instruction line only if that
            // succeeded.
            if (this._variableLineInserted != -1)
            {
                result = this._rapidProgram.DeleteLine(this._variableLineInserted); // rv
            }
            if (result)
            {
                result = this._rapidProgram.DeleteLine(this._instructionLineInserted); // robtarget
            }
            return result;
        }

        /// <summary>
        /// Inserts again the lines Undo deleted, where Execute put them: the program's targets were
        /// made anew since, so the target this command was given is no longer in the program.
        /// </summary>
        internal override bool Redo(DrawableController controller)
        {
            return this._rapidProgram.InsertLine(this._instructionLineInserted, this._instructionText)
                && (this._variableLineInserted == -1 || this._rapidProgram.InsertLine(this._variableLineInserted, this._variableText));
        }

        /// <summary>
        /// Gets the line where the new <see cref="RobTarget"/> should be inserted
        /// </summary>
        /// <returns>A line number of the location where the new robTarget will be inserted</returns>
        private int GetLineOfInstruction()
        {
            BrushEventComponent nearestBrushEvent = this.GetNearestBrushEvent();
            if (nearestBrushEvent != null)
            {
                // Inserting next to a brush event inside the move keeps that event on the correct
                // side of the new target. Without such an event, the insert goes next to the
                // target's own instruction.
                return nearestBrushEvent.Instruction.Range.Start.Line + (this._before ? 0 : 1);
            }
            else
            {
                return this._robTarget.Instructions.FirstOrDefault().Range.Start.Line + (this._before ? 0 : 1);
            }
        }

        /// <summary>
        /// Gets the position data from a <see cref="RapidValue"/>
        /// </summary>
        /// <param name="value">The <see cref="RapidValue"/> to use</param>
        /// <returns>The position <see cref="RapidValue"/></returns>
        private RapidValue GetPositionData(RapidValue value)
        {
            return value.Children.FirstOrDefault(x => x.DataType.Name == "pos"); // selects the first child that is of type pos
        }

        /// <summary>
        /// Builds the position string from a position <see cref="Vector3"/>
        /// </summary>
        /// <param name="position">The position to build the string from</param>
        /// <returns>A rapid recognizable string</returns>
        private string BuildPositionString(Vector3 position)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            sb.Append(Math.Round(position.X, 2).ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append(Math.Round(position.Y, 2).ToString(CultureInfo.InvariantCulture));
            sb.Append(",");
            sb.Append(Math.Round(position.Z, 2).ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
            return sb.ToString();
        }

        /// <summary>
        /// Gets the closest <see cref="BrushEventComponent"/> from the <see cref="RobTarget"/>
        /// </summary>
        /// <returns>A <see cref="BrushEventComponent"/></returns>
        private BrushEventComponent GetNearestBrushEvent()
        {
            BrushEventComponent closest = null;

            // Inserting before scans the events of this target's move. Inserting after scans the
            // events of the next target's move.
            List<BrushEventComponent> brushEvents = this.GetBrushEvents(this._before ? this._robTarget : this._rapidProgram.GetRobtargetAfter(this._robTarget));

            foreach (BrushEventComponent brushEvent in brushEvents)
            {
                // The event's trigger axis decides which coordinate is compared. Any other axis
                // leaves start and end at 0, so the event cannot match.
                float start = 0, end = 0;
                switch (brushEvent.TrigAxis)
                {
                    case Axis.X:
                        start = this._robTarget.Position.X;
                        end = this._newPosition.X;
                        break;
                    case Axis.Y:
                        start = this._robTarget.Position.Y;
                        end = this._newPosition.Y;
                        break;
                    case Axis.Z:
                        start = this._robTarget.Position.Z;
                        end = this._newPosition.Z;
                        break;
                }

                // AxisTriggered compared to move end position determines the direction of the brush-event
                if (start > end) // moves in the negative direction
                {
                    if (brushEvent.TrigValue < start && brushEvent.TrigValue > end)
                    {
                        closest = brushEvent;
                        if (this._before)
                        {
                            // Inserting before keeps the first match. Inserting after keeps
                            // scanning, so the last match wins.
                            break;
                        }
                    }
                }
                else // moves in the positive direction
                {
                    if (brushEvent.TrigValue < end && brushEvent.TrigValue > start)
                    {
                        closest = brushEvent;
                        if (this._before)
                        {
                            break;
                        }
                    }
                }
            }

            return closest;
        }

        /// <summary>
        /// Gets the <see cref="BrushEventComponent"/> associated with a <see cref="RobTarget"/>
        /// </summary>
        /// <param name="robTarget">The robtarget to use when looking for brush-events</param>
        /// <returns>A <see cref="BrushEventComponent"/> list</returns>
        private List<BrushEventComponent> GetBrushEvents(RobTarget robTarget)
        {
            MoveInstruction moveInstruction = this._rapidProgram.GetMoveInstruction(robTarget);
            // This throws if the program returns no move instruction for the target, for example a
            // null next target at the end of the program.
            return moveInstruction.GetBrushEventComponents().ToList();
        }

        /// <summary>
        /// Finds a new name for a module variable so we don't override an existing variable
        /// </summary>
        /// <param name="srcName">The original variable name</param>
        /// <returns>A string containg the new variable name</returns>
        private string FindUniqueName(string srcName)
        {
            // The suffix counts up from 1 until no target has the name, so "p10" becomes "p10_1",
            // then "p10_2", and so on. Only target names are checked, not other identifiers.
            int suffix = 0;
            string name = srcName;
            bool isUnique = false;

            List<RobTarget> robTargets = this._rapidProgram.GetRobTargets().ToList();

            while (!isUnique)
            {
                isUnique = true;

                suffix++;
                name = srcName + "_" + suffix;

                foreach (RobTarget robTarget in robTargets)
                {
                    if (robTarget.Name == name)
                    {
                        isUnique = false;
                    }
                }
            }
            return name;
        }
    }
}
