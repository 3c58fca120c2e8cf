using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// Drawing of the log list and the export of the shown messages to a file.
    /// </summary>
    public partial class LogPage
    {
        /// <summary>
        /// Draws one message: time, source and text, coloured by severity (errors red, warnings
        /// orange, debug grey, the rest black); selected rows use the selection colours.
        /// </summary>
        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= lstLogView.Items.Count)
                return;
            e.DrawBackground();
            MsgType msg = lstLogView.Items[e.Index] as MsgType;
            if (msg != null)
            {
                Color color = SeverityColor(msg.severity);
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    color = SystemColors.HighlightText;
                using (Brush brush = new SolidBrush(color))
                {
                    e.Graphics.DrawString(FormatMessage(msg), m_Font, brush, e.Bounds);
                }
            }
            e.DrawFocusRectangle();
        }

        private static Color SeverityColor(Log.Severity severity)
        {
            switch (severity)
            {
                case Log.Severity.Error:
                    return Color.Red;
                case Log.Severity.Warning:
                    return Color.DarkOrange;
                case Log.Severity.Debug:
                    return Color.Gray;
                default:
                    return Color.Black;
            }
        }

        private static string FormatMessage(MsgType msg)
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t({1}):\t{2}", msg.timestamp, msg.source, msg.message);
        }

        /// <summary>
        /// Writes the messages shown in the list to the file, one per line after the version and
        /// plug-in header.
        /// </summary>
        private void SaveLog(string fileName)
        {
            MsgType[] messages = null;
            Invoke(new MethodInvoker(() =>
            {
                messages = new MsgType[lstLogView.Items.Count];
                lstLogView.Items.CopyTo(messages, 0);
            }));
            try
            {
                Logger.Operator.LogInformationMessage(true, "Internal log", "Export to file started......");
                using (StreamWriter writer = new StreamWriter(File.Create(fileName)))
                {
                    writer.WriteLine("*********************** RobView version " + Configuration.Config.Version + " ***********************" + "\n");
                    LogAllLoadedPlugins(writer);
                    foreach (MsgType msg in messages)
                    {
                        if (msg != null)
                            writer.WriteLine(FormatMessage(msg));
                    }
                }
                Logger.Operator.LogInformationMessage(true, "Internal log", "The Export to file was successful, " + messages.Length + " rows was exported to file");
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                Logger.Operator.LogWarningMessage(true, "Internal log", "Error while trying to export log, see internal log for more details");
            }
        }
    }
}
