using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// Picking in the scene: the ray under the mouse cursor, the program whose targets are picked
    /// and edited, and the controller the resulting commands run through (so they can be undone).
    /// </summary>
    public class SelectionComponent : I3DComponent
    {
        private readonly IScene _scene;
        private readonly InputComponent _input;
        private readonly DrawableController _drawableController;

        public SelectionComponent(IScene scene, InputComponent input, DrawableController drawableController)
        {
            _scene = scene;
            _input = input;
            _drawableController = drawableController;
        }

        public RapidProgram RapidProgram
        {
            get { return _drawableController.RapidProgram; }
        }

        public void Initialize()
        {
        }

        public void Update()
        {
        }

        /// <summary>The ray from the camera through the mouse position, in world coordinates.</summary>
        public Ray CalculateCursorRay()
        {
            Vector2 mouse = _input.GetMousePosition();
            Matrix projection = _scene.Effect.Projection;
            Matrix view = _scene.Effect.View;
            Vector3 near = _scene.GraphicsDevice.Viewport.Unproject(new Vector3(mouse, 0f), projection, view, Matrix.Identity);
            Vector3 far = _scene.GraphicsDevice.Viewport.Unproject(new Vector3(mouse, 1f), projection, view, Matrix.Identity);
            Vector3 direction = far - near;
            direction.Normalize();
            return new Ray(near, direction);
        }

        public bool Execute(Command command)
        {
            return _drawableController.Execute(command);
        }

        #region Selecting from the views

        /// <summary>How a click selects: only this, this added or taken away (Ctrl), all up to this (Shift).</summary>
        public enum SelectCommand
        {
            Select,
            CtrlSelect,
            ShiftSelect
        }

        public void RobTargetSelectCommand(RobTarget robTarget, SelectCommand command)
        {
            RapidProgram program = RapidProgram;
            if (program == null || robTarget == null)
            {
                return;
            }
            List<RobTarget> selected = program.SelectedRobTargets;
            if (command == SelectCommand.CtrlSelect && selected.Contains(robTarget))
            {
                robTarget.Selected = false;
                selected.Remove(robTarget);
            }
            else if (command == SelectCommand.Select || !selected.Any())
            {
                program.ClearSelection();
                program.SelectRobTarget(robTarget);
            }
            else
            {
                List<RobTarget> path = PathOf(robTarget);
                int from = path.IndexOf(selected.Last());
                int to = path.IndexOf(robTarget);
                IEnumerable<RobTarget> added = command == SelectCommand.ShiftSelect && from >= 0
                    ? path.Skip(System.Math.Min(from, to)).Take(System.Math.Abs(to - from) + 1)
                    : new[] { robTarget };
                foreach (RobTarget target in added.Where(t => !selected.Contains(t)))
                {
                    target.Selected = true;
                    selected.Add(target);
                }
            }
            _drawableController.OnSelectionChanged();
        }

        public void MoveInstructionSelectCommand(MoveInstruction moveInstruction, SelectCommand command)
        {
            RobTargetSelectCommand(moveInstruction.GetLastRobTarget(), command);
        }

        public void SetBrushSelectCommand(BrushEventComponent brushEvent, SelectCommand command)
        {
            SelectItem(RapidProgram.GetDrawableBrushComponents().ToList(), brushEvent, b => b.Selected, (b, s) => b.Selected = s, command);
        }

        public void DispenseInstructionSelectCommand(DispenseInstruction dispenseInstruction, SelectCommand command)
        {
            SelectItem(RapidProgram.GetDispenseInstructions().ToList(), dispenseInstruction, d => d.Selected, (d, s) => d.Selected = s, command);
        }

        /// <summary>Adds the target after the last selected one in its path.</summary>
        public void SelectMultipleNextInPath()
        {
            RobTarget last = RapidProgram != null ? RapidProgram.SelectedRobTargets.LastOrDefault() : null;
            RobTarget next = last != null ? RapidProgram.GetRobtargetAfter(last) : null;
            if (next != null)
            {
                RobTargetSelectCommand(next, SelectCommand.ShiftSelect);
            }
        }

        /// <summary>Adds the target before the last selected one in its path.</summary>
        public void SelectMultiplePreviousInPath()
        {
            RobTarget last = RapidProgram != null ? RapidProgram.SelectedRobTargets.LastOrDefault() : null;
            RobTarget previous = last != null ? RapidProgram.GetRobtargetBefore(last) : null;
            if (previous != null)
            {
                RobTargetSelectCommand(previous, SelectCommand.ShiftSelect);
            }
        }

        private List<RobTarget> PathOf(RobTarget robTarget)
        {
            MoveInstruction move = RapidProgram.GetMoveInstruction(robTarget);
            return move == null ? new List<RobTarget>() : RapidProgram.GetMoveInstructions()
                .Where(m => m.ModuleLocation.RoutineName == move.ModuleLocation.RoutineName && m.ToPoint != null)
                .Select(m => m.ToPoint).ToList();
        }

        /// <summary>Selects in a list of brush events or dispense instructions (targets stay as they are on Ctrl/Shift).</summary>
        private void SelectItem<T>(List<T> items, T item, System.Func<T, bool> isSelected, System.Action<T, bool> setSelected, SelectCommand command) where T : class
        {
            int last = items.FindLastIndex(i => isSelected(i));
            if (command == SelectCommand.Select)
            {
                RapidProgram.ClearSelection();
                setSelected(item, true);
            }
            else if (command == SelectCommand.CtrlSelect)
            {
                setSelected(item, !isSelected(item));
            }
            else
            {
                int index = items.IndexOf(item);
                int from = last >= 0 ? last : index;
                for (int i = System.Math.Min(from, index); i <= System.Math.Max(from, index); i++)
                {
                    setSelected(items[i], true);
                }
            }
            _drawableController.OnSelectionChanged();
        }

        #endregion
    }
}
