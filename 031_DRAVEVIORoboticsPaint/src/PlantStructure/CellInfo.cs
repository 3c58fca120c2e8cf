/*
 * Cell node of the plant tree; both constructors pass the type tag "Cell" to ElementInfo, which
 * keeps it as TypeName.
 */
namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class CellInfo : ElementInfo
	{

		public CellInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("Cell", xmlDoc, rootPath)
		{

		}

		public CellInfo(string rootPath, string name, string directoryName)
			: base("Cell", name, rootPath, directoryName)
		{
		}
	}
}
