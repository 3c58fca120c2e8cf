/*
 * Base for every node of the plant tree. Each element owns one folder holding an Element.xml, a
 * Configuration wrapping that file, and typed child lists. One constructor wraps an already loaded
 * document. The other builds a new child folder under a parent path and gets its file through
 * Configuration.CreateXML. The Create* methods make a child on disk and then list it, the Remove*
 * methods unlist a child and then delete its folder tree, and AddElement files a loaded child into
 * the list that matches its runtime type.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;

namespace DRAVEVIO.Robotics.Paint.PlantStructure
{
	public class ElementInfo
	{
		private Configuration m_Configuration = null;

		private string m_strPath;
		private string m_strFolderName;

		protected string m_strName = "";
		/// <summary>
		/// Each instance starts with a fresh GUID. For loaded elements Configuration.ProcessXML
		/// overwrites it with the file's Id attribute, and for new ones CreateXML writes this value
		/// out.
		/// </summary>
		private string m_strID = Guid.NewGuid().ToString();
		private string m_strTypeName = "";

		/// <summary>
		/// One list per child kind. The properties below return these live lists, so adding through
		/// them skips the folder and Element.xml that the Create* methods make.
		/// </summary>
		protected List<CompanyInfo> m_Companies = new List<CompanyInfo>();
		protected List<PlantInfo> m_Plants = new List<PlantInfo>();
		protected List<LineInfo> m_Lines = new List<LineInfo>();
		protected List<CellInfo> m_Cells = new List<CellInfo>();
		protected List<MachineInfo> m_Machines = new List<MachineInfo>();
		protected List<ControllerInfo> m_Controllers = new List<ControllerInfo>();
		protected List<IPSInfo> m_IPS = new List<IPSInfo>();
		protected List<ServerInfo> m_Servers = new List<ServerInfo>();


		/// <summary>
		/// Wraps an existing document. Path is rootPath unchanged (still holding any %20), while
		/// FolderName is its last segment with %20 turned into spaces, e.g.
		/// "C:\Plants\Paint%20Shop" gives "Paint Shop".
		/// </summary>
		protected ElementInfo(string typeName, XML.XmlDocument xmlDoc, string rootPath)
		{
			// set the element name
			m_strTypeName = typeName;
      m_strPath = rootPath;
			char[] folderSeparators = { '\\', '/' };
			int folderNameIndex = rootPath.LastIndexOfAny(folderSeparators) + 1;
      if (m_strFolderName == null)
      {
        m_strFolderName = rootPath.Substring(folderNameIndex);
        m_strFolderName = m_strFolderName.Replace("%20", " ");
      }

      if (m_Configuration == null)
        m_Configuration = new Configuration(this, xmlDoc);

		}

		/// <summary>
		/// The chained call passes a null document and derives a folder name from the parent path,
		/// which is then replaced; e.g. rootPath "C:\Plants\My%20Line" with directoryName "Cell"
		/// gives Path "C:\Plants\My Line\Cell".
		/// </summary>
		protected ElementInfo(string typeName, string name, string rootPath, string directoryName)
			: this(typeName, null, rootPath)
		{
			//This constructor is for creating a new element. It will use the passed name and directory name
			//to build the necessary path.  It then builds the directory in the file system.
			m_strName = name;
			m_strFolderName = directoryName;
			m_strPath = m_strPath.Replace("%20", " ");
			m_strPath += "\\" + directoryName;

			// Must run after Path is final, because CreateXML creates the directory and then
			// either writes a new Element.xml with Type, Name and Id or loads the existing one.
			m_Configuration.CreateXML();
		}

		public Configuration Configuration
		{
			get
			{
				return this.m_Configuration;
			}
		}

		public List<CompanyInfo> Companies
		{
			get
			{
				return this.m_Companies;
			}
		}

		public List<PlantInfo> Plants
		{
			get
			{
				return this.m_Plants;
			}
		}

		public List<LineInfo> Lines
		{
			get
			{
				return this.m_Lines;
			}
		}

		public List<CellInfo> Cells
		{
			get
			{
				return this.m_Cells;
			}
		}

		public List<MachineInfo> Machines
		{
			get
			{
				return this.m_Machines;
			}
		}

		public List<ControllerInfo> Controllers
		{
			get
			{
				return this.m_Controllers;
			}
		}

		public List<IPSInfo> IPS
		{
			get
			{
				return this.m_IPS;
			}
		}

		public List<ServerInfo> Servers
		{
			get
			{
				return m_Servers;
			}
		}

		public string Path
		{
			get
			{
				return this.m_strPath;
			}
		}

		public string FolderName
		{
			get
			{
				return this.m_strFolderName;
			}
		}

		public virtual string Name
		{
			get
			{
				return this.m_strName;
			}
			// Unlike SetNameAtLoad, every assignment rewrites the Name attribute and saves
			// Element.xml to disk.
			set
			{
				this.m_strName = value;
				this.Configuration.SetAttribute("Name", value);
				this.Configuration.Save();
			}
		}

		public string TypeName
		{
			get
			{
				return m_strTypeName;
			}
			set
			{
				m_strTypeName = value;
			}
		}

		public virtual string ID
		{
			get
			{
				return this.m_strID;
			}
			// Changes only the value in memory; the Id attribute in Element.xml is not rewritten
			// here.
			set
			{
				this.m_strID = value;
			}
		}

		/// <summary>
		/// The directory name equals the given name, so the child's folder is Path + "\" + Name;
		/// the folder and its file exist before the object is listed.
		/// </summary>
		public CompanyInfo CreateCompanyInfo(string Name)
		{
			CompanyInfo objCompany = new CompanyInfo(this.Path, Name, Name);
			this.Companies.Add(objCompany);
			return objCompany;
		}

		public PlantInfo CreatePlantInfo(string Name)
		{
			PlantInfo objPlant = new PlantInfo(this.Path, Name, Name);
			this.Plants.Add(objPlant);
			return objPlant;
		}

		public LineInfo CreateLineInfo(string Name)
		{
			LineInfo objLine = new LineInfo(this.Path, Name, Name);
			this.Lines.Add(objLine);
			return objLine;
		}

		public CellInfo CreateCellInfo(string Name)
		{
			CellInfo objCell = new CellInfo(this.Path, Name, Name);
			this.Cells.Add(objCell);
			return objCell;
		}

		public MachineInfo CreateMachineInfo(string Name)
		{
			MachineInfo objMachine = new MachineInfo(Path, Name, Name);
			this.Machines.Add(objMachine);
			return objMachine;
		}

		public ControllerInfo CreateControllerInfo(string Name, string IP)
		{

			ControllerInfo objController = new ControllerInfo(this.Path, Name, "Controller_" + IP);
			this.Controllers.Add(objController);
			return objController;
		}

		public IPSInfo CreateIPSInfo(string Name, string IP)
		{
			IPSInfo ips = new IPSInfo(Path, Name, "IPS_" + IP);
			this.IPS.Add(ips);
			return ips;
		}

		public ServerInfo CreateServerInfo(string Name)
		{
			ServerInfo server = new ServerInfo(this.Path, Name, Name);
			this.Servers.Add(server);
			return server;
		}

		/// <summary>
		/// Path is captured before removal. The folder tree is deleted recursively only when the
		/// item was in this list, and any exception from Directory.Delete reaches the caller.
		/// </summary>
		public bool RemoveCompanyInfo(CompanyInfo item)
		{
			if (item == null) { return false; }
			string strPath = item.Path;
			bool ret = this.Companies.Remove(item);

			if (ret == true)
			{
				Directory.Delete(strPath, true);
			}

			return ret;
		}

		public bool RemovePlantInfo(PlantInfo item)
		{
			if (item == null) { return false; }
			string strPath = item.Path;
			bool ret = this.Plants.Remove(item);
			if (ret == true)
			{
				Directory.Delete(strPath, true);
			}
			return ret;
		}

		public bool RemoveLineInfo(LineInfo item)
		{
			if (item == null) { return false; }
			string strPath = item.Path;
			bool ret = this.Lines.Remove(item);
			if (ret == true)
			{
				Directory.Delete(strPath, true);
			}
			return ret;
		}

		public bool RemoveCellInfo(CellInfo item)
		{
			if (item == null) { return false; }
			string strPath = item.Path;
			bool ret = this.Cells.Remove(item);
			if (ret == true)
			{
				Directory.Delete(strPath, true);
			}
			return ret;
		}

		/// <summary>
		/// Deletes the folder only if it exists, and on any exception logs it and returns false; by
		/// then the item may already be out of the list.
		/// </summary>
		public bool RemoveMachineInfo(MachineInfo item)
		{
			if (item == null) { return false; }

			try
			{
				string strPath = item.Path;

				bool ret = this.Machines.Remove(item);

				if (ret == true)
				{
					if (Directory.Exists(strPath))
						Directory.Delete(strPath, true);
				}

				return ret;
			}
			catch (Exception ex)
			{
				RobView.PluginAPI.Logger.Internal.LogException(ex);
				return false;
			}
		}

		public bool RemoveControllerInfo(ControllerInfo item)
		{
			if (item == null) { return false; }
			try
			{
				string strPath = item.Path;

				bool ret = this.Controllers.Remove(item);

				if (ret == true)
				{
					if (Directory.Exists(strPath))
						Directory.Delete(strPath, true);
				}

				return ret;
			}
			catch (Exception ex)
			{
				RobView.PluginAPI.Logger.Internal.LogException(ex);
				return false;
			}
		}

		/// <summary>
		/// Checks that the folder exists before deleting it, but unlike the machine and controller
		/// variants it lets exceptions propagate.
		/// </summary>
		public bool RemoveIPSInfo(IPSInfo item)
		{
			if (item == null) { return false; }
			string strPath = item.Path;
			bool ret = this.IPS.Remove(item);
			if (ret == true)
			{
				if (Directory.Exists(strPath))
					Directory.Delete(strPath, true);
			}

			return ret;
		}

		public bool RemoveServerInfo(ServerInfo item)
		{
			if (item == null) return false;
			string strPath = item.Path;
			bool ret = this.Servers.Remove(item);
			if (ret == true)
			{
				if (Directory.Exists(strPath))
					Directory.Delete(strPath, true);
			}

			return ret;
		}

		/// <summary>
		/// Sorts a loaded child by runtime type. Each test is separate, and an element that matches
		/// none of the eight types, such as a plain ElementInfo, is not stored.
		/// </summary>
		internal void AddElement(ElementInfo element)
		{
			if ((element as CompanyInfo) != null)
			{
				this.Companies.Add((CompanyInfo)element);
			}
			if ((element as PlantInfo) != null)
			{
				this.Plants.Add((PlantInfo)element);
			}
			if ((element as LineInfo) != null)
			{
				this.Lines.Add((LineInfo)element);
			}
			if ((element as CellInfo) != null)
			{
				this.Cells.Add((CellInfo)element);
			}
			if ((element as MachineInfo) != null)
			{
				this.Machines.Add((MachineInfo)element);
			}
			if ((element as ControllerInfo) != null)
			{
				this.Controllers.Add((ControllerInfo)element);
			}
			if ((element as IPSInfo) != null)
			{
				this.IPS.Add((IPSInfo)element);
			}
			if ((element as ServerInfo) != null)
			{
				this.Servers.Add((ServerInfo)element);
			}
		}


		protected string GetXmlPath(XmlDocument xmlDoc)
		{
			char[] folderSeparators = { '\\', '/' };
			Uri uri = new System.Uri(xmlDoc.BaseURI);
			int folderNameIndex = uri.LocalPath.LastIndexOfAny(folderSeparators);
			string rootPath = uri.LocalPath.Substring(0, folderNameIndex);
			return rootPath;

		}

		/// <summary>
		/// Used while loading so that taking the name from the file does not write and save it
		/// back, as the Name setter would.
		/// </summary>
		internal void SetNameAtLoad(string name)
		{
			this.m_strName = name;
		}

	}


}
