/*
 * Collects undo units in its own stack through AddUndoUnit. Undo pops the newest unit and undoes
 * it; a unit that throws is logged and lost, since it has already been popped. There is no redo,
 * and Clear discards all history.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
{
    using System;
    using System.ComponentModel.Design;
    using System.Collections.Generic;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    internal class MyUndoEngine : UndoEngine
    {
        private Stack<UndoUnit> _undoStack = new Stack<UndoUnit>();

        public MyUndoEngine(IServiceProvider provider) : base(provider)
        {
        }

        public void Undo()
        {
            if (_undoStack.Count > 0)
            {
                try
                {
                    _undoStack.Pop().Undo();
                }
                catch (Exception excep)
                {
                    Internal.LogException(excep);
                }
            }
        }

        protected override void AddUndoUnit(UndoUnit unit)
        {
            _undoStack.Push(unit);
        }

        internal void Clear()
        {
            _undoStack.Clear();
        }
    }
}
