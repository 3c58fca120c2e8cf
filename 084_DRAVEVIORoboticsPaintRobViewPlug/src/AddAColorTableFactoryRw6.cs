/*
 * Builds the material editing grid as a DataTable and writes the user's edits back to the mapping
 * stores and material aliases. CreateAddAColorTable adds the fixed index, name and action columns.
 * It then adds one column for each cavity mapping present in the PythonMappings and, depending on
 * the paint's BrushMapType, brush table and program index columns; FillTableWithData then adds one
 * row per material. Each extra column is an AddAColorDataColumn whose Tag holds its source: a
 * CavityAndMap, a MappingFile or the ProgramSegments. SaveAddAColorTable routes each column's
 * cells by that Tag, then saves the aliases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process.Rw6;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    /// <summary>
    /// Static helpers only; the column name constants below are the keys by which cells are read
    /// and written in create, fill and save, so they must stay in step.
    /// </summary>
    class AddAColorTableFactoryRw6
    {
      
        /// <summary>
        /// Names of the three fixed columns, used as lookup keys; the captions shown to the user
        /// come from Translation separately.
        /// </summary>
        public static string MATERIAL_INDEX = "Material Index";
        public static string MATERIAL_NAME = "Material Name";
        public static string MATERIAL_Action = "Action";
        /// <summary>
        /// Cavity suffixes start with a space because they are appended straight to the cavity
        /// name, e.g. cavity "C1" gives the column "C1 Clean by color".
        /// </summary>
        public static string CAVITY_CLEAN_BY_COLOR = " Clean by color";
        public static string CAVITY_VALVE_MAPPING = " Valve mapping";
        public static string CAVITY_FILL_BY_COLOR = " Fill by Color";
        
        public static string BRUSH_FACTOR = "Channel ";
        /// <summary>
        /// The trailing space lets the 1-based brush file number be appended, giving "Brush table
        /// mapping 1", "Brush table mapping 2" and so on.
        /// </summary>
        public static string BRUSH_TABLE_MAPPING = "Brush table mapping ";
        public static string PROGRAM_INDEX_MAPPING = "Program Index";
        /// <summary>
        /// Upper bound for material indexes copied into the table by FillTableWithData, which also
        /// leaves out index 0.
        /// </summary>
        private static int MAX_MATERIAL = 99;


        /// <summary>
        /// Order matters: every column must exist before FillTableWithData writes cells by column
        /// name, and AcceptChanges runs last.
        /// </summary>
        public static async Task<DataTable> CreateAddAColorTable(PythonMappings pythonMappingFile, IPaint paint)
        {
            IMaterialChange materialChange = paint.MaterialChange;

            DataTable addAColorTable = new DataTable("AddAColorTable");

            DataColumn MaterialIndex = new DataColumn(MATERIAL_INDEX, typeof(int));
            MaterialIndex.Caption = Translation.GetString("Material Index");
            addAColorTable.Columns.Add(MaterialIndex);

            DataColumn MaterialNameID = new DataColumn(MATERIAL_NAME, typeof(string));
            MaterialNameID.Caption = Translation.GetString("Material Name");
            addAColorTable.Columns.Add(MaterialNameID);

            AddAColorDataColumn MaterialActionID = new AddAColorDataColumn(MATERIAL_Action, typeof(string));
            MaterialActionID.Caption = Translation.GetString("Action");
            // The Action column gets a CavityAndMap with a null cavity, so SaveAddAColorTable
            // sends it through UpdatePythonMappings like a cavity column.
            MaterialActionID.Tag = new CavityAndMap(null, CavityMaterialMapType.Action);
            addAColorTable.Columns.Add(MaterialActionID);

            // A null cavity list leaves the table with only the fixed columns and any brush or
            // program columns.
            IList<ICavity> cavities = await materialChange.GetCavitiesAsync();
            if (cavities != null)
            {
                foreach (ICavity cavity in cavities)
                {
                    // A column is added only if the mapping file holds that map type for this
                    // cavity, so each cavity contributes zero to three columns.
                    if (pythonMappingFile.Exist(cavity, CavityMaterialMapType.ValveMapping))
                    {
                        addAColorTable.Columns.Add(CreateColumn(cavity, CavityMaterialMapType.ValveMapping));
                    }
                    if (pythonMappingFile.Exist(cavity, CavityMaterialMapType.CleanByColor))
                    {
                        addAColorTable.Columns.Add(CreateColumn(cavity, CavityMaterialMapType.CleanByColor));
                    }
                    if (pythonMappingFile.Exist(cavity, CavityMaterialMapType.FillByColor))
                    {
                        addAColorTable.Columns.Add(CreateColumn(cavity, CavityMaterialMapType.FillByColor));
                    }
                }
            }
            
            // In Material mode each brush table mapping file gets one int column, numbered from 1
            // in the order GetBrushTableMappingFiles returns them; FillTableWithData uses the same
            // order to match files to columns.
            if (paint.BrushMapType == BrushMapType.Material)
            {
                var index = 1;
                foreach (MappingFile bTabFile in pythonMappingFile.GetBrushTableMappingFiles())
                {
                    var i = index++;
                    addAColorTable.Columns.Add(CreateColumn(bTabFile, (BRUSH_TABLE_MAPPING + i.ToString()), Translation.GetString("Brush table mapping", "Brush table mapping") + " " + i.ToString(), typeof(int)));
                }
            }

            // AdvProgMtrl mode adds a program index column tagged with the ProgramSegments, plus
            // the same numbered brush columns; FillTableWithData fills neither, so those cells
            // start as DBNull.
            if (paint.BrushMapType == BrushMapType.AdvProgMtrl)
            {
                ProgramSegments programSegments = pythonMappingFile.GetProgramSegments();
                addAColorTable.Columns.Add(CreateColumn(programSegments, PROGRAM_INDEX_MAPPING,
                    Translation.GetString("Program Index", "Program Index"), typeof(int)));

                var index = 1;
                foreach (MappingFile bTabFile in pythonMappingFile.GetBrushTableMappingFiles())
                {
                    var i = index++;
                    addAColorTable.Columns.Add(CreateColumn(bTabFile, (BRUSH_TABLE_MAPPING + i.ToString()), Translation.GetString("Brush table mapping", "Brush table mapping") + " " + i.ToString(), typeof(int)));
                }
            }

            FillTableWithData(pythonMappingFile, paint, addAColorTable);

            // Marks every filled row Unchanged, so on save a row shows DataRowState.Deleted only
            // if the user deleted it.
            addAColorTable.AcceptChanges();
            return addAColorTable;
        }

        /// <summary>
        /// Only these three map types have per-cavity columns; any other type, such as Action,
        /// throws.
        /// </summary>
        public static string GetColumnName(ICavity cavity, CavityMaterialMapType cavityMaterialMapType)
        {
            switch (cavityMaterialMapType)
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
        /// Keys come back in the order the ProgramSegments dictionary yields them, not sorted.
        /// </summary>
        public static List<int> GetProgramIndexList(PythonMappings pythonMappings)
        {
            return pythonMappings.GetProgramSegments().KeyList();
        }

        /// <summary>
        /// Works in two stages: first each tagged column is written to its mapping store, then
        /// every row's index and name goes to the "Material" alias group. Rows are matched to
        /// stores by their Material Index cell.
        /// </summary>
        public static void SaveAddAColorTable(PythonMappings pythonMappings, DataTable addAColorTable, IPaint paint)
        {
            IMaterialChange materialChange = paint.MaterialChange;
            // Only tables built by CreateAddAColorTable carry this name; any other table throws
            // before any store is touched.
            if (addAColorTable.TableName != "AddAColorTable")
            {
                throw new Exception("Not a AddAColorTable");
            }

            foreach (DataColumn col in addAColorTable.Columns)
            {
                // Plain DataColumns are not written back here. The same holds for
                // AddAColorDataColumns whose Tag is neither CavityAndMap nor MappingFile, such as
                // the program index column.
                if (col is AddAColorDataColumn)
                {
                    CavityAndMap cavityAndMap = ((AddAColorDataColumn) col).Tag as CavityAndMap;
                    if (cavityAndMap != null)
                    {
                        UpdatePythonMappings(addAColorTable, col, cavityAndMap, pythonMappings);
                    }

                    MappingFile mapping = ((AddAColorDataColumn)col).Tag as MappingFile;
                    if (mapping != null)
                    {
                        // Brush cells are copied into the MappingFile only in Material mode, yet
                        // SaveToIps runs for the file in every mode.
                        if (paint.BrushMapType == BrushMapType.Material)
                        {
                            UpdateMappingFile(addAColorTable, col, mapping);
                        }
                        pythonMappings.SaveToIps(mapping, paint.BrushMapType);
                    }
                    
                }
            }

            // Cavity and action values are written only if PythonMappings reports changes.
            if (pythonMappings.HaveChanges())
            {
                pythonMappings.SaveAll();
            }

            IMapping materialAliasGroup = paint.AliasMapping["Material"];
            DataColumn MaterialIndex = addAColorTable.Columns[MATERIAL_INDEX];
            DataColumn MaterialNameID = addAColorTable.Columns[MATERIAL_NAME];
            foreach (DataRow row in addAColorTable.Rows)
            {
                // The current values of a deleted row can't be read. The row is therefore restored
                // with RejectChanges to read its index, then deleted again so that AcceptChanges
                // below still removes it.
                if (row.RowState == DataRowState.Deleted)
                {
                    row.RejectChanges();
                    int materialIndex = (int)row[MaterialIndex];
                    if (materialAliasGroup.ContainsKey(materialIndex))
                    {
                        materialAliasGroup.Remove(materialIndex);
                    }
                    row.Delete();
                }
                else
                {
                    int materialIndex = (int)row[MaterialIndex];
                    string materialName = row[MaterialNameID].ToString();
                    // Existing aliases are overwritten and unknown indexes added; aliases for
                    // indexes that no row holds any more are left as they are unless their row was
                    // deleted.
                    if (materialAliasGroup.ContainsKey(materialIndex))
                    {
                        materialAliasGroup[materialIndex] = materialName;
                    }
                    else
                    {
                        materialAliasGroup.Add(materialIndex, materialName);
                    }
                }
            }
            materialAliasGroup.Save();

            // Drops deleted rows and marks the rest Unchanged, so a second save does not repeat
            // the deletions.
            addAColorTable.AcceptChanges();
        }

        /// <summary>
        /// Runs once per cavity or action column. Deleted rows are handled on every call, so
        /// DeleteMaterial runs once per such column for the same index.
        /// </summary>
        private static void UpdatePythonMappings(DataTable addAColorTable, DataColumn col, CavityAndMap cavityAndMap, PythonMappings pythonMappings)
        {
            foreach (DataRow row in addAColorTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                {
                    // Same restore, read and delete sequence as in SaveAddAColorTable; the row
                    // must end up Deleted again for the next column pass and for the alias loop.
                    row.RejectChanges();
                    int materialIndex = (int) row[MATERIAL_INDEX];
                    pythonMappings.DeleteMaterial(materialIndex);
                    row.Delete();
                }
                else
                {
                    int materialIndex = (int)row[MATERIAL_INDEX];                    
                    object propertyValue = row[col];
                    // An empty cell holds DBNull, not null, so it passes this check. For valve
                    // mapping its empty text then fails TryParse, and nothing is written; for the
                    // other types the empty string is stored.
                    if (propertyValue != null)
                    {
                        if (cavityAndMap.cavityMaterialMapType == CavityMaterialMapType.ValveMapping)
                        {
                            bool ok = true;
                            int valveMap = 0;
                            // Valve mapping cells are typed int, but a value that arrives as text
                            // is parsed, e.g. "12" stores 12; text that isn't a number writes
                            // nothing for that row.
                            if (propertyValue is int)
                            {
                                valveMap = (int) propertyValue;
                            }
                            else
                            {
                                ok = int.TryParse(propertyValue.ToString(), out valveMap);
                            }
                            if (ok)
                            {
                                pythonMappings.SetIntValue(cavityAndMap.cavity,
                                    cavityAndMap.cavityMaterialMapType, materialIndex, valveMap);
                            }
                        }
                        else
                        {
                            // Clean, fill and action values are stored as text.
                            pythonMappings.SetValue(cavityAndMap.cavity,
                                cavityAndMap.cavityMaterialMapType, materialIndex, propertyValue.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies one brush column into its MappingFile; it runs only in Material mode, so a
        /// deletion removes a single exact index.
        /// </summary>
        private static void UpdateMappingFile(DataTable addAColorTable, DataColumn col, MappingFile mapping)
        {
            foreach (DataRow row in addAColorTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                {
                    row.RejectChanges();
                    int materialIndex = (int) row[MATERIAL_INDEX];
                    mapping.DeleteMaterial(materialIndex, BrushMapType.Material);
                    row.Delete();
                }
                else
                {
                    int materialIndex = (int) row[MATERIAL_INDEX];
                    object propertyValue = row[col];
                    bool ok = true;
                    int index = 0;
                    // An int is used as is, null is skipped and anything else is parsed as text; a
                    // DBNull cell gives empty text, fails TryParse and leaves the file entry
                    // untouched.
                    if (propertyValue is int)
                    {
                        index = (int) propertyValue;
                    }
                    else if (propertyValue == null)
                    {
                        ok = false;
                    }
                    else
                    {
                        ok = int.TryParse(propertyValue.ToString(), out index);   
                    }
                    if (ok)
                    {
                        // SetValue marks the file Updated only when the value is new or different.
                        mapping.SetValue(materialIndex, index);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one row per material whose index is non-zero and at most 99. Each cell is addressed
        /// by the column names made in CreateAddAColorTable, so a name with no matching column
        /// throws here.
        /// </summary>
        private static void FillTableWithData(PythonMappings pythonMappingFile, IPaint paint, DataTable addAColorTable)
        {
            IMaterialChange materialChange = paint.MaterialChange;
            foreach (IMaterial material in paint.Materials)
            {
                if ((material.Index != 0) && material.Index <= MAX_MATERIAL)
                {
                    DataRow row = addAColorTable.NewRow();
                    row[MATERIAL_INDEX] = material.Index;
                    row[MATERIAL_NAME] = material.Alias;
                    row[MATERIAL_Action] = pythonMappingFile.GetAction(material.Index);
                    if (materialChange.Cavities != null)
                    {
                        foreach (ICavity cavity in materialChange.Cavities)
                        {
                            // The same Exist checks as in CreateAddAColorTable decide which cells
                            // are set, so each cell set here has a column made the same way.
                            if (pythonMappingFile.Exist(cavity, CavityMaterialMapType.ValveMapping))
                            {
                                int value = pythonMappingFile.GetIntValue(cavity,
                                    CavityMaterialMapType.ValveMapping, material.Index);
                                row[GetColumnName(cavity, CavityMaterialMapType.ValveMapping)] = value; 
                            }
                           if (pythonMappingFile.Exist(cavity, CavityMaterialMapType.CleanByColor))
                            {
                                string value = pythonMappingFile.GetValue(cavity,
                                    CavityMaterialMapType.CleanByColor, material.Index);
                                row[GetColumnName(cavity, CavityMaterialMapType.CleanByColor)] = value;
                            }
                            if (pythonMappingFile.Exist(cavity, CavityMaterialMapType.FillByColor))
                            {
                                string value = pythonMappingFile.GetValue(cavity,
                                    CavityMaterialMapType.FillByColor, material.Index);
                                row[GetColumnName(cavity, CavityMaterialMapType.FillByColor)] = value;
                            }
                        }
                    }

                    if (paint.BrushMapType == BrushMapType.Material)
                    {
                        var index = 1;
                        foreach (MappingFile bTabFile in pythonMappingFile.GetBrushTableMappingFiles())
                        {
                            var i = index++;
                            // The counter advances even when a file has no entry for this
                            // material, keeping i equal to the column number, e.g. the second file
                            // always writes "Brush table mapping 2". A missing entry leaves the
                            // cell empty.
                            if (bTabFile.HaveMaterialIndex(material.Index))
                            {
                                var brushTableMapping = bTabFile[material.Index];
                                row[BRUSH_TABLE_MAPPING + i.ToString()] = brushTableMapping;
                            }
                        }
                    }

                    addAColorTable.Rows.Add(row);
                }
            }          
        }


        /// <summary>
        /// The Tag set here is what SaveAddAColorTable later inspects to decide where the column's
        /// cells go.
        /// </summary>
        public static DataColumn CreateColumn(object tag, string columnName, string caption, Type type)
        {
            return new AddAColorDataColumn(columnName, type) {Caption = caption, Tag = tag};
        }

        /// <summary>
        /// Same as above, but new rows start with the given default cell value.
        /// </summary>
        private static DataColumn CreateColumn(object tag, string columnName, string caption, Type type, int defaultValue)
        {
            return new AddAColorDataColumn(columnName, type) { Caption = caption, Tag = tag, DefaultValue = defaultValue };
        }

        /// <summary>
        /// Makes a column with no Tag, which SaveAddAColorTable never writes back.
        /// </summary>
        private static AddAColorDataColumn CreateColumn(string columnName, string caption, Type type)
        {
            return new AddAColorDataColumn(columnName, type) {Caption = caption};
        }


        /// <summary>
        /// Returns only the suffix, leading space included; unlike GetColumnName, an unknown type
        /// gives an empty string instead of throwing.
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
        /// Pairs the name from GetColumnName with a translated caption and the map type's cell
        /// type: int for valve mapping, string for clean and fill. Any other type gives null.
        /// </summary>
        internal static DataColumn CreateColumn(ICavity cavity, CavityMaterialMapType cavityMaterialMapType)
        {
            switch (cavityMaterialMapType)
            {
                case CavityMaterialMapType.ValveMapping:
                    return CreateColumn(new CavityAndMap(cavity, CavityMaterialMapType.ValveMapping), GetColumnName(cavity, CavityMaterialMapType.ValveMapping),  cavity.Name + Translation.GetString("Valve Mapping", " Valve Mapping"), typeof(int));    
                case CavityMaterialMapType.CleanByColor:
                    return CreateColumn(new CavityAndMap(cavity, CavityMaterialMapType.CleanByColor), GetColumnName(cavity, CavityMaterialMapType.CleanByColor), cavity.Name + Translation.GetString("Clean by color"," Clean by color"), typeof(string));
                case CavityMaterialMapType.FillByColor:
                    return CreateColumn(new CavityAndMap(cavity, CavityMaterialMapType.FillByColor), GetColumnName(cavity, CavityMaterialMapType.FillByColor), cavity.Name + Translation.GetString("Fill by color", " Fill by color"), typeof(string));
                default:
                    return null;
            }
        }
    }
}
