/*
 * Holds one mapping file as an in-memory map from material index to a mapped value, read from
 * comma-separated lines and written back in key order by ToCsv. State tracks what the caller must
 * do with the file: Created when built without an IFile, Unchanged after loading, Updated after a
 * real value change and Deleted after Delete. The file is read only in the constructor; writing
 * and deleting the underlying file are left to the caller.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Linq;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

    /// <summary>
    /// Represents a valve mapping or a brush table mapping file
    /// The file has a Dictionary who gives the mapping between a material index and a valve or brush table mapping index 

    /// </summary>
    public class MappingFile
    {
        private IFile _file;

        /// <summary>
        /// Dictionary with material and controller index to check against 
        /// </summary>
        private Dictionary<int, int> _data = new Dictionary<int, int>();
        private MappingFileState _state = MappingFileState.Unchanged;
        private string _fullPath;

        public MappingFile(IFile file, string fullPath)
        {
            _fullPath = fullPath;
            _file = file;
            if (_file != null)
            {
                LoadFile();
            }
            else
            {
                _state = MappingFileState.Created;
            }
        }

        public string FullPath
        {
            get { return _fullPath; }
        }
        
        public MappingFileState State
        {
            get { return _state;}
            set { _state = value; }
        }
        /// <summary>
        /// Each non-blank line is read as "material,value", so "3,12" maps material 3 to 12. Lines
        /// that fail to parse, lines with fewer than two fields and repeated material indexes are
        /// skipped, so the first occurrence of an index wins.
        /// </summary>
        private void LoadFile()
        {
            var fileAsString = _file.ReadToEnd();
            string[] lines = fileAsString.Split(new string[] {"\r\n", "\n"}, StringSplitOptions.None);
            
            foreach (var line1 in lines)
            {
                if (!String.IsNullOrWhiteSpace(line1))
                {
                    try
                    {
                        var line = line1.Split(',');
                        var pos1 = int.Parse(line[0]);
                        var pos2 = int.Parse(line[1]);
                        _data.Add(pos1, pos2);
                    }
                    catch (Exception)
                    {
                        //Litteraly do nothing
                    }
                }
            }
        }

        /// <summary>
        /// Throws if the material has no entry; callers check HaveMaterialIndex first.
        /// </summary>
        public int this[int materialIndex]
        {
            get
            {
                return _data[materialIndex];
            }
        }

        /// <summary>
        /// Marks the file Updated only when a value is added or actually changes; writing the same
        /// value again keeps the current state.
        /// </summary>
        public void SetValue(int materialIndex, int value)
        {
            if (_data.ContainsKey(materialIndex))
            {
                if (_data[materialIndex] == value)
                    return;
                _data[materialIndex] = value;
            }
            else
            {
                _data.Add(materialIndex, value);
            }
            _state = MappingFileState.Updated;
        }

        internal bool HaveMaterialIndex(int materialIndex)
        {
            return _data.ContainsKey(materialIndex);
        }



        /// <summary>
        /// Always returns -1.
        /// </summary>
        public int BrushTableMappingIndex { get { return -1; } }

        internal void Delete()
        {
            _state = MappingFileState.Deleted;
        }

        /// <summary>
        /// Writes one "material,value" line per entry, sorted by material index, so entries 5 to 2
        /// and 1 to 7 give "1,7" then "5,2".
        /// </summary>
        internal string ToCsv()
        {
            var keys = _data.OrderBy(x => x.Key);
            StringBuilder sb = new StringBuilder();
            foreach(var key in keys)
            {
                sb.Append(key.Key);
                sb.Append(",");
                sb.AppendLine(key.Value.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes the entry if present; State is not changed here.
        /// </summary>
        internal void DeleteMaterial(int materialToRemove)
        {
            if (HaveMaterialIndex(materialToRemove))
            {
                _data.Remove(materialToRemove);
            }

        }



    }
}
