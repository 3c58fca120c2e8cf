/*
 * Builds the log table schema and exports log contents to a text file the user picks, and supplies
 * a grid column that colours and shortens log messages. SaveLog shows a save dialog on the calling
 * thread, then runs the export on a thread-pool worker. The worker first tries
 * ExtractFromDatabase, which writes the latest database messages plus a summary of recent errors.
 * If that returns false, because of a broker error flag or any exception, the private SaveLog
 * overload writes the rows of the supplied table instead. Both exports write to the same file
 * path, and each opens it for overwrite.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System.Threading;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.Database;
using DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    class InternalLogGridController
    {
        /// <summary>
        /// Returns an empty table with the four log columns, in this order: Severity (int),
        /// TimeStamp (DateTime), Source and Message (string).
        /// </summary>
        public static DataTable CreateTable()
        {
            DataTable table = new DataTable();

            // Severity is added first; MessageOnlyFirstLineCell reads the grid's column 0 and
            // casts it to int, which relies on that column holding these severity values.
            DataColumn columnSeverity = new DataColumn("Severity", typeof(int));
            table.Columns.Add(columnSeverity);

            DataColumn columnTime = new DataColumn("TimeStamp", typeof(DateTime));
            table.Columns.Add(columnTime);

            DataColumn columnSource = new DataColumn("Source", typeof(string));
            table.Columns.Add(columnSource);

            DataColumn columnMessage = new DataColumn("Message", typeof(string));
            table.Columns.Add(columnMessage);

            return table;
        }

        /// <summary>
        /// Public entry point for exporting: the table is used only as a fallback when the database
        /// export fails.
        /// </summary>
        public static void SaveLog(DataTable table)
        {
            SaveFileDialog SaveLogFileDialog = new SaveFileDialog();
            SaveLogFileDialog.Filter = "Text files (*.txt)|*.txt";
            SaveLogFileDialog.DefaultExt = "txt";
            SaveLogFileDialog.AddExtension = true;
            SaveLogFileDialog.InitialDirectory = "C:\\Tmp";
            SaveLogFileDialog.RestoreDirectory = true;


            // Cancelling the dialog ends the method without exporting anything.
            if (SaveLogFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The export runs on a pool thread so file and database work does not hold the UI
                // thread. The lambda captures both the dialog and the table for use there.
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    // The database export is tried first. A false result means nothing usable was
                    // written, so the table rows overwrite the same file.
                    if (! ExtractFromDatabase(SaveLogFileDialog.FileName))
                    {
                        SaveLog(SaveLogFileDialog.FileName, table);
                    }
                });   
            }
        }

        private static void SaveLog(string fileName, DataTable table)
        {
            Logger.Operator.LogInformationMessage(true, Translation.GetString("Internal log"), Translation.GetString("Export to file started......"));
            StreamWriter streamWriter = null;
            
            try
            {
                streamWriter = new StreamWriter(fileName);                
                foreach (DataRow dataRow in table.Rows)
                {                    
                    // Writes one line per row as "<TimeStamp>\t(<Source>):\t<Message>". The
                    // Severity column is not written to the file.
                    streamWriter.WriteLine(new StringBuilder(dataRow["Timestamp"].ToString())
                    .Append('\t').Append("(").Append(dataRow["source"]).Append(")")
                                             .Append(":\t").Append(dataRow["message"]));
                }                
              Logger.Operator.LogInformationMessage(true, Translation.GetString("Internal log"), Translation.GetString("The Export to file was successful"));
            }
            catch (Exception exc)
            {
                // Write failures are logged rather than rethrown, since this runs on a pool thread
                // with no caller to catch them.
                Logger.Internal.LogException(exc);
                Logger.Operator.LogErrorMessage(true, Translation.GetString("Internal log"), Translation.GetString("Error occured while trying to save internal log"));
            }
            finally
            {
                // The writer is null if the StreamWriter constructor threw, so the check prevents
                // a second exception in finally.
                if (streamWriter != null)
                {
                    streamWriter.Close();                    
                }
            }
        }

        /// <summary>
        /// Extracts database and saves to file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>True if can get database correctly</returns>
        private static bool ExtractFromDatabase(string fileName)
        {
            // When the broker factory reports an error, the method returns false without touching
            // the file, and the caller falls back to the table export.
            if (ErrorLogBrokerFactory.Current.Error)
            {
                Logger.Operator.LogErrorMessage(true, "Internal log", "#rv001");
                return false;
            }
            StreamWriter streamWriter = null;
            try
            {
                Logger.Operator.LogInformationMessage(true, "Internal log", "Export to file started......");
                // File.Create truncates any existing file at this path.
                streamWriter = new StreamWriter(File.Create(fileName));
                streamWriter.WriteLine("*********************** RobView version " + Configuration.Config.Version + " ***********************\n");

                IErrorLogBroker broker = ErrorLogBrokerFactory.Current.GetErrorLogBroker();

                Logger.Internal.LogDebugMessage("Internal log", "ErrorLogBroker created");

                // Fetches at most 10000 messages; the loop below writes them from the last list
                // index to the first, reversing the broker's order.
                List<IErrorLogMessage> latestAllMessages = broker.GetLatestMessages(10000);

                // The null check here only affects the logged count. A null list still throws at
                // the loop's Count, and the catch turns that into a false return.
                Logger.Internal.LogDebugMessage("Internal log", String.Format("ErrorLogBroker returned {0} messages from database", latestAllMessages == null ? 0 : latestAllMessages.Count));

                for (int i = latestAllMessages.Count - 1; i >= 0; i--)
                {
                    IErrorLogMessage m = latestAllMessages[i];
                    streamWriter.WriteLine(m);
                }

                // A second pass writes up to 100 error messages under a summary heading, also in
                // reversed list order.
                List<IErrorLogMessage> latestErrorMessages = broker.GetLatestErrorMessages(100);
                Logger.Internal.LogDebugMessage("Internal log", String.Format("ErrorLogBroker returned {0} error messages from database", latestErrorMessages == null ? 0 : latestErrorMessages.Count));                
                streamWriter.WriteLine("\n\n*********************** SUMMARY OF THE LATEST ERRORS ***********************");
                for (int i = latestErrorMessages.Count - 1; i >= 0; i--)
                {
                    IErrorLogMessage m = latestErrorMessages[i];
                    streamWriter.WriteLine(m);
                }
                
                Logger.Operator.LogInformationMessage(true, "Internal log", "The Export to file was successful, " + latestAllMessages.Count + " rows was exported to file");
                return true;
            }
            catch (Exception exc)
            {
                // Any exception returns false, so SaveLog rewrites the file from the table,
                // replacing whatever partial database output was written.
                Logger.Internal.LogException(exc);
                Logger.Operator.LogWarningMessage(true, "Internal log", "Error while trying to export log, see internal log for more details");
                return false;
            }
            finally
            {
                if (streamWriter != null)
                {
                    // Runs on both the success and failure paths, so the file is closed before the
                    // fallback export opens it again.
                    streamWriter.Close();
                    Logger.Internal.LogDebugMessage("Internal log", "streamWriter was closed");
                }
            }
        }
    }

    #region Custom DataGridView column classes
    /// <summary>
    /// Grid text column whose cells are MessageOnlyFirstLineCell, so every row in it gets severity
    /// colouring and first-line trimming.
    /// </summary>
    class MessageOnlyFirstLineColumn : DataGridViewTextBoxColumn
    {
        public MessageOnlyFirstLineColumn()
        {
            CellTemplate = new MessageOnlyFirstLineCell();
        }
    }

    class MessageOnlyFirstLineCell : DataGridViewTextBoxCell
    {        
        /// <summary>
        /// Called when the grid formats a cell for display. Row indexes below 0 skip the severity
        /// lookup.
        /// </summary>
        protected override object GetFormattedValue(object value,
            int rowIndex, ref DataGridViewCellStyle cellStyle,
            System.ComponentModel.TypeConverter valueTypeConverter,
            System.ComponentModel.TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {
            // Change the severity of cells to appropriate colors
            if (rowIndex >= 0 && this.DataGridView[0, rowIndex].Value != null)
            {
                // Reads the severity from column 0 of the same row; a value that is not a boxed
                // int would throw here.
                int severity = (int)this.DataGridView[0, rowIndex].Value;
                // Only the four known levels set a colour. Any other value leaves the cell style
                // unchanged.
                switch (severity)
                {
                    case (int)LogLevelEnum.System:
                        cellStyle.ForeColor = Color.Green;
                        break;
                    case (int)LogLevelEnum.Information:
                        cellStyle.ForeColor = Color.Blue;
                        break;
                    case (int)LogLevelEnum.Warning:
                        cellStyle.ForeColor = Color.LightSalmon;
                        break;
                    case (int)LogLevelEnum.Error:
                        cellStyle.ForeColor = Color.DarkRed;
                        break;

                    default:
                        break;
                }
            }

            // If the message text contains linefeeds, take only the first line
            if (value != null)
            {
                // Keeps only the text before the first '\n'; for example, "Motor stopped\nAxis 3"
                // displays as "Motor stopped". A message with no '\n' is shown whole.
                string fullMessage = value.ToString();
                return fullMessage.Split('\n')[0];
            }
            else
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }
    }
    #endregion
}
