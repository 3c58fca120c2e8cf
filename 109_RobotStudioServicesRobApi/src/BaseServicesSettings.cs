using System.Xml;
using System.Xml.Serialization;
using RobotStudio.Services.RobApi.Interop;

namespace RobotStudio.Services.RobApi
{
	/// <summary>
	/// BaseServicesSetting to read xml settings
	/// </summary>
	[XmlRootAttribute("BaseServicesSettings")]
	public class BaseServicesSettings
	{
		/// <summary>
		/// VCSettings
		/// </summary>
		[XmlElement("VirtualControllerSettings")]
		public VirtualControllerSettings VCSettings { get; set; }
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public BaseServicesSettings() { }
	}

	/// <summary>
	/// VCSettings
	/// </summary>
	public class VirtualControllerSettings
	{
		/// <summary>
		/// LogToFile
		/// </summary>
		[XmlElement("LogToFile")]
		public bool LogToFile { get; set; }
		/// <summary>
		/// LogfilePath
		/// </summary>
		[XmlElement("LogfilePath")]
		public string LogfilePath { get; set; }
		/// <summary>
		/// ClearLogFile
		/// </summary>
		[XmlElement("ClearLogfile")]
		public bool ClearLogFile { get; set; }
		/// <summary>
		/// ClearLogFileColdStart
		/// </summary>
		[XmlElement("ClearLogfileColdStart")]
		public bool ClearLogFileColdStart { get; set; }
		/// <summary>
		/// UseTerminalConsole
		/// </summary>
		[XmlElement("UseTerminal")]
		public bool UseTerminalConsole { get; set; }
		/// <summary>
		/// BreakColdStart
		/// </summary>
		[XmlElement("BreakColdStart")]
		public bool BreakColdStart { get; set; }
		/// <summary>
		/// BreakWarmStart
		/// </summary>
		[XmlElement("BreakWarmStart")]
		public bool BreakWarmStart { get; set; }
	}
}
