using System;
using System.Text;


namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog
{
    /// <summary>
    /// The entries for the change log handler.
    /// </summary>
    public class ChangeLogEntry
    {
        private DateTime timeStamp;
        private string userName;
        private ChangeType changeType;
        private string source;
        private string resourceName;
        private string description;

        /// <summary>
        /// Creates a instance of the ChangeLogEntry class
        /// </summary>
        public ChangeLogEntry()
        {
        }

        /// <summary>
        /// Creates a instance of the ChangeLogEntry class with parameters set all except for OldValue,
        /// NewValue and Reason
        /// </summary>
        /// <param name="changeType">type of change for instance data or file</param>
        /// <param name="description">Description of change</param>
        /// <param name="resourceName">Name of resource that was changed</param>
        /// <param name="source">Source of the change</param>
        /// <param name="timeStamp">Timestamp of the change</param>
        /// <param name="userName">The user that made the change</param>
        public ChangeLogEntry(ChangeType changeType, string description, string resourceName, string source, DateTime timeStamp, string userName) :
            this(changeType, description, resourceName, source, timeStamp, userName, null, null, null)
        { }
        /// <summary>
        /// Creates a instance of the ChangeLogEntry class with parameters set
        /// </summary>
        /// <param name="changeType">Type of change, fx file or data</param>
        /// <param name="description">Description of change</param>
        /// <param name="resourceName">Name of the resource that was changed</param>
        /// <param name="source">Source of the change</param>
        /// <param name="timeStamp">Timestamp of the change</param>
        /// <param name="userName">The user that made the change</param>
        /// <param name="oldValue">Original value before change</param>
        /// <param name="newValue">New value after change</param>
        /// <param name="reason">Reason for the change</param>
        public ChangeLogEntry(ChangeType changeType, string description, string resourceName, string source,
            DateTime timeStamp, string userName, string oldValue, string newValue, string reason)
        {
            // The backing fields are set directly; OldValue, NewValue and Reason are
            // auto-properties, so they are set through the properties.
            this.changeType = changeType;
            this.description = description;
            this.resourceName = resourceName;
            this.source = source;
            this.timeStamp = timeStamp;
            this.userName = userName;
            this.Reason = reason;

            this.OldValue = oldValue;
            this.NewValue = newValue;
        }


        /// <summary>
        /// Type of change the change log entry has.
        /// </summary>
        public ChangeType ChangeType
        {
            get { return this.changeType; }
            set { this.changeType = value; }
        }
        /// <summary>
        /// Where has this change been made.
        /// </summary>
        public string Source
        {
            get { return this.source; }
            set { this.source = value; }
        }
        /// <summary>
        /// Resource that has been changed
        /// </summary>
        public string ResourceName
        {
            get { return this.resourceName; }
            set { this.resourceName = value; }
        }
        /// <summary>
        /// Description of the change
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }
        /// <summary>
        /// TimeStamp of the change
        /// </summary>
        public DateTime TimeStamp
        {
            get { return this.timeStamp; }
            set { this.timeStamp = value; }
        }
        /// <summary>
        /// UserName for the user that made the change.
        /// </summary>
        public string UserName
        {
            get { return this.userName; }
            set { this.userName = value; }
        }
        /// <summary>
        /// Old value before change
        /// </summary>
        public string OldValue { get; set; }
        /// <summary>
        /// Value after change
        /// </summary>
        public string NewValue { get; set; }
        /// <summary>
        /// Reason why the change was made
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// Change log entries in string format
        /// </summary>
        /// <returns>string of change log entries</returns>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(this.ChangeType.ToString());
            strBuilder.Append("\t");
            // The timestamp is formatted with the current culture's default date and time format.
            strBuilder.Append(this.TimeStamp);
            strBuilder.Append("\t");
            strBuilder.Append(this.UserName);
            strBuilder.Append("\t");
            strBuilder.Append(this.Source);
            strBuilder.Append("\t");
            strBuilder.Append(this.ResourceName);
            // A double tab separates the resource name from the description.
            strBuilder.Append("\t\t");
            strBuilder.Append(this.Description);

            // Reason is written only when it is non-empty.
            if (this.Reason != null && this.Reason.Length > 0)
            {
                strBuilder.Append("\t");
                strBuilder.Append(this.Reason);
            }


            // The second section appears only when at least one value is non-empty.
            if ((this.OldValue != null && this.OldValue.Length > 0) || (this.NewValue != null && this.NewValue.Length > 0))
            {
                strBuilder.AppendLine();

                if (this.ChangeType == ChangeType.Data)
                {
                    strBuilder.AppendLine("Diff:");

                    // The "\tRemoved" and "\tInserted" headers become line 0 of each column.
                    // Splitting on '\n' leaves any '\r' on the lines, and the later Trim removes
                    // it.
                    string[] oldValueLines = ("\tRemoved" + "\n" + OldValue).Split('\n');
                    string[] newValueLines = ("\tInserted" + "\n" + NewValue).Split('\n');
                    int i = 0;
                    // Only the old column is padded to a common width; the new column is written
                    // trimmed after three tabs.
                    int maxLength = FindMaxLength(oldValueLines);
                    string paddedValue;
                    foreach (string oldValueLine in oldValueLines)
                    {
                        paddedValue = PadLineToMax(oldValueLine, maxLength);
                        oldValueLines[i++] = paddedValue;
                    }

                    // Old column width when the old value has fewer lines than the new one; for
                    // example old "a" and new "x\ny" gives a blank old cell on the third row.
                    string padding = maxLength < 1 ? "" : new string(' ', maxLength);
                    int lineNum = 0;
                    for (; oldValueLines.Length > lineNum || newValueLines.Length > lineNum; lineNum++)
                    {
                        if (oldValueLines.Length > lineNum)
                        {
                            strBuilder.Append(oldValueLines[lineNum]);
                        }
                        else
                        {
                            strBuilder.Append(padding);
                        }

                        strBuilder.Append("\t\t\t");

                        if (newValueLines.Length > lineNum)
                        {
                            strBuilder.Append(newValueLines[lineNum].Trim());
                        }
                        strBuilder.AppendLine("");
                    }
                }
                else
                {
                    strBuilder.Append(string.Format("Old value: {0}\t\t", OldValue));
                    strBuilder.Append(string.Format("New value: {0}", NewValue));
                }

            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Pads using the untrimmed length but appends spaces to the trimmed text, so a line with
        /// surrounding whitespace comes out shorter than maxLength.
        /// </summary>
        private string PadLineToMax(string oldValueLine, int maxLength)
        {
            int padding = maxLength - oldValueLine.Length;

            if (padding < 0)
                padding = 0;


            return oldValueLine.Trim() + new string(' ', padding);
        }

        /// <summary>
        /// The comparison uses the trimmed length while the stored value is the untrimmed length;
        /// for example "\tRemoved" compares as 7 and stores 8.
        /// </summary>
        private int FindMaxLength(string[] oldValueLines)
        {
            int maxLength = 0;
            for (int i = 0; i < oldValueLines.Length; i++)
            {
                if (oldValueLines[i].Trim().Length > maxLength)
                    maxLength = oldValueLines[i].Length;
            }
            return maxLength;
        }
    }
}
