using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using Internal = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess
{
	/// <summary>
	/// Defines the layout of a TEQ Cell. This includes the dimensions of the cell
	/// and the locations of the machines within the cell. 
	/// If only one machine exist in the cell it does not make sense to use this class.
	/// Use it only to make a general layout of multiple machines in the cell.
	/// </summary>
	public class CellLayout : ICellLayout
	{
		/// <summary>
		/// Raised only by Save.
		/// </summary>
		public event CellLayoutChangeDelegate OnLayoutChanged;

		#region Private member variables

		private Cell m_Cell;

		#endregion

		#region Public properties

		public int Rows
		{
			get { return m_Rows; }
			set { m_Rows = value; }
		}

		public int Columns
		{
			get { return m_Columns; }
			set { m_Columns = value; }
		}

		/// <summary>
		/// Get the locations of the machines in the cell.
		/// </summary>
		public IDictionary<IMachine, IMachineLocation> MachineLocations
		{
			get { return m_MachineLocations; }
		}

		#endregion

		#region Private member variables
		/// <summary>
		/// Locations for all machines in the cell.
		/// </summary>
		private Dictionary<IMachine, IMachineLocation> m_MachineLocations = new Dictionary<IMachine, IMachineLocation>();
		/// <summary>
		/// Default 3 x 5 grid, used when the user config has no CellLayout node.
		/// </summary>
		private int m_Rows = 3;
		private int m_Columns = 5;
		#endregion

		#region Private construction
		/// <summary>
		/// This constructor is called by the owning cell.
		/// </summary>
		/// <param name="cell">Reference to the owner cell</param>
		internal CellLayout(Cell cell)
		{
			m_Cell = cell;

			try
			{
				XmlNode layoutNode = m_Cell.Info.Configuration.UserConfig.Node.SelectSingleNode("CellLayout");
				if (layoutNode != null)
				{
					// A missing attribute or a non-numeric value throws. The catch below then logs
					// it, and no machine locations are filled.
					m_Columns = int.Parse(layoutNode.Attributes["Columns"].Value);
					m_Rows = int.Parse(layoutNode.Attributes["Rows"].Value);
				}

				// The cell's list is still empty while the Cell constructor runs. Machines added
				// later are placed by the cell's ElementCreated handler.
				foreach (IMachine machine in m_Cell.Machines)
				{
					m_MachineLocations.Add(machine, GetMachineLocation(machine));
				}
			}
			catch (Exception exception)
			{
				Internal.LogException(exception);
			}
		}

		private void FireLayoutChanged()
		{
			// The delegate is copied first, so a handler that unsubscribes between the check and
			// the call cannot make it null.
			var cellLayoutChangeDelegate = OnLayoutChanged;
			if (cellLayoutChangeDelegate != null)
			{
				cellLayoutChangeDelegate();
			}
		}
		#endregion

		/// <summary>
		/// Get the machine location
		/// </summary>
		/// <param name="machine"></param>
		/// <returns>The stored location, or an empty location if none is stored.</returns>
		internal MachineLocation GetMachineLocation(IMachine machine)
		{
			// On any failure the location falls back to (0,0), even if that slot is occupied.
			int col = 0;
			int row = 0;
			try
			{
				// Try to read position from file
				XmlNode layoutNode = null;
				XmlNodeList machineNodes = m_Cell.Info.Configuration.UserConfig.Node.SelectNodes("CellLayout/MachineLocations/Machine");
				if (machineNodes != null)
				{
					// Matches on the Name attribute; the first matching node wins.
					foreach (XmlNode machineNode in machineNodes)
					{
						XmlAttribute nameAttribute = machineNode.Attributes != null ? machineNode.Attributes["Name"] : null;
						if (nameAttribute != null && nameAttribute.Value == machine.Name)
						{
							layoutNode = machineNode;
							break;
						}
					}
				}
				if (layoutNode != null)
				{
					col = int.Parse(layoutNode.Attributes["Column"].Value);
					row = int.Parse(layoutNode.Attributes["Row"].Value);
				}
				else
				{
					// Find a non-occupied place to add the machine at
					FindEmptyMachineLocation(out col, out row);
				}
			}
			catch (Exception exception)
			{
				Internal.LogException(exception);
				col = row = 0;
			}

			return new MachineLocation(col, row);
		}

		/// <summary>
		/// Add a machine at a specific location
		/// </summary>
		/// <param name="machine"></param>
		/// <param name="row"></param>
		/// <param name="col"></param>
		internal void AddMachine(IMachine machine, int col, int row)
		{
			// Dictionary.Add throws ArgumentException if the machine already has a location.
			m_MachineLocations.Add(machine, new MachineLocation(col, row));
		}

		internal void RemoveMachine(IMachine machine)
		{
			m_MachineLocations.Remove(machine);
		}

		/// <summary>
		/// Find an available empty machine location
		/// </summary>
		/// <param name="col"></param>
		/// <param name="row"></param>
		internal void FindEmptyMachineLocation(out int col, out int row)
		{
			// Find an empty location 
			col = 0; row = 0;
			// Scans row by row. Example: with Columns 5 and (0,0) to (4,0) taken, the result is
			// (0,1). Rows is not a bound, so row can exceed it.
			while (GetMachineAtLocation(col, row) != null)
			{
				col++;
				if (col >= Columns)
				{
					col = 0;
					row++;
				}
			}
		}

		/// <summary>
		/// Find the machine at a specific location
		/// </summary>
		/// <param name="col"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public IMachine GetMachineAtLocation(int col, int row)
		{
			// Linear scan; if two machines share a slot, the first one enumerated is returned.
			foreach (var pair in m_MachineLocations)
			{
				if (pair.Value.Column == col && pair.Value.Row == row)
				{
					return pair.Key;
				}
			}
			return null;
		}

		/// <summary>
		/// Save the machine positions back to the user config.
		/// </summary>
		public void Save()
		{
			// Save the size of the cell
			XmlNode layoutNode = m_Cell.Info.Configuration.UserConfig.SetNode("/CellLayout", "");
			// Clears the old child nodes, so machines removed since the last save are not written
			// back.
			layoutNode.RemoveAll();
			m_Cell.Info.Configuration.SetAttribute(layoutNode, "Columns", m_Cell.Layout.Columns.ToString());
			m_Cell.Info.Configuration.SetAttribute(layoutNode, "Rows", m_Cell.Layout.Rows.ToString());

			// Save the machine positions

			int i = 0;

			// Save machine locations
			foreach (var pair in m_MachineLocations)
			{
				// Each entry gets its own indexed Machine node, in dictionary enumeration order.
				layoutNode = m_Cell.Info.Configuration.UserConfig.SetNode("/CellLayout/MachineLocations/Machine[" + i++.ToString() + "]", "");
				m_Cell.Info.Configuration.SetAttribute(layoutNode, "Name", pair.Key.Name);
				m_Cell.Info.Configuration.SetAttribute(layoutNode, "Column", pair.Value.Column.ToString());
				m_Cell.Info.Configuration.SetAttribute(layoutNode, "Row", pair.Value.Row.ToString());
			}


			// Saved before the event fires, so listeners that read the config see the new values.
			m_Cell.Info.Configuration.Save();

			FireLayoutChanged();
		}
	}

}
