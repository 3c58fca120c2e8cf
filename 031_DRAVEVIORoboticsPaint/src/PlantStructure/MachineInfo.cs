/*
 * Machine node of the plant tree; both constructors pass the type tag "Machine" to ElementInfo,
 * which keeps it as TypeName.
 */
namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class MachineInfo : ElementInfo
	{
		public MachineInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("Machine", xmlDoc, rootPath)
		{

		}

		public MachineInfo(string rootPath, string name, string directoryName)
			: base("Machine", name, rootPath, directoryName)
		{
		}
	}
}
