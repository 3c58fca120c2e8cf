namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	/// <summary>
	/// Tool choice; ToolType "Auto" stands for automatic selection rather than a named tool.
	/// </summary>
	public class RobotToolData
	{
		#region Private members
		private string _toolType;
		
		internal const string AutoSelectTool = "Auto";
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public RobotToolData()
		{
			_toolType = AutoSelectTool;
		}
		#endregion
		#region Properties
		/// <summary>
		///Gets or sets the name of the tool.
		/// </summary>
		
		public string ToolType
		{
			get { return _toolType; }
			set { _toolType = value; }
		}
		#endregion
	}
}
