/*
 * Describes the fields of a bead data record as a list of items, each with a name, a type string,
 * a display label and an editable flag, all stored as XML attributes. A definition is either
 * empty, for the serializer to fill, or filled with one of two fixed field sets chosen by a
 * generation number.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class RecordItem
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Type { get; set; }

		[XmlAttribute]
		public string DisplayName { get; set; }

		[XmlAttribute]
		public bool Editable { get; set; }

		/// <summary>
		/// The parameterless constructor lets XmlSerializer create an item before it sets the
		/// attributes.
		/// </summary>
		public RecordItem()
		{
		}

		public RecordItem(string name, string type, string displayName, bool editable)
		{
			Name = name;
			Type = type;
			DisplayName = displayName;
			Editable = editable;
		}
	}

	public class BeadDataDefinition
	{
		public List<RecordItem> RecordItems { get; set; } = new List<RecordItem>();

		public BeadDataDefinition()
		{
		}

		/// <summary>
		/// With defaultDef false, or any generation other than 1 or 2, the list stays empty. For
		/// example, (true, 2) yields six items starting with Name.
		/// </summary>
		public BeadDataDefinition(bool defaultDef, int generation = 1)
		{
			if (defaultDef)
			{
				if (generation == 1)
					Generation1BeadDataDef();

				if (generation == 2)
					Generation2BeadDataDef();
			}
		}

		/// <summary>
		/// Seven fields, of which only the two flows are editable.
		/// </summary>
		private void Generation1BeadDataDef()
		{
			RecordItems.Add(new RecordItem("info", "string", "Info", false));
			RecordItems.Add(new RecordItem("flow1", "num", "Flow 1", true));
			RecordItems.Add(new RecordItem("flow2", "num", "Flow 2", true));
			RecordItems.Add(new RecordItem("fl1_type", "num", "Flow 1 type", false));
			RecordItems.Add(new RecordItem("fl2_type", "num", "Flow 2 type", false));
			RecordItems.Add(new RecordItem("equip_no", "num", "Equipment number", false));
			RecordItems.Add(new RecordItem("gun_no", "num", "Gun number", false));
		}

		private void Generation2BeadDataDef()
		{
			RecordItems.Add(new RecordItem("Name", "string", "Name", false));
			RecordItems.Add(new RecordItem("Flow", "num", "Setpoint for flow", true));
			RecordItems.Add(new RecordItem("PrePressure", "num", "Pre-pressure", true));
			RecordItems.Add(new RecordItem("PrePrsOverride", "num", "Pre-pressure override", false));
			RecordItems.Add(new RecordItem("NeedleNo", "num", "Nozzle number", false));
			RecordItems.Add(new RecordItem("EquipNo", "num", "Equipment number", false));
		}
	}
}
