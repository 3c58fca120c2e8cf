/*
 * A user control that appends values of one server signal to a CSV file while a second signal
 * reads true or positive. On the data source's first update, and on each tag list change, FindTags
 * matches both configured names against the tags and subscribes to the start signal, whose changes
 * call StartLogging or StopLogging. StartLogging creates a file with a free name, increments a
 * generation counter, subscribes to the logged signal and queues one thread-pool writer. The tag
 * handler adds timestamped samples to a list, and the writer drains that list to the file about
 * every half second; both work on it under a lock. The two labels show the file name and sample
 * count through BeginInvokeCheckDisposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Windows.Forms.Design;
using System.Threading;
using System.Linq;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    [ToolboxBitmap(typeof(LogSignalToFileControl), "Resources.Bitmaps.log.png")]
    [ControlInfo("Log Signal to File", "Technology Preview", Vendors.DRAVEVIO)]
    public class LogSignalToFileControl : DataSourceControl
    {
        /// <summary>
        /// Set by StartLogging and cleared by StopLogging; the writer loop keeps running while this
        /// is set or samples are still pending.
        /// </summary>
        private bool m_logging;
        private int m_sampleCounter;
        /// <summary>
        /// Incremented under the samples lock on each StartLogging; a writer thread exits once the
        /// value differs from the one it captured, so an older writer ends when a new log begins.
        /// </summary>
        private int m_logGeneration;
        private string m_currentLogFileName;
        /// <summary>
        /// Pending timestamp and value pairs, filled by the logged-signal handler and drained by
        /// the writer thread, both under a lock on this list.
        /// </summary>
        private List<MutableTuple<DateTime, object>> m_samples = new List<MutableTuple<DateTime, object>>();
        private string m_startLogOn;
        private string m_logSignal;

        private IDataServerTag m_startLogOnTag;
        private IDataServerTag m_logSignalTag;

        private IContainer components;
        private Label lblNumberOfSamples;
        private Label lblCurrentFileName;
        private ToolTip toolTip1;

        public LogSignalToFileControl()
        {
            this.InitializeComponent();

            LogPath = Path.Combine(Path.GetTempPath(), "RobViewLog");
            LogFileNameTemplate = "SignalLog.csv";
        }

        #region Properties
        [DesignerVisible(true)]
        [Category("Data")]
        [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LogPath { get; set; }

        [Category("Data")]
        [DesignerVisible(true)]
        public string LogFileNameTemplate { get; set; }

        [DesignerVisible(true)]
        [Category("Data")]
        [Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string StartLogOn
        {
            get
            {
                return m_startLogOn;
            }
            set
            {
                m_startLogOn = value;
            }
        }

        [Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Data")]
        [DesignerVisible(true)]
        public string LogSignal
        {
            get
            {
                return m_logSignal;
            }
            set
            {
                m_logSignal = value;
            }
        }
        #endregion


        protected override void DataSourceOnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            // Unsubscribes first, so the tag search runs only on the first update; later searches
            // come from DataSourceOnTagListChanged.
            DataSource.OnDataUpdate -= DataSourceOnDataUpdate;
            FindTags(newValue);
        }

        private void FindTags(IDataServerTag[] newValue)
        {
            try
            {
                // Both names are required; if either is empty, nothing is subscribed and logging
                // cannot start.
                if (String.IsNullOrEmpty(m_startLogOn) || String.IsNullOrEmpty(m_logSignal) || newValue == null)
                {
                    return;
                }
                foreach (var tag in newValue)
                {
                    if (tag != null)
                    {
                        // Prefix match: a configured name "AB" matches a tag named "A", and when
                        // several tags match, the last one in the array wins.
                        if (m_logSignal.StartsWith(tag.Name))
                        {
                            m_logSignalTag = tag;
                        }
                        if (m_startLogOn.StartsWith(tag.Name))
                        {
                            m_startLogOnTag = tag;
                        }
                    }
                }

                if (m_startLogOnTag == null || m_logSignalTag == null)
                {
                    Internal.LogWarningMessage("LogSignalToFileControl", "Could not find signals in server group");
                    return;
                }

                // Only the start signal is watched here; the logged signal is subscribed in
                // StartLogging, so samples arrive only while logging.
                m_startLogOnTag.OnDataChanged += m_startLogOnTag_OnDataChanged;
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        protected override void DataSourceOnTagListChanged(IDataSource sender, IDataServerTag[] newTagList)
        {
            // Detaches from the previous start tag and stops logging before searching the new
            // list, so handlers are not left on tags from the old list.
            this.RemoveStartLogOnEvents();
            this.StopLogging();
            FindTags(sender.Tags);
        }

        private void m_startLogOnTag_OnDataChanged(IDataServerTag tag)
        {
            bool startLog = false;
            // Tries a boolean first, then a number where anything above zero means start: "1" or
            // "2.5" start, while "0", "-1" or unparsable text stop.
            if (!bool.TryParse(tag.Value.ToString(), out startLog))
            {
                var iOut = 0.0;
                double.TryParse(tag.Value.ToString(), out iOut);
                startLog = iOut > 0;
            }
            // Only transitions act, so repeated true values do not create new files.
            if (m_logging && !startLog)
            {
                StopLogging();
            }
            if (!m_logging && startLog)
            {
                StartLogging();
            }
        }

        public void StartLogging()
        {
            this.ClearSampleCounter();
            m_logging = true;
            try
            {
                // On an IOException, the method logs it and returns before subscribing to the
                // logged signal or queuing a writer.
                CreateFile();

            }
            catch (IOException ex)
            {
                Internal.LogException(ex);
                return;
            }
            this.BeginInvokeCheckDisposed(
               new Action(
               () =>
               {
                   lblCurrentFileName.Text = "Current file: " + m_currentLogFileName;
                   lblCurrentFileName.ForeColor = Color.Red;
                   toolTip1.SetToolTip(lblCurrentFileName, Path.Combine(LogPath, m_currentLogFileName));
               }));

            // The new generation makes a previous writer break out on its next pass, and clearing
            // drops any samples that writer had not yet written.
            lock (m_samples)
            {
                m_logGeneration++;
                m_samples.Clear();
            }
            m_logSignalTag.OnDataChanged += m_logSignalTag_OnDataChanged;

            ThreadPool.QueueUserWorkItem(
                obj =>
                {
                    WriteSamplesToFile();
                });
        }


        private void CreateFile()
        {
            // On a name collision, the number after the last underscore is incremented, or "_2" is
            // added: SignalLog.csv exists, so try SignalLog_2.csv; if that exists, "2" is parsed,
            // i becomes 3 and the next try is SignalLog_3.csv. A non-numeric suffix, as in
            // "Signal_Log.csv", fails TryParse, which sets i to 0 and gives "Signal_0.csv".
            m_currentLogFileName = LogFileNameTemplate;
            int i = 2;

            while (File.Exists(Path.Combine(LogPath, m_currentLogFileName)))
            {
                var extension = Path.GetExtension(m_currentLogFileName);
                m_currentLogFileName = Path.GetFileNameWithoutExtension(m_currentLogFileName);
                var pos = m_currentLogFileName.LastIndexOf('_');
                if (pos > 0)
                {
                    if (Int32.TryParse(m_currentLogFileName.Substring(pos + 1), out i))
                    {
                        i++;
                    }
                }
                else
                {
                    pos = m_currentLogFileName.Length;
                }
                m_currentLogFileName = m_currentLogFileName.Substring(0, pos) + '_' + i + extension;
            }
            // Walks the path from the root down, creating each missing folder; for
            // "C:\Temp\RobViewLog" the first element "C:" is skipped because Path.GetPathRoot
            // already supplies "C:\".
            string[] folders = LogPath.Split(Path.DirectorySeparatorChar).Skip(1).ToArray();
            string currentFolder = Path.GetPathRoot(LogPath);
            foreach (var folder in folders)
            {
                currentFolder = Path.Combine(currentFolder, folder);
                if (!Directory.Exists(currentFolder))
                {
                    Directory.CreateDirectory(currentFolder);
                }
            }

            // Creating the empty file at once reserves the name, so a later File.Exists check sees
            // it; the writer then opens it in append mode.
            File.Create(Path.Combine(LogPath, m_currentLogFileName)).Close();
        }

        private void ClearSampleCounter()
        {
            m_sampleCounter = 0;
            this.BeginInvokeCheckDisposed(
                new Action(
                    () =>
                    {
                        lblNumberOfSamples.Text = "# samples: 0";
                    }));
        }

        /// <summary>
        /// The start-signal subscription stays, and the writer keeps draining any samples left
        /// before its loop ends.
        /// </summary>
        public void StopLogging()
        {
            if (m_logSignalTag != null)
            {
                m_logSignalTag.OnDataChanged -= m_logSignalTag_OnDataChanged;
            }
            m_logging = false;
        }

        private void RemoveStartLogOnEvents()
        {
            if (m_startLogOnTag != null)
            {
                m_startLogOnTag.OnDataChanged -= m_startLogOnTag_OnDataChanged;
            }
        }

        private void m_logSignalTag_OnDataChanged(IDataServerTag tag)
        {
            // The label colour fades as samples come in: red from StartLogging, light salmon from
            // the sixth sample and black from the eleventh.
            m_sampleCounter++;
            this.BeginInvokeCheckDisposed(
                new Action(
                    () =>
                    {
                        lblNumberOfSamples.Text = "# samples: " + m_sampleCounter;
                        if (m_sampleCounter > 5)
                        {
                            lblCurrentFileName.ForeColor = Color.LightSalmon;
                        }

                        if (m_sampleCounter > 10)
                        {
                            lblCurrentFileName.ForeColor = Color.Black;
                        }
                    }));

            lock (m_samples)
            {
                // The timestamp is the local time when the change event arrives, not a time taken
                // from the tag.
                m_samples.Add(new MutableTuple<DateTime, object>(DateTime.Now, tag.Value));
            }

        }

        private void WriteSamplesToFile()
        {
            // File name and generation are captured once, so this thread keeps appending to its
            // own file even after a restart changes m_currentLogFileName.
            string currentFile = m_currentLogFileName;
            int generation = m_logGeneration;
            // Ends when a newer generation starts, or when logging has stopped and no samples
            // remain.
            while (generation == m_logGeneration && (m_logging || m_samples.Count > 0))
            {

                // Samples are batched, so each write carries roughly half a second of changes.
                Thread.Sleep(500);

                var sb = new StringBuilder();

                lock (m_samples)
                {
                    // Rechecked under the lock so samples from a newer run are not written into
                    // this thread's file.
                    if (generation != m_logGeneration)
                    {
                        break;
                    }
                    foreach (var sample in m_samples)
                    {
                        // Each sample becomes one CSV line: the DateTime text, a comma, then the
                        // value text.
                        sb.Append(sample.First);
                        sb.Append(",");
                        sb.AppendLine(sample.Second.ToString());
                    }
                    m_samples.Clear();
                }

                StreamWriter streamWriter = null;
                try
                {
                    // The file is opened in append mode for each batch and closed afterwards, so
                    // it is not held open between passes; an empty batch appends nothing.
                    streamWriter = new StreamWriter(Path.Combine(LogPath, currentFile), true);
                    streamWriter.Write(sb.ToString());
                    streamWriter.Flush();
                }
                catch (IOException ex)
                {
                    // The batch is lost on failure, since the list was already cleared inside the
                    // lock.
                    Operator.LogWarningMessage("LogSignalToFileControl", "Could not find file to log to, see internal log");
                    Internal.LogException(ex);
                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Close();
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches both tag handlers before disposal so tag events no longer reach this
            // control.
            this.RemoveStartLogOnEvents();
            this.StopLogging();

            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblNumberOfSamples = new Label();
            this.lblCurrentFileName = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // lblNumberOfSamples
            // 
            this.lblNumberOfSamples.AutoSize = true;
            this.lblNumberOfSamples.Location = new Point(3, 19);
            this.lblNumberOfSamples.Name = "lblNumberOfSamples";
            this.lblNumberOfSamples.Size = new Size(69, 13);
            this.lblNumberOfSamples.TabIndex = 0;
            this.lblNumberOfSamples.Text = "# Samples: 0";
            // 
            // lblCurrentFileName
            // 
            this.lblCurrentFileName.AutoSize = true;
            this.lblCurrentFileName.Location = new Point(3, 0);
            this.lblCurrentFileName.Name = "lblCurrentFileName";
            this.lblCurrentFileName.Size = new Size(60, 13);
            this.lblCurrentFileName.TabIndex = 1;
            this.lblCurrentFileName.Text = "Current file:";
            // 
            // LogSignalToFileControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lblCurrentFileName);
            this.Controls.Add(this.lblNumberOfSamples);
            this.Name = "LogSignalToFileControl";
            this.Size = new Size(198, 34);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
