using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    /// <summary>
    /// One undoable change of the grid: the cell (Col, Row) and the value (Action) to write back.
    /// A block operation also carries the further cells it changed in UndoOperations.
    /// </summary>
    public class UndoOperation
    {
        public const int UO_SINGLE_OPERATION = 0;
        public const int UO_BLOCK_OPERATION = 1;

        public UndoOperation(int type, int col, int row, object action)
        {
            Type = type;
            Col = col;
            Row = row;
            Action = action;
        }

        public int Type { get; }
        public int Col { get; }
        public int Row { get; }
        public object Action { get; }
        public ArrayList UndoOperations { get; } = new ArrayList();
    }

    /// <summary>
    /// Undo and redo history of the grid, holding at most the given number of operations; an
    /// operation taken by Undo is offered again by Redo. Both give null when there is nothing.
    /// </summary>
    public class UndoBuffer
    {
        private readonly int _size;
        private readonly LinkedList<UndoOperation> _undo = new LinkedList<UndoOperation>();
        private readonly Stack<UndoOperation> _redo = new Stack<UndoOperation>();

        public UndoBuffer(int size)
        {
            _size = size;
        }

        public UndoOperation Undo()
        {
            if (_undo.Count == 0)
            {
                return null;
            }
            UndoOperation operation = _undo.Last.Value;
            _undo.RemoveLast();
            _redo.Push(operation);
            return operation;
        }

        public UndoOperation Redo()
        {
            if (_redo.Count == 0)
            {
                return null;
            }
            UndoOperation operation = _redo.Pop();
            _undo.AddLast(operation);
            if (_undo.Count > _size)
            {
                _undo.RemoveFirst();
            }
            return operation;
        }
    }
}
