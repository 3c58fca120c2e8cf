namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.BasePlate
{
	/// <summary>
	/// What a click on the base plate selects: a cartridge (by its content) or an address.
	/// </summary>
	internal enum SelectionMode
	{
		Cartridge,
		Address
	}
}
