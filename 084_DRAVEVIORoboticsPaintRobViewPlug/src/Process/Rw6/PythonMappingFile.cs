/*
 * Holds one cavity's Python material-change file as an ordered list of rows parsed from the
 * replica. Comment lines are kept verbatim, and each data line carries a material index, a clean
 * sequence, a fill sequence and an optional valve number. Edits change rows in memory and mark the
 * file Updated, and Save rewrites every row in order through ToCsv. PythonMappings keeps one
 * instance per cavity and turns its valve-mapping create and delete into the column operations at
 * the end of this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process.Rw6
{
    /// <summary>
    /// A row is either a comment, when comment is non-null and the other fields are ignored, or a
    /// data row.
    /// </summary>
    internal class MappingRow
    {
        public string comment = null;
        public int MaterialIndex;
        public string CleanSequence;
        public string FillSequence;
        public int? ValveNumber;

        /// <summary>
        /// Example: index 5, clean "C1", fill "F2" and valve 3 gives "5,C1,F2,3". Without a valve
        /// it gives "5,C1,F2". A null sequence prints as empty, e.g. "5,,F2".
        /// </summary>
        public override string ToString()
        {
            if (comment != null)
            {
                return comment;
            }
            else if (ValveNumber.HasValue)
            {
                return string.Format("{0},{1},{2},{3}", MaterialIndex, CleanSequence, FillSequence, ValveNumber.Value);
            }
            return string.Format("{0},{1},{2}", MaterialIndex, CleanSequence, FillSequence);
        }
    }

    public class PythonMappingFile
    {
        private IFile _file;
        private string _fullPath;
        private ICavity _cavity;
        public ICavity Cavity
        {
            get { return _cavity; }
        }
        /// <summary>
        /// Starts Unchanged and is only ever set to Updated within this class.
        /// </summary>
        private MappingFileState _state = MappingFileState.Unchanged;        
        private List<MappingRow> _data = new List<MappingRow>();

        /// <summary>
        /// A null file leaves the row list empty, so the first SetValue starts a new file.
        /// </summary>
        public PythonMappingFile(ICavity cavity, IFile file, string fullPath)
        {
            _fullPath = fullPath;
            _file = file;
            _cavity = cavity;
            if (_file != null)
            {
                LoadFile();
            }
        }

        private void LoadFile()
        {
            // Both line-ending styles are split. Blank lines are dropped, so they are not written
            // back.
            var lines = _file.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (var line in lines)
            {
                if (!String.IsNullOrWhiteSpace(line))
                {
                    try
                    {
                        var row = new MappingRow();

                        // The untrimmed line is stored so the comment round-trips with its
                        // indentation.
                        if (line.Trim().StartsWith("#"))                            
                        {
                            _data.Add(new MappingRow() { comment = line });
                            continue;
                        }
                                       
                        // Example: "7, CLN1, FIL1, 4" gives index 7, "CLN1", "FIL1" and valve 4. A
                        // line with fewer than three fields or a non-numeric index throws, and the
                        // catch skips it, so ToCsv does not write it back.
                        var rows = line.Split(new[] { ',' });
                        row.MaterialIndex = Int32.Parse(rows[0].Trim());
                        row.CleanSequence = rows[1].Trim();
                        row.FillSequence = rows[2].Trim();
                        // Fields after the fourth are ignored.
                        if (rows.Length > 3)
                            row.ValveNumber = Int32.Parse(rows[3].Trim());

                        _data.Add(row);
                    }
                    catch(Exception)
                    {}
                }
            }
        }

        public bool HaveChanges()
        {
            return _state != MappingFileState.Unchanged;
        }

        /// <summary>
        /// Removes only the first data row with that index, and marks Updated only when a row was
        /// found.
        /// </summary>
        internal void DeleteMaterial(int materialToRemove)
        {
            if (ContainsKey(materialToRemove))
            {
                var row = GetEntry(materialToRemove);
                _data.Remove(row);
                _state = MappingFileState.Updated;
            }
        }

        private MappingRow GetEntry(int materialToRemove)
        {            
            // Comment rows are excluded because their MaterialIndex keeps its default 0 and would
            // otherwise match material 0.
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
        /// The map type is ignored: any data row for the material counts, whatever its columns
        /// hold.
        /// </summary>
        internal bool HaveMaterialIndex(CavityMaterialMapType type, int materialIndex)
        {
            return ContainsKey(materialIndex);
        }

        internal void SetValue(CavityMaterialMapType type, int materialIndex, object value)
        {
            // The state is set before the row lookup. A missing material gets a new row appended
            // at the end, with its other columns null until they are set.
            _state = MappingFileState.Updated;
            var row = GetMappingRow(materialIndex);
            UpdateRow(type, value, row);
        }

        private MappingRow GetMappingRow(int materialIndex)
        {
            MappingRow row;
            if (ContainsKey(materialIndex))
            {
                row = GetEntry(materialIndex);
            }
            else
            {
                row = new MappingRow();
                row.MaterialIndex = materialIndex;
                _data.Add(row);
            }
            return row;
        }

        /// <summary>
        /// Values go through ToString. For ValveMapping they then go through int.Parse, so an int 3
        /// becomes "3" and then 3, while non-numeric text throws after the row was added. BTabNDX
        /// and Action leave the row unchanged.
        /// </summary>
        private static void UpdateRow(CavityMaterialMapType type, object value, MappingRow row)
        {
            switch (type)
            {
                case CavityMaterialMapType.ValveMapping:
                    row.ValveNumber = int.Parse(value.ToString());
                    break;
                case CavityMaterialMapType.CleanByColor:
                    row.CleanSequence = value.ToString();
                    break;
                case CavityMaterialMapType.FillByColor:
                    row.FillSequence = value.ToString();
                    break;
            }
        }

        /// <summary>
        /// An unknown material returns null. For ValveMapping on a row without a valve, null is
        /// returned.
        /// </summary>
        internal object GetValue(CavityMaterialMapType type, int materialIndex)
        {
            var mappingRow = GetEntry(materialIndex);
            if (mappingRow == null) return null;
            switch (type)
            {
                case CavityMaterialMapType.ValveMapping:
                    // Returns the boxed nullable valve number, so a row without a valve yields
                    // null.
                    return mappingRow.ValveNumber;                    
                case CavityMaterialMapType.CleanByColor:
                    return mappingRow.CleanSequence;
                case CavityMaterialMapType.FillByColor:
                    return mappingRow.FillSequence;
            }
            return null;
        }

        /// <summary>
        /// Returns -1 for every map type except ValveMapping, and for an unknown material or a row without a valve.
        /// </summary>
        internal int GetIntValue(CavityMaterialMapType cavityMaterialMapType, int materialIndex)
        {
            var mappingRow = GetEntry(materialIndex);
            switch (cavityMaterialMapType)
            {
                case CavityMaterialMapType.ValveMapping:
                    return (mappingRow != null && mappingRow.ValveNumber.HasValue) ? mappingRow.ValveNumber.Value : -1;                    
            }
            return -1;
        }

        internal string ToCsv()
        {
            // AppendLine uses Environment.NewLine, so the saved file takes the platform's line
            // ending whatever the original used.
            var csv = new StringBuilder();
            
            foreach (var row in _data)
            {
                csv.AppendLine(row.ToString());
            }
            return csv.ToString();
        }

        internal void Save(IReplica replica)
        {
            // Written unconditionally, using the same flush-then-rewind sequence inside the using
            // block as the other savers.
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

        internal bool HaveValveMapping()
        {
            // Comment rows are included in the check.
            return _data.Any(x => x.ValveNumber.HasValue);
        }

        internal void DeleteValveMapping()
        {
            // Every row loses its valve, so ToString falls back to three fields: "5,C1,F2,3"
            // becomes "5,C1,F2".
            _state = MappingFileState.Updated;
            foreach (var row in _data)
            {
                row.ValveNumber = null;
            }            
        }

        internal void CreateValveMapping()
        {
            // Example: the row "5,C1,F2" becomes "5,C1,F2,5". Comment rows also get a value (their
            // index is 0), but ToString prints them verbatim.
            _state = MappingFileState.Updated;
            foreach (var row in _data)
            {
                // Note: Set ValveNumber to Material Index
                row.ValveNumber = row.MaterialIndex;
            }
        }
    }
}
