/*
 * Builds the machine's program list from two sources: each entry of the paint's program segments
 * mapping, then each replica file under the programs path whose lowercased name matches
 * m<number>.mod and whose number has no segments entry. The list is built in the constructor and
 * rebuilt lazily on the next enumeration after being marked invalid. That happens on a file change
 * or cache invalidation under the programs path, or on a change of the "Program" alias mapping,
 * and each also raises CollectionChangedEvent. Additions and removals change only the in-memory
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using System.Text.RegularExpressions;
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Mappings;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
    internal partial class Programs : IPrograms
    {
        /// <summary>
        /// Locked during rebuild, AddProgram and GetNextIndex; other members use it without the
        /// lock.
        /// </summary>
        private new List<IProgram> _programs = new List<IProgram>();

        private IMachine _machine = null;
        private Paint _paint;
        /// <summary>
        /// Set only after a rebuild finishes without error and cleared on each invalidation;
        /// GetPrograms rebuilds while it is false.
        /// </summary>
        bool _listValid = false;

        /// <summary>
        /// Null when the paint has no "Program" alias mapping or it is not a Mapping; programs are
        /// then built with a null mapping.
        /// </summary>
        Mapping _progMapping = null;

        private string ProgramsPath
        {
            get { return _paint.ProcessConfig.ProgramsPath; }
        }

        public Programs(IMachine machine, Paint paint)
        {
            _machine = machine;
            _paint = paint;
            _machine.Controller.Replica.FileChanged += new EventHandler<FileChangedEventArgs>(Replica_FileChanged);
            _machine.Controller.Replica.CacheInvalidate += new EventHandler<ReplicaCacheInvalidatedEventArgs>(Replica_CacheInvalidate);

            _progMapping = _paint.AliasMapping["Program"] as Mapping;

            if (_progMapping != null)
            {
                _progMapping.MappingChanged += new MappingChangedDelegate(_progMapping_MappingChanged);
            }

            UpdateProgramList();
        }

        void _progMapping_MappingChanged(IMapping sender)
        {
            InvalidateProgramList();
        }

        /// <summary>
        /// Enumeration, GetByIndex and RemoveProgram(int) go through here and so see a rebuilt
        /// list; Count, Contains and GetNextIndex read the list as it stands.
        /// </summary>
        private List<IProgram> GetPrograms()
        {
            if (!_listValid)
                UpdateProgramList();

            return _programs;
        }

        private void UpdateProgramList()
        {
            // Example: "M12.MOD" is lowercased to "m12.mod" and gives 12; the pattern is not
            // anchored, so any name containing m, digits and .mod matches.
            string pattern = @"m(?<number>[0-9]+)\.mod";
            IList<IFile> files;
            Match m;
            string numberText;
            int programNumber;
            lock (_programs)
            {
                // Programs added through AddProgram or AddDefault without a segments entry or .mod
                // file are lost here.
                _programs.Clear();
                try
                {
                    foreach (IProgramSegments segment in _paint.ProgramSegmentsMapping)
                    {

                        _programs.Add(new Program(segment.Index, _progMapping));
                    }
                    files = _machine.Controller.Replica.GetFiles(ProgramsPath, "*.mod");
                    foreach (IFile file in files)
                    {
                        m = Regex.Match(file.Name.ToLower(), pattern);
                        if (m.Success)
                        {
                            numberText = m.Groups["number"].Value;
                            // A number above int.MaxValue throws here; the catch logs it and
                            // leaves a partial list still flagged invalid, so the next access
                            // rebuilds again.
                            programNumber = int.Parse(numberText);

                            // Only segment indexes are checked, so m5.mod and m05.mod both parse
                            // to 5 and each adds a program.
                            if (!_paint.ProgramSegmentsMapping.Exist(programNumber))
                            {
                                _programs.Add(new Program(programNumber, _progMapping));
                            }

                        }
                    }
                    _programs.Sort();
                    _listValid = true;
                }
                catch (Exception e)
                {
                    Internal.LogException(e);
                }
            }
        }

        /// <summary>
        /// The rebuild is deferred to the next enumeration, which a CollectionChangedEvent handler
        /// can trigger by reading the collection.
        /// </summary>
        private void InvalidateProgramList()
        {
            _listValid = false;
            FireCollectionChangedEvent();
        }

        private void Replica_CacheInvalidate(object sender, ReplicaCacheInvalidatedEventArgs e)
        {
            if (DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemPath.InPath(ProgramsPath, e.Path, SearchOption.AllDirectories))
                InvalidateProgramList();
        }

        private void Replica_FileChanged(object sender, FileChangedEventArgs e)
        {
            // Is it a programs file?
            if (DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemPath.InPath(ProgramsPath, e.FileServiceInfo.Path, SearchOption.AllDirectories))
                InvalidateProgramList();
        }

        #region Program Collection events
        /// <summary>
        /// Fires the CollectionChangedEvent event
        /// </summary>
        private void FireCollectionChangedEvent()
        {
            if (CollectionChangedEvent != null)
            {
                CollectionChangedEvent(this, new EventArgs());
            }
            return;
        }
        #endregion

        #region IPrograms Members

        public event IProgramsCollectionChangedDelegate CollectionChangedEvent;

        public IProgram this[int programIndex]
        {
            get
            {
                return GetByIndex(programIndex);
            }
        }

        /// <summary>
        /// No rebuild here, so after an invalidation this reports the previous size until something
        /// enumerates.
        /// </summary>
        public int Count
        {
            get { return _programs.Count; }
        }

        public bool Contains(IProgram program)
        {

            return _programs.Contains((Program)program);
        }

        public IProgram GetByIndex(int programIndex)
        {
            foreach (IProgram prog in this)
            {
                if (prog.Index == programIndex)
                {
                    return prog;
                }
            }
            return null;
        }

        public IProgram AddProgram(int programIndex, string alias)
        {
            Program program = new Program(programIndex, _progMapping);
            return AddProgram(program);
        }

        /// <summary>
        /// Nothing is written; a later rebuild drops the program unless a segments entry or .mod
        /// file exists for its index.
        /// </summary>
        public IProgram AddProgram(IProgram program)
        {
            lock (_programs)
            {
                _programs.Add(program);
                _programs.Sort();
            }

            return program;
        }

        /// <summary>
        /// Get the lowest unused program number.
        /// </summary>
        public int GetNextIndex()
        {
            lock (_programs)
            {
                // Counts up from 1 to the first unused index: with programs 1, 2 and 4 the result
                // is 3; with an empty list, 1.
                int index = 1;
                while (_programs.Exists(p => p.Index == index))
                {
                    index++;
                }
                return index;
            }
        }

        public IProgram AddDefault()
        {
            Program program = new Program(GetNextIndex(), _progMapping);
            return AddProgram(program);
        }

        /// <summary>
        /// When no program has the index, Remove(null) finds nothing and the list is unchanged.
        /// </summary>
        public void RemoveProgram(int programIndex)
        {
            Program program = null;
            foreach (Program prog in this)
            {
                if (prog.Index == programIndex)
                {
                    program = prog;
                    break;
                }
            }
            _programs.Remove(program);
        }

        /// <summary>
        /// If the program's file or segments entry remains, the next rebuild brings it back.
        /// </summary>
        public void RemoveProgram(IProgram program)
        {
            _programs.Remove(program);
        }

        /// <summary>
        /// Writes only the program alias mapping; the list is derived from files and segments, so
        /// it has nothing to save. Returns true whenever no exception occurs.
        /// </summary>
        public bool Save()
        {
            _progMapping.Save();
            return true;
        }
        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return GetPrograms().GetEnumerator();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Fresh delegate instances remove the handlers because delegate removal matches on target
        /// and method.
        /// </summary>
        public void Dispose()
        {
            if (_machine != null && _machine.Controller != null && _machine.Controller.Replica != null)
            {
                _machine.Controller.Replica.FileChanged -= new EventHandler<FileChangedEventArgs>(Replica_FileChanged);
                _machine.Controller.Replica.CacheInvalidate -= new EventHandler<ReplicaCacheInvalidatedEventArgs>(Replica_CacheInvalidate);
            }

            if (_progMapping != null)
            {
                _progMapping.MappingChanged -= new MappingChangedDelegate(_progMapping_MappingChanged);
            }
        }

        #endregion

    }
}
