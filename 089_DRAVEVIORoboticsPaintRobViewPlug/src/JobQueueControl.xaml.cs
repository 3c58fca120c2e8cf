using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    /// <summary>
    /// The job queue of the paint process: lists the queued jobs and adds, inserts, edits, deletes
    /// or erases them through the job queue editor.
    /// </summary>
    public partial class JobQueueControl : UserControl
    {
        private IPaint _paintProcess;

        public JobQueueControl()
        {
            InitializeComponent();
            editor.OnButtonClicked += editor_OnButtonClicked;
        }

        public ObservableCollection<JobData> Jobs { get; } = new ObservableCollection<JobData>();

        /// <summary>Follows the queue of the paint process; null lets go of it.</summary>
        internal void Databind(IPaint paintProcess)
        {
            if (_paintProcess != null && _paintProcess.JobQueue != null)
            {
                _paintProcess.JobQueue.QueueChanged -= JobQueue_QueueChanged;
            }
            _paintProcess = paintProcess;
            editor.Visibility = Visibility.Collapsed;
            if (_paintProcess != null && _paintProcess.JobQueue != null)
            {
                _paintProcess.JobQueue.QueueChanged += JobQueue_QueueChanged;
                ShowQueue(_paintProcess.JobQueue.Queue);
            }
            else
            {
                ShowQueue(null);
            }
        }

        private void JobQueue_QueueChanged(object sender, IList<IJobData> queue)
        {
            Dispatcher.BeginInvoke(new Action(() => ShowQueue(queue)));
        }

        private void ShowQueue(IList<IJobData> queue)
        {
            Jobs.Clear();
            foreach (JobData row in JobData.FromQueue(queue))
            {
                Jobs.Add(row);
            }
        }

        private IJobData SelectedJob
        {
            get
            {
                int index = lstQueue.SelectedIndex;
                IList<IJobData> queue = _paintProcess != null && _paintProcess.JobQueue != null ? _paintProcess.JobQueue.Queue : null;
                return queue != null && index >= 0 && index < queue.Count ? queue[index] : null;
            }
        }

        private void OpenEditor(IJobData job, int index, EditType editType)
        {
            if (_paintProcess == null || _paintProcess.JobQueue == null)
            {
                return;
            }
            editor.DataBind(_paintProcess, job, index, editType);
            editor.Visibility = Visibility.Visible;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            OpenEditor(SelectedJob, Jobs.Count, EditType.New);
        }

        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            OpenEditor(SelectedJob, Math.Max(0, lstQueue.SelectedIndex), EditType.Insert);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedJob != null)
            {
                OpenEditor(SelectedJob, lstQueue.SelectedIndex, EditType.Edit);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            IJobData job = SelectedJob;
            if (job != null)
            {
                _paintProcess.JobQueue.Delete(job);
            }
        }

        private void btnErase_Click(object sender, RoutedEventArgs e)
        {
            if (_paintProcess != null && _paintProcess.JobQueue != null)
            {
                _paintProcess.JobQueue.Erase();
            }
        }

        private void editor_OnButtonClicked(object sender, JobQueueEditorEventArgs e)
        {
            editor.Visibility = Visibility.Collapsed;
            if (e.Button == JobQueueEditor.ClickedButton.OK && e.Job != null && _paintProcess != null && _paintProcess.JobQueue != null)
            {
                if (!JobData.Save(_paintProcess.JobQueue, e.Job, e.Type))
                {
                    Logger.Operator.LogWarningMessage("JobQueue", "The job queue refused the job");
                }
            }
        }
    }
}
