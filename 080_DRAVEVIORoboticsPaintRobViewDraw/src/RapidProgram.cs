/*
 * Loads a robot program document and turns it into 3D scene geometry: motion paths between
 * targets, orientation axes at each target, speed pyramids with labels, and brush-change markers
 * with coloured brush segments. Load clears the old paths, reads the named robtarget variables,
 * then walks every routine of the first module, and finally computes speed pyramids and the
 * program's bounding box. Live robot positions arrive through AddTrackPoint, and live or
 * historical process events arrive through AddLiveEvent and AddHistoricalEvent. Draw renders all
 * of this each frame under per-list locks, because other threads can fill or clear the lists.
 * ToolTipText hit-tests the mouse against events and brush markers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using DRAVEVIO.Robotics.Paint.RobView.Scene;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

using DRAVEVIO.Robotics.Paint.Rapid;

using Color = Microsoft.Xna.Framework.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Point = System.Drawing.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
	public class RapidProgram : DrawableComponent
	{
		public event MethodInvoker ModuleChanged;

		/// <summary>
		/// Colours for brush segments, indexed by brush number minus one. The index wraps after 15
		/// brushes, so brush 1 and brush 16 both draw Maroon.
		/// </summary>
		private Color[] _defaultColors = { Color.Maroon, Color.Red, Color.Orange, Color.Yellow, Color.Green, Color.Blue, Color.Purple,
										Color.Gray, Color.Silver, Color.Gold, Color.Goldenrod, Color.IndianRed, Color.Cyan, Color.Tan, Color.Teal };

		/// <summary>
		/// Static and shared by all instances. It is given to RobTarget.Create so numbers are read
		/// with '.' as the decimal separator whatever the current culture.
		/// </summary>
		internal static readonly NumberFormatInfo _numberFormatInfo = new NumberFormatInfo();
		private Color TrackColor = Color.Black;

		/// <summary>
		/// Track length cap. AddTrackPoint removes one vertex only when the count is above this, so
		/// the list settles at 15001 vertices.
		/// </summary>
		private const int MAX_TRACKPOINTS = 15000;
		/// <summary>
		/// Brush number that switches painting off. It ends the current brush segment in
		/// ExtractPaths, and DrawBrushPaths skips it.
		/// </summary>
		internal const int OFF_BRUSH = 0;

		private Scene.Scene _scene;

		/// <summary>
		/// Bit mask of event types to draw and hit-test. An event passes only if every bit of its
		/// type is set here.
		/// </summary>
		private ProgramEvent.EventType _filter = ProgramEvent.EventType.Info | ProgramEvent.EventType.Warning | ProgramEvent.EventType.Error | ProgramEvent.EventType.Process;
		/// <summary>
		/// Historical events are drawn only if their module name matches this filter, ignoring
		/// case; null disables the check.
		/// </summary>
		private IModule _histModuleFilter;
		/// <summary>
		/// Historical events are drawn only if their material index matches this filter; null
		/// disables the check.
		/// </summary>
		private IMaterial _histMaterialFilter;

		private object _lockObject = new object();
		private string _currentModuleFileName = null;
		private RobTarget _currentRobTarget;
		private int _currentBrush = 0;

		private readonly List<RobTarget> _robTargets = new List<RobTarget>();
		private readonly List<BrushEvent> _brushEvents = new List<BrushEvent>();
		private readonly List<MotionPath> _motionPaths = new List<MotionPath>();

		/// <summary>
		/// Stays at zero and 2000 until a load produces at least one motion path, because
		/// MeasureProgram leaves both untouched when there are none.
		/// </summary>
		private Vector3 _programCenter = Vector3.Zero;
		private Vector3 _programDiameter = new Vector3(2000.0f);

		/// <summary>
		/// Line-list vertices, six per target use, drawn by DrawPointOrientations.
		/// </summary>
		private readonly List<VertexPositionColor> _pointOrientationsVertices = new List<VertexPositionColor>();
		/// <summary>
		/// Recorded live positions drawn as a line strip. Its lock also guards _currentRobTarget.
		/// </summary>
		private readonly List<VertexPositionColor> _trackVertices = new List<VertexPositionColor>();
		private readonly List<ProgramEvent> _programLiveEvents = new List<ProgramEvent>();
		private readonly List<ProgramEvent> _programHistEvents = new List<ProgramEvent>();
		/// <summary>
		/// The pyramid labels and vertices are rebuilt together under the _motionPaths lock, and
		/// DrawProgram reads them under that same lock.
		/// </summary>
		private List<LabelInfo> _tcpSpeedPyramidLabels = new List<LabelInfo>();
		private List<VertexPositionColor> _tcpSpeedPyramidVertices = new List<VertexPositionColor>();

		private Texture2D _processTexture;
		private Texture2D _infoTexture; 
		private Texture2D _warningTexture;
		private Texture2D _errorTexture;
		private Texture2D _brushEventTexture;

		private bool _showProgramInfo = true;
		private bool _showProcessEvents = true;
		private bool _showInfoEvents = true;
		private bool _showWarningEvents = true;
		private bool _showErrorEvents = true;
		private bool _showPointOrientations = true;
		private bool _showTrack;
		private bool _showCurrentOrientation;
		private bool _showBrushTriggerPositions = true;
		private bool _showBrushes = true;
		private bool _showLiveEvents = true;

		/// <summary>
		/// Textures are loaded by asset name from the scene's content manager, so those assets must
		/// exist in its content root or construction fails.
		/// </summary>
		public RapidProgram(Scene.Scene scene)
			: base()
		{
			_scene = scene;

			_numberFormatInfo.NumberDecimalSeparator = ".";

			_processTexture = _scene.ContentManager.Load<Texture2D>("bug_red");
			_infoTexture = _scene.ContentManager.Load<Texture2D>("information");
			_warningTexture = _scene.ContentManager.Load<Texture2D>("sign_warning");
			_errorTexture = _scene.ContentManager.Load<Texture2D>("error");
			_brushEventTexture = _scene.ContentManager.Load<Texture2D>("BrushEventMarker");
		}

		public bool ShowProgramInfo
		{
			get
			{
				return _showProgramInfo;
			}
			set
			{
				_showProgramInfo = value;
			}
		}

		public bool ShowProcessEvents
		{
			get
			{
				return _showProcessEvents;
			}
			set
			{
				_showProcessEvents = value;

				// Setting the flag also toggles the Process bit in Filter. Setting Filter directly
				// does not update the matching Show flags.
				Filter = (_showProcessEvents) ? Filter | ProgramEvent.EventType.Process : Filter & ~ProgramEvent.EventType.Process;
			}
		}

		public bool ShowInfoEvents
		{
			get
			{
				return _showInfoEvents;
			}
			set
			{
				_showInfoEvents = value;

				Filter = (_showInfoEvents) ? Filter | ProgramEvent.EventType.Info : Filter & ~ProgramEvent.EventType.Info;
			}
		}

		public bool ShowWarningEvents
		{
			get
			{
				return _showWarningEvents;
			}
			set
			{
				_showWarningEvents = value;

				Filter = (_showWarningEvents) ? Filter | ProgramEvent.EventType.Warning : Filter & ~ProgramEvent.EventType.Warning;
			}
		}

		public bool ShowErrorEvents
		{
			get
			{
				return _showErrorEvents;
			}
			set
			{
				_showErrorEvents = value;

				Filter = (_showErrorEvents) ? Filter | ProgramEvent.EventType.Error : Filter & ~ProgramEvent.EventType.Error;
			}
		}

		public bool ShowPointOrientations
		{
			get
			{
				return _showPointOrientations;
			}
			set
			{
				_showPointOrientations = value;
			}
		}

		public bool ShowBrushTriggerPositions
		{
			get
			{
				return _showBrushTriggerPositions;
			}
			set
			{
				_showBrushTriggerPositions = value;
			}
		}

		public bool ShowBrushes
		{
			get
			{
				return _showBrushes;
			}
			set
			{
				_showBrushes = value;
			}
		}

		public bool ShowTrack
		{
			get
			{
				return _showTrack;
			}
			set
			{
				_showTrack = value;
			}
		}

		public bool ShowCurrentOrientation
		{
			get
			{
				return _showCurrentOrientation;
			}
			set
			{
				_showCurrentOrientation = value;
			}
		}

		public bool ShowLiveEvents
		{
			get
			{
				return _showLiveEvents;
			}
			set
			{
				_showLiveEvents = value;
			}
		}

		public Vector3 ProgramCenter
		{
			get
			{
				return _programCenter;
			}
		}

		public Vector3 ProgramDiameter
		{
			get
			{
				return _programDiameter;
			}
		}

		public RobTarget CurrentRobTarget
		{
			get
			{
				return _currentRobTarget;
			}
		}

		public string CurrentModuleFileName
		{
			get
			{
				return _currentModuleFileName;
			}
		}

		public int CurrentBrush
		{
			get
			{
				return _currentBrush;
			}
			set
			{
				_currentBrush = value;
			}
		}

		/// <summary>
		/// AsReadOnly returns a wrapper over the live list, not a copy. The lock covers only
		/// creating the wrapper, so callers that iterate it must take the list lock themselves, as
		/// MouseHitEvents does.
		/// </summary>
		public IList<ProgramEvent> ProgramLiveEvents
		{
			get
			{
				lock (_programLiveEvents)
				{
					return _programLiveEvents.AsReadOnly();
				}
			}
		}

		public IList<ProgramEvent> ProgramHistEvents
		{
			get
			{
				lock (_programHistEvents)
				{
					return _programHistEvents.AsReadOnly();
				}
			}
		}

		public ProgramEvent.EventType Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				_filter = value;
			}
		}

		public IModule HistModuleFilter
		{
			get
			{
				return _histModuleFilter;
			}
			set
			{
				_histModuleFilter = value;
			}
		}

		public IMaterial HistMaterialFilter
		{
			get
			{
				return _histMaterialFilter;
			}
			set
			{
				_histMaterialFilter = value;
			}
		}

		/// <summary>
		/// Returns the events whose projected position lies within an 8-pixel radius of the mouse
		/// and whose type passes Filter. The showLiveEvents flag chooses the live or historical
		/// list.
		/// </summary>
		public List<ProgramEvent> MouseHitEvents(bool showLiveEvents)
		{
			IList<ProgramEvent> events = (showLiveEvents) ? ProgramLiveEvents : ProgramHistEvents;
			List<ProgramEvent> list = new List<ProgramEvent>();
			MouseState mouseState = Mouse.GetState();
			// Mouse coordinates are mapped into the scene control's client space so they can be
			// compared with viewport projections.
			Point p = _scene.PointToClient(new Point(mouseState.X, mouseState.Y));
			// Both locks are held because events is an unlocked read-only view over one of these
			// lists.
			lock (_programLiveEvents)
			{
				lock (_programHistEvents)
				{
					GraphicsPath gp = new GraphicsPath();

					for (int i = 0; i < events.Count; i++)
					{
						// Projects the event's world position to screen pixels using the scene's
						// current projection, view and world matrices.
						Vector3 v = _scene.GraphicsDevice.Viewport.Project(events[i].ProcessData.Position, _scene.Effect.Projection,
																			_scene.Effect.View, _scene.Effect.World);
						// A 16x16 ellipse centred on the projection gives the hit circle. The path
						// is reset after each event so every region holds only one circle.
						gp.AddEllipse(v.X - 8, v.Y - 8, 16, 16);
						Region reg = new Region(gp);
						if (reg.IsVisible(new PointF(p.X, p.Y)) && (Filter & events[i].Type) == events[i].Type)
						{
							list.Add(events[i]);
						}
						gp.Reset();
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Same circle hit test as MouseHitEvents, applied to brush markers with no type filter. It
		/// iterates _brushEvents without taking its lock.
		/// </summary>
		public List<BrushEvent> MouseHitBrushEvents()
		{
			List<BrushEvent> list = new List<BrushEvent>();
			MouseState mouseState = Mouse.GetState();
			Point p = _scene.PointToClient(new Point(mouseState.X, mouseState.Y));
			GraphicsPath gp = new GraphicsPath();

			foreach (BrushEvent e in _brushEvents)
			{
				Vector3 v = _scene.GraphicsDevice.Viewport.Project(e.Position, _scene.Effect.Projection,
																	_scene.Effect.View, _scene.Effect.World);
				gp.AddEllipse(v.X - 8, v.Y - 8, 16, 16);
				Region reg = new Region(gp);
				if (reg.IsVisible(new PointF(p.X, p.Y)))
				{
					list.Add(e);
				}
				gp.Reset();
			}
			return list;
		}

		/// <summary>
		/// Order matters: ExtractPoints must run before ExtractPaths, because paths look up named
		/// targets in _robTargets. The speed pyramids and bounds are then built from the finished
		/// paths.
		/// </summary>
		public void Load(String filename)
		{
			try
			{
				// Paths and brush events are cleared first, so a failed load leaves them empty.
				// The track and the live and historical events are not touched here.
				lock (_motionPaths)
				{
					_motionPaths.Clear();
				}
				lock (_brushEvents)
				{
					_brushEvents.Clear();
				}
				Document doc = new Document();
				doc.Load(filename);
				ExtractPoints(doc);
				ExtractPaths(doc);
				CalculateTCPSpeedVertices();
				MeasureProgram();
				// Reached only if parsing did not throw, so on failure the old file name stays and
				// ModuleChanged is not raised.
				_currentModuleFileName = filename;
				FireModuleChanged();
			}
			catch (Exception exception)
			{
				// Any exception, including one from a document with no modules, is logged rather
				// than passed to the caller.
				Logger.Internal.LogException(exception);
			}
		}

		/// <summary>
		/// Clears every piece of program geometry, the track and live events, then notifies
		/// listeners. Historical events are kept.
		/// </summary>
		public void Unload()
		{
			lock (_trackVertices)
			{
				// Cleared under the track lock because that lock guards the current target for
				// AddTrackPoint and DrawCurrentOrientation.
				_currentRobTarget = null;
			}
			lock (_pointOrientationsVertices)
			{
				_pointOrientationsVertices.Clear();
			}
			lock (_robTargets)
			{
				_robTargets.Clear();
			}
			lock (_brushEvents)
			{
				_brushEvents.Clear();
			}
			lock (_motionPaths)
			{
				_motionPaths.Clear();
				_tcpSpeedPyramidLabels.Clear();
				_tcpSpeedPyramidVertices.Clear();
			}
			_currentModuleFileName = null;

			ClearLiveEvents();
			ClearTrack();

			FireModuleChanged();
		}

		/// <summary>
		/// Computes the axis-aligned bounds of all path vertices. For example, min (0,0,0) and max
		/// (100,200,50) give a diameter of (100,200,50) and a centre of (50,100,25).
		/// </summary>
		private void MeasureProgram()
		{
			Vector3 tempMin = new Vector3(Single.MaxValue);
			Vector3 tempMax = new Vector3(Single.MinValue);
			lock (_motionPaths)
			{
				foreach (MotionPath path in _motionPaths)
				{
					foreach (VertexPositionColor vp in path.PointVertices)
					{
						tempMin = Vector3.Min(vp.Position, tempMin);
						tempMax = Vector3.Max(vp.Position, tempMax);
					}
				}

				if (_motionPaths.Count != 0)
				{
					_programDiameter = Vector3.Subtract(tempMax, tempMin);
					_programCenter = Vector3.Add(tempMin, Vector3.Divide(_programDiameter, 2.0f));
				}
			}
		}

		/// <summary>
		/// Builds one MotionPath per routine of the first module. Routines that resolve no targets
		/// are dropped.
		/// </summary>
		private void ExtractPaths(Document doc)
		{
			foreach (Routine r in doc.Modules.First().Routines)
			{
				List<RobTarget> targets = new List<RobTarget>();
				List<Instruction> brushInstructions = new List<Instruction>();
				List<BrushPathInfo> brushPathInfos = new List<BrushPathInfo>();
				RobTarget previousTarget = null;
				BrushEvent previousBrushEvent = null;

				// SetBrush instructions are queued and only become BrushEvents at the next motion
				// instruction, placed between the previous and the current target.
				foreach (Instruction i in r.Instructions)
				{
					try
					{
						switch (i.InstructionType.Name)
						{
							case "PaintL":
							case "PaintLDO":
							case "PaintLSig":
							case "MoveL":
							case "PaintC":
							case "MoveC":
								// Circular instructions can yield two targets. The last one is
								// taken as the current target for brush bookkeeping.
								List<RobTarget> currentTargets = FindOrCreateRobTargets(i);
								RobTarget currentTarget = (currentTargets.Count > 0) ? currentTargets.Last() : null;
								targets.AddRange(currentTargets);

								if (brushInstructions.Count > 0)
								{
									foreach (Instruction brushInstruction in brushInstructions)
									{
										lock (_brushEvents)
										{
											previousBrushEvent = new BrushEvent(previousTarget, currentTarget, brushInstruction);
											_brushEvents.Add(previousBrushEvent);
											// Each brush event starts a brush-path point at the
											// event position, carrying the new brush number.
											brushPathInfos.Add(new BrushPathInfo(previousBrushEvent.Number, previousBrushEvent.Position));
											// Don't use zero as current stream number.
											if (previousBrushEvent.Number == OFF_BRUSH)
											{
												// With brush 0, later moves add no brush points
												// until a non-zero SetBrush arrives.
												previousBrushEvent = null;
											}
										}
									}
									brushInstructions.Clear();
								}
								// While a brush is active, each move's end point extends that
								// brush's segment. For example, SetBrush 3 then MoveL p1 adds (3,
								// event position) then (3, p1).
								if (previousBrushEvent != null && previousBrushEvent.Number != OFF_BRUSH)
								{
									brushPathInfos.Add(new BrushPathInfo(previousBrushEvent.Number, currentTarget.Position));
								}
								previousTarget = currentTarget;
								break;
							case "SetBrush":
								brushInstructions.Add(i);
								break;
						}
					}
					catch (Exception exception)
					{
						Logger.Internal.LogException(exception);
					}
				}

				if (targets.Count > 0)
				{
					MotionPath path = new MotionPath();
					path.Name = r.Name;
					path.RobTargets = targets;
					path.BrushPaths = brushPathInfos;
					lock (_motionPaths)
					{
						_motionPaths.Add(path);
					}
				}
			}
		}

		/// <summary>
		/// Resolves a motion instruction's targets and adds an orientation triad for each one. A
		/// target used by several instructions therefore gets several identical triads.
		/// </summary>
		private List<RobTarget> FindOrCreateRobTargets(Instruction instruction)
		{
			List<RobTarget> targets = new List<RobTarget>();
			RobTarget target = null;
			if (instruction.InstructionType.Name == "PaintC" ||
				instruction.InstructionType.Name == "MoveC")
			{
				// For circular moves, arguments 0 and 1 are targets and argument 2 is the speed.
				// Linear moves use argument 0 as the target and argument 1 as the speed.
				target = FindOrCreateRobTarget(instruction.Arguments[0].Value.Value, instruction.Arguments[0].Value, instruction.Arguments[2].Value.Value, instruction.Arguments[0].Value.Inline);
				if (target != null)
				{
					targets.Add(target);
					CreatePointOrientationVertices(target);
				}
				target = FindOrCreateRobTarget(instruction.Arguments[1].Value.Value, instruction.Arguments[1].Value, instruction.Arguments[2].Value.Value, instruction.Arguments[1].Value.Inline);
			}
			else
			{
				target = FindOrCreateRobTarget(instruction.Arguments[0].Value.Value, instruction.Arguments[0].Value, instruction.Arguments[1].Value.Value, instruction.Arguments[0].Value.Inline);
			}
			if (target != null)
			{
				targets.Add(target);
				CreatePointOrientationVertices(target);
			}
			return targets;
		}

		/// <summary>
		/// Inline values become a new unnamed target. Named values reuse the shared object from
		/// _robTargets, so it keeps the speed of the last instruction that used it. An unknown name
		/// logs a warning and returns null, which callers skip.
		/// </summary>
		private RobTarget FindOrCreateRobTarget(String name, RapidValue value, String tcpSpeed, bool inline)
		{
			RobTarget target = null;
			if (inline)
			{
				target = RobTarget.Create("", value, tcpSpeed, _numberFormatInfo);
			}
			else
			{
				target = FindRobTarget(name);
				if (target != null)
				{
					target.TCPSpeed = tcpSpeed;
				}
				else
				{
					Logger.Internal.LogWarningMessage("Visualizer", "RobTarget named {0} was not found", name);
				}
			}
			return target;
		}

		/// <summary>
		/// Linear, case-sensitive name search that returns the first match or null.
		/// </summary>
		private RobTarget FindRobTarget(String name)
		{
			lock (_robTargets)
			{
				foreach (RobTarget robTarget in _robTargets)
				{
					if (robTarget.Name == name)
					{
						return robTarget;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds _robTargets from robtarget variables of the first module only. The orientation
		/// vertices are also cleared here because they are regenerated during path extraction.
		/// </summary>
		private void ExtractPoints(Document doc)
		{
			RobTarget point;
			lock (_robTargets)
			{
				_robTargets.Clear();
				lock (_pointOrientationsVertices)
				{
					_pointOrientationsVertices.Clear();
				}
				foreach (Variable v in doc.Modules.First().Variables)
				{
					if (v.DataType == "robtarget")
					{
						point = RobTarget.Create(v.Name, v.Value, null, _numberFormatInfo);
						_robTargets.Add(point);
					}
				}
			}
		}

		private void CreatePointOrientationVertices(RobTarget target)
		{
			VertexPositionColor[] orientationVP = CreateOrientationAxisVertices(target, 100);

			if (orientationVP != null)
			{
				lock (_pointOrientationsVertices)
				{
					_pointOrientationsVertices.AddRange(orientationVP);
				}
			}
		}

		/// <summary>
		/// Returns six vertices forming three coloured line segments (red, green, blue) that start
		/// at the target position. Rotation angles are in degrees and are applied about X, then Y,
		/// then Z. A null target returns null.
		/// </summary>
		private VertexPositionColor[] CreateOrientationAxisVertices(RobTarget target, int size)
		{
			if (target == null)
			{
				return null;
			}

			Matrix rotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(target.Rotation.X)) *
									Matrix.CreateRotationY(MathHelper.ToRadians(target.Rotation.Y)) *
									Matrix.CreateRotationZ(MathHelper.ToRadians(target.Rotation.Z));

			Vector3 origo = target.Position;
			Vector3 x = origo;
			Vector3 y = origo;
			Vector3 z = origo;

			x.Normalize();
			y.Normalize();
			z.Normalize();
			x.X = x.X + size;
			y.Y = y.Y + size;
			z.Z = z.Z + size;

			x = Vector3.Transform(x, rotationMatrix);
			y = Vector3.Transform(y, rotationMatrix);
			z = Vector3.Transform(z, rotationMatrix);

			x += origo;
			y += origo;
			z += origo;

			VertexPositionColor[] vp = new VertexPositionColor[6];
			vp[0] = new VertexPositionColor(origo, Color.Red);
			vp[1] = new VertexPositionColor(x, Color.Red);
			vp[2] = new VertexPositionColor(origo, Color.Green);
			vp[3] = new VertexPositionColor(y, Color.Green);
			vp[4] = new VertexPositionColor(origo, Color.Blue);
			vp[5] = new VertexPositionColor(z, Color.Blue);

			return vp;
		}

		/// <summary>
		/// For each pair of consecutive targets in a path, adds a pyramid between them labelled
		/// with the later target's speed.
		/// </summary>
		private void CalculateTCPSpeedVertices()
		{
			lock (_motionPaths)
			{
				_tcpSpeedPyramidLabels.Clear();
				_tcpSpeedPyramidVertices.Clear();

				foreach (MotionPath motionPath in _motionPaths)
				{
					RobTarget current = null;
					RobTarget previous = null;
					foreach (RobTarget target in motionPath.RobTargets)
					{
						previous = current;
						current = target;
						if (current != null && previous != null)
						{
							_tcpSpeedPyramidVertices.AddRange(CalculatePyramid(current.Position, previous.Position, Color.Black, 50, current.TCPSpeed));
						}
					}
				}
			}
		}
		/// <summary>
		/// Places an 8-line pyramid at the segment midpoint. Its square base sits on the
		/// destination side and its apex on the origin side, so with origin set to the current
		/// target the apex points along the direction of travel.
		/// </summary>
		private VertexPositionColor[] CalculatePyramid(Vector3 origin, Vector3 destination, Color color, int length, String label)
		{
			Vector3 v = destination - origin;
			v.Normalize();

			Vector3 center = Vector3.Lerp(origin, destination, 0.5f);
			// length/2 is integer division: with length 50 the base and the apex each lie 25 units
			// from the centre.
			Vector3 upper = Vector3.Transform(center, Matrix.CreateTranslation(v * (length / 2)));
			Vector3 lower = Vector3.Transform(center, Matrix.CreateTranslation(-v * (length / 2)));
			// Half-width of the square base: 10 for length 50.
			float size = length * 0.2f;

			// Offsetting by (100,100,100) supplies a fixed second direction, so the cross products
			// give two axes perpendicular to the segment for the base corners.
			Vector3 a = upper + new Vector3(100, 100, 100);
			Vector3 b = upper;
			Vector3 c = lower;

			Vector3 normal = Vector3.Cross(a-b, c-b);
			normal.Normalize();

			Vector3 cross = Vector3.Cross(normal, c-b);
			cross.Normalize();

			Vector3 p1 = upper + (size * -cross);
			Vector3 p2 = upper + (size * normal);
			Vector3 p3 = upper + (size * cross);
			Vector3 p4 = upper + (size * -normal);

			// Vertices 0-7 are the four edges from the base corners to the apex, and vertices 8-15
			// are the four edges of the base square, all drawn as a LineList.
			VertexPositionColor[] vp = new VertexPositionColor[16];
			vp[0] = new VertexPositionColor(p1, color);
			vp[1] = new VertexPositionColor(lower, color);
			vp[2] = new VertexPositionColor(p2, color);
			vp[3] = new VertexPositionColor(lower, color);

			vp[4] = new VertexPositionColor(p3, color);
			vp[5] = new VertexPositionColor(lower, color);
			vp[6] = new VertexPositionColor(p4, color);
			vp[7] = new VertexPositionColor(lower, color);

			vp[8] = new VertexPositionColor(p1, color);
			vp[9] = new VertexPositionColor(p2, color);
			vp[10] = new VertexPositionColor(p2, color);
			vp[11] = new VertexPositionColor(p3, color);

			vp[12] = new VertexPositionColor(p3, color);
			vp[13] = new VertexPositionColor(p4, color);
			vp[14] = new VertexPositionColor(p4, color);
			vp[15] = new VertexPositionColor(p1, color);

			// Adds the label as a side effect, so the labels list fills in step with the vertex
			// list.
			_tcpSpeedPyramidLabels.Add(new LabelInfo(label, center));

			return vp;
		}

		private void FireModuleChanged()
		{
			// Handlers run synchronously on whichever thread called Load or Unload.
			if (ModuleChanged != null)
				ModuleChanged();
		}

		public void ClearTrack()
		{
			lock (_trackVertices)
			{
				_trackVertices.Clear();
			}
		}

		public void ClearLiveEvents()
		{
			lock (_programLiveEvents)
			{
				_programLiveEvents.Clear();
			}
		}

		public void ClearHistoricalEvents()
		{
			lock (_programHistEvents)
			{
				_programHistEvents.Clear();
			}
		}

		/// <summary>
		/// Sets the current target and appends its position to the track. A position exactly equal
		/// to the last vertex is skipped, so a stationary robot adds nothing.
		/// </summary>
		public void AddTrackPoint(RobTarget target)
		{
			Vector3 vector;

			lock (_trackVertices)
			{
				_currentRobTarget = target;
			}

			vector = target.Position;

			bool addVertex;
			lock (_trackVertices)
			{
				if (_trackVertices.Count > MAX_TRACKPOINTS)
				{
					_trackVertices.RemoveAt(0);
				}
				addVertex = true;
				if (_trackVertices.Count > 0)
				{
					VertexPositionColor last = _trackVertices[_trackVertices.Count - 1];
					if (vector.X == last.Position.X && vector.Y == last.Position.Y && vector.Z == last.Position.Z)
					{
						addVertex = false;
					}
				}
				if (addVertex)
				{
					_trackVertices.Add(new VertexPositionColor(vector, TrackColor));
				}
			}
		}

		public void AddLiveEvent(ProgramEvent programEvent)
		{
			lock (_programLiveEvents)
			{
				// The check is Count > 500 before adding, so the list settles at 501 events,
				// dropping the oldest first.
				if (_programLiveEvents.Count > 500)
				{
					_programLiveEvents.RemoveAt(0);
				}
				_programLiveEvents.Add(programEvent);
			}
		}

		public void AddHistoricalEvent(ProgramEvent programEvent)
		{
			lock (_programHistEvents)
			{
				if (_programHistEvents.Count > 500)
				{
					_programHistEvents.RemoveAt(0);
				}
				_programHistEvents.Add(programEvent);
			}
		}

		/// <summary>
		/// Returns true when the event should be hidden. Module names are compared in lower case,
		/// and a missing module or material on the event gives null or -1, which fails any non-null
		/// filter.
		/// </summary>
		private bool IsHistEventFiltered(PaintProcessData pd)
		{
			string eventModuleName = pd.Module != null ? pd.Module.Name.ToLower() : null;
			string filterModuleName = _histModuleFilter != null ? _histModuleFilter.Name.ToLower() : null;
			int eventMaterialIndex = pd.Material != null ? pd.Material.Index : -1;
			int filterMaterialIndex = _histMaterialFilter != null ? _histMaterialFilter.Index : -1;

			bool eventFiltered = true;
			if (_histModuleFilter == null || eventModuleName == filterModuleName)
			{
				if (_histMaterialFilter == null || eventMaterialIndex == filterMaterialIndex)
				{
					eventFiltered = false;
				}
			}
			return eventFiltered;
		}

		/// <summary>
		/// Draw order: paths and speed pyramids, brush markers, brush segments, track, orientation
		/// triads, names, events, then the current orientation.
		/// </summary>
		public override void Draw()
		{
			DrawProgram(_scene.SpriteBatch, _scene.SpriteFont, _showProgramInfo);

			if (_showBrushTriggerPositions)
			{
				DrawBrushEvents(_scene.SpriteBatch, _scene.SpriteFont);
			}
			
			if (_showBrushes)
			{
				DrawBrushPaths(_scene.SpriteBatch);
			}
			
			if (_showTrack)
			{
				DrawTrack();
			}

			if (_showPointOrientations)
			{
				DrawPointOrientations();
			}

			if (_showProgramInfo)
			{
				DrawPointNames(_scene.SpriteBatch, _scene.SpriteFont);
				DrawRoutineNames(_scene.SpriteBatch, _scene.SpriteFont);
			}

			DrawEvents();

			if (_showCurrentOrientation)
			{
				DrawCurrentOrientation();
			}
		}

		private void DrawEvents()
		{
			if (_showLiveEvents)
			{
				DrawLiveEvents(_scene.SpriteBatch, _scene.SpriteFont);
			}
			else
			{
				DrawHistEvents(_scene.SpriteBatch, _scene.SpriteFont);
			}

			// Leaves the device in alpha-blend and default depth-stencil state for whatever draws
			// next.
			_scene.GraphicsDevice.BlendState = BlendState.AlphaBlend;
			_scene.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
		}

		private void DrawTrack()
		{
			lock (_trackVertices)
			{
				if (_trackVertices.Count > 1)
				{
					_scene.Effect.CurrentTechnique.Passes[0].Apply();
					// Copied to an array because DrawUserPrimitives takes an array. N vertices
					// form N-1 connected lines.
					VertexPositionColor[] vp = new VertexPositionColor[_trackVertices.Count];
					_trackVertices.CopyTo(vp);
					_scene.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, vp, 0, vp.Length - 1);
				}
			}
		}

		private void DrawBrushEvents(SpriteBatch spriteBatch, SpriteFont spriteFont)
		{
			lock (_brushEvents)
			{
				foreach (BrushEvent e in _brushEvents)
				{
					// Only brush events with a trigger axis get a marker and their number.
					if (e.TrigAxis != BrushEvent.Axis.None)
					{
						_scene.DrawTexture(e.Position, _brushEventTexture, spriteBatch);
						_scene.DrawText(e.Position, new Vector2(5, 5), e.Number.ToString(), spriteFont, Color.Black, spriteBatch);
					}
				}
			}
		}

		private void DrawBrushPaths(SpriteBatch spriteBatch)
		{
			int number;
			lock (_motionPaths)
			{
				foreach (MotionPath m in _motionPaths)
				{
					// Segment i runs from point i to point i+1 in brush i's colour. The last point
					// has no successor, and brush-0 segments are not drawn.
					for (int i = 0; i < m.BrushPaths.Count; i++)
					{
						number = m.BrushPaths[i].CurrentBrushNumber;
						if (i + 1 < m.BrushPaths.Count)
						{
							// Don't show stream value as zero.
							if (number != OFF_BRUSH)
							{
								_scene.DrawLine(m.BrushPaths[i].Position, m.BrushPaths[i + 1].Position, 3, _defaultColors[(number - 1) % _defaultColors.Length], spriteBatch);
							}
						}
					}
				}
			}
		}

		private void DrawProgram(SpriteBatch spriteBatch, SpriteFont spriteFont, bool showProgramInfo)
		{
			lock (_motionPaths)
			{
				foreach (MotionPath path in _motionPaths)
				{
					_scene.Effect.CurrentTechnique.Passes[0].Apply();
					// A line strip needs at least two vertices, but each target still gets a dot.
					if (path.PointVertices.Length >= 2)
					{
						_scene.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, path.PointVertices, 0, path.PointVertices.Length - 1);
					}
					foreach (RobTarget target in path.RobTargets)
					{
						_scene.DrawPoint(target.Position, 5, Color.Black);
					}
				}

				if (showProgramInfo)
				{
					_scene.Effect.CurrentTechnique.Passes[0].Apply();
					if (_tcpSpeedPyramidVertices.Count >= 2)
					{
						// Vertex pairs form separate lines, so the count divided by two gives the
						// number of lines.
						_scene.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _tcpSpeedPyramidVertices.ToArray(), 0, _tcpSpeedPyramidVertices.Count / 2);
					}
					foreach (LabelInfo label in _tcpSpeedPyramidLabels)
					{
						_scene.DrawText(label.Position, new Vector2(5, 5), label.Text, spriteFont, Color.Black, spriteBatch);
					}
				}
			}
		}

		private void DrawRoutineNames(SpriteBatch spriteBatch, SpriteFont spriteFont)
		{
			lock (_motionPaths)
			{
				foreach (MotionPath path in _motionPaths)
				{
					// Each routine name is placed at its path's first vertex.
					_scene.DrawText(path.PointVertices[0].Position, path.Name, spriteFont, Color.Red, spriteBatch);
				}
			}
		}

		private void DrawPointNames(SpriteBatch spriteBatch, SpriteFont spriteFont)
		{
			lock (_robTargets)
			{
				foreach (RobTarget robTarget in _robTargets)
				{
					_scene.DrawText(robTarget.Position, robTarget.Name, spriteFont, Color.Blue, spriteBatch);
				}
			}
		}

		private void DrawCurrentOrientation()
		{
			lock (_trackVertices)
			{
				_scene.Effect.CurrentTechnique.Passes[0].Apply();

				// Triad size 150, larger than the 100 used at program points, drawn at the latest
				// tracked target.
				VertexPositionColor[] vp = CreateOrientationAxisVertices(_currentRobTarget, 150);
				if (vp != null)
				{
					_scene.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vp, 0, vp.Length / 2);
				}
			}
		}

		private void DrawPointOrientations()
		{
			lock (_pointOrientationsVertices)
			{
				_scene.Effect.CurrentTechnique.Passes[0].Apply();

				if (_pointOrientationsVertices.Count > 1)
				{
					VertexPositionColor[] vp = new VertexPositionColor[_pointOrientationsVertices.Count];
					_pointOrientationsVertices.CopyTo(vp);
					_scene.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vp, 0, vp.Length / 2);
				}
			}
		}

		/// <summary>
		/// Draws event flags for each live event for given program
		/// </summary>
		private void DrawLiveEvents(SpriteBatch spriteBatch, SpriteFont spriteFont)
		{
			lock (_programLiveEvents)
			{
				foreach (ProgramEvent item in _programLiveEvents)
				{
					PaintProcessData processData = item.ProcessData as PaintProcessData;
					// Paint-domain errors are never drawn live. Events without paint process data
					// are always drawn.
					if ((processData == null) || (processData.IsPaintDomainError == false))
					{
						DrawOneEvent(spriteBatch, spriteFont, item);
					}
				}
			}
		}

		/// <summary>
		/// Draws event flags for each historical event for given program
		/// </summary>
		private void DrawHistEvents(SpriteBatch spriteBatch, SpriteFont spriteFont)
		{
			lock (_programHistEvents)
			{
				foreach (ProgramEvent item in _programHistEvents)
				{
					PaintProcessData processData = item.ProcessData as PaintProcessData;
					if (IsHistEventFiltered(processData) == false)
					{
						DrawOneEvent(spriteBatch, spriteFont, item);
					}
				}
			}
		}

		private void DrawOneEvent(SpriteBatch spriteBatch, SpriteFont spriteFont, ProgramEvent programEvent)
		{
			// Events outside the scene's view are skipped before projecting.
			if (_scene.IsPointVisible(programEvent.ProcessData.Position))
			{
				Texture2D texture;
				float depth = 1.0f;
				Vector3 v = _scene.GraphicsDevice.Viewport.Project(programEvent.ProcessData.Position, _scene.Effect.Projection,
				                                                  _scene.Effect.View, _scene.Effect.World);
				// Events whose type bits are not all set in Filter are skipped.
				if ((Filter & programEvent.Type) == programEvent.Type)
				{
					if (programEvent.Type == ProgramEvent.EventType.Process)
					{
						texture = _processTexture;
						// Layer depth orders overlapping icons when the sprite batch sorts by
						// depth: process 0, error 0.5, warning 0.7, info 1.
						depth = 0.0f;
					}
					else if (programEvent.Type == ProgramEvent.EventType.Error)
					{
						texture = _errorTexture;
						depth = 0.5f;
					}
					else if (programEvent.Type == ProgramEvent.EventType.Warning)
					{
						texture = _warningTexture;
						depth = 0.7f;
					}
					else // Info
					{
						texture = _infoTexture;
						depth = 1.0f;
					}

					// Draws a 16x16 icon region with origin (8,8), so the icon is centred on the
					// projected point. The event number goes 20 pixels to the right.
					spriteBatch.Draw(texture, new Vector2(v.X, v.Y), new Rectangle(0, 0, 16, 16),
						Color.White, 0, new Vector2(8, 8), 1.0f, SpriteEffects.None, depth);

					spriteBatch.DrawString(spriteFont, programEvent.Number.ToString(), new Vector2(v.X + 20, v.Y),
						Color.Black, 0, new Vector2(8, 8), 1.0f, SpriteEffects.None, depth);
				}
			}
		}

		public override String ToolTipText
		{
			get
			{
				String toolTip = String.Empty;

				// Program event hits take precedence. Brush markers are listed only when no event
				// is under the mouse.
				List<ProgramEvent> hits = MouseHitEvents(_showLiveEvents);
				List<BrushEvent> brushHits = MouseHitBrushEvents();
			
				if (hits.Count > 0)
				{
					foreach (ProgramEvent h in hits)
					{
						PaintProcessData data = h.ProcessData as PaintProcessData;
						String position = String.Format("(X = {0:0.00}, Y = {1:0.00}, Z = {2:0.00}, Material = {3}, Module = {4})", 
							h.ProcessData.Position.X, h.ProcessData.Position.Y, h.ProcessData.Position.Z, 
							data != null ? data.Material : null, data != null ? data.Module : null);
						// Each hit becomes one line of the form timestamp: number - title (X =
						// 1.00, Y = 2.00, Z = 3.00, Material = ..., Module = ...).
						toolTip = toolTip + h.Timestamp.ToString() + ": " + h.Number + " - " + h.Title + " " + position + "\n";
					}
				}
				else if (brushHits.Count > 0)
				{
					foreach (BrushEvent e in brushHits)
					{
						toolTip += String.Format("{0} = {1:0.00}\n", e.TrigAxis, e.TrigValue);
					}
				}
				return toolTip;
			}
		}
	}
}
