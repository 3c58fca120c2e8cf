using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.PlantStructure;
using Internal = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess
{
	/// <summary>
	/// This base class is the least common denominator for plant structure elements.
	/// The properties of an element controls:
	/// * How is it stored in the project and how is it identified?
	/// * What are its properties in the tree view? Icon, name, description etc
	/// </summary>
	public class Element : IElement, IDisposable
	{
		/// <summary>
		/// Holds the name, type name and folder of this element; the Name setter writes straight
		/// through to it.
		/// </summary>
		private ElementInfo m_ElementInfo;
		/// <summary>
		/// Internal so that CreateCell and CreateMachine can add to another Element's list when it
		/// is the given parent.
		/// </summary>
		internal List<ICell> m_Cells = new List<ICell>();
		internal List<IMachine> m_Machines = new List<IMachine>();

		private IElement m_parent;
		protected Image m_Image;
		/// <summary>
		/// Copied from info.ID once at construction, so setting ID later leaves the info unchanged.
		/// </summary>
		private string m_strID = "";

		public Element(ElementInfo info, IElement parent)
		{
			this.m_strID = info.ID;
			this.m_parent = parent;
			this.m_ElementInfo = info;
		}

		#region implementation of IElement

		/// <summary>
		/// The Folder name of the element
		/// </summary>
		public string FolderId
		{
			get
			{
				return m_ElementInfo.FolderName;
			}
		}

		internal ElementInfo Info
		{
			get { return m_ElementInfo; }
		}

		/// <summary>
		/// Call this to create a new Cell
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Cell CreateCell(string name)
		{
			var info = Info.CreateCellInfo(name);
			var result = CreateCell(info, this);
			return result;
		}

		/// <summary>
		/// Call this to create a new Machine
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Machine CreateMachine(string name)
		{
			var info = Info.CreateMachineInfo(name);
			var result = CreateMachine(info, this);
			return result;
		}

		/// <summary>
		/// Internal implementation of CreateCell
		/// </summary>
		/// <param name="info"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		protected Cell CreateCell(CellInfo info, IElement parent)
		{
			// The new cell goes into the given parent's list, which need not be this element; the
			// parent must be an Element or the cast throws.
			var cell = new Cell(info, parent);
			((Element)parent).m_Cells.Add(cell);
			// Fired after the add, so listeners already find the cell in its parent's Cells.
			PlantStructure.thePlantStructure.FireElementCreated(cell);
			return cell;
		}

		/// <summary>
		/// Internal implementation of CreateMachine
		/// </summary>
		/// <param name="info"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		protected Machine CreateMachine(MachineInfo info, IElement parent)
		{
			// Same rule as CreateCell: the parent must be an Element, and the event fires after
			// the add.
			var machine = new Machine(info, parent);
			((Element)parent).m_Machines.Add(machine);
			PlantStructure.thePlantStructure.FireElementCreated(machine);
			return machine;
		}

		/// <summary>
		/// Get cells belonging to the element.
		/// </summary>
		public IList<ICell> Cells { get { return m_Cells.AsReadOnly(); } }

		/// <summary>
		/// Get machines belonging to the element.
		/// </summary>
		public IList<IMachine> Machines { get { return m_Machines.AsReadOnly(); } }

		/// <summary>
		/// Remove a machine or a cell from the plant structure. This also deletes its data
		/// from disk.
		/// </summary>
		/// <param name="element"></param>
		public void RemoveElement(Element element)
		{
			// Children are removed before the element itself.
			foreach (Machine child in new List<IMachine>(element.Machines))
			{
				element.RemoveElement(child);
			}

			foreach (Cell child in new List<ICell>(element.Cells))
			{
				element.RemoveElement(child);
			}

			// Only Machine and Cell are removed; any other element type is left in place.
			if (element is Machine)
			{
				RemoveMachine((Machine)element);
			}
			else if (element is Cell)
			{
				RemoveCell((Cell)element);
			}
		}

		private void RemoveCell(Cell cell)
		{
			// Any exception is logged and swallowed, so the caller cannot tell whether the removal
			// succeeded.
			try
			{
				m_Cells.Remove(cell);
				// Steps run in this order: list, info, dispose, then the Removed event, which
				// fires last.
				Info.RemoveCellInfo((CellInfo)cell.Info);
				cell.Dispose();
				PlantStructure.thePlantStructure.FireElementRemoved(cell);
			}
			catch (Exception exception)
			{
				Internal.LogException(exception);
			}
		}

		private void RemoveMachine(Machine machine)
		{
			try
			{
				// Deletes the machine's data on disk, showing progress, before the machine leaves
				// the list.
				var f = new DeleteProgressForm();
				f.ShowFormAndDeleteMachine(machine);
				// A failed deletion leaves the machine in place.
				if (f.DialogResult != DialogResult.OK)
				{
					return;
				}

				m_Machines.Remove(machine);
				// Here Dispose runs before the info is removed, the reverse of RemoveCell.
				machine.Dispose();
				Info.RemoveMachineInfo((MachineInfo)machine.Info);

				// Fired after removal, but element.Parent is unchanged, so Cell listeners can
				// still match their own machines.
				PlantStructure.thePlantStructure.FireElementRemoved(machine);
			}
			catch (Exception exception)
			{
				Internal.LogException(exception);
			}
		}

		/// <summary>
		/// Machines are matched by Name and cells by ID. Direct children are searched before nested
		/// ones, and default(T) is returned when nothing matches.
		/// </summary>
		public T GetElement<T>(string id)
		{
			// True when T is IMachine or a type that implements it.
			if (typeof(IMachine).IsAssignableFrom(typeof(T)))
			{
				// Find the element among the machines.
				foreach (IMachine machine in Machines)
				{
					if (machine.Name == id)
					{
						return ((T)machine);
					}
				}

				foreach (ICell cell in Cells)
				{
					IMachine thisMachine = cell.GetElement<IMachine>(id);
					if (thisMachine != null)
					{
						return ((T)thisMachine);
					}
				}
			}

			if (typeof(T).IsAssignableFrom(typeof(ICell)))
			{
				// Find the element among the cells
				foreach (ICell cell in Cells)
				{
					if (cell.ID == id)
					{
						return ((T)cell);
					}
				}

				// Not found among the cells. Try machines...
				foreach (IMachine machine in Machines)
				{
					ICell thisCell = machine.GetElement<ICell>(id);
					if (thisCell != null)
					{
						return ((T)thisCell);
					}
				}
			}
			else
			{
				Internal.LogMessage(Severity.Debug, "PlantStructure", "GetElement({0}) - The requested type ({1}) is not implemented", id, typeof (T).ToString());
			}
			return default(T);
		}

		/// <summary>
		/// Get all elements of a specific type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public IList<T> GetAllElements<T>()
		{
			// Collects the whole subtree: direct children first, then each cell's descendants.
			var returnList = new List<T>();
			if (typeof(IMachine).IsAssignableFrom(typeof(T)))
			{
				// Each machine is cast to T one by one, so T may be IMachine or a type that the
				// machines implement.
				returnList.AddRange(m_Machines.Cast<T>());
				foreach (var cell in m_Cells)
				{
					returnList.AddRange(cell.GetAllElements<IMachine>().Cast<T>());
				}
			}
			else if (typeof(ICell).IsAssignableFrom(typeof(T)))
			{
				// T must be exactly ICell for this cast.
				returnList.AddRange((IList<T>)m_Cells);
				foreach (ICell cell in m_Cells)
				{
					returnList.AddRange((IList<T>)cell.GetAllElements<ICell>());
				}
			}

			else if (typeof(T).IsAssignableFrom(typeof(IDataServer)) && !typeof(T).IsAssignableFrom(typeof(IServer)))
			{
				// Also adds each machine's controller and IPS data servers, since they are not in
				// machine.Servers.
				var machines = GetAllElements<IMachine>();
				foreach (IMachine machine in machines)
				{
					foreach (IServer server in machine.Servers)
					{
						if (server is IDataServer)
						{
							returnList.Add((T)server);
						}
					}

					// Look for the robot controller's data server (it's not one of the robots servers).
					if (machine.Controller != null && machine.Controller.DataServer != null)
					{
						returnList.Add((T)machine.Controller.DataServer);
					}
					// Look for the IPS data server (it's not one of the robots servers).
					if (machine.IPS != null && machine.IPS.DataServer != null)
					{
						returnList.Add((T)machine.IPS.DataServer);
					}

				}
			}
			else if (typeof(T).IsAssignableFrom(typeof(IFileServer)) && !typeof(T).IsAssignableFrom(typeof(IServer)))
			{
				var machines = GetAllElements<IMachine>();
				foreach (IMachine machine in machines)
				{
					foreach (IServer server in machine.Servers)
					{
						if (server is IFileServer)
						{
							returnList.Add((T)server);
						}
					}
				}
			}
			else if (typeof(T).IsAssignableFrom(typeof(IServer)))
			{
				// Returns every server of every machine, plus the controller and IPS data servers.
				var machines = GetAllElements<IMachine>();
				foreach (IMachine machine in machines)
				{
					returnList.AddRange((IList<T>)machine.Servers);
					if (machine.Controller != null && machine.Controller.DataServer != null)
					{
						returnList.Add((T)machine.Controller.DataServer);
					}
					if (machine.IPS != null && machine.IPS.DataServer != null)
					{
						returnList.Add((T)machine.IPS.DataServer);
					}
				}
			}
			else
			{
				Internal.LogMessage(Severity.Debug, "PlantStructure", "GetAllElements() - The requested type ({0}) is not implemented", typeof(T).ToString());
			}

			// Read-only wrapper; it is empty when T matches no branch.
			return returnList.AsReadOnly();
		}

		#endregion

		#region IDisposable implementation

		public virtual void Dispose()
		{
		}

		#endregion

		#region IElement Members

		public string ID
		{
			get
			{
				return m_strID;
			}
			set
			{
				m_strID = value;
			}
		}

		public virtual string Name
		{
			get
			{
				return m_ElementInfo.Name;
			}
			set
			{
				m_ElementInfo.Name = value;
			}
		}

		public virtual string Description
		{
			get { return "No description is available"; }
		}

		public virtual Image Image
		{
			get { return m_Image; }
		}

		public IElement Parent
		{
			get { return m_parent; }
		}

		#endregion

		#region IElement Members

		public String TypeName
		{
			get { return m_ElementInfo.TypeName; }
		}

		#endregion

		#region IElement Members

		private object m_Tag;
		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		#endregion

	}

}
