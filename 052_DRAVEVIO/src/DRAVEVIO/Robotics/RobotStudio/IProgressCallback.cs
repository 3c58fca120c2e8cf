namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>Interface for tracing status and cancellation support.</summary>
    public interface IProgressCallback
    {
        /// <summary>Sets the progress status.</summary>
        /// <param name="progress"></param>
        void SetProgress(double progress);

        /// <summary>Sets the string with the current state.</summary>
        /// <param name="text"></param>
        void SetState(string text);

        /// <summary>Indicates whether cancel is supported by the invoking application.</summary>
        /// <value></value>
        bool SupportsCancel { set; }

        /// <summary>Indicates whether progress is supported by the invoking application.</summary>
        /// <value></value>
        bool SupportsProgress { set; }

        /// <summary>Returns a value indicating whether cancellation has been requested by the user.</summary>
        /// <value></value>
        bool CancelRequested { get; }
    }
}
