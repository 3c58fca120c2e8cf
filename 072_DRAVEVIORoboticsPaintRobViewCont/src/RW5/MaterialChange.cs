/*
 * Implements IMaterialChange for one machine. It reads the cavity count from a data-server tag,
 * builds Cavity objects on demand and forwards cancel and resume requests to the paint commands.
 * It also offers file helpers on the controller replica under the configured material-change path.
 * The constructor creates the server group before building GlobalCavity, which adds its tags to
 * that group and calls FireCavityChanged whenever one of them changes. FireCavityChanged raises
 * the explicitly implemented CavityChanged event and logs any exception.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    public class MaterialChange : IMaterialChange
    {
        private const string PATH_TO_BTAB_FILES = "";


        /// <summary>
        /// Prepended to every tag name, both here and in GlobalCavity.
        /// </summary>
        internal const string MATERIAL_CHANGE_PREFIX = "Rapid.mctask1.mcglobal.";
                                    

        IDataServerGroup m_materialChangeGroup;
        private const string CAVITIES_TAG = MATERIAL_CHANGE_PREFIX +"nCavities";
        
        IDataServerTag m_cavitiesTag;

        /// <summary>
        /// Cache of the Cavity objects; the Cavities getter builds it and guards it with a lock.
        /// </summary>
        List<ICavity> m_cavities;
        IMachine m_Machine;
        string m_materialChangePath;
        IPaint m_paint;
        GlobalCavity m_globalCavity;

        #region Event definition


        private event ChangedEventHandler<IMaterialChange> m_CavityChanged;

        #endregion

         
        /// <summary>
        /// The group has to be set up before GlobalCavity is built, because GlobalCavity adds tags
        /// to it in its own constructor.
        /// </summary>
        internal MaterialChange(IMachine machine, IPaint paint)
        {
            m_paint = paint;
            m_Machine = machine;
            m_materialChangePath = paint.ProcessConfig.MaterialChangePath;
            m_cavities = new List<ICavity>();
            SetupGroup();
            m_globalCavity = new GlobalCavity(this, paint);
        }

        private void SetupGroup()
        {
            // The group's update rate is set and the group activated before the count tag is added
            // to it.
            m_materialChangeGroup = m_Machine.Controller.DataServer.AddServerGroup("MaterialChange");
            m_materialChangeGroup.UpdateRate = 250;
            m_materialChangeGroup.Active = true;

            m_cavitiesTag = m_materialChangeGroup.AddTag(CAVITIES_TAG);
        }


        #region IMaterialChange Members


        public IList<ICavity> Cavities
        {
            get
            {
                // Each NoOfCavities access reads the tag anew. If the cache size differs from the
                // count, the cache is cleared and rebuilt with indices 0 to count minus 1. For
                // example, 3 cached cavities and a tag value of 5 give five new Cavity objects. A
                // count of 0 yields an empty list, and callers get a read-only wrapper.
                lock (m_cavities)
                {
                    if (m_cavities.Count != NoOfCavities)
                    {
                        m_cavities.Clear();
                    }

                    if (m_cavities.Count == 0 && NoOfCavities > 0)
                    {

                        for (int i = 0; i < NoOfCavities; i++)
                        {
                            m_cavities.Add(new Cavity(this, i, m_paint, m_globalCavity));
                        }
                    }
                    return m_cavities.AsReadOnly();
                }
            }
        }

        /// <summary>The cavities as Cavities reads them from the controller's tags.</summary>
        public System.Threading.Tasks.Task<IList<ICavity>> GetCavitiesAsync()
        {
            // Runs the Cavities getter on a thread-pool thread, so the tag reads happen off the
            // caller's thread.
            return System.Threading.Tasks.Task.Run(() => Cavities);
        }

        public int NoOfCavities
        {
            get
            {
                int noCavities = 0;
                try
                {
                    if (m_cavitiesTag != null)
                    {
                        // A null value converts to 0. A value that cannot be converted throws, and
                        // the catch logs it and returns 0.
                        noCavities = Convert.ToInt32(m_cavitiesTag.Value);
                    }
                }
                catch (Exception e)
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
                    noCavities = 0;
                }
                return noCavities;
            }
        }

        public bool CancelMaterialChange()
        {
            try
            {
                // Returns the paint command's result; any exception is logged and reported as
                // false.
                return m_paint.PaintCommands.CancelMaterialChange();
            }
            catch (Exception e)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
                return false;
            }

        }

        public bool ResumeMaterialChange()
        {
            try
            {
                return m_paint.PaintCommands.ResumeMaterialChange();
            }
            catch (Exception e)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
                return false;
            }
        }


        #endregion

         
        internal IDataServerGroup MaterialChangeGroup
        {
            get
            {
                return m_materialChangeGroup;
            }
        }

        /// <summary>
        /// Joins the configured path and file name with "/" and tries once more if the first lookup
        /// returns null. The result can still be null.
        /// </summary>
        internal IFile GetFile(string fileName)
        {
            IFile file = m_Machine.Controller.Replica.GetFile(m_materialChangePath + "/" + fileName);
            if (file == null)
            {
                // Sometimes second attempt succeeds - problem with the file system
                file = m_Machine.Controller.Replica.GetFile(m_materialChangePath + "/" + fileName);
            }
            return file;
        }

        /// <summary>
        /// Returns the existing file when one is present rather than creating a new one.
        /// </summary>
        internal IFile CreateFile(string fileName)
        {
            IFile file;
            if (m_Machine.Controller.Replica.FileExists(m_materialChangePath + "/" + fileName))
            {
                file = GetFile(fileName);
            }
            else
            {
                file = m_Machine.Controller.Replica.CreateFile(m_materialChangePath + "/" + fileName);
            }
            return file;
        }

        /// <summary>
        /// Does nothing when the file does not exist.
        /// </summary>
        internal void RemoveFile(string fileName)
        {
            string path = m_materialChangePath + "/" + fileName;
            if (m_Machine.Controller.Replica.FileExists(path))
            {
                IFile file = GetFile(fileName);
                m_Machine.Controller.Replica.DeleteFile(file);
            }
        }



        /// <summary>
        /// Explicit implementation, so the event can be subscribed to only through an
        /// IMaterialChange reference.
        /// </summary>
        event ChangedEventHandler<IMaterialChange> IMaterialChange.CavityChanged
        {
            add
            {
                m_CavityChanged += value;
            }
            remove
            {
                m_CavityChanged -= value;
            }
        }

        internal void FireCavityChanged()
        {
            try
            {
                // The local copy keeps a concurrent unsubscribe from nulling the delegate between
                // the check and the call. A handler that throws stops the remaining handlers, and
                // the exception is logged.
                ChangedEventHandler<IMaterialChange> temp = m_CavityChanged;
                if (temp != null)
                {
                    temp(this);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }
    }
}
