/*
 * Controller node of the plant tree; both constructors pass the type tag "Controller" to
 * ElementInfo, and CreateControllerInfo names its folder from the IP.
 */
namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class ControllerInfo : ElementInfo
	{
		public ControllerInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("Controller", xmlDoc, rootPath)
		{

		}

		public ControllerInfo(string rootPath, string name, string directoryName)
			: base("Controller", name, rootPath, directoryName)
		{
		}
	}
}
