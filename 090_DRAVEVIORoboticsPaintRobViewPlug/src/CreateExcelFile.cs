using System;
using System.Data;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin
{
    /// <summary>
    /// Writes a DataTable as an Excel workbook (.xlsx) with one sheet named after the table: a header
    /// row of column names, then one row per data row. Numbers are written as numbers, everything
    /// else as text. Compiled into the Rfid and ProductionControl plug-ins, which export with it.
    /// </summary>
    internal static class CreateExcelFile
    {
        public static bool CreateExcelDocument(DataTable dataTable, string path)
        {
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var sheetData = new SheetData();
                worksheetPart.Worksheet = new Worksheet(sheetData);

                string name = string.IsNullOrEmpty(dataTable.TableName) ? "Sheet1" : dataTable.TableName;
                var sheets = workbookPart.Workbook.AppendChild(new Sheets());
                sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = name.Length > 31 ? name.Substring(0, 31) : name });

                sheetData.Append(new Row(dataTable.Columns.Cast<DataColumn>().Select(c => TextCell(c.ColumnName))));
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    sheetData.Append(new Row(dataRow.ItemArray.Select(ValueCell)));
                }
                workbookPart.Workbook.Save();
            }
            return true;
        }

        private static Cell ValueCell(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return TextCell(string.Empty);
                case int _:
                case long _:
                case short _:
                case double _:
                case float _:
                case decimal _:
                    return new Cell { DataType = CellValues.Number, CellValue = new CellValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)) };
                default:
                    return TextCell(value.ToString());
            }
        }

        private static Cell TextCell(string text)
        {
            return new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(text)) };
        }
    }
}
