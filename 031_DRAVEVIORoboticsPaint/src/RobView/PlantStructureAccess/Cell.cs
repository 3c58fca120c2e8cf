using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.PlantStructure;
using Internal = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess
{
	/// <summary>
	/// Cell structure element
	/// </summary>
	public class Cell : Element, ICell
	{
		private CellLayout m_CellLayout;

		#region Public properties and constructor

		/// <summary>
		/// Description text to be shown in the Tool Window.
		/// </summary>
		public override string Description
		{
			get { return "This is a Cell Element\nMore useful info will be added later"; }
		}

		public Cell(CellInfo info, IElement parent)
			: base(info, parent)
		{
			// The image is loaded from an embedded resource associated with the Cell type.
			m_Image = PluginAPI.RobView.API.GUI.LoadEmbeddedImage("table.png", GetType());

			// Create the cell layout
			m_CellLayout = new CellLayout(this);

			// Subscribe for PlantStructure changes
			PlantStructure.thePlantStructure.ElementCreated += new ElementChange(PlantStructure_ElementCreated);
			// Every cell receives every create and remove event in the plant structure; the
			// handlers filter on Parent.
			PlantStructure.thePlantStructure.ElementRemoved += new ElementChange(PlantStructure_ElementRemoved);
		}

		#endregion

		#region PlantStructure change listeners

		/// <summary>
		/// Update the CellLayouts information about which machines are in the cell...
		/// </summary>
		/// <param name="element"></param>
		private void PlantStructure_ElementRemoved(IElement element)
		{
			// element.Parent must be non-null here, or Equals throws.
			if (element is IMachine && element.Parent.Equals(this))
			{
				m_CellLayout.RemoveMachine(element as IMachine);
			}
		}

		/// <summary>
		/// Update the CellLayouts information about which machines are in the cell...
		/// </summary>
		/// <param name="element"></param>
		private void PlantStructure_ElementCreated(IElement element)
		{
			try
			{
				var machine = element as IMachine;
				if (machine != null && element.Parent.Equals(this))
				{
					// Uses the location saved under the machine's name, otherwise the first free
					// grid slot.
					MachineLocation mp = m_CellLayout.GetMachineLocation(machine);
					// If the machine is already in the layout, AddMachine throws; the exception is
					// logged below.
					m_CellLayout.AddMachine(machine, mp.Column, mp.Row);
				}
			}
			catch (System.Exception exception)
			{
				Internal.LogException(exception);
			}
		}

		#endregion

		#region Misc methods

		public override string ToString()
		{
			return Name;
		}

		public override void Dispose()
		{
		}

		#endregion

		#region IITCell Members

		public ICellLayout Layout
		{
			get { return m_CellLayout; }
		}

		#endregion
	}
}
