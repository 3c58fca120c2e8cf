/*
 * Holds the Python master material-change file as an ordered list of rows. Each row is a verbatim
 * comment line or a material index with an action and an optional color name and hex code. Rows
 * are parsed once from the replica file, changed in memory through SetValue and DeleteMaterial
 * (both mark the file Updated), and rewritten as a whole by Save through ToCsv. PythonMappings
 * reads and writes only the action column through GetValue and SetValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process.Rw6
{
    internal class MasterMappingRow
    {
        public string comment = null;
        public int MaterialIndex;
        public string Action;
        public string ColorName;
        public string ColorHexCode;

        /// <summary>
        /// Example: index 3, action "A", name "Red" and hex "#FF0000" gives "3,A,Red,#FF0000". A
        /// hex without a name gives "3,A,,#FF0000", a name alone gives "3,A,Red", and neither gives
        /// "3,A". Whitespace-only values count as absent.
        /// </summary>
        public override string ToString()
        {
            if (comment != null)
            {
                return comment;
            }
            else if (!string.IsNullOrWhiteSpace(ColorHexCode))
            {
                return string.Format("{0},{1},{2},{3}", MaterialIndex, Action, ColorName, ColorHexCode);
            }
            else if (!string.IsNullOrWhiteSpace(ColorName))
            {
                return string.Format("{0},{1},{2}", MaterialIndex, Action, ColorName);
            }
            return string.Format("{0},{1}", MaterialIndex, Action);
        }
    }

    public class PythonMasterMappingFile
    {
        private IFile _file;
        private string _fullPath;
        private MappingFileState _state = MappingFileState.Unchanged;
        private List<MasterMappingRow> _data = new List<MasterMappingRow>();

        /// <summary>
        /// A null file leaves the row list empty.
        /// </summary>
        public PythonMasterMappingFile(IFile file, string fullPath)
        {
            _fullPath = fullPath;
            _file = file;
            if (_file != null)
            {
                LoadFile();
            }
        }

        private void LoadFile()
        {
            // Both line-ending styles are split, and blank lines are dropped.
            var lines = _file.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (var line in lines)
            {
                if (!String.IsNullOrWhiteSpace(line))
                {
                    try
                    {
                        var row = new MasterMappingRow();

                        if (line.Trim().StartsWith("#"))
                        {
                            _data.Add(new MasterMappingRow() { comment = line });
                            continue;
                        }

                        // At least two fields are needed: "4,X" gives index 4 and action "X". A
                        // single field or a non-numeric index throws, and the line is skipped.
                        var rows = line.Split(new[] { ',' });
                        row.MaterialIndex = Int32.Parse(rows[0].Trim());
                        row.Action = rows[1].Trim();
                        if (rows.Length > 2) row.ColorName = rows[2].Trim();
                        if (rows.Length > 3) row.ColorHexCode = rows[3].Trim();

                        _data.Add(row);
                    }
                    catch (Exception)
                    { }
                }
            }
        }

        public bool HaveChanges()
        {
            return _state != MappingFileState.Unchanged;
        }

        internal void DeleteMaterial(int materialToRemove)
        {
            // Removes only the first data row with that index, and marks Updated only when one was
            // found.
            if (ContainsKey(materialToRemove))
            {
                var row = GetEntry(materialToRemove);
                _data.Remove(row);
                _state = MappingFileState.Updated;
            }
        }

        private MasterMappingRow GetEntry(int materialToRemove)
        {
            // Comment rows are excluded because their default index 0 would otherwise match
            // material 0.
            return _data.Where(x => x.comment == null && x.MaterialIndex == materialToRemove).FirstOrDefault();
        }

        private bool ContainsKey(int materialToRemove)
        {
            return (from d in _data where d.comment == null && d.MaterialIndex == materialToRemove select d).Any();
        }

        public string FullPath
        {
            get { return _fullPath; }
        }

        /// <summary>
        /// The map type is ignored: any data row for the index counts.
        /// </summary>
        internal bool HaveMaterialIndex(CavityMaterialMapType type, int materialIndex)
        {
            return ContainsKey(materialIndex);
        }

        internal void SetValue(int materialIndex, object value)
        {
            // A new material is appended with no color fields, so it is written as "index,action".
            _state = MappingFileState.Updated;
            var row = GetMappingRow(materialIndex);            
            row.Action = value.ToString();
        }

        private MasterMappingRow GetMappingRow(int materialIndex)
        {
            MasterMappingRow row;
            if (ContainsKey(materialIndex))
            {
                row = GetEntry(materialIndex);                
            }
            else
            {
                row = new MasterMappingRow();
                row.MaterialIndex = materialIndex;
                _data.Add(row);
            }
            return row;
        }

        internal string GetValue(int materialIndex)
        {
            var mappingRow = GetEntry(materialIndex);            
            // Returns null for an unknown material.
            return mappingRow == null ? null : mappingRow.Action;
        }

        internal string ToCsv()
        {
            // Each row becomes one line ending in Environment.NewLine.
            var csv = new StringBuilder();
            
            foreach (var row in _data)
            {
                csv.AppendLine(row.ToString());
            }
            return csv.ToString();
        }

        internal void Save(IReplica replica)
        {
            // Written unconditionally, with a flush and a rewind before handing the stream to the
            // replica inside the using block.
            var getBytes = new MemoryStream();
            using (var writer = new StreamWriter(getBytes))
            {
                var csv = ToCsv();
                writer.Write(csv);
                writer.Flush();
                getBytes.Seek(0, SeekOrigin.Begin);
                replica.Save(FullPath, getBytes);
            }
        }
    }
}
