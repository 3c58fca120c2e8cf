/*
 * Company node of the plant tree; both constructors pass the type tag "Company" to ElementInfo,
 * which keeps it as TypeName.
 */
namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class CompanyInfo : ElementInfo
	{
		public CompanyInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("Company", xmlDoc, rootPath)
		{
		}

		public CompanyInfo(string rootPath, string name, string directoryName)
			: base("Company", name, rootPath, directoryName)
		{
		}
	}
}
