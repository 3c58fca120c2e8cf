/*
 * Holds one brush table mapping as a dictionary from material index to an int value, read from and
 * written as "index,value" lines. The constructor loads the file when one is given; otherwise the
 * mapping starts in the Created state. SetValue and Delete move the state, which callers read
 * through State and can override with SetState. In AdvProgMtrl mode ToCsv and DeleteMaterial match
 * the last two digits of a key as the material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process
{
    internal class MappingFile
    {
        private IFile _file;
        private readonly string _fullPath;
        private readonly Dictionary<int, int> _data = new Dictionary<int, int>();
        private MappingFileState _state = MappingFileState.Unchanged;

        
        //Constructor    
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
        
        
        //Properties
        public string FullPath => _fullPath;
        public MappingFileState State => _state;
      
        
        //Methods
        private void LoadFile()
        {
            // Lines are split on CRLF or LF, and blank lines are ignored.
            string[] lines = _file.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (string line in lines)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // A line that doesn't parse, lacks a comma or repeats an index throws and is
                    // skipped. For example, "3,7" stores 7 under 3, and a later "3,9" is dropped.
                    try
                    {
                        var parts = line.Split(',');
                        var materialIndex = Int32.Parse(parts[0]);
                        var value = Int32.Parse(parts[1]);
                        _data.Add(materialIndex, value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing index, so check HaveMaterialIndex first.
        /// </summary>
        public int this[int materialIndex] => _data[materialIndex];

        public void SetValue(int materialIndex, int value)
        {
            // Writing the value already held returns early, so the state is not changed.
            if (_data.ContainsKey(materialIndex))
            {
                if (_data[materialIndex] != value)
                {
                    _data[materialIndex] = value;    
                }
                else
                {
                    return;
                }
                
            }
            else
            {
                _data.Add(materialIndex,value);
            }
            _state = MappingFileState.Updated; 
        }

        public bool HaveMaterialIndex(int materialIndex)
        {
            return _data.ContainsKey(materialIndex);
        }

        public void Delete()
        {
            _state = MappingFileState.Deleted;
        }

        public string ToCsv(BrushMapType brushMapType = BrushMapType.Material)
        {
            IEnumerable<KeyValuePair<int,int>> orderedData;
            if (brushMapType == BrushMapType.AdvProgMtrl)
            {
                // Sorts by the last two digits, then by the hundreds, e.g. keys 205, 103, 201, 101
                // come out as 101, 201, 103, 205.
                orderedData = _data.OrderBy(x => x.Key - (x.Key /100*100)).ThenBy(x => x.Key / 100);
            }
            else
            {
                orderedData = _data.OrderBy(x => x.Key);
            }
            
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<int, int> pair in orderedData)
            {
                sb.Append(pair.Key);
                sb.Append(",");
                sb.AppendLine(pair.Value.ToString());
            }
            return sb.ToString();
        }

        public void DeleteMaterial(int materialToRemove, BrushMapType brushMapType = BrushMapType.Material)
        {
            if (brushMapType == BrushMapType.AdvProgMtrl)
            {
                // Removes every key whose last two digits equal the material, e.g. 5 removes 105
                // and 205. The keys are copied first because a Dictionary can't be changed while
                // its keys are enumerated.
                List<int> keysToRemove = _data.Keys.ToList().Where(x => x%100 == materialToRemove).ToList();
                foreach (int key in keysToRemove)
                {
                    _data.Remove(key);
                }
            }
            else
            {
                if (HaveMaterialIndex(materialToRemove))
                    _data.Remove(materialToRemove);
            } 
        }
        
        //Methods
        public void SetState(MappingFileState mappingFileState)
        {
            _state = mappingFileState;
        }
    }
}
