using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Dravevio.Robotics.Parsers.Rapid;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// One RAPID program of the shop floor editor: the document's text and the scene model built
    /// from it (move instructions with their targets, brush events, dispense instructions, per
    /// routine). Commands edit the text through this class; Rebuild makes the model again from
    /// the text after each edit, keeping the selection by target name and position in the path.
    /// </summary>
    public class RapidProgram : DrawableComponent
    {
        private static readonly string[] MoveInstructionNames = { "MoveL", "MoveJ", "MoveC", "PaintL", "PaintC", "PaintLDO", "PaintLSig", "DispL", "DispC",
            "MoveLPrepareBeadD1", "MoveLPrepareBeadD2", "MoveJPrepareBeadD1", "MoveJPrepareBeadD2" };
        private static readonly string[] DispenseInstructionNames = { "PrepareBeadD1", "PrepareBeadD2" };

        private readonly Document _document;
        /// <summary>Numbers in RAPID text are written and read with a '.' decimal separator.</summary>
        internal readonly NumberFormatInfo _numberFormatInfo = CultureInfo.InvariantCulture.NumberFormat;
        private readonly List<MoveInstruction> _moveInstructions = new List<MoveInstruction>();
        private readonly List<BrushEventComponent> _brushEvents = new List<BrushEventComponent>();
        private readonly List<DispenseInstruction> _dispenseInstructions = new List<DispenseInstruction>();
        private readonly List<RobTarget> _selectedRobTargets = new List<RobTarget>();

        public RapidProgram(Document document, IScene scene)
            : base(scene)
        {
            _document = document;
            AntlrParserSettings = new AntlrRapidParserSettings();
            Visible = true;
            Rebuild();
        }

        public Document Document
        {
            get { return _document; }
        }

        public AntlrRapidParserSettings AntlrParserSettings { get; private set; }

        /// <summary>The targets the user has selected, in the order selected.</summary>
        public List<RobTarget> SelectedRobTargets
        {
            get { return _selectedRobTargets; }
        }

        #region Text editing

        public string GetText(TextRange range)
        {
            return _document.GetText(range);
        }

        public string GetLine(int line)
        {
            return _document.GetLine(line);
        }

        /// <summary>Replaces the range and returns the range the new text covers.</summary>
        public TextRange Replace(TextRange range, string text)
        {
            return _document.Replace(range, text);
        }

        public bool Insert(TextPosition position, string text)
        {
            TextRange range;
            _document.Insert(position, text, out range);
            return !_document.ReadOnly;
        }

        public TextRange InsertRange(TextPosition position, string text)
        {
            TextRange range;
            _document.Insert(position, text, out range);
            return range;
        }

        /// <summary>Inserts a new line before the given one, indented by the given number of spaces.</summary>
        public bool InsertLine(int line, string text, int indent = 0)
        {
            if (_document.ReadOnly || line < 0 || line > _document.Lines)
            {
                return false;
            }
            _document.InsertLine(line, new string(' ', Math.Max(indent, 0)) + text);
            return true;
        }

        public bool DeleteLine(int line)
        {
            if (_document.ReadOnly || line < 0 || line >= _document.Lines)
            {
                return false;
            }
            _document.DeleteLine(line);
            return true;
        }

        public bool DeleteRange(TextRange range)
        {
            if (_document.ReadOnly)
            {
                return false;
            }
            _document.Delete(range);
            return true;
        }

        #endregion

        #region Model

        public IEnumerable<MoveInstruction> GetMoveInstructions()
        {
            return _moveInstructions;
        }

        /// <summary>One motion path per routine that has move instructions, in module order.</summary>
        public List<MotionPath> MotionPaths
        {
            get
            {
                return _moveInstructions.GroupBy(m => m.ModuleLocation.RoutineName)
                    .Select(g => new MotionPath(g.Key, g.ToList())).ToList();
            }
        }

        public IEnumerable<RobTarget> GetRobTargets()
        {
            return _moveInstructions.Select(m => m.ToPoint).Where(t => t != null);
        }

        public IEnumerable<BrushEventComponent> GetDrawableBrushComponents()
        {
            return _brushEvents;
        }

        public IEnumerable<DispenseInstruction> GetDispenseInstructions()
        {
            return _dispenseInstructions;
        }

        /// <summary>The move instruction that moves to the target (or passes it as circle point).</summary>
        public MoveInstruction GetMoveInstruction(RobTarget robTarget)
        {
            return _moveInstructions.FirstOrDefault(m => m.ToPoint == robTarget || m.CirPoint == robTarget);
        }

        /// <summary>The target before this one in the same routine's path; null at its start.</summary>
        public RobTarget GetRobtargetBefore(RobTarget robTarget)
        {
            List<RobTarget> path = GetPathOf(robTarget);
            int index = path.IndexOf(robTarget);
            return index > 0 ? path[index - 1] : null;
        }

        /// <summary>The target after this one in the same routine's path; null at its end.</summary>
        public RobTarget GetRobtargetAfter(RobTarget robTarget)
        {
            List<RobTarget> path = GetPathOf(robTarget);
            int index = path.IndexOf(robTarget);
            return index >= 0 && index < path.Count - 1 ? path[index + 1] : null;
        }

        private List<RobTarget> GetPathOf(RobTarget robTarget)
        {
            MoveInstruction move = GetMoveInstruction(robTarget);
            if (move == null)
            {
                return new List<RobTarget>();
            }
            return _moveInstructions.Where(m => m.ModuleLocation.RoutineName == move.ModuleLocation.RoutineName && m.ToPoint != null)
                .Select(m => m.ToPoint).ToList();
        }

        /// <summary>
        /// Builds the model again from the document's text: per routine, each move instruction
        /// with its targets (named targets from the module's robtarget data), the SetBrush events
        /// between two targets and the dispense instructions. Selected targets, brush events and
        /// dispense instructions stay selected where one of the same routine and number is found again.
        /// </summary>
        public void Rebuild()
        {
            List<Tuple<string, int>> selected = _selectedRobTargets
                .Select(t => GetMoveInstruction(t))
                .Where(m => m != null)
                .Select(m => Tuple.Create(m.ModuleLocation.RoutineName, m.ModuleLocation.MoveInstructionNumber)).ToList();
            List<Tuple<string, int>> selectedBrushEvents = Places(_brushEvents.Select(BrushEventRoutine)).Where((place, i) => _brushEvents[i].Selected).ToList();
            List<Tuple<string, int>> selectedDispenses = Places(_dispenseInstructions.Select(d => d.RoutineName)).Where((place, i) => _dispenseInstructions[i].Selected).ToList();
            _moveInstructions.Clear();
            _brushEvents.Clear();
            _dispenseInstructions.Clear();
            _selectedRobTargets.Clear();

            foreach (Module module in _document.Modules)
            {
                foreach (Routine routine in module.Routines)
                {
                    RobTarget previous = null;
                    List<Instruction> pendingBrushes = new List<Instruction>();
                    int number = 0;
                    foreach (Instruction instruction in routine.Instructions)
                    {
                        string name = instruction.InstructionType != null ? instruction.InstructionType.Name : instruction.Name;
                        try
                        {
                            if (MoveInstructionNames.Contains(name))
                            {
                                MoveInstruction move = new MoveInstruction(this, instruction, new ModuleLocation(routine.Name, number++), Scene);
                                _moveInstructions.Add(move);
                                foreach (Instruction brush in pendingBrushes)
                                {
                                    _brushEvents.Add(new BrushEventComponent(brush, previous, move.ToPoint, Scene));
                                }
                                pendingBrushes.Clear();
                                previous = move.ToPoint ?? previous;
                            }
                            else if (name == "SetBrush")
                            {
                                pendingBrushes.Add(instruction);
                            }
                            else if (DispenseInstructionNames.Contains(name))
                            {
                                _dispenseInstructions.Add(new DispenseInstruction(this, instruction, routine.Name, FindBeadData(instruction)));
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger.Internal.LogException(exception);
                        }
                    }
                }
            }

            LinkRobTargets();
            foreach (MoveInstruction move in _moveInstructions)
            {
                if (move.ToPoint != null && selected.Contains(Tuple.Create(move.ModuleLocation.RoutineName, move.ModuleLocation.MoveInstructionNumber)))
                {
                    move.ToPoint.Selected = true;
                    _selectedRobTargets.Add(move.ToPoint);
                }
            }
            List<Tuple<string, int>> brushEventPlaces = Places(_brushEvents.Select(BrushEventRoutine));
            for (int i = 0; i < _brushEvents.Count; i++)
            {
                _brushEvents[i].Selected = selectedBrushEvents.Contains(brushEventPlaces[i]);
            }
            List<Tuple<string, int>> dispensePlaces = Places(_dispenseInstructions.Select(d => d.RoutineName));
            for (int i = 0; i < _dispenseInstructions.Count; i++)
            {
                _dispenseInstructions[i].Selected = selectedDispenses.Contains(dispensePlaces[i]);
            }
        }

        /// <summary>Routine and number of each of a list's items, given their routines in program order (the number counts the routine's items before it).</summary>
        private static List<Tuple<string, int>> Places(IEnumerable<string> routines)
        {
            List<string> list = routines.ToList();
            return list.Select((routine, i) => Tuple.Create(routine, list.Take(i).Count(r => r == routine))).ToList();
        }

        /// <summary>A brush event's routine: that of the move to its end target.</summary>
        private string BrushEventRoutine(BrushEventComponent brushEvent)
        {
            MoveInstruction move = GetMoveInstruction(brushEvent.ToRobTarget);
            return move != null ? move.ModuleLocation.RoutineName : null;
        }

        /// <summary>Selects only the given target (null clears the selection).</summary>
        public void SelectRobTarget(RobTarget robTarget)
        {
            foreach (RobTarget target in _selectedRobTargets)
            {
                target.Selected = false;
            }
            _selectedRobTargets.Clear();
            if (robTarget != null)
            {
                robTarget.Selected = true;
                _selectedRobTargets.Add(robTarget);
            }
        }

        /// <summary>The robtarget value of a named target: a module's data declaration of that name.</summary>
        internal RapidValue FindRobTargetValue(string name)
        {
            Variable variable = RapidFacade.GetModuleVariable(_document, name);
            return variable != null ? variable.Value : null;
        }

        private BeadData FindBeadData(Instruction instruction)
        {
            InstructionArgument argument = instruction.GetArgumentType("beaddata");
            if (argument == null || argument.Value == null)
            {
                return null;
            }
            return SFE_DrawableComponents.BeadData.Create(_document, argument.Value.Value);
        }

        #endregion

        public override void Draw()
        {
            foreach (MoveInstruction move in _moveInstructions.Where(m => !ModuleDisplayInfo.IsHidden(m.ModuleLocation.RoutineName)))
            {
                if (move.ToPoint != null)
                {
                    move.ToPoint.Draw();
                }
            }
        }
    
        #region Data declared in the program

        /// <summary>Numbers in RAPID text: '.' decimal separator (the views format and parse with it).</summary>
        public static NumberFormatInfo NumberFormatInfo
        {
            get { return CultureInfo.InvariantCulture.NumberFormat; }
        }

        /// <summary>The program's speeds, then the controller's predefined ones it does not declare.</summary>
        public List<string> SpeedData { get { return DeclaredNames("speeddata").Union(RapidFacade.GetStandardSpeedData(), StringComparer.OrdinalIgnoreCase).ToList(); } }
        /// <summary>The program's zones, then the controller's standard ones (fine, z0 ... z200) it does not declare.</summary>
        public List<string> ZoneData
        {
            get
            {
                return DeclaredNames("zonedata").Union(RapidFacade.GetStandardZoneData().Select(z => z.GetAttribute("Name")), StringComparer.OrdinalIgnoreCase).ToList();
            }
        }
        public List<string> ToolData { get { return DeclaredNames("tooldata"); } }
        public List<string> WobjData { get { return DeclaredNames("wobjdata"); } }
        public List<string> BeadData { get { return DeclaredNames("beaddata"); } }

        /// <summary>The names of the program's data declarations of the type, in module order.</summary>
        private List<string> DeclaredNames(string dataType)
        {
            return _document.Modules.SelectMany(m => m.Variables)
                .Where(v => string.Equals(v.DataType, dataType, StringComparison.OrdinalIgnoreCase))
                .Select(v => v.Name).ToList();
        }

        #endregion

        #region Selection

        public SelectedStatus SelectedStatus
        {
            get { return new SelectedStatus(this); }
        }

        /// <summary>Every target of the program once: a named one by its name, inline ones each.</summary>
        public List<RobTarget> AllRobTargets
        {
            get
            {
                return _moveInstructions.SelectMany(m => m.GetRobtargets())
                    .GroupBy(t => t.Inline ? (object)t : t.Name).Select(g => g.First()).ToList();
            }
        }

        /// <summary>Each target learns the move instructions that use it (a named one: all of its name).</summary>
        private void LinkRobTargets()
        {
            foreach (RobTarget target in _moveInstructions.SelectMany(m => m.GetRobtargets()))
            {
                target.ReadOnly = _document.ReadOnly;
                target.MoveInstructions = _moveInstructions.Where(m => m.GetRobtargets()
                    .Any(t => t == target || (!target.Inline && !t.Inline && t.Name == target.Name))).ToList();
            }
        }

        internal void ClearSelection()
        {
            SelectRobTarget(null);
            foreach (DrawableComponent component in _brushEvents.Cast<DrawableComponent>())
            {
                component.Selected = false;
            }
            foreach (DispenseInstruction dispense in _dispenseInstructions)
            {
                dispense.Selected = false;
            }
        }

        #endregion

        #region Module tree

        /// <summary>The module tree's display state of the routines (a hidden routine is not drawn).</summary>
        public ModuleDisplayInfo ModuleDisplayInfo { get; } = new ModuleDisplayInfo();

        /// <summary>The routine's move instructions in order.</summary>
        public List<MoveInstruction> GetMoveInstructions(string routineName)
        {
            return _moveInstructions.Where(m => m.ModuleLocation.RoutineName == routineName).ToList();
        }

        /// <summary>Reads the model again from the document (after the tree's display state changed).</summary>
        public void RefreshDoc()
        {
            Rebuild();
        }

        #endregion
    }
}
