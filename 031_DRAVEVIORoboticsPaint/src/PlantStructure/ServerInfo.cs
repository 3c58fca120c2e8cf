/*
 * Server node of the plant tree; both constructors pass the type tag "Server" to ElementInfo,
 * which keeps it as TypeName.
 */
namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class ServerInfo : ElementInfo
	{
		public ServerInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("Server", xmlDoc, rootPath)
		{

		}

		public ServerInfo(string rootPath, string name, string directoryName)
			: base("Server", name, rootPath, directoryName)
		{
		}
	}
}
