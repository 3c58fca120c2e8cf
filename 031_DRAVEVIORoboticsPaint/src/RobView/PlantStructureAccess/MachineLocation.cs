using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess
{
	/// <summary>
	/// Defines a machine are within a cell by a row and a column.
	/// </summary>
	internal class MachineLocation : IMachineLocation
	{
		#region Private member variables

		/// <summary>
		/// No range checks are made: negative values, or values past the cell's Rows or Columns,
		/// are stored as given.
		/// </summary>
		private int m_Column;
		private int m_Row;

		#endregion

		#region Public properties
		/// <summary>
		/// Machine column
		/// </summary>
		public int Column
		{
			get
			{
				return m_Column;
			}
			set
			{
				m_Column = value;
			}
		}

		/// <summary>
		/// Machine row
		/// </summary>
		public int Row
		{
			get
			{
				return m_Row;
			}
			set
			{
				m_Row = value;
			}
		}
		#endregion

		#region Public overloaded utilities
		/// <summary>
		/// Construction with column and row.
		/// </summary>
		/// <param name="col">Column</param>
		/// <param name="row">Row</param>
		internal MachineLocation(int col, int row)
		{
			m_Column = col;
			m_Row = row;
		}
		#endregion
	}
}
