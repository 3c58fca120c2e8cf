/*
 * Builds the editable material table from the paint process's cavity mapping files and brush table
 * mapping files, and writes the edited table back. CreateAddAColorTable adds two fixed columns,
 * then one tagged int column per existing cavity mapping file and, in material brush mode, one per
 * brush table file; FillTableWithData then adds one row per material with its mapped values. The
 * tag on each column is what SaveAddAColorTable later uses to find the file to update, and the
 * names from GetColumnName tie filling and saving together. Row states after AcceptChanges are the
 * only record of deletions, so the table must be saved before its changes are accepted anywhere
 * else.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process;
    internal class AddAColorTableFactory
    {
        /// <summary>
        /// Column name constants; the cavity suffixes keep their leading space because they are
        /// appended straight to the cavity name, so a cavity named C1 gives "C1 Valve mapping".
        /// </summary>
        public static string MATERIAL_INDEX = "Material Index";
        public static string MATERIAL_NAME = "Material Name";
        public static string CAVITY_CLEAN_BY_COLOR = " Clean by color";
        public static string CAVITY_VALVE_MAPPING = " Valve mapping";
        public static string CAVITY_FILL_BY_COLOR = " Fill by Color";
        public static string BRUSH_FACTOR = "Channel ";
        /// <summary>
        /// Prefix for brush table columns; a counter starting at 1 is appended, giving "Brush table
        /// mapping 1", "Brush table mapping 2" and so on.
        /// </summary>
        public static string BRUSH_TABLE_MAPPING = "Brush table mapping ";

        /// <summary>
        /// Highest material index that gets a row; materials with index 0 or above 99 are left out
        /// of the table.
        /// </summary>
        private static int MAX_MATERIAL = 99;

        /// <summary>
        /// Returns the filled table with all rows accepted, so every RowState starts as Unchanged
        /// and later edits and deletions can be detected on save. numberOfColumns counts only the
        /// cavity mapping columns, not the two fixed columns or the brush table columns; a cavity
        /// with valve and clean files but no fill file adds 2.
        /// </summary>
        public static DataTable CreateAddAColorTable(MappingFiles mappingFiles, IPaint paint, out int numberOfColumns)
        {

            IMaterialChange materialChange = paint.MaterialChange;
            DataTable dataTable = new DataTable("AddAColorTable");

            //Create columns
            DataColumn materialIndexCol = new DataColumn(MATERIAL_INDEX, typeof(int));
            materialIndexCol.Caption = Translation.GetString("Material Index");
            dataTable.Columns.Add(materialIndexCol);

            DataColumn materialName = new DataColumn(MATERIAL_NAME, typeof(string));
            materialName.Caption = Translation.GetString("Material Name");
            dataTable.Columns.Add(materialName);
            numberOfColumns = 0;
            // A null cavity list leaves only the fixed columns plus any brush table columns.
            if (materialChange.Cavities != null)
            {
                foreach (ICavity cavity in materialChange.Cavities)
                {
                    // Per cavity the column order is valve mapping, clean by color, fill by color,
                    // each added only if its mapping file exists.
                    if (mappingFiles.Exist(cavity, CavityMaterialMapType.ValveMapping))
                    {
                        dataTable.Columns.Add(CreateColumn(cavity, CavityMaterialMapType.ValveMapping));
                        numberOfColumns++;
                    }

                    if (mappingFiles.Exist(cavity, CavityMaterialMapType.CleanByColor))
                    {
                        dataTable.Columns.Add(CreateColumn(cavity, CavityMaterialMapType.CleanByColor));
                        numberOfColumns++;
                    }

                    if (mappingFiles.Exist(cavity, CavityMaterialMapType.FillByColor))
                    {
                        dataTable.Columns.Add(CreateColumn(cavity, CavityMaterialMapType.FillByColor));
                        numberOfColumns++;
                    }
                }
            }

            // Brush table columns exist only when brushes are mapped per material; their tag is
            // the MappingFile itself, which the save step tells apart from the CavityAndMap tag of
            // cavity columns.
            if (paint.BrushMapType == BrushMapType.Material)
            {
                var brushTableFileCount = 1;
                foreach (var file in mappingFiles.GetBrushTableMappingFiles())
                {
                    var index = brushTableFileCount++;
                    dataTable.Columns.Add(CreateColumn(file, BRUSH_TABLE_MAPPING + index, Translation.GetString("Brush table mapping", "Brush table mapping") + " " + index, typeof(int)));
                }
            }

            // Filling must follow column creation because rows are written by column name.
            FillTableWithData(mappingFiles, paint, dataTable);

            // Marks the loaded rows as unchanged so they are not treated as new rows on save.
            dataTable.AcceptChanges();

            return dataTable;
        }

        /// <summary>
        /// Gives the DataTable column name for a cavity map, the cavity name plus a suffix
        /// constant; any other map type throws.
        /// </summary>
        public static string GetColumnName(ICavity cavity, CavityMaterialMapType cavityMaterialMapType)
        {
            switch(cavityMaterialMapType)
            {
                case CavityMaterialMapType.ValveMapping:
                    return cavity.Name + CAVITY_VALVE_MAPPING;
                case CavityMaterialMapType.CleanByColor:
                    return cavity.Name + CAVITY_CLEAN_BY_COLOR;
                case CavityMaterialMapType.FillByColor:
                    return cavity.Name + CAVITY_FILL_BY_COLOR;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Writes the edited table back in three passes: cell values into each column's mapping
        /// file, then saving or deleting the mapping files that changed, then material names into
        /// the material alias mapping. Only columns of type AddAColorDataColumn are written, so the
        /// two fixed columns are skipped by the first pass. Throws if the table was not made by
        /// CreateAddAColorTable.
        /// </summary>
        public static void SaveAddAColorTable(MappingFiles mappingFiles, DataTable addAColorTable, IPaint paint)
        {
            IMaterialChange materialChange = paint.MaterialChange;

            if (addAColorTable.TableName != "AddAColorTable")
                throw new Exception("Not a AddAColorTable");
            foreach (DataColumn col in addAColorTable.Columns)
            {
                if (col is AddAColorDataColumn)
                {
                    // Cavity columns carry a CavityAndMap; the file is looked up again through
                    // mappingFiles and written to disk in the second pass.
                    var cavityAndMap = ((AddAColorDataColumn)col).Tag as CavityAndMap;
                    if (cavityAndMap != null)
                    {
                        var mappoingFilesStorage = mappingFiles.GetFile(cavityAndMap.cavity, cavityAndMap.cavityMaterialMapType);
                        UpdateMappingFile(addAColorTable, col, mappoingFilesStorage);
                    }

                    // Brush table columns carry the MappingFile, which is pushed out with
                    // SaveToIps right after its values are written.
                    var mappingFile = ((AddAColorDataColumn)col).Tag as MappingFile;
                    if (mappingFile != null)
                    {
                        UpdateMappingFile(addAColorTable, col, mappingFile);
                        mappingFiles.SaveToIps(mappingFile, paint.BrushMapType);
                    }
                }
            }

            // Files marked Created or Updated are saved and files marked Deleted are deleted;
            // Unchanged files are left alone.
            if (mappingFiles.HaveChanges())
            {
                foreach (var file in mappingFiles)
                {
                    if (file.State == MappingFileState.Created || file.State == MappingFileState.Updated)
                    {
                        mappingFiles.Save(file);
                    }
                    if (file.State == MappingFileState.Deleted)
                    {
                        mappingFiles.Delete(file);
                    }
                }
            }

            // Material names are kept in the alias mapping under the key Material, keyed by
            // material index.
            var materialMapping = paint.AliasMapping["Material"];

            var materialIndexCol = addAColorTable.Columns[MATERIAL_INDEX];
            var materialNameCol = addAColorTable.Columns[MATERIAL_NAME];
            foreach (DataRow row in addAColorTable.Rows)
            {
                // Deleted rows are restored just long enough to read their index, removed from the
                // alias mapping and then deleted again so the final AcceptChanges drops them.
                if (row.RowState == DataRowState.Deleted)
                {
                    row.RejectChanges();
                    var materialIndex = (int)row[materialIndexCol];
                    if (materialMapping.ContainsKey(materialIndex))
                        materialMapping.Remove(materialIndex);
                    row.Delete();
                    continue;
                }
                // Remaining rows are upserted, so a new or renamed material overwrites the stored
                // name for that index.
                var index = (int)row[materialIndexCol];
                var name = row[materialNameCol].ToString();
                if (materialMapping.ContainsKey(index))
                    materialMapping[index] = name;
                else
                    materialMapping.Add(index, name);
            }

            materialMapping.Save();

            // Removes deleted rows for good and resets all row states, so a later save sees only
            // edits made after this one.
            addAColorTable.AcceptChanges();
        }

        /// <summary>
        /// Copies one column of the table into a mapping file, keyed by each row's material index.
        /// It runs once per column, so each deleted row is restored and deleted again every time.
        /// </summary>
        private static void UpdateMappingFile(DataTable addAColorTable, DataColumn col, MappingFile mapping)
        {
            foreach (DataRow row in addAColorTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                {
                    //We must undo the delete so we can access the table.
                    row.RejectChanges();
                    // Reading a Deleted row's values throws, which is why the undo comes first;
                    // the material is then dropped from this file.
                    var materialIndexToDelete = (int)row[MATERIAL_INDEX];
                    mapping.DeleteMaterial(materialIndexToDelete);
                    // Deleting again keeps the row marked Deleted for the next column and for the
                    // alias pass.
                    row.Delete();
                    continue;
                }
                var index = (int)row[MATERIAL_INDEX];
                // An int cell is used as is, a string such as "12" is parsed to 12, and anything
                // that does not parse, including DBNull whose text is empty, is skipped and leaves
                // the file entry unchanged. A cell still holding -1 is written as -1.
                var value = row[col];
                bool isValid;
                var outValue = 0;
                if (value is int)
                {
                    outValue = (int)value;
                    isValid = true;
                }
                else if (value == null)
                    isValid = false;
                else
                    isValid = Int32.TryParse(value.ToString(), out outValue);
                    
                if(isValid)
                    mapping.SetValue(index, outValue);
            }
        }

        /// <summary>
        /// Adds one row per material with index 1 to 99, filled with that material's value from
        /// each existing mapping file.
        /// </summary>
        private static void FillTableWithData(MappingFiles mappingFiles, IPaint paint, DataTable addAColorTable)
        {
            var materialChange = paint.MaterialChange;
            foreach (IMaterial aliasKeyValue in paint.Materials)
            {
                if (aliasKeyValue.Index == 0 || aliasKeyValue.Index > MAX_MATERIAL)
                    continue;
                
                var newRow = addAColorTable.NewRow();
                newRow[MATERIAL_INDEX] = aliasKeyValue.Index;
                newRow[MATERIAL_NAME] = aliasKeyValue.Alias;

                if (materialChange.Cavities != null)
                {
                    foreach (var cavity in materialChange.Cavities)
                    {
                        // A material with no entry in a cavity file gets -1, which the combo cell
                        // shows as New; brush table cells with no entry are left empty instead.
                        if (mappingFiles.Exist(cavity, CavityMaterialMapType.ValveMapping))
                        {
                            var valveMapping = mappingFiles.GetFile(cavity, CavityMaterialMapType.ValveMapping);
                            if (valveMapping.HaveMaterialIndex(aliasKeyValue.Index))
                                newRow[GetColumnName(cavity, CavityMaterialMapType.ValveMapping)] = (int)valveMapping[aliasKeyValue.Index];
                            else
                                newRow[GetColumnName(cavity, CavityMaterialMapType.ValveMapping)] = -1;
                        }


                        if (mappingFiles.Exist(cavity, CavityMaterialMapType.CleanByColor))
                        {
                            var cleanByColorMapping = mappingFiles.GetFile(cavity, CavityMaterialMapType.CleanByColor);
                            if (cleanByColorMapping.HaveMaterialIndex(aliasKeyValue.Index))
                                newRow[GetColumnName(cavity, CavityMaterialMapType.CleanByColor)] = (int)cleanByColorMapping[aliasKeyValue.Index];
                            else
                                newRow[GetColumnName(cavity, CavityMaterialMapType.CleanByColor)] = -1;
                            }

                        if (mappingFiles.Exist(cavity, CavityMaterialMapType.FillByColor))
                        {
                            var fillByColorMapping = mappingFiles.GetFile(cavity, CavityMaterialMapType.FillByColor);
                            if (fillByColorMapping.HaveMaterialIndex(aliasKeyValue.Index))
                                newRow[GetColumnName(cavity, CavityMaterialMapType.FillByColor)] = (int)fillByColorMapping[aliasKeyValue.Index];
                            else
                                newRow[GetColumnName(cavity, CavityMaterialMapType.FillByColor)] = -1;
                        }
                    }
                }

                if (paint.BrushMapType == BrushMapType.Material)
                {
                    var brushTableFileCount = 1;
                    foreach (var file in mappingFiles.GetBrushTableMappingFiles())
                    {
                        // The counter goes up for every file, so each value lands in the column
                        // of the file it came from.
                        var index = brushTableFileCount++;
                        // A missing brush table entry leaves the cell as DBNull, which
                        // UpdateMappingFile skips on save.
                        if (file.HaveMaterialIndex(aliasKeyValue.Index))
                        {
                            var brushTableValue = file[aliasKeyValue.Index];
                            newRow[BRUSH_TABLE_MAPPING + index] = brushTableValue;
                        }
                    }
                }
                addAColorTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Creates a tagged int column with no default; the tag is read back on save to find the
        /// file the column writes to.
        /// </summary>
        public static DataColumn CreateColumn(Object tag, string columnName, string caption, Type type)
        {
            var result = new AddAColorDataColumn(columnName, type);
            result.Caption = caption;
            result.Tag = tag;
            return result;
        }
        /// <summary>
        /// Same as the overload above, but new rows start with defaultValue; clean and fill columns
        /// use 1.
        /// </summary>
        private static DataColumn CreateColumn(Object tag, string columnName, string caption, Type type, int defaultValue)
        {
            var result = new AddAColorDataColumn(columnName, type);
            result.Caption = caption;
            result.Tag = tag;
            result.DefaultValue = defaultValue;
            return result;
        }

        /// <summary>
        /// Untagged variant; a column made this way is skipped by the save step because its Tag is
        /// null.
        /// </summary>
        private static AddAColorDataColumn CreateColumn(string columnName, string caption, Type type)
        {
            var result = new AddAColorDataColumn(columnName, type);
            result.Caption = caption;

            return result;
        }

        /// <summary>
        /// Maps a map type to its column name suffix, or to an empty string for any other value.
        /// </summary>
        internal static string GetMaterialMapType(CavityMaterialMapType iCavityMaterialMapType)
        {
            switch (iCavityMaterialMapType)
            {
                case CavityMaterialMapType.CleanByColor:
                    return CAVITY_CLEAN_BY_COLOR;
                case CavityMaterialMapType.FillByColor:
                    return CAVITY_FILL_BY_COLOR;
                case CavityMaterialMapType.ValveMapping:
                    return CAVITY_VALVE_MAPPING;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Builds a cavity column tagged with a new CavityAndMap; clean and fill columns default to
        /// 1 for new rows, valve columns have no default, and an unknown map type gives null.
        /// </summary>
        internal static DataColumn CreateColumn(ICavity cavity, CavityMaterialMapType cavityMaterialMapType)
        {
            switch (cavityMaterialMapType)
            {
                case CavityMaterialMapType.ValveMapping:
                    return CreateColumn(new CavityAndMap(cavity, CavityMaterialMapType.ValveMapping), GetColumnName(cavity, CavityMaterialMapType.ValveMapping), cavity.Name + Translation.GetString("Valve Mapping", " Valve Mapping"), typeof(int));
                case CavityMaterialMapType.CleanByColor:
                    return CreateColumn(new CavityAndMap(cavity, CavityMaterialMapType.CleanByColor), GetColumnName(cavity, CavityMaterialMapType.CleanByColor), cavity.Name + Translation.GetString("Clean by color", " Clean by color"), typeof(int), 1);
                case CavityMaterialMapType.FillByColor:
                    return CreateColumn(new CavityAndMap(cavity, CavityMaterialMapType.FillByColor), GetColumnName(cavity, CavityMaterialMapType.FillByColor), cavity.Name + Translation.GetString("Fill by color", " Fill by color"), typeof(int), 1);
                default:
                    return null;
            }
        }
    }
}
