/*
 * IPS node of the plant tree; both constructors pass the type tag "IPS" to ElementInfo, which
 * keeps it as TypeName.
 */
namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class IPSInfo : ElementInfo
	{
		public IPSInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("IPS", xmlDoc, rootPath)
		{

		}

		public IPSInfo(string rootPath, string name, string directoryName)
			: base("IPS", name, rootPath, directoryName)
		{
		}
	}
}
