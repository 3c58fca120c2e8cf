/*
 * Turns clipboard text into rows of cells. The object is read as a string, split into lines on
 * CRLF with empty lines dropped, and each line is split on tabs into one string array per row.
 * Input that is not a string gives an empty list.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public static class ClipboardParser
    {
        private static string[] lineDelimiter = new[] { "\r\n" }; // "windows only"
        private static char cellDelimiter = '\t';

        /// <summary>
        /// Gets the cells to be copied into a 2 dimensional matrix.
        /// </summary>
        /// <param name="clipboardData"></param>
        /// <returns></returns>
        public static List<string[]> ParseTextData(object clipboardData)
        {
            var cells = new List<string[]>();

            var cd = clipboardData as string;
            if (cd != null)
            {
                // Example: "1\t2\r\n\r\n3" gives two rows, {"1","2"} and {"3"}. A lone LF is not a
                // line break here, so it stays inside a cell.
                var lines = cd.Split(lineDelimiter, StringSplitOptions.RemoveEmptyEntries);
                if (lines != null)
                {
                    foreach (var line in lines)
                    {
                        var stringCells = line.Split(cellDelimiter);
                        if (stringCells != null)
                        cells.Add(stringCells);
                    }
                }
            }
            return cells;
        }

    }
}
