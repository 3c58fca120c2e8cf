/*
 * Builds and holds the runtime tree of plant elements from a plant-structure description for a
 * root path, and answers lookups over that tree. The constructor gets a PlantStructureInfo that is
 * shared across the process and registers itself in a static field. It then walks that info
 * recursively, creating machines and cells under their parents, while companies, plants and lines
 * add no element of their own. The static Contains overloads search whichever instance was
 * registered last, so one must be constructed before they are called. Events let other code react
 * to created or removed elements and to a new active cell.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Diagnostics;
    using System.Linq;

    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
    using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
    using DRAVEVIO.Robotics.Paint.IO.FileSystem;
    using DRAVEVIO.Robotics.Paint.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
    using DRAVEVIO.Robotics.Paint.XML;

    public class PlantStructure : Element, IPlantStructure
    {
        /// <summary>
        /// Set by each constructor, so the newest instance wins; the static Contains methods
        /// dereference it and would throw while it is still null.
        /// </summary>
        internal static PlantStructure thePlantStructure;
        /// <summary>
        /// Cached choice of active cell, filled lazily by the getter or explicitly by the setter.
        /// </summary>
        private ICell m_ActiveCell;
        private string m_rootPath;
        /// <summary>
        /// Created by the first GetPlantStructureInfo call and never replaced here, so every
        /// instance shares it.
        /// </summary>
        private static PlantStructureInfo m_PlantStructureInfo;

        public event ElementChange                  ElementCreated,
                                                    ElementRemoved,
                                                    ActiveCellChanged;

        /// <summary>
        /// The base call runs GetPlantStructureInfo before the body, which guarantees
        /// m_PlantStructureInfo is set when BuildPlantStructure reads it below.
        /// </summary>
        public PlantStructure(string rootPath)
            : base(GetPlantStructureInfo(rootPath), null)
            {
            Logger.Internal.LogMessage(Severity.Info, "PlantStructure", "PlantStructure created with path: {0}", rootPath);
            thePlantStructure = this;
            m_Image = API.GUI.LoadEmbeddedImage("elements1.png", GetType ());
            m_rootPath = rootPath;
            // Builds from the shared static info rather than from rootPath, so a second instance
            // with another path still gets the tree of the first path.
            BuildPlantStructure(m_PlantStructureInfo, this);
            }

        public string Path
            {
            get
                {
                return m_rootPath;
                }
            }

        /// <summary>
        /// rootPath only matters on the first call; later calls return the cached info whatever
        /// path they pass.
        /// </summary>
        internal static PlantStructureInfo GetPlantStructureInfo(string rootPath)
            {
            if (m_PlantStructureInfo == null)
                {
                m_PlantStructureInfo = new PlantStructureInfo((XmlDocument)null, rootPath);
                }
            return m_PlantStructureInfo;
            }

        public ICell ActiveCell
            {
            get
                {
                // Takes the first cell that has machines, else falls back to the last cell. For
                // example, with cells A, B and C all empty: A gives 0+1<3 and B gives 2<3, so C is
                // chosen when 3>=3. With no cells the loop picks nothing, null is returned, and
                // the search runs again on the next get.
                if (m_ActiveCell == null)
                    {
                    IList<ICell> cells = GetAllElements<ICell>();
                    if (cells == null)
                        return null;
                    foreach (ICell cell in cells)
                        {
                        if ((cell.Machines.Count > 0) ||
                            (cells.IndexOf(cell) + 1 >= cells.Count))
                            {
                            m_ActiveCell = cell;
                            break;
                            }
                        }
                    }
                return m_ActiveCell;
                }
            set
                {
                // Stores even null, which makes the next get redo the search; the event fires on
                // every set, also when the cell is unchanged.
                m_ActiveCell = value;
                if (ActiveCellChanged != null)
                    {
                    ActiveCellChanged(m_ActiveCell);
                    }
                }
            }

        public override string Description
            {
            get
                {
                return "This is the top level Plantstructure Element\nMore useful info will be added later";
                }
            }

        /// <summary>
        /// Visits children in a fixed order: companies, plants, lines, machines, then cells. For
        /// the first three the same parent is passed down, so their contents attach directly to it.
        /// Machines and cells are created and become the parent of their own nested infos. At the
        /// top, parent is this instance, hence the IElement casts.
        /// </summary>
        private void BuildPlantStructure(ElementInfo parentInfo, object parent)
            {
            if (parentInfo == null)
                {
                return;
                }
            foreach (CompanyInfo tChildInfo in parentInfo.Companies)
                {
                Logger.Internal.LogMessage(Severity.Info, "PlantStructure", "Found comanyInfo: {0}", tChildInfo.Name);
                BuildPlantStructure(tChildInfo, parent);
                }
            foreach (PlantInfo tChildInfo in parentInfo.Plants)
                {
                Logger.Internal.LogMessage(Severity.Info, "PlantStructure", "Found PlantInfo: {0}", tChildInfo.Name);
                BuildPlantStructure(tChildInfo, parent);
                }
            foreach (LineInfo tChildInfo in parentInfo.Lines)
                {
                Logger.Internal.LogMessage(Severity.Info, "PlantStructure", "Found LineInfo: {0}", tChildInfo.Name);
                BuildPlantStructure(tChildInfo, parent);
                }
            foreach (MachineInfo tChildInfo in parentInfo.Machines)
                {
                Logger.Internal.LogMessage(Severity.Info, "PlantStructure", "Found MachineInfo: {0}", tChildInfo.Name);
                // Passing the new machine down means cells nested inside this machine info are
                // created under the machine, not under the plant structure.
                IMachine mach = CreateMachine(tChildInfo, (IElement)parent);
                BuildPlantStructure(tChildInfo, mach);
                }
            foreach (CellInfo tChildInfo in parentInfo.Cells)
                {
                Logger.Internal.LogMessage(Severity.Info, "PlantStructure", "Found CellInfo: {0}", tChildInfo.Name);
                ICell cell = CreateCell(tChildInfo, (IElement)parent);
                BuildPlantStructure(tChildInfo, cell);
                }
            }

        public override string ToString()
            {
            return Name;
            }

        /// <summary>
        /// Handler exceptions, including one from a null element's Name, are logged and cause a
        /// debugger break only when one is attached. They are never rethrown, so the caller carries
        /// on.
        /// </summary>
        internal void FireElementCreated(IElement element)
        {
            try
            {
                Logger.Internal.LogMessage(Severity.Debug, "PlantStructure", "PlantStructure element created: {0}", element.Name);
                if (ElementCreated != null)
                    ElementCreated(element);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                if (Debugger.IsAttached)
                    Debugger.Break();
            }
        }

        /// <summary>
        /// Same handling as FireElementCreated, but without the debug log line.
        /// </summary>
        internal void FireElementRemoved(IElement element)
        {
            try
            {
                if (ElementRemoved != null)
                    ElementRemoved(element);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                if (Debugger.IsAttached)
                    Debugger.Break();
            }
        }

        /// <summary>
        /// Disposes only the machines in the tree; the static fields still point at this instance
        /// and its info.
        /// </summary>
        public override void Dispose()
            {
                RemoveAllMachines();
            }

        private void RemoveAllMachines()
            {
            IList<IMachine> machines = GetAllElements<IMachine>();
            foreach (IMachine machine in machines)
                {
                machine.Dispose();
                }
            }

        /// <summary>
        /// The selector is created on first access and reused afterwards.
        /// </summary>
        public ISelector Selector
            {
            get
                {
                if (m_selector == null)
                    m_selector = new Selector();
                return m_selector;
                }
            }

        public static bool Contains<T>(IPAddress address)
            {
            foreach (IMachine mach in thePlantStructure.GetAllElements<IMachine>())
                {
                if (typeof(T).IsAssignableFrom(typeof(IController)))
                    {
                    if (mach.Controller != null && (mach.Controller).IPAddress == address.ToString())
                        return true;
                    }
                else if (typeof(T).IsAssignableFrom(typeof(IIPS)) && mach.IPS != null && (mach.IPS).IPAddress == address.ToString())
                        return true;
                }
            return false;
            }

        /// <summary>
        /// Branches are tested in order: machine names, then cell names, then controller names or
        /// IPS addresses. Since object is assignable from IMachine, T = object searches machine
        /// names. In the IPS case the name argument is compared against IPAddress.
        /// </summary>
        public static bool Contains<T>(string name)
            {
            if (typeof(T).IsAssignableFrom(typeof(IMachine)))
                {
                foreach (IMachine mach in thePlantStructure.GetAllElements<IMachine>())
                    {
                    if (mach.Name != null && mach.Name == name)
                        return true;
                    }
                }
            else if (typeof(T).IsAssignableFrom(typeof(ICell)))
                {
                foreach (ICell cell in thePlantStructure.GetAllElements<ICell>())
                    {
                    if (cell.Name != null && cell.Name == name)
                        return true;
                    }
                }
            else
                {
                foreach (IMachine mach in thePlantStructure.GetAllElements<IMachine>())
                    {
                    if (typeof(T).IsAssignableFrom(typeof(IController)))
                        {
                        if (mach.Controller != null && (mach.Controller).Name == name)
                            return true;
                        }
                    else if (typeof(T).IsAssignableFrom(typeof(IIPS)) && mach.IPS != null && (mach.IPS).IPAddress == name)
                            return true;
                    }
                }

            return false;
            }

        /// <summary>
        /// Uses a case-sensitive == on the name; when several servers share a name, the first in
        /// GetAllElements order wins. Returns null when no server matches.
        /// </summary>
        public IMachine GetMachine(string serverName)
        {
            IList<IServer> serverList = GetAllElements<IServer>();

            IServer server = serverList.Where(x => x.Name == serverName).FirstOrDefault();
            if (server == null)
                return null;

            return server.ParentMachine;
        }

        /// <summary>
        /// Backing field for Selector; it stays null until the getter first runs.
        /// </summary>
        private ISelector m_selector;
        }
}
