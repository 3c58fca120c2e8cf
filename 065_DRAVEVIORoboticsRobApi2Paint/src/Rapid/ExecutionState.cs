using DRAVEVIO.Robotics.RobApi2.Parser;
using System.Diagnostics.CodeAnalysis;


namespace DRAVEVIO.Robotics.RobApi2.Paint.Rapid
{
    /// <summary>
    /// Current state of execution of the RAPID program/routine
    /// </summary>
    public enum ExecutionState
    {
        /// <summary>
        /// Unkown (0) is the default for a state that has not been read yet.
        /// </summary>
        Unkown = 0,
        Stopped = 1,
        Running = 2
    }


}
