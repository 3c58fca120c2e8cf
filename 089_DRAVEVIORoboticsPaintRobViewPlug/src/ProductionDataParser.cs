/*
 * Turns the text of one production log into entries. The text is cut into records at each ']', and
 * each record holds a date before '[' followed by comma-separated tokens of the form key:value.
 * Tokens with unknown keys are ignored, and any key that is missing leaves an empty string in the
 * entry.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw5;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    public class ProductionDataParser
    {
        /// <summary>
        /// Tokens are matched by prefix in the order of the if-chain in CreateEntry, so a key that
        /// began with an earlier key would never be reached.
        /// </summary>
        private const string BrushTableKey = "A1BTNdx";
        private const string MaterialKey = "C1MtNdx";
        private const string ProgramKey = "Pg";
        private const string StartTimeKey = "StTm";
        private const string CycleTimeKey = "CyTm";
        private const string MaterialUsageKey = "A1MU";

        /// <summary>
        /// Each slice runs from just after the previous ']' up to the next one, with the bracket
        /// itself excluded. For example, "D1[a]D2[b]x" yields "D1[a" and "D2[b", and the trailing
        /// "x" is dropped.
        /// </summary>
        public static ProductionData ReadLogFile(Stream fileStream)
        {
            ProductionData productionData = new ProductionData();
            // Disposing the reader also closes the caller's stream.
            using (var streamReader = new StreamReader(fileStream))
            {

                var text = streamReader.ReadToEnd();

                int start = 0;
                int end = 0;
                while (end != -1 && end < text.Length)
                {
                    start = end;
                    end = text.IndexOf(']', start + 1);

                    if (end != -1)
                    {
                        var entryString = text.Substring(start, end - start);
                        var entry = ProductionDataParser.CreateEntry(entryString);
                        productionData.Add(entry);
                        end++;
                    }
                }
            }

            return productionData;
        }

        /// <summary>
        /// Returns null when the slice has no '['. A date that fails to parse is logged, and the
        /// entry then gets DateTime.MinValue, the value TryParse leaves on failure.
        /// </summary>
        private static ProductionDataEntry CreateEntry(string entryString)
        {
            var index = entryString.IndexOf('[');

            if (index != -1)
            {
                var entryDateString = entryString.Substring(0, index);
                DateTime entryDate;
                var resultTryParse = DateTime.TryParse(entryDateString, out entryDate);
                if (!resultTryParse)
                {
                    Internal.LogWarningMessage("Production Data Parser", "TryParse() failed on date: " + entryDateString);
                }

                entryString = entryString.Substring(index + 1);

                //Check if this is an error log
                if (entryString.Contains("\n"))
                {
                    // Cuts the text from the first line break up to the next letter, and every
                    // occurrence of that exact text is removed from the record.
                    var from = entryString.IndexOf("\n");
                    var to = from;

                    for (; to < entryString.Length; to++)
                    {
                        if (char.IsLetter(entryString[to]))
                        {
                            break;
                        }
                    }

                    var error = entryString.Substring(from, to - from);
                    entryString = entryString.Replace(error, "");
                }

                // Tokens are trimmed before matching, so spaces after the commas do not matter.
                var tokens = entryString.Split(new char[] { ',' });

                var entryBrushTableIndex = "";
                var entryMaterialIndex = "";
                var entryProgramIndex = "";
                var entryProgramSegments = "";
                var entryStartTimeString = "";
                var entryCycleTime = "";
                var entryMaterialUsage = "";

                foreach (var t in tokens)
                {
                    var trimmedString = t.Trim();
                    if (trimmedString.StartsWith(BrushTableKey))
                    {
                        entryBrushTableIndex = trimmedString.Substring(trimmedString.IndexOf(':') + 1);
                    }
                    else if (trimmedString.StartsWith(MaterialKey))
                    {
                        entryMaterialIndex = trimmedString.Substring(trimmedString.IndexOf(':') + 1);
                    }
                    else if (trimmedString.StartsWith(ProgramKey))
                    {
                        // For example, "Pg(4):2" gives index "4" and segments "2". A later program
                        // token replaces the index and appends its segments, giving "2 - 5".
                        var startIndex = trimmedString.IndexOf('(');
                        var endIndex = trimmedString.IndexOf(')', startIndex);
                        entryProgramIndex = trimmedString.Substring(startIndex + 1, endIndex - startIndex - 1);

                        entryProgramSegments = string.IsNullOrWhiteSpace(entryProgramSegments) ? trimmedString.Substring(trimmedString.IndexOf(':') + 1) : entryProgramSegments + " - " + trimmedString.Substring(trimmedString.IndexOf(':') + 1);
                    }
                    else if (trimmedString.StartsWith(StartTimeKey))
                    {
                        entryStartTimeString = trimmedString.Substring(trimmedString.IndexOf(':') + 1);
                    }
                    else if (trimmedString.StartsWith(CycleTimeKey))
                    {
                        entryCycleTime = trimmedString.Substring(trimmedString.IndexOf(':') + 1);
                    }
                    else if (trimmedString.StartsWith(MaterialUsageKey))
                    {
                        entryMaterialUsage = trimmedString.Substring(trimmedString.IndexOf(':') + 1);
                    }
                }

                // Arguments follow the constructor's order, which differs from the order of the
                // column headers.
                return new ProductionDataEntry(entryDate, entryBrushTableIndex, entryMaterialIndex, entryProgramIndex, entryProgramSegments, entryStartTimeString, entryCycleTime, entryMaterialUsage);
                
            }

            return null;

        }
    }
}
