/*
 * Wraps a record item for editing in a view. The constructor copies the item, so edits change the
 * copy, which the internal RecordItem property exposes, and leave the source untouched.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class BeadDataDefinitionRecordItemViewModel
	{
		internal RecordItem RecordItem { get; private set; }

		public BeadDataDefinitionRecordItemViewModel(RecordItem recordItem)
		{
			RecordItem = new RecordItem(recordItem.Name, recordItem.Type, recordItem.DisplayName, recordItem.Editable);
		}

		/// <summary>
		/// These properties pass straight through to the copy and raise no change notification.
		/// </summary>
		public string Name
		{
			get { return RecordItem.Name; }
			set { RecordItem.Name = value; }
		}
		public string Type
		{
			get { return RecordItem.Type; }
			set { RecordItem.Type = value; }
		}
		public string DisplayName
		{
			get
			{
				return RecordItem.DisplayName;
			}
			set { RecordItem.DisplayName = value; }
		}
		public bool Editable
		{
			get
			{
				return RecordItem.Editable;
			}

			set { RecordItem.Editable = value; }
		}
	}
}
