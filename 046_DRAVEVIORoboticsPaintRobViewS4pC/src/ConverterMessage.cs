/*
 * Builds the messages the conversion reports. Configure sets two static paths, and every message
 * made afterwards through the Create methods carries those paths along with its own line, text and
 * severity. S4pConverter.Convert calls Configure at the start of each file, so messages made while
 * that file is converted name it. The paths are static, so every converter in the process shares
 * them, and each message takes whatever was configured last.
 */
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter
{
    internal class ConverterMessage : IConverterMessage
    {
        /// <summary>
        /// These are the paths copied into each new message. They stay as they are until the next
        /// Configure call.
        /// </summary>
        private static string m_currentFullPathOld;
        private static string m_currentFullPathNew;

        private string m_fullPathOld;
        private string m_fullPathNew;
        private int m_lineNumber;
        private string m_message;
        private ConverterSeverity m_severity;

        /// <summary>
        /// Call this before any Create call for a file. Messages created before it keep the
        /// previous file's paths.
        /// </summary>
        public static void Configure(string fullPathOld, string fullPathNew)
        {
            m_currentFullPathOld = fullPathOld;
            m_currentFullPathNew = fullPathNew;
        }

        public static ConverterMessage CreateError(int lineNumber, string message)
        {
            return Create(lineNumber, message, ConverterSeverity.Error);
        }

        public static ConverterMessage CreateWarning(int lineNumber, string message)
        {
            return Create(lineNumber, message, ConverterSeverity.Warning);
        }

        public static ConverterMessage CreateInfo(int lineNumber, string message)
        {
            return Create(lineNumber, message, ConverterSeverity.Info);
        }

        /// <summary>
        /// The line number is stored exactly as given. Callers here pass 1-based line numbers, or 0
        /// or -1 where no line applies.
        /// </summary>
        public static ConverterMessage Create(int lineNumber, string message, ConverterSeverity severity)
        {
            return new ConverterMessage(m_currentFullPathOld, m_currentFullPathNew, lineNumber, message, severity);
        }

        private ConverterMessage(string fullPathOld, string fullPathNew, int lineNumber, string message, ConverterSeverity severity)
        {
            m_fullPathOld = fullPathOld;
            m_fullPathNew = fullPathNew;
            m_lineNumber = lineNumber;
            m_message = message;
            m_severity = severity;
        }

        #region IConverterMessage Members

        public string FullPathOld
        {
            get { return m_fullPathOld; }
        }

        public string FullPathNew
        {
            get { return m_fullPathNew; }
        }

        /// <summary>
        /// This comes from the source path, so it names the S4 file, not the converted one: a path
        /// ending in P10.prg gives P10.prg.
        /// </summary>
        public string FileName
        {
            get { return Path.GetFileName(m_fullPathOld); }
        }

        public int LineNumber
        {
            get { return m_lineNumber; }
        }

        public string Message
        {
            get { return m_message; }
        }

        public ConverterSeverity Severity
        {
            get { return m_severity; }
        }
        #endregion
    }
}
