/*
 * Keeps an in-memory cache of per-cavity mapping files that are read lazily from the controller
 * replica and edited through MappingFile objects, each of which carries a MappingFileState.
 * CreateMappingFile and DeleteMappingFile only adjust the cached file and raise Changed, and the
 * replica is written or deleted only when SaveAll runs over the cache and acts on each file's
 * state. Exist asks the replica directly, so it does not see unsaved creations. The brush table is
 * read from the IPS replica once and then cached, and program segments are built once and
 * refreshed on each later request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process
{
    internal class MappingFiles : IEnumerable<MappingFile>, IMappingFiles
    {
        /// <summary>
        /// Its Controller replica holds the per-cavity files and its IPS replica holds the brush
        /// table.
        /// </summary>
        private readonly IMachine _machine;
        /// <summary>
        /// One record per cavity and map pair that has been read or created. Lookups scan this list
        /// in order, and enumeration returns files in the order they were added.
        /// </summary>
        private readonly List<MappingFilesStorage> _storage = new List<MappingFilesStorage>();
        /// <summary>
        /// Stays null until the first GetBrushTableMappingFiles call. After that the list is reused
        /// and never reloaded.
        /// </summary>
        private List<MappingFile> _brushTableMapping;
        private ProgramSegments _programSegments;

        public event EventHandler<MappingFilesChangedEventArgs> Changed;

        public MappingFiles(IMachine machine)
        {
            _machine = machine;
        }

        /// <summary>
        /// The check goes to the replica, not the cache, so a file made by CreateMappingFile
        /// reports false until SaveAll writes it. A ReplicaException is logged at debug level and
        /// treated as absent.
        /// </summary>
        public bool Exist(ICavity cavity, CavityMaterialMapType materialMapType)
        {
            try
            {
                var file = GetFullPathToFile(cavity, materialMapType);
                return _machine.Controller.Replica.FileExists(file);
            }
            catch (ReplicaException e)
            {
                Logger.Internal.LogExceptionAsDebug(e);
                return false;
            }
        }

        /// <summary>
        /// Example: a cavity with Index 2 and FillByColor gives "c2fill.ndx" under "Mcdata". For
        /// BTabNDX and Action the name stays empty, so Path.Combine returns just "Mcdata".
        /// </summary>
        private static string GetFullPathToFile(ICavity cavity, CavityMaterialMapType materialMapType)
        {
            var file = String.Empty;
            switch (materialMapType)
            {
                case CavityMaterialMapType.ValveMapping:
                    file = String.Format("c{0}valve.ndx", cavity.Index);
                    break;
                case CavityMaterialMapType.CleanByColor:
                    file = String.Format("c{0}clean.ndx", cavity.Index);
                    break;
                case CavityMaterialMapType.FillByColor:
                    file = String.Format("c{0}fill.ndx", cavity.Index);
                    break;
                case CavityMaterialMapType.BTabNDX:
                    break;
            }
            return Path.Combine("Mcdata", file);
        }


        /// <summary>
        /// Returns the cached instance when one exists, so every caller edits the same object that
        /// HaveChanges and SaveAll later inspect. Cavities are matched by reference, since == on an
        /// interface type compares references.
        /// </summary>
        public MappingFile GetFile(ICavity cavity, CavityMaterialMapType materialMapType)
        {
            var existingFile = _storage.Where(x => x._cavity == cavity && x._materialMapType == materialMapType).FirstOrDefault();
            if (existingFile != null)
                return existingFile._mappingFile;

            string path = GetFullPathToFile(cavity, materialMapType);

            // Unlike Exist, an exception from the replica is not caught here.
            var newFile = new MappingFile(_machine.Controller.Replica.GetFile(path), path);
            _storage.Add(new MappingFilesStorage(cavity, materialMapType, newFile));
            return newFile;
        }

        public IEnumerable<MappingFile> GetBrushTableMappingFiles()
        {
            // Loaded only once. If there is no IPS, or the file is absent on the first call, an
            // empty list is cached and the file is not looked for again.
            if (_brushTableMapping == null)
            {
                var list = new List<MappingFile>();
                if ((_machine.IPS != null) && _machine.IPS.Replica.FileExists("index/A1BTab.ndx"))
                {
                    var file = _machine.IPS.Replica.GetFile("index/A1BTab.ndx");
                    list.Add(new MappingFile(file, "index/A1BTab.ndx"));
                }
                _brushTableMapping = list;
            }
            return _brushTableMapping;
        }

        internal ProgramSegments GetProgramSegments()
        {
            // The first call builds the segments. Later calls refresh that same instance, so a
            // reference held by a caller sees the update.
            if (_programSegments == null)
            {
                _programSegments = new ProgramSegments(_machine);
            }
            else
            {
                _programSegments.UpdateList(_machine);
            }
            return _programSegments;
        }

        /// <summary>
        /// A pair not yet cached gets a MappingFile with no backing IFile, only its path, so it
        /// starts without loaded content. A cached pair keeps its object and content and is
        /// re-marked Created. Nothing reaches the replica until SaveAll.
        /// </summary>
        public void CreateMappingFile(ICavity cavity, CavityMaterialMapType map)
        {
            var existingFile = _storage.Where(x => x._cavity == cavity && x._materialMapType == map).FirstOrDefault();
            MappingFile mappingFile = null;
            if (existingFile == null)

            {
                string path = GetFullPathToFile(cavity, map);
                mappingFile = new MappingFile(null, path);
                _storage.Add(new MappingFilesStorage(cavity, map, mappingFile));
            }
            else
            {
                existingFile._mappingFile.SetState(MappingFileState.Created);
                mappingFile = existingFile._mappingFile;
            }
            FireChanged(cavity, map, mappingFile);
        }

        /// <summary>
        /// Subscribers run synchronously on the caller's thread. The args carry the MappingFile, so
        /// they read its state at the moment they ask.
        /// </summary>
        private void FireChanged(ICavity cavity, CavityMaterialMapType map, MappingFile mappingFile)
        {            
            if (Changed != null)
            {
                Changed.Invoke(this, new MappingFilesChangedEventArgs(cavity, map, mappingFile));
            }
        }

        public void DeleteMappingFile(ICavity cavity, CavityMaterialMapType map)
        {
            // If the pair is not cached yet, this reads it from the replica first. The actual
            // replica deletion happens later, in SaveAll through Delete(MappingFile).
            var mappingFile = GetFile(cavity, map);
            mappingFile.Delete();
            FireChanged(cavity, map, mappingFile);
        }

        public IEnumerator<MappingFile> GetEnumerator()
        {
            // Only files reached through GetFile or CreateMappingFile are enumerated, never the
            // brush table.
            return _storage.Select(x=>x._mappingFile).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _storage.Select(x => x._mappingFile).GetEnumerator();
        }

        internal void Delete(MappingFile mappingFile)
        {
            // Deletes on the replica immediately, without looking at or changing the file's state.
            _machine.Controller.Replica.DeleteFile(mappingFile.FullPath);
        }

        internal void Save(MappingFile mappingFile)
        {
            // The writer must be flushed before rewinding, or the bytes would still sit in its
            // buffer. Rewinding to 0 lets the replica read from the start. The Save call stays
            // inside the using block because disposing the writer also closes the stream.
            var getBytes = new MemoryStream();
            using (var writer = new StreamWriter(getBytes))
            {
                // The Controller files are always serialized as AdvProgMtrl, unlike SaveToIps,
                // which takes the type from its caller.
                var csv = mappingFile.ToCsv(BrushMapType.AdvProgMtrl);
                writer.Write(csv);
                writer.Flush();
                getBytes.Seek(0, SeekOrigin.Begin);
                _machine.Controller.Replica.Save(mappingFile.FullPath, getBytes);
            }
        }

        public bool HaveChanges()
        {
            // True as soon as any cached file is in a state other than Unchanged.
            foreach (var file in _storage)
            {
                if (file._mappingFile.State != MappingFileState.Unchanged)
                {
                    return true;
                }
            }
            return false;
        }

        public void SaveToIps(MappingFile mapping, BrushMapType brushMapType)
        {
            var mappingFile = mapping;

            // Same stream sequence as Save, but the caller's brush map type is used and the target
            // is the IPS replica.
            var getBytes = new MemoryStream();
            using (var writer = new StreamWriter(getBytes))
            {
                var csv = mappingFile.ToCsv(brushMapType);                
                writer.Write(csv);
                writer.Flush();
                getBytes.Seek(0, SeekOrigin.Begin);
                _machine.IPS.Replica.Save(mapping.FullPath, getBytes);
            }
        }

        public void SaveAll()
        {
            // Created and Updated files are written and Deleted files are removed from the
            // replica. Unchanged files are skipped.
            foreach (var mappingFile in this)
            {
                if (mappingFile.State == MappingFileState.Created || mappingFile.State == MappingFileState.Updated)
                {
                    this.Save(mappingFile);                    
                }
                if (mappingFile.State == MappingFileState.Deleted)
                {
                    this.Delete(mappingFile);
                }
            }
        }

        /// <summary>
        /// This store always reports Rapid. PythonMappings reports Python.
        /// </summary>
        public MaterialChangeLanguage MaterialChangeLanguage
        {
            get { return MaterialChangeLanguage.Rapid; }
        }
    }

    /// <summary>
    /// Built either with a MappingFile, whose live state is reported, or with an explicit state.
    /// PythonMappings uses the explicit-state form because it has no MappingFile object.
    /// </summary>
    internal class MappingFilesChangedEventArgs : EventArgs
    {
        private CavityMaterialMapType map;
        private MappingFile mappingFile;
        private ICavity cavity;
        private MappingFileState state;

        public MappingFilesChangedEventArgs(ICavity cavity, CavityMaterialMapType map, MappingFile mappingFile)
        {
            this.cavity = cavity;
            this.map = map;
            this.mappingFile = mappingFile;
        }
        public MappingFilesChangedEventArgs(ICavity cavity, CavityMaterialMapType map, MappingFileState state)
        {
            this.cavity = cavity;
            this.map = map;
            this.state = state;
        }

        public ICavity Cavity
        {
            get { return cavity; }
        }

        public CavityMaterialMapType Map
        {
            get { return map; }
        }

        public MappingFile MappingFile
        {
            get { return mappingFile; }
        }

        /// <summary>
        /// The file's own state wins whenever a file was supplied. The stored state is used only
        /// when the file is null.
        /// </summary>
        public MappingFileState MappingFileState
        {
            get
            {
                if (mappingFile == null)
                    return state;
                return mappingFile.State;
            }
        }
    }

    /// <summary>
    /// Cache record whose public fields MappingFiles reads directly for its lookups.
    /// </summary>
    internal class MappingFilesStorage
    {
        public ICavity _cavity;
        public CavityMaterialMapType _materialMapType;
        public MappingFile _mappingFile;

        public MappingFilesStorage(ICavity cavity, CavityMaterialMapType materialMapType1, MappingFile mappingFile)
        {
            this._cavity = cavity;
            this._materialMapType = materialMapType1;
            this._mappingFile = mappingFile;
        }
    }

}
