/*
 * Exports brush tables. It finds each brushdata or brushdata5 declaration in the document and cuts
 * the bracketed numbers out of its text. The numbers are laid out as comma-separated rows, one row
 * per inner bracket, and written to a .bt file named after the variable. ConvertBrushDataToCSV
 * chains the three steps for one declaration: find the name, build the table, write the file. Any
 * exception in those steps becomes an error message in Convert, so one bad table does not stop the
 * rest.
 */
using System;
			using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.Robotics.Paint.Rapid;
using System.IO;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter.Converters
{
    class BrushConverter
	{
        /// <summary>
        /// Every brushdata and brushdata5 declaration of the document goes to its own .bt file in
        /// the brush folder. A declaration that cannot be written gives an error message and the
        /// others still go.
        /// </summary>
        public List<IConverterMessage> Convert(Document document, string brushFolder)
        {
            List<IConverterMessage> messages = new List<IConverterMessage>();
            foreach (Module module in document.Modules)
            {
                foreach (Variable variable in module.Variables)
                {
                    // The type name is compared without regard to case.
                    if (!variable.DataType.Equals("brushdata", StringComparison.OrdinalIgnoreCase) &&
                        !variable.DataType.Equals("brushdata5", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    try
                    {
                        // The declaration text of the variable's range is passed in. The message
                        // returned is the Info message naming the file that was written.
                        messages.Add(ConvertBrushDataToCSV(document.GetText(variable.Range), brushFolder, module.Name));
                    }
                    catch (Exception ex)
                    {
                        // Document lines are 0-based, so +1 gives the line number shown to the
                        // user.
                        messages.Add(ConverterMessage.CreateError(variable.Range.Start.Line + 1, "Brush data " + variable.Name + " not converted: " + ex.Message));
                    }
                }
            }
            return messages;
        }

        #region Extracting BrushData

        private ConverterMessage ConvertBrushDataToCSV(string brushDataText, string brushFolder, string moduleName)
        {
            string brushVariableName = FindBrushVariableName(brushDataText);
            StringBuilder brushBuilder = CreateBrushTableText(brushDataText);

            return WriteBrushDataToFile(brushVariableName, brushBuilder, brushFolder, moduleName);
        }

        /// <summary>
        /// Returns the text between the type keyword and the opening brace. For example, "PERS
        /// brushdata5 tab1{...}" gives "tab1". The keyword match and the keyword IndexOf calls are
        /// case-insensitive.
        /// </summary>
        private string FindBrushVariableName(string brushDataText)
        {
            string brushVariableName;
            // The text is lower-cased so the check ignores case. brushdata is a prefix of
            // brushdata5, so the longer keyword must be tested first: with "brushdata", the text
            // "brushdata5 tab1{" would give the name "5 tab1".
            if (brushDataText.ToLower().Contains("brushdata5"))
                brushVariableName = "brushdata5"; //Dispenset, Cup Wheel
            else
                brushVariableName = "brushdata"; //Cup (RB1)
            
            brushDataText = brushDataText.Trim();
            // The substring starts just past the keyword and ends before the first '{'. Example:
            // "PERS brushdata tab1{...}" has the keyword end at index 14 and '{' at 19, so
            // Substring(14, 5) gives " tab1", which trims to "tab1".
            return brushDataText.Substring(brushDataText.IndexOf(brushVariableName, StringComparison.OrdinalIgnoreCase) + brushVariableName.Length, brushDataText.IndexOf("{") - (brushDataText.IndexOf(brushVariableName, StringComparison.OrdinalIgnoreCase) + brushVariableName.Length)).Trim();
        }

        private StringBuilder CreateBrushTableText(string brushDataText)
        {
            // The text runs from the first '[' up to, but not including, the last ']'. For
            // example, "[[1,2],[3,4]]" becomes "[[1,2],[3,4]".
            int start = brushDataText.IndexOf("[");
            int end = brushDataText.LastIndexOf("]");
            brushDataText = brushDataText.Substring(start, end - start).Trim();

            // The row width is the count of values in the first inner bracket; in the example
            // above, that is 2.
            int brushDataLength = FindBrushdataLength(brushDataText);

            // In the example, this gives four values: 1, 2, 3 and 4.
            decimal[] values = ConvertToArray(brushDataText);

            StringBuilder builder=new StringBuilder();
            // Only a whole number of rows is written. Four values of width 2 give "1,2" and "3,4"
            // on two lines. If the count does not divide evenly, the returned builder is empty.
            if (values.Length % brushDataLength == 0)
            {
                for (int j = 0; j < values.Length; j++)
                {
                    // At each row start after the first, the trailing comma of the previous row is
                    // removed and a line break is added.
                    if (j != 0 && j % brushDataLength == 0)
                    {
                        builder.Remove(builder.Length - 1, 1);
                        builder.AppendLine("");
                    }
                    // decimal.ToString uses the current culture. Any comma decimal separator is
                    // turned into a point, so the file always uses '.'.
                    builder.Append(values[j].ToString().Replace(',', '.'));
                    builder.Append(",");
                }
                if (builder.Length > 0)
                {
                    // This drops the comma after the last value. An empty builder is left as it
                    // is.
                    builder.Remove(builder.Length - 1, 1);
                }
            }

            return builder;
        }

        private decimal[] ConvertToArray(string brushDataText)
        {
            brushDataText = brushDataText.Replace("[", "");
            brushDataText = brushDataText.Replace("]", "");

            string[] valueStrings = brushDataText.Split(',');
            decimal[] values = new decimal[valueStrings.Length];

            for (int i = 0; i < valueStrings.Length; i++)
            {
                // RAPID writes '.' as the decimal point. It is swapped for the current culture's
                // separator because Decimal.Parse reads with that culture. A value that does not
                // parse throws, and Convert reports it as an error.
                values[i] = Decimal.Parse(valueStrings[i].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }
            return values;
        }

        private ConverterMessage WriteBrushDataToFile(string brushDataName, StringBuilder builder, string brushFolder, string moduleName)
        {
            ConverterMessage message=null;
            StreamWriter writer = null;

            try
            {
                string fileName = Path.Combine(brushFolder, brushDataName + ".bt");
                
                // If the name is taken, the module name goes before the extension: tab1.bt becomes
                // tab1_MainModule.bt. File.Create replaces any file already at that second name.
                if (File.Exists(fileName))
                {
                    fileName = fileName.Substring(0, fileName.Length - 3) + "_" + moduleName + ".bt";
                }

                // The Info message is built before writing. If the write throws, the exception
                // leaves through finally and no message is returned from here.
                message=ConverterMessage.CreateInfo(-1, "Created a new brushFile at " + fileName);
                writer = new StreamWriter(File.Create(fileName));
                writer.Write(builder.ToString());
                writer.Flush();
            }
            finally
            {
                // The writer is closed even when writing failed, so the file handle is released.
                if (writer!=null)
                        writer.Close();
            }

            return message;
        }

        #endregion

        #region Helpers

        private int FindBrushdataLength(string brushDataText)
        {
            // The width text lies between the first '[' and the first ']'. For "[[1,2],[3,4]" that
            // is "[[1,2", which after removing the brackets splits into 2 values.
            string brushdataString = brushDataText.Substring(brushDataText.IndexOf("["), brushDataText.IndexOf("]") - brushDataText.IndexOf("["));
            brushdataString = brushdataString.Replace("[", "");
            brushdataString = brushdataString.Replace("]", "");

            return brushdataString.Split(',').Length;
        }

        #endregion
	}
}
