using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// The module tree's edits of the active program: inserting and deleting instructions at the
    /// selection, mirroring, offsetting and changing the work object of a module or routine. Each
    /// runs as one undoable command.
    /// </summary>
    public partial class DrawableController
    {
        /// <summary>The value part of a robtarget: [[x,y,z],[q1,q2,q3,q4],[conf...</summary>
        private static readonly Regex RobTargetPose = new Regex(@"\[\s*\[([^\[\],]+),([^\[\],]+),([^\[\],]+)\]\s*,\s*\[([^\[\],]+),([^\[\],]+),([^\[\],]+),([^\[\],]+)\]\s*,\s*\[");

        private bool Writable
        {
            get { return RapidProgram != null && !RapidProgram.Document.ReadOnly; }
        }

        private MoveInstruction SingleSelectedMove
        {
            get
            {
                List<MoveInstruction> moves = SelectedStatus != null ? SelectedStatus.SelectedMoveInstructions : new List<MoveInstruction>();
                return Writable && moves.Count == 1 && moves[0].ToPoint != null ? moves[0] : null;
            }
        }

        public bool DeleteMoveInstructionAllowed()
        {
            return Writable && SelectedStatus.SelectedMoveInstructions.Any();
        }

        public bool DeleteBrushEventAllowed()
        {
            return Writable && SelectedStatus.SelectedBrushEvents.Any();
        }

        public bool DeleteDispenseInstructionAllowed()
        {
            return Writable && SelectedStatus.SelectedDispenseInstructions.Any();
        }

        public bool InsertMoveInstructionBeforeAllowed()
        {
            return SingleSelectedMove != null;
        }

        public bool InsertMoveInstructionAfterAllowed()
        {
            return SingleSelectedMove != null;
        }

        public bool InsertSetBrushInstructionBeforeAllowed()
        {
            return SingleSelectedMove != null;
        }

        public void DeleteMoveInstructions()
        {
            ExecuteBottomUp(SelectedStatus.SelectedMoveInstructions.Select(m => Tuple.Create(m.Instruction.Range.Start.Line, (Command)new DeleteMoveInstructionCommand(m, RapidProgram))));
        }

        public void DeleteBrushEvents()
        {
            ExecuteBottomUp(SelectedStatus.SelectedBrushEvents.Select(b => Tuple.Create(b.BrushInstruction.Range.Start.Line, (Command)new DeleteBrushEventCommand(b, RapidProgram))));
        }

        public void DeleteDispenseInstructions()
        {
            ExecuteBottomUp(SelectedStatus.SelectedDispenseInstructions.Select(d => Tuple.Create(d.Instruction.Range.Start.Line, (Command)new DeleteRapidInstructionCommand(d.Instruction, RapidProgram))));
        }

        /// <summary>A new target halfway to the neighbouring one (or on the selected one at the path's end), before or after the selected.</summary>
        public void InsertMoveInstruction(bool before)
        {
            MoveInstruction move = SingleSelectedMove;
            if (move != null)
            {
                RobTarget neighbour = before ? RapidProgram.GetRobtargetBefore(move.ToPoint) : RapidProgram.GetRobtargetAfter(move.ToPoint);
                Vector3 position = neighbour != null ? (move.ToPoint.Position + neighbour.Position) / 2 : move.ToPoint.Position;
                Execute(new InsertRobTargetCommand(move.ToPoint, RapidProgram, position, before));
            }
        }

        /// <summary>A SetBrush before the selected move, triggering on X halfway from the target before.</summary>
        public void InsertBrushEvent()
        {
            MoveInstruction move = SingleSelectedMove;
            if (move != null)
            {
                RobTarget previous = RapidProgram.GetRobtargetBefore(move.ToPoint);
                float x = previous != null ? (previous.Position.X + move.ToPoint.Position.X) / 2 : move.ToPoint.Position.X;
                TextPosition start = move.Instruction.Range.Start;
                string text = "SetBrush 1 \\X:=" + Math.Round(x, 2).ToString(RapidProgram.NumberFormatInfo) + ";\r\n" + new string(' ', start.Column);
                Execute(new ReplaceTextCommand(text, new TextRange(start, start), RapidProgram));
            }
        }

        /// <summary>The text's robtargets mirrored in the plane: positions and orientations (joint targets stay as they are).</summary>
        public void MirrorProgram(RapidProgram program, string text, TextRange range, MirrorPlane plane)
        {
            string mirrored = RobTargetPose.Replace(text, m =>
            {
                string[] v = Enumerable.Range(1, 7).Select(i => m.Groups[i].Value.Trim()).ToArray();
                // XZ: y and the quaternion's x and z change sign; YZ: x and the quaternion's y and z.
                int[] negated = plane == MirrorPlane.XZ ? new[] { 1, 4, 6 } : new[] { 0, 5, 6 };
                foreach (int i in negated)
                {
                    v[i] = Negate(v[i]);
                }
                return "[[" + v[0] + "," + v[1] + "," + v[2] + "],[" + v[3] + "," + v[4] + "," + v[5] + "," + v[6] + "],[";
            });
            if (mirrored != text)
            {
                Execute(new ReplaceTextCommand(mirrored, range, program));
            }
        }

        /// <summary>Moves every target the module declares or holds inline by the offset.</summary>
        public void OffsetModule(RapidProgram program, float x, float y, float z)
        {
            Offset(program, program.AllRobTargets, new Vector3(x, y, z));
        }

        /// <summary>Moves the routine's targets (a named one once) by the offset.</summary>
        public void OffsetMotionPath(MotionPath motionPath, float x, float y, float z)
        {
            Offset(RapidProgram, motionPath.RobTargets.GroupBy(t => t.Inline ? (object)t : t.Name).Select(g => g.First()), new Vector3(x, y, z));
        }

        public void ExchangeWorkObjectModule(string oldWorkObject, string newWorkObject)
        {
            ExchangeWorkObject(RapidProgram.GetMoveInstructions(), oldWorkObject, newWorkObject);
        }

        public void ExchangeWorkObjectRoutine(MotionPath motionPath, string oldWorkObject, string newWorkObject)
        {
            ExchangeWorkObject(motionPath.MoveInstructions, oldWorkObject, newWorkObject);
        }

        private void Offset(RapidProgram program, IEnumerable<RobTarget> targets, Vector3 offset)
        {
            ExecuteBottomUp(targets.Where(t => !t.ReadOnly && t.MoveInstructions.Any())
                .Select(t => Tuple.Create(t.Inline ? t.MoveInstructions[0].Instruction.Range.Start.Line : RapidFacade.GetModuleVariable(program.Document, t.Name).Range.Start.Line,
                    (Command)new EditTargetPositionCommand(t, program, t.Position + offset))));
        }

        private void ExchangeWorkObject(IEnumerable<MoveInstruction> moves, string oldWorkObject, string newWorkObject)
        {
            ExecuteBottomUp(moves.Where(m => string.Equals(m.WobjData, oldWorkObject, StringComparison.OrdinalIgnoreCase))
                .Select(m => Tuple.Create(m.Instruction.Range.Start.Line, (Command)new SetMoveInstrOptionalArgCommand(m, RapidProgram, "WObj", newWorkObject))));
        }

        /// <summary>Runs the edits as one command from the bottom of the text up, so no edit moves the text of one still to come.</summary>
        private void ExecuteBottomUp(IEnumerable<Tuple<int, Command>> commands)
        {
            // CompoundCommand runs its list from the end.
            List<Command> list = commands.OrderBy(c => c.Item1).Select(c => c.Item2).ToList();
            if (list.Any())
            {
                Execute(list.Count == 1 ? list[0] : new CompoundCommand(list));
            }
        }

        private static string Negate(string number)
        {
            double value;
            if (double.TryParse(number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) && value == 0)
            {
                return number;
            }
            return number.StartsWith("-") ? number.Substring(1) : "-" + number;
        }
    }
}
