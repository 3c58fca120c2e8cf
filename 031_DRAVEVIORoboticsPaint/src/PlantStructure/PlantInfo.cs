/*
 * Plant node of the plant tree; both constructors pass the type tag "Plant" to ElementInfo, which
 * keeps it as TypeName.
 */
namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class PlantInfo : ElementInfo
	{
		public PlantInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("Plant", xmlDoc, rootPath)
		{
		}

		public PlantInfo(string rootPath, string name, string directoryName)
			: base("Plant", name, rootPath, directoryName)
		{
		}
	}
}
