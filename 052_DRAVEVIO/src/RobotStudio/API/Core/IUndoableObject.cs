/*
 * Declares an internal single-method undo/redo callback interface and a public three-value
 * PimConvert enum.
 */
using DRAVEVIO.Robotics.RobotStudio;

namespace RobotStudio.API.Core
{
    internal interface IUndoableObject
    {        
        void OnUndoRedo();
    }
    public enum PimConvert
    {
        Default,
        ConvertLength,
        NoConversion
    }
}
