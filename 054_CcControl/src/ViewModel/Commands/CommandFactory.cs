/*
 * Turns edits on a signal's timeline into Command objects for a CommandManager to run and undo. A
 * drag over a time range is matched against the signal's segments, and how many segments it
 * touches and where they lie decide whether set points are inserted, moved, deleted or joined,
 * often bundled into a CompoundCommand. Further entry points build value, reset, wait and delete
 * commands for a single set point. They return null when there is nothing to do, and
 * CommandManager.Execute ignores null.
 */
using CcControl.Model;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CcControl.ViewModel.Commands
{
    public class CommandFactory
    {
        /// <summary>
        /// A drag segment is built from the clicked time and the routine's block size, then sent
        /// through the same rules as a real drag.
        /// </summary>
        internal static Command GetCommand(CcRoutineVM ccRoutineVM, double timeSinceStart, SignalVM signal)
        {
            DragSegmentVm dragSegment = new DragSegmentVm(signal, timeSinceStart, ccRoutineVM.BlockSize, null);
            return GetCommand(signal, dragSegment);
        }

        public static Command GetCommand(SignalVM signal, DragSegmentVm dragSegment)
        {
            // Zero touched segments draws a new segment, one updates that segment, and more than
            // one runs the rules below in order, where the first match wins.
            IEnumerable<SegmentVM> affectedSegments = signal.GetSegments(dragSegment);
            if (affectedSegments.Count() > 1)
            {
                // A segment whose edges match the drag within 0.001 in total, and whose value is
                // positive, is treated as the target and removed or cleared.
                SegmentVM segmentWithSameTime = affectedSegments.Where(x => x.EqualsOnTime(dragSegment) && x.Value > 0).FirstOrDefault();
                if (segmentWithSameTime != null)
                {
                    return CreateDeleteCommandWhenOtherSegmentsAreAffected(affectedSegments, segmentWithSameTime);
                }
                // When the first touched segment has no start point, its end point is deleted and
                // the next segment's start point moves to the drag start.
                if (affectedSegments.FirstOrDefault().IsUndefined)
                {
                    List<Command> commands = new List<Command>();
                    commands.Add(new DeleteSetTmCommand(affectedSegments.FirstOrDefault().EndSetTmSignal));
                    commands.Add(new ChangeSetTmCommand(affectedSegments.Skip(1).FirstOrDefault().StartSetTmSignal, Double.NaN, dragSegment.StartTime));
                    return new CompoundCommand(commands);

                }
                // A drag that exactly fills the gap between two segments joins them by removing
                // the first one's end point and the second one's start point.
                if (IsDragSegmentBetweenAffectedSegments(dragSegment, affectedSegments))
                {
                    return CreateJoinSegmentCommand(affectedSegments);
                }
                // Segments lying fully inside the drag are deleted, and segments the drag only
                // partly covers are left unchanged in this branch.
                IEnumerable<SegmentVM> toDelete = affectedSegments.Where(x => dragSegment.Contains(x));
                if (toDelete.Count() > 0)
                {
                    List<Command> baseCommand = new List<Command>();
                    foreach (var item in toDelete)
                    {
                        baseCommand.Add(new DeleteSegmentCommand(item));
                    }
                    return new CompoundCommand(baseCommand);
                }
                // The drag lies inside exactly one of the touched segments, and that segment is
                // cut.
                IEnumerable<SegmentVM> newSegment = affectedSegments.Where(x => x.Contains(dragSegment));
                if (newSegment.Count() == 1)
                {
                    SegmentVM toSplit = newSegment.FirstOrDefault();
                    if (toSplit.EndTime == dragSegment.EndTime)
                    {
                        // When the drag runs to the segment's end, only a zero at the drag start
                        // is added, which cuts off the tail.
                        return new InsertSetTmSignalCommand(signal, 0, dragSegment.StartTime);
                    }
                    List<Command> baseCommand = new List<Command>();
                    // If the drag starts inside the segment, the old value is inserted again at the
                    // drag end. Otherwise the segment's start moves to the drag end. A zero is
                    // inserted at the drag start, which leaves a gap.
                    if (toSplit.StartTime < dragSegment.StartTime)
                    {
                        baseCommand.Add(new InsertSetTmSignalCommand(signal, toSplit.Value, dragSegment.EndTime));
                    }
                    else
                    {
                        baseCommand.Add(new ChangeSetTmCommand(toSplit.StartSetTmSignal, Double.NaN, dragSegment.EndTime));
                    }
                    baseCommand.Add(new InsertSetTmSignalCommand(signal, 0, dragSegment.StartTime));
                    return new CompoundCommand(baseCommand);
                }
                throw new NotImplementedException("Have not implemented command for this, DragSegment is " + dragSegment.ToString());
            }
            else if (affectedSegments.Count() == 1)
            {
                // The one touched segment is stored on the drag so that CreateUpdateDragCommand
                // can read it.
                dragSegment.SegmentBeingUpdated = affectedSegments.FirstOrDefault();
                return CreateUpdateDragCommand(signal, dragSegment);
            }
            // No segment touched: a new segment is drawn as a pair of points.
            return CreateInsertSegmentCommand(signal, dragSegment);
        }

        /// <summary>
        /// The first segment's end point and the second segment's start point are deleted, with the
        /// end point going first; CompoundCommand undoes them in reverse order.
        /// </summary>
        private static Command CreateJoinSegmentCommand(IEnumerable<SegmentVM> affectedSegments)
        {
            List<Command> commands = new List<Command>();
            commands.Add(new DeleteSetTmCommand(affectedSegments.FirstOrDefault().EndSetTmSignal));
            commands.Add(new DeleteSetTmCommand(affectedSegments.Skip(1).FirstOrDefault().StartSetTmSignal));
            return new CompoundCommand(commands);
        }

        /// <summary>
        /// If one touched segment starts at the target's end and another ends at its start, the
        /// target's value is set to zero and every point stays. If only the following neighbour
        /// touches, the target's start point is deleted. Otherwise the whole segment is deleted.
        /// </summary>
        private static Command CreateDeleteCommandWhenOtherSegmentsAreAffected(IEnumerable<SegmentVM> affectedSegments, SegmentVM segmentWithSameTime)
        {
            IEnumerable<SegmentVM> segmentsHasEnd = affectedSegments.Where(x => x.StartTime == segmentWithSameTime.EndTime);
            if (segmentsHasEnd.Count() > 0)
            {
                IEnumerable<SegmentVM> segmentHasStart = affectedSegments.Where(x => x.EndTime == segmentWithSameTime.StartTime);
                if (segmentHasStart.Count() > 0)
                {
                    return new ChangeSetTmCommand(segmentWithSameTime.StartSetTmSignal, 0, double.NaN);
                }
                return new DeleteSetTmCommand(segmentWithSameTime.StartSetTmSignal);
            }
            return new DeleteSegmentCommand(segmentWithSameTime);
        }

        /// <summary>
        /// Picks the edit for a drag that touches exactly one segment. A locked segment gives null,
        /// which the manager ignores. The checks run in this order: exact match, endless segment,
        /// undefined segment, then containment and overlap found by comparing edges.
        /// </summary>
        private static Command CreateUpdateDragCommand(SignalVM signal, DragSegmentVm dragSegment)
        {
            SegmentVM affectedSegment = dragSegment.SegmentBeingUpdated;
            if (affectedSegment != null)
            {
                if (affectedSegment.IsLocked)
                {
                    return null;
                }
                if (affectedSegment.EqualsOnTime(dragSegment))
                {
                    // When the segment ends in a non-zero point, setting its own start to zero
                    // keeps that following point; otherwise the whole segment is removed.
                    if (affectedSegment.EndSetTmSignal.Value != 0)
                    {
                        return new ChangeSetTmCommand(affectedSegment.StartSetTmSignal, 0, double.NaN);
                    }
                    return new DeleteSegmentCommand(affectedSegment);
                }
                if (affectedSegment.IsEndless)
                {
                    if (affectedSegment.StartTime == dragSegment.StartTime)
                    {
                        return new ChangeSegmentCommand(affectedSegment, dragSegment.EndTime, double.NaN);
                    }
                    // A drag that starts later cuts a gap: a zero goes at the drag start and the
                    // old value again at the drag end, and the segment stays endless after the
                    // gap.
                    List<Command> baseCommand = new List<Command>();
                    baseCommand.Add(new InsertSetTmSignalCommand(signal, 0, dragSegment.StartTime));
                    baseCommand.Add(new InsertSetTmSignalCommand(signal, affectedSegment.Value, dragSegment.EndTime));
                    return new CompoundCommand(baseCommand);
                }
                // For a segment with no start value, a drag ending before a non-zero end point
                // inserts the insert value at the drag start and a zero at the drag end. A drag
                // starting exactly at a zero end point makes that point take the insert value
                // instead of adding a new one. Any other drag moves the end point to the drag
                // start.
                if (affectedSegment.IsUndefined)
                {
                    if (affectedSegment.EndTime > dragSegment.EndTime && affectedSegment.EndSetTmSignal.Value > 0)
                    {
                        List<Command> baseCommand = new List<Command>();
                        baseCommand.Add(new InsertSetTmSignalCommand(signal, signal.GetInsertValue(), dragSegment.StartTime));
                        baseCommand.Add(new InsertSetTmSignalCommand(signal, 0, dragSegment.EndTime));
                        return new CompoundCommand(baseCommand);
                    }
                    if (affectedSegment.EndTime == dragSegment.StartTime && affectedSegment.EndSetTmSignal.Value == 0)
                    {
                        List<Command> baseCommand = new List<Command>();
                        baseCommand.Add(new ChangeSetTmCommand(affectedSegment.EndSetTmSignal, signal.GetInsertValue(), dragSegment.StartTime));
                        baseCommand.Add(new InsertSetTmSignalCommand(signal, 0, dragSegment.EndTime));
                        return new CompoundCommand(baseCommand);
                    }
                    return new ChangeSetTmCommand(affectedSegment.EndSetTmSignal, double.NaN, dragSegment.StartTime);
                }
                // A drag sharing the segment's start or end edge trims that edge through
                // ChangeSegmentCommand, and a drag strictly inside cuts a gap through
                // CreateSplitCommand.
                if (affectedSegment.Contains(dragSegment))
                {
                    if (affectedSegment.StartTime == dragSegment.StartTime)
                    {
                        return new ChangeSegmentCommand(affectedSegment, dragSegment.EndTime, double.NaN);
                    }
                    if (affectedSegment.EndTime == dragSegment.EndTime)
                    {
                        return new ChangeSegmentCommand(affectedSegment, double.NaN, dragSegment.StartTime);
                    }
                    return CreateSplitCommand(signal, dragSegment);
                }
                // A drag that covers the whole segment deletes it.
                if (dragSegment.Contains(affectedSegment))
                {
                    return new DeleteSegmentCommand(affectedSegment);
                }
                // The remaining cases compare edges exactly. A segment at or after the drag, or
                // starting within it, gets the drag start; a segment at or before the drag, or
                // ending within it, gets the drag end.
                if (affectedSegment.StartTime >= dragSegment.EndTime)
                {
                    return new ChangeSegmentCommand(affectedSegment, dragSegment.StartTime, double.NaN);
                }
                if (affectedSegment.EndTime <= dragSegment.StartTime)
                {
                    return new ChangeSegmentCommand(affectedSegment, double.NaN, dragSegment.EndTime);
                }
                if (dragSegment.StartTime <= affectedSegment.StartTime)
                {
                    return new ChangeSegmentCommand(affectedSegment, dragSegment.StartTime, double.NaN);
                }
                if (dragSegment.EndTime >= affectedSegment.EndTime)
                {
                    return new ChangeSegmentCommand(affectedSegment, double.NaN, dragSegment.EndTime);
                }
                throw new NotImplementedException("Have not implemented command for this, DragSegment is " + dragSegment.ToString());
            }
            throw new NotImplementedException("Have not implemented command for this, DragSegment is " + dragSegment.ToString());
        }

        /// <summary>
        /// The new segment is the insert value at the drag start and a zero at the drag end; e.g. a
        /// drag from 1.0 to 2.0 adds (insert value, 1.0) and (0, 2.0).
        /// </summary>
        private static Command CreateInsertSegmentCommand(SignalVM signal, DragSegmentVm dragSegment)
        {
            List<Command> baseCommand = new List<Command>();
            baseCommand.Add(new InsertSetTmSignalCommand(signal, signal.GetInsertValue(), dragSegment.StartTime));
            baseCommand.Add(new InsertSetTmSignalCommand(signal, 0, dragSegment.EndTime));
            return new CompoundCommand(baseCommand);
        }

        /// <summary>
        /// A zero from the drag start, with the segment's old value resuming at the drag end. E.g.
        /// a segment of value 5 from 0 to 10 and a drag from 3 to 4 add (0, 3) and (5, 4).
        /// </summary>
        private static Command CreateSplitCommand(SignalVM signal, DragSegmentVm dragSegment)
        {
            List<Command> baseCommand = new List<Command>();
            baseCommand.Add(new InsertSetTmSignalCommand(signal, 0, dragSegment.StartTime));
            baseCommand.Add(new InsertSetTmSignalCommand
                                     (signal, dragSegment.SegmentBeingUpdated.Value, dragSegment.EndTime));
            return new CompoundCommand(baseCommand);
        }

        /// <summary>
        /// True only for exactly two touched segments, where the first ends at the drag start and
        /// the second starts at the drag end. These are exact comparisons, not the 0.001 tolerance
        /// used by EqualsOnTime.
        /// </summary>
        private static bool IsDragSegmentBetweenAffectedSegments(DragSegmentVm dragSegment, IEnumerable<SegmentVM> affectedSegments)
        {
            return affectedSegments.Count() == 2 &&
                   affectedSegments.FirstOrDefault().EndTime == dragSegment.StartTime &&
                   affectedSegments.Skip(1).FirstOrDefault().StartTime == dragSegment.EndTime;
        }

        public static Command GetChangeValueCommand(SetTmSignalVm setTmSignalVm, int value)
        {
            return GetChangeValueCommand(setTmSignalVm.Model, value);
        }

        /// <summary>
        /// A null point gives null. Otherwise the time is left as NaN, so only the value changes.
        /// </summary>
        public static Command GetChangeValueCommand(SetTmSignal setTmSignal, int value)
        {
            if (setTmSignal == null)
            {
                return null;
            }
            return new ChangeSetTmCommand(setTmSignal, value);
        }

        public static Command GetResetCommand(SetTmSignalVm setTmSignal, bool value)
        {
            if (setTmSignal == null)
            {
                return null;
            }
            return GetResetCommand(setTmSignal.Model, value);
        }

        /// <summary>
        /// A complex or null point gives null, so its reset flag cannot be changed this way;
        /// GetWaitCommand applies the same rule to the wait flag.
        /// </summary>
        public static Command GetResetCommand(SetTmSignal setTmSignal, bool value)
        {
            if (setTmSignal is ComplexSetTmSignal || setTmSignal == null)
            {
                return null;
            }
            return new ChangeSetTmCommand(setTmSignal) { Reset = value };
        }

        public static Command GetWaitCommand(SetTmSignalVm setTmSignal, bool value)
        {
            if (setTmSignal == null)
            {
                return null;
            }
            return GetWaitCommand(setTmSignal.Model, value);
        }

        private static Command GetWaitCommand(SetTmSignal setTmSignal, bool value)
        {
            if (setTmSignal is ComplexSetTmSignal || setTmSignal == null)
            {
                return null;
            }
            return new ChangeSetTmCommand(setTmSignal) { Wait = value };
        }

        /// <summary>
        /// When the point starts a segment, DeleteSegmentCommand handles the whole segment and may
        /// zero the start instead of deleting it. Otherwise only this point is deleted.
        /// </summary>
        public static Command GetDeleteCommand(SetTmSignalVm setTm)
        {
            if (setTm == null)
            {
                return null;
            }
            SegmentVM segmentThatStartsWithSetTm = GetSegmentSettmIsStartOf(setTm);
            if (segmentThatStartsWithSetTm != null)
            {
                return new DeleteSegmentCommand(segmentThatStartsWithSetTm);
            }
            return GetDeleteCommand(setTm.Model);
        }

        public static Command GetDeleteCommand(SetTmSignal setTmSignal)
        {
            return new DeleteSetTmCommand(setTmSignal);
        }

        /// <summary>
        /// Looks up the point's signal through its routine by signal name and returns the segment
        /// whose start is this point's model, or null when there is none.
        /// </summary>
        private static SegmentVM GetSegmentSettmIsStartOf(SetTmSignalVm setTm)
        {
            CcRoutineVM cc = setTm.CcRoutineVM;
            SignalVM signalVM = cc.GetSignal(setTm.SignalName);

            return signalVM.Segments.Where(s => s.StartSetTmSignal == setTm.Model).FirstOrDefault();
        }
    }
}
