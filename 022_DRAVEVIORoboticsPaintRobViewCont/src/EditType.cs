using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
    /// <summary>
    /// What the job editor does with the job when its command button is pressed: create it
    /// (New), change an existing one (Edit), or put it into the queue before the selected entry
    /// (Insert) or at its end (Append).
    /// </summary>
    public enum EditType
    {
        New,
        Edit,
        Insert,
        Append
    }

    /// <summary>The job editor's command button was pressed for job with the given edit.</summary>
    public delegate void CommandButtonPressedDelegate(IJobData job, EditType editType);
}
