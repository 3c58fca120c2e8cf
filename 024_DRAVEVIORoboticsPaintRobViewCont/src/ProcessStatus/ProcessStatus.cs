/*
 * Shows an integer colour-change state as text in a DataGridView column and its cells. A value
 * below 1 is shown as the name of a CavityState member. A value of 1 or more is used as an index
 * into the IMaterials set on the column. The cell reads the materials through its owning column,
 * so material names appear only after the column's Materials has been set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{ // DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus

	#region Class ColorChangeStateColumn

	internal class ColorChangeStateColumn : DataGridViewTextBoxColumn
	{ // ColorChangeStateColumn

		#region Data members

		private IMaterials m_materials;

		#endregion

		#region Constructors

		public ColorChangeStateColumn()
		{ // constructor
			this.ValueType = typeof(int);
			this.ReadOnly = true;
		} // constructor

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the materials.
		/// </summary>
		public IMaterials Materials
		{ // Materials
			get { return m_materials; }
			set
			{ // set
				m_materials = value;
				// Setting Materials also replaces the cell template, so cells created after this
				// point are ColorChangeStateCell instances.
				this.CellTemplate = new ColorChangeStateCell();
			} // set
		} // Materials

		#endregion

	} // ColorChangeStateColumn

	#endregion

	#region Class ColorChangeStateCell

	internal class ColorChangeStateCell : DataGridViewTextBoxCell
	{ // ColorChangeStateCell

		#region Constructors

		public ColorChangeStateCell()
		{ // constructor
			this.ValueType = typeof(int);
		} // constructor

		#endregion

		#region Publics

		//Get materials from current column.
		public IMaterials Materials
		{ // Materials
			get
			{
				// This is null when the cell is not owned by a ColorChangeStateColumn, and then
				// indices of 1 or more fall through to the CLEANED default.
				ColorChangeStateColumn column = this.OwningColumn as ColorChangeStateColumn;
				if (column != null)
					return column.Materials;
				else
					return null;
			}
		} // Materials
		#endregion

		#region Protected methods

		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
			TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{ // GetFormattedValue
			try
			{
				if (value is int)
				{ // int
					int ccNbr = (int)value;

					if (ccNbr < 1)
					{
						try
						{
							// Zero or a negative value is cast to CavityState. A value with no
							// named member formats as its plain number rather than a name.
							return ((CavityState)ccNbr).ToString(); //Convert number to attribute-name.
						}
						catch (Exception e)
						{ // exception
							Logger.Internal.LogException(e);
							return CavityState.CLEANED; //Default to unloaded.
						} // exception
					}
					else
					{ // else
						if (Materials != null)
						{ // get material
							IMaterial material = Materials.GetByIndex(ccNbr);
							if (material != null)
								return material.ToString();
							else
								return "No Material";
						} // get material
					} // else
				

				} // int

				// Reached for values that are not int, and for positive indices when no materials
				// are available.
				return CavityState.CLEANED;
			} // try
			catch (Exception e)
			{ // GetFormattedValue
				Logger.Internal.LogException(e);
				// Any other failure is logged, and the cell then gets null as its formatted value.
				return null;
			} // GetFormattedValue
		} // GetFormattedValue

		#endregion

	} // ColorChangeStateCell

	#endregion

} // DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
