using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// The editor's model: the open RAPID programs, the active one, and the undo and redo stacks of
    /// the commands run on them. Every command goes through Execute; after it the program's model
    /// is rebuilt from its text and ModelUpdated tells the views.
    /// </summary>
    public partial class DrawableController
    {
        private readonly IScene _scene;
        private readonly List<RapidProgram> _rapidPrograms = new List<RapidProgram>();
        private readonly Stack<Command> _undoStack = new Stack<Command>();
        private readonly Stack<Command> _redoStack = new Stack<Command>();

        public DrawableController(IScene scene)
        {
            _scene = scene;
        }

        public event EventHandler<DrawableControllerEventArgs> ModelUpdated;

        public IList<RapidProgram> RapidPrograms
        {
            get { return _rapidPrograms; }
        }

        /// <summary>The active program: the one commands from the views edit.</summary>
        public RapidProgram RapidProgram { get; private set; }

        public SelectionComponent SelectionComponent { get; set; }

        public bool CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoStack.Count > 0; }
        }

        /// <summary>Opens a program from a document (loaded by the caller) and makes it active.</summary>
        public RapidProgram AddRapidProgram(Document document)
        {
            RapidProgram program = new RapidProgram(document, _scene);
            _rapidPrograms.Add(program);
            ActivateRapidProgram(program);
            FireModelUpdated(DrawableControllerReason.ProgramOpen);
            return program;
        }

        public void ActivateRapidProgram(RapidProgram program)
        {
            RapidProgram = program;
            FireModelUpdated(DrawableControllerReason.ProgramSelected);
        }

        /// <summary>
        /// Runs the command; when it changed the program it can be undone, the redo stack is
        /// cleared and the program's model is rebuilt.
        /// </summary>
        public bool Execute(Command command)
        {
            bool executed = command.Execute(this);
            if (executed)
            {
                _undoStack.Push(command);
                _redoStack.Clear();
                Rebuild(command);
                FireModelUpdated(DrawableControllerReason.Execute);
            }
            return executed;
        }

        public bool Undo()
        {
            if (_undoStack.Count == 0)
            {
                return false;
            }
            Command command = _undoStack.Pop();
            command.Undo(this);
            _redoStack.Push(command);
            Rebuild(command);
            FireModelUpdated(DrawableControllerReason.Undo);
            return true;
        }

        public bool Redo()
        {
            if (_redoStack.Count == 0)
            {
                return false;
            }
            Command command = _redoStack.Pop();
            if (!command.Redo(this))
            {
                return false;
            }
            _undoStack.Push(command);
            Rebuild(command);
            FireModelUpdated(DrawableControllerReason.Execute);
            return true;
        }

        private void Rebuild(Command command)
        {
            RapidProgram program = command.RapidProgram ?? RapidProgram;
            if (program != null)
            {
                program.Rebuild();
            }
        }

        private void FireModelUpdated(DrawableControllerReason reason)
        {
            EventHandler<DrawableControllerEventArgs> handler = ModelUpdated;
            if (handler != null)
            {
                handler(this, new DrawableControllerEventArgs(reason));
            }
        }
    
        /// <summary>Whether a click in the scene picks (views turn it off while a dialog of theirs is open).</summary>
        public bool GraphicalViewClickAllowed { get; set; } = true;

        /// <summary>The active program's selection.</summary>
        public SelectedStatus SelectedStatus
        {
            get { return RapidProgram != null ? RapidProgram.SelectedStatus : null; }
        }

        /// <summary>Nothing selected any more in the active program.</summary>
        public void ClearSelectedObject()
        {
            if (RapidProgram != null)
            {
                RapidProgram.ClearSelection();
            }
            OnSelectionChanged();
        }

        /// <summary>Turns the scene's view around the given point.</summary>
        public void SetCenter(Microsoft.Xna.Framework.Vector3 position)
        {
            SFE_Scene.Scene scene = _scene as SFE_Scene.Scene;
            if (scene != null)
            {
                scene.SetBounds(position - scene.SceneDiameter / 2, position + scene.SceneDiameter / 2);
                scene.Refresh();
            }
        }

        internal void OnSelectionChanged()
        {
            FireModelUpdated(DrawableControllerReason.SelectionChanged);
        }

        /// <summary>The routine of what is selected: the first selected move instruction, brush event or dispense instruction.</summary>
        public string GetRoutineName()
        {
            return SelectedRoutineNames().FirstOrDefault() ?? string.Empty;
        }

        /// <summary>The routines of everything selected, comma separated.</summary>
        public string GetRoutineNames()
        {
            return string.Join(", ", SelectedRoutineNames().Distinct());
        }

        /// <summary>The brush table brush paths are drawn with.</summary>
        public void SetCurrentBrushTable(PluginAPI.IPS.IBrushTable brushTable)
        {
            MotionPath.BrushTable = brushTable;
        }

        private IEnumerable<string> SelectedRoutineNames()
        {
            SelectedStatus status = SelectedStatus;
            if (status == null)
            {
                return Enumerable.Empty<string>();
            }
            return status.SelectedMoveInstructions.Select(m => m.ModuleLocation.RoutineName)
                .Concat(status.SelectedBrushEvents.Select(b => RapidProgram.GetMoveInstruction(b.ToRobTarget)).Where(m => m != null).Select(m => m.ModuleLocation.RoutineName))
                .Concat(status.SelectedDispenseInstructions.Select(d => d.RoutineName));
        }
    }
}
