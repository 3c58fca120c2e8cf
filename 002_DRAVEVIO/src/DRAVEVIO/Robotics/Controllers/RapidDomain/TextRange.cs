using System;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{

	/// <summary>
	/// Defines a start and finish within a document.
	/// </summary>
	[System.Serializable]
	public class TextRange
	{
        /// <summary>
        /// Marks "to the end of the row" in the column of an end location.
        /// </summary>
        static private int _endOfLine = -1;
        /// <summary>
        /// Whole-row ranges begin at column 1, even though the four-int constructor documents
        /// 0-based columns.
        /// </summary>
        static private int _startIndex = 1;
		private Location _begin;
		private static TextRange _empty;
		private Location _end;
		#region Public Constructors
		/// <summary>
		/// Defines a start and finish within a document.
		/// </summary>
		/// <param name="begin">The Begin of the range.</param>
		/// <param name="end">The end of the range.</param>
		public TextRange(Location begin, Location end)
		{
			_begin= begin;
			_end= end;
		}
		
		/// <summary>
		/// Defines a start and finish within a document.
		/// </summary>
		/// <param name="startRow">Start position 0-based row index.</param>
		/// <param name="startColumn">Start position 0-based column index.</param>
		/// <param name="endRow">End position 0-based row index.</param>
		/// <param name="endColumn">End position 0-based column index.</param>
		public TextRange(int startRow, int startColumn, int endRow, int endColumn) : this(new Location(startRow, startColumn), new Location(endRow, endColumn))
		{
		}

		/// <summary>
		/// Defines a start and finish of a row withing a document.
		/// </summary>
		/// <param name="row">Row to select, starting from <see cref="StartIndex"/>.</param>
		public TextRange(int row) : this(new Location(row, _startIndex), new Location (row, _endOfLine))
		{
		}

		/// <summary>
		/// Defines a start and finish on multiple rows in a document.
		/// </summary>
		/// <param name="startRow">The first row to select.</param>
		/// <param name="endRow">The last row to select (inclusive).</param>
		public TextRange(int startRow, int endRow) : this(new Location(startRow, _startIndex), new Location(endRow, _endOfLine))
		{
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// Start position of the range.
		/// </summary>
		public Location Begin
		{
			get
			{
				return _begin;
			}
		}
		/// <summary>
		/// Empty text range.
		/// </summary>
		public static TextRange Empty
		{
			get
			{
				if (_empty == null)
				{
					// Racing threads may each build an instance; CompareExchange keeps only the
					// first one, so every caller gets the same object.
					TextRange newEmpty = new TextRange(Location.Empty, Location.Empty);
					System.Threading.Interlocked.CompareExchange<TextRange>(ref _empty, newEmpty, null);
				}
				return _empty;
			}
		}
		/// <summary>
		/// End position of the range.
		/// </summary>
		public Location End
		{
			get
			{
				return _end;
			}
		}
		/// <summary>
		/// Represents the end of a line.
		/// </summary>
		public static int EndOfLine
		{
			get
			{
				return _endOfLine;
			}
		}
		/// <summary>
		/// Indexing start index.
		/// </summary>
		public static int StartIndex
		{
			get
			{
				return _startIndex;
			}
		}
		#endregion
	}
}
