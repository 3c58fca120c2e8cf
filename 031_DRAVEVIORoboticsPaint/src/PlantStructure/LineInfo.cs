/*
 * Line node of the plant tree; both constructors pass the type tag "Line" to ElementInfo, which
 * keeps it as TypeName.
 */
namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class LineInfo : ElementInfo
	{
		public LineInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("Line", xmlDoc, rootPath)
		{
		}

		public LineInfo(string rootPath, string name, string directoryName)
			: base("Line", name, rootPath, directoryName)
		{
		}
	}
}
