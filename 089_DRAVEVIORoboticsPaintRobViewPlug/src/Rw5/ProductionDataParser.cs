/*
 * Splits a raw Rw5 production log into entries and parses each one into a ProductionDataEntry.
 * ReadLogFile cuts the text at every ']' and passes each chunk to CreateEntry, which reads the
 * date before '[' and then scans comma-separated key:value items, matching each by its key prefix.
 * Items with no matching prefix are ignored, and missing fields stay empty strings.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw5
{
    public class ProductionDataParser
    {
        #region Constants

        /// <summary>
        /// Key prefixes are matched with StartsWith against each trimmed item, and the text after
        /// the first ':' becomes the value.
        /// </summary>
        private const String BrushTableKey = "A1BTNdx";
        private const String MaterialKey = "C1MtNdx";
        private const String ProgramKey = "Pg";
        private const String StartTimeKey = "StTm";
        private const String CycleTimeKey = "CyTm";
        private const String MaterialUsageKey = "A1MU";

        #endregion

        #region Methods
        public static List<Object> ReadLogFile(String fullLog)
        {
            List<Object> log = new List<Object>();

            int indexStart = 0;
            int indexEnd = 0;
            // Each chunk runs from the end of the previous entry up to, but not including, the
            // next ']'; text after the last ']' is never parsed.
            while (indexEnd != -1 && indexEnd < fullLog.Length)
            {
                //get single entry
                indexStart = indexEnd;
                indexEnd = fullLog.IndexOf(']', indexStart + 1);

                if (indexEnd != -1)
                {
                    // A chunk without '[' gets null from CreateEntry, and that null is still added
                    // to the list.
                    ProductionDataEntry entry = CreateEntry(fullLog.Substring(indexStart, indexEnd - indexStart));
                    log.Add(entry);
                    // Stepping past the ']' makes the next chunk start right after it, so any line
                    // break between entries ends up in front of the next date string.
                    indexEnd++;
                }
            }

            return log;
        }


        private static ProductionDataEntry CreateEntry(String entryString)
        {
            int indexDate = entryString.IndexOf('[');
            if (indexDate != -1)
            {
                String dateString = entryString.Substring(0, indexDate);
                DateTime dateTime;

                // When parsing fails, TryParse leaves dateTime at DateTime.MinValue, and the entry
                // keeps that value after the warning is logged.
                if (!DateTime.TryParse(dateString, out dateTime))
                    Logger.Internal.LogWarningMessage("Production Data Parser", "TryParse() failed on date: " + dateString);

                entryString = entryString.Substring(indexDate + 1);

                if (entryString.Contains("\n"))
                {
                    // remove the characters from the line break up to the next letter
                    int indexNL = entryString.IndexOf("\n");
                    // Only the first line break sets the run to remove; Replace then also drops
                    // every other copy of that exact run, and if no letter follows, the run
                    // reaches the end of the string.
                    int unicodeIndex = indexNL;
                    while (unicodeIndex < entryString.Length)
                    {
                        if (Char.IsLetter(entryString[unicodeIndex]))
                            break;

                        unicodeIndex++;
                    }

                    string toRemove = entryString.Substring(indexNL, unicodeIndex - indexNL);
                    entryString = entryString.Replace(toRemove, "");
                }
                String[] entryArray = entryString.Split(',');

                String brushTableIndex = "";
                String materialindex = "";
                String programIndex = "";
                String programSegment = "";
                String startTime = "";
                String cycleTime = "";
                String materialUsage = "";

                foreach (String entryItem in entryArray)
                {
                    String entryItemTrimmed = entryItem.Trim();

                    // An item with no ':' makes IndexOf return -1, so the whole trimmed item, key
                    // included, becomes the value.
                    if (entryItemTrimmed.StartsWith(BrushTableKey))
                        brushTableIndex = entryItemTrimmed.Substring(entryItemTrimmed.IndexOf(':') + 1);
                    else if (entryItemTrimmed.StartsWith(MaterialKey))
                        materialindex = entryItemTrimmed.Substring(entryItemTrimmed.IndexOf(':') + 1);
                    else if (entryItemTrimmed.StartsWith(ProgramKey))
                    {
                        int indexBegin = entryItemTrimmed.IndexOf('(');
                        int indexEnd = entryItemTrimmed.IndexOf(')', indexBegin);
                        programIndex = entryItemTrimmed.Substring(indexBegin + 1, indexEnd - indexBegin - 1);
                        // Example: items "Pg(5):Main" then "Pg(7):Sub" leave programIndex at "7",
                        // the last one seen, and programSegment at "Main - Sub".
                        programSegment = String.IsNullOrWhiteSpace(programSegment) ? entryItemTrimmed.Substring(entryItemTrimmed.IndexOf(':') + 1) : programSegment + " - " + entryItemTrimmed.Substring(entryItemTrimmed.IndexOf(':') + 1);
                    }
                    else if (entryItemTrimmed.StartsWith(StartTimeKey))
                        startTime = entryItemTrimmed.Substring(entryItemTrimmed.IndexOf(':') + 1);
                    else if (entryItemTrimmed.StartsWith(CycleTimeKey))
                        cycleTime = entryItemTrimmed.Substring(entryItemTrimmed.IndexOf(':') + 1);
                    else if (entryItemTrimmed.StartsWith(MaterialUsageKey))
                        materialUsage = entryItemTrimmed.Substring(entryItemTrimmed.IndexOf(':') + 1);
                }

                return new ProductionDataEntry(dateTime, brushTableIndex, materialindex, programIndex, programSegment, startTime, cycleTime, materialUsage);
            }

            return null;
        }
        #endregion
    }
}
