using System;
using System.IO;


namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	/// <summary>
	/// Root of the tree. Its folder holds the element folders, its name is the folder name, and it
	/// has no Element.xml of its own.
	/// </summary>
	public class PlantStructureInfo : ElementInfo
	{

		public PlantStructureInfo(XML.XmlDocument xmlDoc, string rootPath)
			: base("PlantStructure", xmlDoc, rootPath)
		{
			try
			{
				// Uses the overridden setter, so nothing is written to disk.
				this.Name = FolderName;
				//load element tree structure
				if (Directory.Exists(this.Path))
				{
					DirectoryInfo dir = new DirectoryInfo(this.Path);
					this.TraverseAllDirectories(dir, this);
				}
				else
				{
					// A new root gets its folder plus a default "Cell" child with its own
					// Element.xml.
					Directory.CreateDirectory(Path);
					CreateStandardStructure();
				}

			}
			catch (Exception ex)
			{
				// Any failure stops loading; the tree keeps whatever was added so far.
				RobView.PluginAPI.Logger.Internal.LogException(ex);
				if (System.Diagnostics.Debugger.IsAttached)
					System.Diagnostics.Debugger.Break();
			}
		}

		public PlantStructureInfo(string rootPath, string name, string directoryName)
			: base("PlantStructure", name, rootPath, directoryName)
		{
		}

		#region Overridden Methods

		/// <summary>
		/// Name is not stored in the configuration file
		/// </summary>
		public override string Name
		{
			get { return base.m_strName; }
			set { base.m_strName = value; }
		}
		#endregion

		#region XML file loading

		//method to iterate all the directories
		private void TraverseAllDirectories(DirectoryInfo di, ElementInfo parent)
		{
			// A subfolder holding a recognised Element.xml becomes the parent of its own
			// subfolders. A folder without one passes the current parent down, so deeper elements
			// attach higher up.
			if (di != null)
			{
				ElementInfo objElement = parent;
				//subdirectories recursion
				foreach (DirectoryInfo d in di.GetDirectories())
				{
					// we need to skip the hidden .git folder for Git support
					// there's no point to check the contents of this folder.
					if (d.Name != ".git")
					{
						// we do take the slight performance hit for deep plants
						// but the alternative is to add recursion on the TraverseAll
						// function which doesn't seem worth while
						objElement = this.TraverseAllFiles(d, parent);
						this.TraverseAllDirectories(d, objElement);
					}
				}
			}
		}

		//method to iterate all the files
		private ElementInfo TraverseAllFiles(DirectoryInfo di, ElementInfo parent)
		{
			if (di == null) return parent;

			//handle all files
			foreach (FileInfo f in di.GetFiles(@"Element.xml"))
			{
				return this.ProcessFile(f, parent);
			}

			return parent;
		}

		private ElementInfo ProcessFile(FileInfo fileInfo, ElementInfo parent)
		{
			return this.LoadXML(fileInfo.FullName, parent);
		}

		private ElementInfo LoadXML(string Path, ElementInfo parent)
		{
			XML.XmlDocument xmlDoc = new XML.XmlDocument();
			try
			{
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(Path);
				// The Type attribute selects the class; a missing /Element or Type throws and is
				// logged here.
				string type = xmlDoc.SelectSingleNode(@"/Element").Attributes["Type"].Value;
				return this.ProcessElementType(type, xmlDoc, parent);
			}
			catch (Exception ex)
			{
				RobView.PluginAPI.Logger.Internal.LogException(ex);
				return null;
			}
		}

		private ElementInfo ProcessElementType(string type, XML.XmlDocument xmlDoc, ElementInfo parent)
		{
			// The element's Path becomes the folder holding the file.
			string rootPath = this.GetXmlPath(xmlDoc);
			ElementInfo info = null;
			switch (type)
			{
				case "Company":
					info = new CompanyInfo(xmlDoc, rootPath);
					break;
				case "Plant":
					info = new PlantInfo(xmlDoc, rootPath);
					break;
				case "Line":
					info = new LineInfo(xmlDoc, rootPath);
					break;
				case "Cell":
					info = new CellInfo(xmlDoc, rootPath);
					break;
				case "Machine":
					info = new MachineInfo(xmlDoc, rootPath);
					break;
				case "Controller":
					info = new ControllerInfo(xmlDoc, rootPath);
					break;
				case "IPS":
					info = new IPSInfo(xmlDoc, rootPath);
					break;
				case "Server":
					info = new ServerInfo(xmlDoc, rootPath);
					break;
				default:
					// An unknown type adds nothing; its subfolders attach to the current parent.
					return parent;
			}

			return info.Configuration.ProcessXML(parent);
		}


		private void CreateStandardStructure()
		{
			CreateCellInfo("Cell");
		}
		#endregion

	}
}
