using System;
using DRAVEVIO.Robotics.Controllers;


namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// Class containing information about a single RAPID execution position.
	/// </summary>
	[Serializable]
	public class ProgramPosition
	{
		/// <summary>
		/// Creates a new instance of the ProgramPosition class
		/// </summary>
		/// <param name="module">Module that is to be set.</param>
		/// <param name="routine">Routine that is to be set.</param>
		/// <param name="range">Text range that is to be set</param>
		public ProgramPosition(string module, string routine, TextRange range)
		{
			// Null names are stored as empty strings, so Module and Routine never return null from
			// this constructor.
			_module = module ?? string.Empty;
			_routine = routine ?? string.Empty;
			_range = range;
		}

		/// <summary>
		/// Empty ProgramPosition.
		/// </summary>
		public static ProgramPosition Empty
		{
			get
			{
				if (_empty == null)
				{
					ProgramPosition pp = new ProgramPosition(String.Empty, String.Empty, TextRange.Empty);
					// CompareExchange keeps only the first instance published, so concurrent
					// callers all get the same Empty.
					System.Threading.Interlocked.CompareExchange<ProgramPosition>(ref _empty, pp, null);
				}
				return _empty;
			}
		}
		
		/// <summary>
		/// Name of the current module.
		/// </summary>
		public string Module
		{
			get { return _module; }
		}

		/// <summary>
		/// Name of the current routine.
		/// </summary>
		public string Routine
		{
			get { return _routine; }
		}

		/// <summary>
		/// Range in the source code of the current program instruction.
		/// </summary>
		/// <remarks>Only valid when debugging program.</remarks>
		public TextRange Range
		{
			get { return _range; }
		}

		/// <summary>
		/// Updates the programposition with new values for module name, routine name and the text range in file.
		/// </summary>
		/// <param name="module">Name of the given module.</param>
		/// <param name="routine">Name of the given routine.</param>
		/// <param name="startRow">Part of the text range.</param>
		/// <param name="startColumn">Part of the text range</param>
		/// <param name="endRow">Part of the text range</param>
		/// <param name="endColumn">Part of the text range</param>
		internal void Update(string module, string routine, int startRow, int startColumn, int endRow, int endColumn)
		{
			// Fields are replaced only when something differs. Update mutates the instance in
			// place, including the shared Empty if that is the one updated.
			if (_module != module || _routine != routine || _range.Begin.Row != startRow ||
				_range.Begin.Column != startColumn || _range.End.Row != endRow || _range.End.Column != endColumn)
			{
				_module = module;
				_routine = routine;
				_range = new TextRange(startRow, startColumn, endRow, endColumn);
			}
		}

		private static ProgramPosition _empty;
		string _module, _routine;
		TextRange _range;
	}
	/// <summary>
	/// Event args object for the ProgramPosition event of a RAPID controller.
	/// </summary>
	[Serializable]
	public class ProgramPositionEventArgs : ControllerEventArgs
	{
		/// <summary>
		/// Creates a new instance of the ProgramPositionEventArgs class with default property values.
		/// </summary>
		public ProgramPositionEventArgs()
		{ }
		
		/// <summary>
		/// Gets the program position associated with the event.
		/// </summary>
		public ProgramPosition Position
		{
			get { return _position; }
		}
		
		internal ProgramPositionEventArgs(RobotStudio.Services.RobApi.RobPCP pp)
		{
			// Converts the line and column positions of the RobApi range into a TextRange.
			TextRange range = new TextRange(pp.Range.StartPos.Line, 
			                                pp.Range.StartPos.Column, 
			                                pp.Range.EndPos.Line, 
			                                pp.Range.EndPos.Column);
			this._position = new ProgramPosition(pp.ModuleName, pp.RoutineName, range);
		}

		private ProgramPosition _position;
	}

	/// <summary>
	/// Event args object for the DataValueChanged event of a RAPID controller.
	/// </summary>
	public class DataValueChangedEventArgs : ControllerEventArgs
	{
		/// <summary>
		/// Creates a new instance of the DataValueChangedEventArgs class with default property values.
		/// </summary>
		public DataValueChangedEventArgs()
		{ }
	}

	/// <summary>
	/// Event args object for the ExecutionStatusChanged event of a RAPID controller.
	/// </summary>
	public class ExecutionStatusChangedEventArgs : ControllerEventArgs
	{
		/// <summary>
		/// Creates a new instance of the ExecutionStatusChangedEventArgs class with default property values.
		/// </summary>
		public ExecutionStatusChangedEventArgs()
		{ }
		internal ExecutionStatusChangedEventArgs(RobotStudio.Services.RobApi.RobControllerExecutionState state)
		{
			switch (state)
			{
				case RobotStudio.Services.RobApi.RobControllerExecutionState.Running: _status = ExecutionStatus.Running; break;
				case RobotStudio.Services.RobApi.RobControllerExecutionState.Stopped: _status = ExecutionStatus.Stopped; break;
				// Any controller state other than Running or Stopped is reported as Unknown.
				default: _status = ExecutionStatus.Unknown; break;
			}
		}

		/// <summary>
		/// Gets the state of the controller at the moment when the event was raised.
		/// </summary>
		public ExecutionStatus Status 
		{ 
			get { return _status; } 
		}
		private ExecutionStatus _status;
	}


}
