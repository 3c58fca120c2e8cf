/*
 * Collects, per table column, the grade numbers that exist as files on the machine and checks cell
 * values against them. Add must be called for a column before Valid can reject anything, and a
 * column whose tag yields no list is never rejected. Cavity grades come from controller .mod files
 * in /mcData and brush table grades from .bt files in an IPS brush folder.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    class AddAColorValidation
    {
        /// <summary>
        /// Valid grades per column; a null list means the column is not checked.
        /// </summary>
        Dictionary<DataColumn, List<int>> m_validationData;
        IMachine m_machine;
        string CONTROLLER_MCDATA_FOLDER = "/mcData";
        string IPS_BRUSH_TABLE_FOLDER_PATTERN = "/A{0}brush";
            
        public AddAColorValidation(IMachine machine)
        {
            m_machine = machine;
            m_validationData = new Dictionary<DataColumn,List<int>>();
        }

        /// <summary>
        /// Calling Add twice for the same column throws, since Dictionary.Add rejects duplicate
        /// keys.
        /// </summary>
        public void Add(DataColumn dataColumn)
        {
            List<int> validGrades = null;
            var col = dataColumn as AddAColorDataColumn;
            if (col != null && col.Tag != null)
            {
                var cavity = col.Tag as ICavity;
                if (cavity != null)
                {
                    validGrades = new List<int>();
                    // For cavity 1 and a fill column the pattern is c1g*Fill.mod, otherwise
                    // c1g*cln.mod.
                    string pattern = string.Format("c{0}g*{1}.mod", cavity.Index, dataColumn.ColumnName.Contains(AddAColorTableFactory.CAVITY_FILL_BY_COLOR) ? "Fill" : "cln");
                    var listOfFiles = m_machine.Controller.Replica.GetFiles(CONTROLLER_MCDATA_FOLDER, pattern);
                    foreach (IFile file in listOfFiles)
                    {
                        // The grade is the text between the first g and the map word: for
                        // c1g12fill.mod, g is at 2 and fill at 5, so the length is 2 and the grade
                        // 12. A name whose digits do not parse makes int.Parse throw.
                        var lengthOfGrade = file.Name.ToLower().IndexOf(col.ColumnName.Contains("Fill by Color") ? "fill" : "cln") - (file.Name.IndexOf('g') + 1);
                        int grade = int.Parse(file.Name.Substring(file.Name.IndexOf('g') + 1, lengthOfGrade));
                        validGrades.Add(grade);
                    }
                }

                var brushTableIndex = col.Tag as int?;
                if (brushTableIndex != null)
                {
                    var index = (int)col.Tag;
                    validGrades = new List<int>();

                    string pattern = "*.bt";
                    var brushTableFiles = m_machine.IPS.Replica.GetFiles(string.Format(IPS_BRUSH_TABLE_FOLDER_PATTERN, index), pattern);
                    foreach (IFile file in brushTableFiles)
                    {
                        // Takes the characters from index 5 up to the first dot as the grade; for
                        // a name with the dot at index 7 that is two characters.
                        var lengthOfGrade = file.Name.ToLower().IndexOf(".") - 5;
                        int grade = int.Parse(file.Name.Substring(5, lengthOfGrade));
                        validGrades.Add(grade);
                    }
                }
                }

            m_validationData.Add(dataColumn, validGrades);
        }

        /// <summary>
        /// Returns an empty string when the value is allowed or the column has no list, otherwise
        /// an error message.
        /// </summary>
        public string Valid(DataColumn dataColumn, int value)
        {
            if (m_validationData.ContainsKey(dataColumn) && m_validationData[dataColumn] != null)
            {
                if (!m_validationData[dataColumn].Contains(value))
                {
                    return "Grade " + value + " do not exist";
                }
            }

            return "";
        }

    }
}
